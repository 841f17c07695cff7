/*
 * Gives a car −15 on entering this zone and −1 every physics step it stays. There is no group
 * flag, so every new entry is penalised again.
 */
using Unity.MLAgents;
using UnityEngine;

public class WrongpointScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            other.gameObject.transform.parent.GetComponent<CarController>().AddReward(-15);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.TryGetComponent(out CarComunicator carComunicator))
        {
            other.gameObject.transform.parent.GetComponent<CarController>().AddReward(-1);
        }
    }
}
