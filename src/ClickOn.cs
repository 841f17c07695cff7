/*
 * Sits on each grid cell and applies editor tools to it. Hover and click tint the cell when a tool
 * other than hand is active, and public methods paint, rotate and erase roads, buildings and
 * environment props, or spawn cars. Painting a road or building where one already stands replaces
 * it with the next variant rather than stacking. The environment methods raycast from the mouse
 * instead of using this cell, and pointer-driven actions return early when the pointer is over UI.
 */
using UnityEngine;

public class ClickOn : MonoBehaviour
{
    /// <summary>
    /// Per-cell variant indices, kept between paints so repeated painting steps through the
    /// variants.
    /// </summary>
    int roadNumber, buildingNumber;
    private void OnMouseEnter()
    {
        if (!Globals.ToolIsEqual(toolTypes.hand))
        {
            // Hovering over UI leaves the cell's colour unchanged.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            GetComponent<Renderer>().material.color = Color.red;
        }
    }
    private void OnMouseDown()
    {
        if (!Globals.ToolIsEqual(toolTypes.hand))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            GetComponent<Renderer>().material.color = Color.green;
        }
    }
    private void OnMouseExit()
    {
        // Resets to white whatever tool is active.
        GetComponent<Renderer>().material.color = Color.white;
    }
    public void PaintRoad()
    {
        int childsCount = 0;
        // Every child except End-tagged ones is destroyed, so end markers survive repainting.
        foreach (Transform child in transform)
        {
            if (!child.transform.CompareTag("End"))
            {
                // Only a road moves the variant on; other children are cleared all the same.
                if (child.transform.CompareTag("Road"))
                {
                    childsCount++;
                }
                Destroy(child.gameObject);
            }
        }
        // Only when a road was replaced does the index move on, wrapping at ReturnRoadSize; with
        // three roads it goes 0, 1, 2, 0. An empty cell gets the current index.
        if (childsCount > 0)
        {
            if (roadNumber >= RoadManager.ReturnRoadSize() - 1)
            {
                roadNumber = 0;
            }
            else
            {
                roadNumber += 1;
            }
        }

        // The new road is parented to this cell at its x and z.
        RoadManager.SpawnRoad(roadNumber, transform.position.x, transform.position.z, transform);
    }
    public void RotateRoad(float direction)
    {
        if (transform.childCount > 0)
        {
            RoadManager.RotateRoadAround(transform, direction);
        }
    }
    /// <summary>
    /// Marks the cell reusable through isBuilded; other children stay.
    /// </summary>
    public void EraseRoad()
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag("Road"))
            {
                gameObject.transform.GetComponent<isBuilded>().canUse = true;
                Destroy(child.gameObject);
            }
        }
    }
    public void PaintBuilding(Vector3 hitPoint)
    {
        bool canPaint = true;
        int childsCount = 0;
        // Buildings are removed while scanning; a Road child anywhere on the cell then stops a new
        // one from spawning.
        foreach (Transform child in transform)
        {
            if (child.CompareTag("Road"))
            {
                canPaint = false;
            }
            else if (child.CompareTag("Building"))
            {
                childsCount++;
                Destroy(child.gameObject);
            }
        }
        if (canPaint)
        {
            if (childsCount > 0)
            {
                // Toggles between 0 and 1, the two prefabs BuildingManager holds.
                if (buildingNumber >= 1)
                {
                    buildingNumber = 0;
                }
                else
                {
                    buildingNumber += 1;
                }
            }

            BuildingManager.SpawnBuild(buildingNumber, transform.position.x, transform.position.z, transform);
        }

    }
    public void RotateBuilding(float direction)
    {
        if (transform.childCount > 0)
        {
            BuildingManager.RotateBuildingAround(transform, direction);
        }
    }
    public void EraseBuilding()
    {
        foreach (Transform child in transform)
        {
            if (child.CompareTag("Building"))
            {
                gameObject.transform.GetComponent<isBuilded>().canUse = true;
                Destroy(child.gameObject);
            }
        }
    }

    public void PaintEnvironment()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            // A hit on an existing prop, road or building is ignored, so props go only on other
            // surfaces; the prop is placed at the hit point and parented to this cell.
            if (hit.transform.CompareTag("Environment") || hit.transform.CompareTag("Road") || hit.transform.CompareTag("Building"))
            {
                return;
            }
            EnvironmentManager.SpawnEnvironment(Globals.ReturnEnvironmentIndex(), hit.point.x, hit.point.z, transform);
        }
    }
    public void RotateEnvironment(float direction)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            // Only Environment-tagged objects turn, a quarter turn about their own position.
            if (hit.collider.transform.CompareTag("Environment"))
            {
                EnvironmentManager.RotateEnvironmentAround(hit.collider.transform, direction);
            }
        }
    }
    public void EraseEnvironment()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            if (hit.collider.transform.CompareTag("Environment"))
            {
                // Destroys the object the ray struck, not anything on this cell.
                Destroy(hit.transform.gameObject);
            }
        }
    }
    public void SetCarStart()
    {
        // The cell must have a child; only a cell whose first child is tagged End spawns cars.
        if (gameObject.transform.GetChild(0).transform.CompareTag("End"))
        {
            for (int i = 0; i < Globals.ReturnFullPathMap().Count; i++)
            {
                // A car is spawned for every full path that starts on this cell.
                if (Globals.ReturnObjMap()[Globals.ReturnFullPathMap()[i][0].xPosition, Globals.ReturnFullPathMap()[i][0].zPosition].gameObject == gameObject)
                {
                    RoadManager.SpawnCar(Globals.ReturnFullPathMap()[i]);

                }
            }
        }
    }
}
