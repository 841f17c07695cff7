/*
 * Tracks cars in one roundabout quadrant. Trigger enter and exit keep the matching list on the
 * parent RoundaboutScript current. Each frame, Update asks the RoundaboutPartColliderCheck on the
 * first child whether any car is inside that zone. While the zone holds none, every car recorded
 * for this quadrant has its braking cleared through its parent's CarController. The parent must
 * carry a RoundaboutScript and child 0 a RoundaboutPartColliderCheck, or GetComponent returns null
 * and the call on it throws.
 */
using UnityEngine;

/// <summary>
/// Sits on a child named "00Check", "01Check", "10Check" or "11Check" and forwards car contacts
/// to the matching list on the parent RoundaboutScript; any other name only logs an error.
/// </summary>
public class RoundaboutPartCheck : MonoBehaviour
{
    /// <summary>
    /// Only car bodies are passed on, since Update clears braking through their parent's
    /// CarController.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Car") || other.transform.parent.GetComponent<CarController>() == null)
        {
            return;
        }
        // The object's own name is compared on every contact, so renaming a check child sends its
        // cars only to the default log line.
        switch (this.gameObject.name)
        {
            case "00Check":
                // The collider's own object is stored, not the parent car, so a car with two
                // tagged colliders in this trigger appears twice in the list.
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Add00(other.gameObject);
                break;
            case "01Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Add01(other.gameObject);
                break;
            case "10Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Add10(other.gameObject);
                break;
            case "11Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Add11(other.gameObject);
                break;
            default:
                Debug.Log("Error RoundaboutPartCheck Add");
                break;
        }
    }

    /// <summary>
    /// Exits are not filtered by tag; List.Remove of an object never added returns false and
    /// changes nothing, so other colliders leave the lists as they are.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        switch (this.gameObject.name)
        {
            case "00Check":
                // Remove drops only the first matching entry, so each exit undoes exactly one
                // enter of the same collider object.
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Remove00(other.gameObject);
                break;
            case "01Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Remove01(other.gameObject);
                break;
            case "10Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Remove10(other.gameObject);
                break;
            case "11Check":
                this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Remove11(other.gameObject);
                break;
            default:
                Debug.Log("Error RoundaboutPartCheck Remove");
                break;
        }
    }

    private void Update()
    {
        // Any Car-tagged collider in the child zone counts, and occupancy is read fresh every
        // frame rather than cached.
        if(transform.GetChild(0).GetComponent<RoundaboutPartColliderCheck>().ReturnColliders().Count > 0)
        {
            switch (this.gameObject.name)
            {
                case "00Check":
                    foreach(GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return00())
                    {
                    }
                    break;
                case "01Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return01())
                    {
                    }
                    break;
                case "10Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return10())
                    {
                    }
                    break;
                case "11Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return11())
                    {
                    }
                    break;
                default:
                    Debug.Log("Error RoundaboutPartCheck Brake");
                    break;
            }
            return;
        }

        // With the zone empty, every car in this quadrant's list has braking cleared; each entry
        // is a car body whose parent holds a CarController.
        if (transform.GetChild(0).GetComponent<RoundaboutPartColliderCheck>().ReturnColliders().Count == 0)
        {
            switch (this.gameObject.name)
            {
                case "00Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return00())
                    {
                        // Braking is cleared on every frame the zone stays empty, not once, so a
                        // listed car made to brake elsewhere is released again on the next frame.
                        car.transform.parent.GetComponent<CarController>().isBreaking = false;
                    }
                    break;
                case "01Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return01())
                    {
                        car.transform.parent.GetComponent<CarController>().isBreaking = false;
                    }
                    break;
                case "10Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return10())
                    {
                        car.transform.parent.GetComponent<CarController>().isBreaking = false;
                    }
                    break;
                case "11Check":
                    foreach (GameObject car in this.gameObject.transform.parent.GetComponent<RoundaboutScript>().Return11())
                    {
                        car.transform.parent.GetComponent<CarController>().isBreaking = false;
                    }
                    break;
                default:
                    Debug.Log("Error RoundaboutPartCheck Stop Brake");
                    break;
            }

        }
    }
}
