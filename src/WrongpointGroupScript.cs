/*
 * Holds one flag shared by a group of wrong-point zones, read through getTrigger and set through
 * setTrigger.
 */
using UnityEngine;

public class WrongpointGroupScript : MonoBehaviour
{
    #region Variables
    private bool isTriggered;
    #endregion Variables

    #region public Actions Methods
    public void setTrigger(bool trigger) 
    {
        isTriggered = trigger;
    }
    public bool getTrigger() 
    {
        return isTriggered;
    }
    #endregion public Actions Methods
}
