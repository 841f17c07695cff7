/*
 * Runs the same one-car-at-a-time queue as SmartRoad for a roundabout piece, but makes the wall
 * choice inline in Update. The wall group index comes straight from Globals.ReturnSide, with no
 * adjustment for the piece's rotation. The side child is picked from the next node's sideways
 * offset in the car body's frame. A car holds the slot until one of its colliders leaves the
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartRoundabout : MonoBehaviour
{
    public CarController currentCar;
    Queue<CarController> traficQ = new Queue<CarController>();

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Car"))
        {
            CarController car = other.transform.parent.GetComponent<CarController>();

            // The current car and cars already waiting are skipped, so each further collider of
            // one car entering adds nothing.
            if (car != null && car != currentCar && !traficQ.Contains(car))
            {
                traficQ.Enqueue(car);
                car.isBreaking = true;
            }
        }
    }

    private void Update()
    {
        if (currentCar == null && traficQ.Count > 0)
        {
            // Released only while currentCar is null, at most one car per frame.
            currentCar = traficQ.Dequeue();
            currentCar.isBreaking = false;
            Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1), false);
            
            int WallIndex = Globals.ReturnSide(new Vector3(currentCar.path[currentCar.currentNode - 1].xPosition, 4, currentCar.path[currentCar.currentNode - 1].zPosition) * Globals.PlaneBounds.x, new Vector3(currentCar.path[currentCar.currentNode].xPosition, 4, currentCar.path[currentCar.currentNode].zPosition) * Globals.PlaneBounds.x);
            // Turning the group on and then hiding all its children leaves visible only the side
            // child enabled below.
            this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).gameObject.SetActive(true);

            Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex), false);
            // The car needs path nodes both before and after currentNode; a localP.x of -12 gives
            // side 2, and 4 gives side 0.
            Vector3 localP = currentCar.transform.GetChild(0).InverseTransformPoint(Globals.ReturnObjMap()[currentCar.path[currentCar.currentNode + 1].xPosition, currentCar.path[currentCar.currentNode + 1].zPosition].transform.position);
            // Same thresholds as SmartRoad.
            int side = -1;
            if (localP.x > -10 && localP.x < 10)
            {
                side = 0;
            }
            else if (localP.x <= -10)
            {
                side = 2;
            }
            else if (localP.x >= 10)
            {
                side = 1;
            }
            Debug.Log(localP + " " + side);
            Debug.DrawLine(new Vector3(currentCar.path[currentCar.currentNode + 1].xPosition, 2.5f, currentCar.path[currentCar.currentNode + 1].zPosition) * Globals.PlaneBounds.x, new Vector3(currentCar.path[currentCar.currentNode - 1].xPosition, 2.5f, currentCar.path[currentCar.currentNode - 1].zPosition) * Globals.PlaneBounds.z, Color.magenta, 3f);
            this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).GetChild(side).gameObject.SetActive(true);
            Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).GetChild(side), true);
        }
    }

    private void OnTriggerExit (Collider other)
    {
        if (other.CompareTag("Car"))
        {
            CarController car = other.transform.parent.GetComponent<CarController>();
            if (car != null)
            {
                CarDequeued(car);
            }
        }
    }


    private void CarDequeued(CarController car)
    {
        if (car == currentCar)
        {
            // Only the current car frees the slot; waiting cars whose colliders exit stay queued.
            currentCar = null;
        }
    }
}
