/*
 * Penalises the car once per entry into a group of wrong-point zones, then once every physics step
 * while it stays. All sibling zones share the flag on the parent WrongpointGroupScript, so
 * entering a second zone while it is set gives no extra −15, and leaving any zone clears it.
 * Colliders without CarComunicator are ignored, and the reward goes to the CarController on the
 * collider's parent.
 */
using UnityEngine;

public class WrongpointObject : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            if (this.gameObject.transform.parent.GetComponent<WrongpointGroupScript>().getTrigger() is false)
            {
                this.gameObject.transform.parent.GetComponent<WrongpointGroupScript>().setTrigger(true);
                other.gameObject.transform.parent.GetComponent<CarController>().AddReward(-15);

            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            if (this.gameObject.transform.parent.GetComponent<WrongpointGroupScript>().getTrigger() is true)
                this.gameObject.transform.parent.GetComponent<WrongpointGroupScript>().setTrigger(false);
            
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            if (this.gameObject.transform.parent.GetComponent<WrongpointGroupScript>().getTrigger() is true)
                other.gameObject.transform.parent.GetComponent<CarController>().AddReward(-1);
        }
    }
}
