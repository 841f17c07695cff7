/*
 * Lets cars through a road piece one at a time. A Car collider entering the trigger queues its
 * CarController and makes it brake. Update releases the head of the queue only while no car is
 * current. It then hides every wall under the piece's last child and calls SetRoadWall to show the
 * wall set for where the released car came from and where it goes next. The slot frees only when a
 * collider of the current car leaves, so the next car waits until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartRoad : MonoBehaviour
{
    /// <summary>
    /// The car allowed through; null means the piece is free.
    /// </summary>
    public CarController currentCar;
    /// <summary>
    /// First in, first out, so waiting cars are released in arrival order.
    /// </summary>
    Queue<CarController> traficQ = new Queue<CarController>();
    private void Awake()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Car"))
        {
            CarController car = other.transform.parent.GetComponent<CarController>();

            // A car already crossing or waiting is not queued again when another of its colliders
            // enters.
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
            // Only one car leaves the queue per frame, and only after CarDequeued has set
            // currentCar to null.
            currentCar = traficQ.Dequeue();
            currentCar.isBreaking = false;
            // The last child of the piece holds the wall groups, and all are hidden first so none
            // shown for the previous car stays active.
            Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1), false);
            SetRoadWall();
        }
    }

    private void OnTriggerExit(Collider other)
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

    private void SetRoadWall()
    {
        // The next node's map object is read in the car body's local space, where positive x lies
        // to the body's right; a next node 15 units right gives localP.x 15 and side 1. The car
        // must be past its first node and short of its last, as currentNode - 1 and currentNode +
        // 1 are both read.
        Vector3 localP = currentCar.transform.GetChild(0).InverseTransformPoint(Globals.ReturnObjMap()[currentCar.path[currentCar.currentNode + 1].xPosition, currentCar.path[currentCar.currentNode + 1].zPosition].transform.position);
        // side 0 is straight on within ±10, 1 is x from 10 up, 2 is x from -10 down.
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
        // ReturnSide is fed the previous and current node positions, and the cases below treat its
        // result as a wall group index from 0 to 3.
        int WallIndex = Globals.ReturnSide(new Vector3(currentCar.path[currentCar.currentNode - 1].xPosition, 4, currentCar.path[currentCar.currentNode - 1].zPosition) * Globals.PlaneBounds.x, new Vector3(currentCar.path[currentCar.currentNode].xPosition, 4, currentCar.path[currentCar.currentNode].zPosition) * Globals.PlaneBounds.x);
        // The wall children are laid out for an unrotated piece, so the index is shifted by the
        // piece's y rotation, rounded to whole degrees since a quarter turn reads slightly off;
        // only 90, 180 and 270 have their own case, any other angle takes the default single step.
        if (Mathf.RoundToInt(this.gameObject.transform.rotation.eulerAngles.y) % 360 != 0)
        {
            switch (Mathf.RoundToInt(this.gameObject.transform.rotation.eulerAngles.y))
            {
                // WallIndex 0 steps back to -1, wraps to 3, and drops to 1 for side 0 or 2;
                // WallIndex 2 just becomes 1.
                case 180:
                    {
                        WallIndex--;
                        if (WallIndex == -1)
                        {
                            WallIndex = 3;
                        }
                        if (WallIndex == 3 && (side == 2 || side == 0))
                        {
                            WallIndex -= 2;
                        }
                    }
                    break;
                // WallIndex 0 wraps to 3 and the last test lowers it to 2; WallIndex 3 becomes 2,
                // then 0 for side 0 or 1, and otherwise 1.
                case 90:
                    {
                        WallIndex--;
                        if (WallIndex == -1)
                        {
                            WallIndex = 3;
                        }
                        if (WallIndex == 2 && (side == 0 || side == 1))
                        {
                            WallIndex -= 2;
                        }
                        if (WallIndex == 2 || WallIndex == 3)
                        {
                            WallIndex--;
                        }
                    }
                    break;
                // Two wrapped steps back: 2 becomes 0, 0 becomes 2, and 1 becomes 3, which drops
                // to 2 when side is 1 or 2.
                case 270:
                    {
                        WallIndex--;
                        if (WallIndex == -1)
                        {
                            WallIndex = 3;
                        }
                        WallIndex--;
                        if (WallIndex == -1)
                        {
                            WallIndex = 3;
                        }
                        if (WallIndex == 3)
                        {
                            if (side == 1 || side == 2)
                            {
                                WallIndex--;
                            }
                        }
                    }
                    break;
                default:
                    {
                        WallIndex--;
                        if (WallIndex == -1)
                        {
                            WallIndex = 3;
                        }
                    }
                    break;
            }
        }

        // The group is shown with all its side children hidden before the chosen side is turned
        // on, so only that side stays active.
        this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).gameObject.SetActive(true);
        Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex), false);
        Debug.DrawLine(new Vector3(currentCar.path[currentCar.currentNode + 1].xPosition, 2.5f, currentCar.path[currentCar.currentNode + 1].zPosition) * Globals.PlaneBounds.x, new Vector3(currentCar.path[currentCar.currentNode - 1].xPosition, 2.5f, currentCar.path[currentCar.currentNode - 1].zPosition) * Globals.PlaneBounds.z, Color.magenta, 3f);
        this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).GetChild(side).gameObject.SetActive(true);
        Globals.SetActiveAllChildren(this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1).GetChild(WallIndex).GetChild(side), true);
    }

    /// <summary>
    /// Only the current car frees the slot; a queued car whose collider leaves stays in the queue.
    /// </summary>
    private void CarDequeued(CarController car)
    {
        if (car == currentCar)
        {
            currentCar = null;
        }
    }
}
