/*
 * An end-of-path trigger that acts only for cars registered through AddCarToEndPoint. When a
 * registered car's body, its child 0, enters, the agent gets +100, is reset to its path start and
 * ends its episode; any other collider is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndPoint : MonoBehaviour
{
    public bool isUsed;
    public List<GameObject> carsEndPoint;
    void Start()
    {
        carsEndPoint = new List<GameObject>();
    }
    public void AddCarToEndPoint(GameObject car)
    {
        carsEndPoint.Add(car);
    }
    private void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < carsEndPoint.Count; i++)
        {
            // Compares against each registered car's body object, since that is the collider that
            // enters.
            if (other.transform.gameObject == carsEndPoint[i].transform.GetChild(0).gameObject)
            {
                other.transform.parent.GetComponent<CarController>().AddReward(100f);
                other.transform.parent.GetComponent<CarController>().CarReset();
                other.transform.parent.GetComponent<CarController>().EndEpisode();
            }
        }
    }
}
