/*
 * Gives +25 to the agent of any car body carrying a CarComunicator that enters this trigger.
 */
using UnityEngine;

public class CheckpointScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            other.gameObject.transform.parent.GetComponent<CarController>().AddReward(25);
        }
    }
}
