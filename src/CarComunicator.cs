/*
 * Turns contacts of the car body into ML-Agents penalties on the CarController of its parent.
 * Entering a collision with a Road or Car object costs a one-off amount, and each physics step of
 * continued contact costs a smaller one. Pavement triggers cost 25 on entry and on every step
 * inside.
 */
using UnityEngine;

public class CarComunicator : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Road"))
        {
            // A road hit costs -10 against -75 for hitting another car.
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-10);
        }
        else if (collision.gameObject.CompareTag("Car"))
        {
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-75);
        }
    }
    /// <summary>
    /// Stay events fire each physics step while touching, so penalties grow with contact time; at
    /// -5 per step, fifty steps against a car alone bring the total to the -250 reset limit in
    /// CarController.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.CompareTag("Road"))
        {
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-1f);
        }
        else if (collision.gameObject.CompareTag("Car"))
        {
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-5f);
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Pavement")){
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-25);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject.CompareTag("Pavement")){
            gameObject.transform.parent.GetComponent<CarController>().AddReward(-25);
        }
    }
}
