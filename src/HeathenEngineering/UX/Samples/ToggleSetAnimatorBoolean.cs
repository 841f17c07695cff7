/*
 * Passes a bool to the Animator parameter named by booleanName. Both fields are public, so the
 * Inspector can set them, and animator must be assigned before SetBoolean is called.
 */
using UnityEngine;

namespace HeathenEngineering.UX.Samples
{
    public class ToggleSetAnimatorBoolean : MonoBehaviour
    {
        /// <summary>
        /// The animator to execute the change on
        /// </summary>
        public Animator animator;
        /// <summary>
        /// The <see cref="AnimatorControllerParameterType.Bool"/> to target
        /// </summary>
        public string booleanName;

        /// <summary>
        /// Sets the <see cref="booleanName"/> parameter on the attached <see cref="animator"/>.
        /// </summary>
        /// <param name="value">The value to set to</param>
        public void SetBoolean(bool value)
        {
            animator.SetBool(booleanName, value);
        }
    }
}
