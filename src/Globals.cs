/*
 * Holds the editor's shared state as statics: the build phase and its menu panels, the selected
 * tool, the tile and path grids that other code hands in, the spawned cars with the one whose
 * camera fills the mini view, and the chosen environment. Awake has to run before any static call
 * that touches buildPhases or cars, since it creates both lists. NextBuildPhase steps through
 * phases 0 to 3 by hiding one menu child and showing the next, and MouseFunctions reads the phase
 * and the tool each frame to decide what a click does. RemoveCar and the camera methods share
 * carIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The selected member is kept in usedTool; MouseFunctions compares against it within the current
/// phase to choose between panning, painting, erasing and car placement.
/// </summary>
public enum toolTypes
{
    hand,
    roadPaint,
    roadErase,
    buildingPaint,
    buildingErase,
    environmentPaint,
    environmentErase,
    carSet
}

public class Globals : MonoBehaviour
{
    /// <summary>
    /// Each direct child is one phase panel, taken in child order, so the child at index n is shown
    /// in phase n; Awake needs at least one child, and reaching phase 3 indexes the fourth.
    /// </summary>
    [SerializeField] GameObject buildingMenu;

    /// <summary>
    /// Its Image sprite is swapped by SwitchEnvironmentUp to show the chosen environment.
    /// </summary>
    [SerializeField] GameObject environmentButtonImage;

    [SerializeField] Text infoText;

    // build phase
    static List<GameObject> buildPhases;
    /// <summary>
    /// Index into buildPhases: 0 roads, 1 buildings, 2 environment, 3 car placement, the way
    /// MouseFunctions dispatches them.
    /// </summary>
    static int activeBuildPhase;

    // player tools
    static toolTypes usedTool;

    // path finding
    static PathNode[,] pathMap = null;
    /// <summary>
    /// Tile objects by grid [x, z]; CopyObjMap stores the caller's array reference, so later writes
    /// to that array show here.
    /// </summary>
    static GameObject[,] objMap = null;
    /// <summary>
    /// Each inner list is one road route of nodes; cars are spawned along these.
    /// </summary>
    static List<List<PathNode>> fullPathMap = null;

    // Car manager
    public static List<GameObject> cars;
    /// <summary>
    /// Position in cars of the car whose camera feeds the mini view; set to 0 whenever the view
    /// opens.
    /// </summary>
    static int carIndex;

    // Environment index
    static int environmentIndex;

    // plane bounds
    public static Vector3 PlaneBounds;

    /// <summary>
    /// Resets the static phase and car list, then fills buildPhases from the menu children and
    /// shows only the first, so a new instance starts at phase 0 with no cars.
    /// </summary>
    private void Awake()
    {
        // build phase
        activeBuildPhase = 0;
        buildPhases = new List<GameObject>();

        cars = new List<GameObject>();

        foreach (Transform buildPhase in buildingMenu.transform)
        {
            buildPhases.Add(buildPhase.gameObject);
            buildPhase.gameObject.SetActive(false);
        }

        // set initial state of the build phase
        buildPhases[activeBuildPhase].SetActive(true);

        DontDestroyOnLoad(this);
    }

    #region Paint tools
    // Hand
    public static bool mapDiff;
    /// <summary>
    /// mapDiff stays true after UseHand(true) and after the zoom buttons, which stops
    /// MouseFunctions from scroll zooming and drag panning; UseHand() with no argument clears it
    /// again.
    /// </summary>
    public static void UseHand(bool mapDrag = false) { mapDiff = mapDrag; usedTool = toolTypes.hand; }
    // Road
    public static void UseRoadPaint() { usedTool = toolTypes.roadPaint; }
    public static void UseRoadErase() { usedTool = toolTypes.roadErase; }
    // Building
    public static void UseBuildingPaint() { usedTool = toolTypes.buildingPaint; }
    public static void UseBuildingErase() { usedTool = toolTypes.buildingErase; }
    // Environment
    public static void UseEnvironmentPaint() { usedTool = toolTypes.environmentPaint; }
    public static void UseEnvironmentErase() { usedTool = toolTypes.environmentErase; }
    // Carset
    public static void UseCarSetter() { usedTool = toolTypes.carSet; }

    public static bool ToolIsEqual(toolTypes destinatedTool)
    {
        if (usedTool == destinatedTool) { return true; }
        return false;
    }
    #endregion

    #region Pathfinding
    public static PathNode[,] ReturnPathMap()
    {
        return pathMap;
    }

    /// <summary>
    /// Stores the reference and copies no elements; the other Copy methods here do the same.
    /// </summary>
    public static void CopyPathMap(PathNode[,] newMap)
    {
        pathMap = newMap;
    }

    public static GameObject[,] ReturnObjMap()
    {
        return objMap;
    }

    // copy all objects
    public static void CopyObjMap(GameObject[,] newMap)
    {
        objMap = newMap;
    }

    public static List<List<PathNode>> ReturnFullPathMap()
    {
        return fullPathMap;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper one, so any index from 0 to Count - 1 can
    /// come out; the list needs at least one path.
    /// </summary>
    public static List<PathNode> ReturnRandomPath()
    {
        return fullPathMap[UnityEngine.Random.Range(0, fullPathMap.Count)];
    }
    public static void CopyFullPathMap(List<List<PathNode>> newMap)
    {
        fullPathMap = newMap;
    }
    #endregion

    #region Car Manager
    public static void AddCar(GameObject newCar)
    {
        cars.Add(newCar);
    }

    /// <summary>
    /// Example: with cars A, B, C, D and carIndex 2 on C, removing A shifts C to 1, so carIndex
    /// drops to 1. With carIndex 3 on D, removing D leaves 3 cars and carIndex becomes 2. Removing
    /// C itself keeps carIndex 2, which now points at D. A car not in the list gives index -1 and
    /// changes nothing.
    /// </summary>
    public static void RemoveCar(GameObject oldCar)
    {
        int index = cars.IndexOf(oldCar);
        cars.Remove(oldCar);
        // The index follows the viewed car when one before it goes, and stays in the list when
        // the viewed last one goes.
        if (index >= 0 && carIndex > 0 && (index < carIndex || carIndex >= cars.Count))
        {
            carIndex--;
        }
    }
    #endregion

    /// <summary>
    /// Advances one phase per call. Going from 0 to 1 also runs WorldGenerator.FillRoadMap. Leaving
    /// phase 1 needs at least one stored road path; if there is none, the phase stays and the fifth
    /// Canvas child is shown. Any call at phase 3 or above quits the application.
    /// </summary>
    public static void NextBuildPhase()
    {
        // Levels
        // 1 - creating cities 
        if (activeBuildPhase == 0)
        {
            buildPhases[activeBuildPhase].SetActive(false);
            activeBuildPhase++;
            buildPhases[activeBuildPhase].SetActive(true);

            // Creates road map with road paths
            GameObject.Find("WorldGenerator").GetComponent<WorldGenerator>().FillRoadMap();
        }
        // 2 - creating environment
        else if (activeBuildPhase == 1)
        {
            // sets hand
            UseHand(true);
            // The hand is selected with mapDiff set before this check, so that happens even when
            // the phase does not change.
            if (fullPathMap.Count > 0)
            {
                // switches level
                buildPhases[activeBuildPhase].SetActive(false);
                activeBuildPhase++;
                buildPhases[activeBuildPhase].SetActive(true);
            }
            else
            {
                var infoTextObject = GameObject.Find("Canvas").transform.GetChild(4).gameObject;
                infoTextObject.SetActive(true);
                // Playing from normalized time 0 restarts the fade each time the advance is
                // refused.
                infoTextObject.GetComponent<Animator>().Play("Base Layer.textFadeOut", -1, 0f);
            }
        }
        // 3 - spawning cars
        else if (activeBuildPhase == 2)
        {
            buildPhases[activeBuildPhase].SetActive(false);
            activeBuildPhase++;
            buildPhases[activeBuildPhase].SetActive(true);
            // sets hand
            UseHand(true);
        }
        // 4 - simulation
        else if (activeBuildPhase >= 3)
        {
            Application.Quit();
        }
    }

    public static int ReturnActiveBuildPhase()
    {
        return activeBuildPhase;
    }

    // Returns all connectors from child postion
    public static GameObject ReturnConnectors(int xPosition, int zPosition)
    {
        // Takes the tile at objMap[x, z], that tile's last child, and that child's first child;
        // each Transform under the returned object is one connector.
        return ReturnObjMap()[xPosition, zPosition].transform.GetChild(ReturnObjMap()[xPosition, zPosition].transform.childCount - 1).GetChild(0).gameObject;
    }

    // Returns all Bounds of adjacent tiles
    public static List<Bounds> ReturnAllAdjacentConnectors(int indexX, int indexZ)
    {
        // Collects connector collider bounds from the right, left, up and down neighbours, in that
        // order, mapping each neighbour through pathMap's stored positions into objMap. The upper
        // limit is a fixed 10 on both axes; at (0, 9), for example, only right (1, 9) and down (0,
        // 8) are read.
        List<Bounds> allBounds = new List<Bounds>();

        // Right
        if (indexX + 1 < 10)
            foreach (Transform connector in ReturnConnectors(ReturnPathMap()[indexX + 1, indexZ].xPosition, ReturnPathMap()[indexX + 1, indexZ].zPosition).transform)
            {
                allBounds.Add(connector.gameObject.GetComponent<BoxCollider>().bounds);
            }

        // Left
        if (indexX - 1 >= 0)
            foreach (Transform connector in ReturnConnectors(ReturnPathMap()[indexX - 1, indexZ].xPosition, ReturnPathMap()[indexX - 1, indexZ].zPosition).transform)
            {
                allBounds.Add(connector.gameObject.GetComponent<BoxCollider>().bounds);
            }

        // Up
        if (indexZ + 1 < 10)
            foreach (Transform connector in ReturnConnectors(ReturnPathMap()[indexX, indexZ + 1].xPosition, ReturnPathMap()[indexX, indexZ + 1].zPosition).transform)
            {
                allBounds.Add(connector.gameObject.GetComponent<BoxCollider>().bounds);
            }
        // Down
        if (indexZ - 1 >= 0)
            foreach (Transform connector in ReturnConnectors(ReturnPathMap()[indexX, indexZ - 1].xPosition, ReturnPathMap()[indexX, indexZ - 1].zPosition).transform)
            {
                allBounds.Add(connector.gameObject.GetComponent<BoxCollider>().bounds);
            }
        return allBounds;
    }

    /// <summary>
    /// Toggles the mini camera panel, Canvas child 2. Opening needs at least one car: it starts at
    /// car 0, switches on that car's camera (child 4 of its first child) and renders it into
    /// miniCameraTexture. With no cars the panel stays hidden.
    /// </summary>
    public static void CarCameraOnOff(RenderTexture miniCameraTexture)
    {
        var carCameraUI = GameObject.Find("Canvas").transform.GetChild(2).gameObject;
        if (!carCameraUI.activeInHierarchy)
        {
            if (cars.Count >= 1)
            {
                carCameraUI.SetActive(true);
                carIndex = 0;
                var carCam = cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject;
                carCam.SetActive(true);
                cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = miniCameraTexture;
            }
            else
            {
                carCameraUI.SetActive(false);
            }
        }
        else
        {
            // The viewed car's camera is unhooked and turned off too, as NextCamera does.
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = null;
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(false);
            carCameraUI.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing with fewer than two cars. Otherwise the current camera is detached and switched
    /// off, carIndex moves forward with wrap-around, and the new car's camera is switched on and
    /// aimed at the texture; with 3 cars, carIndex 2 goes to 0.
    /// </summary>
    public static void NextCamera(RenderTexture miniCameraTexture)
    {
        if (cars.Count > 1)
        {
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = null;
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(false);
            if (carIndex + 1 >= cars.Count)
            {
                carIndex = 0;
            }
            else
            {
                carIndex++;
            }
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(true);
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = miniCameraTexture;
        }
    }

    /// <summary>
    /// Steps backward the same way; with 4 cars, carIndex 0 goes to 3.
    /// </summary>
    public static void BackCamera(RenderTexture miniCameraTexture)
    {
        if (cars.Count > 1)
        {
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = null;
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(false);
            if (carIndex - 1 < 0)
            {
                carIndex = cars.Count - 1;
            }
            else
            {
                carIndex--;
            }
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(true);
            cars[carIndex].transform.GetChild(0).GetChild(4).GetComponent<Camera>().targetTexture = miniCameraTexture;
        }
    }

    // Sets the adjacent plane
    public static void SetAdjacentPlane(int positionX, int positionZ, bool set)
    {
        // Writes the canUse flag of the isBuilded component on the tile at [x, z]; the indices
        // must lie inside objMap.
        objMap[positionX, positionZ].GetComponent<isBuilded>().canUse = set;
    }

    // Returns if plane can be used
    public static bool CheckAdjacentPlane(int positionX, int positionZ)
    {
        if (objMap[positionX, positionZ].GetComponent<isBuilded>().canUse)
            return true;

        return false;
    }

    // Changes sprite of environment tool button
    public void SwitchEnvironmentUp()
    {
        // Wraps at EnvironmentManager.ReturnSizeOfArray(); with a size of 3 the index runs 0, 1,
        // 2, 0, and the button sprite is then updated to match.
        if (environmentIndex + 1 >= EnvironmentManager.ReturnSizeOfArray())
        {
            environmentIndex = 0;
        }
        else
        {
            environmentIndex++;
        }
        environmentButtonImage.GetComponent<Image>().sprite = EnvironmentManager.ReturnEnvironmentSprite(environmentIndex);
    }

    // Returns index of environment
    public static int ReturnEnvironmentIndex()
    {
        return environmentIndex;
    }

    // Returns side
    // 0 - United -> top
    // 1 - United -> bottom
    // 2 - United -> left
    // 3 - United -> right
    static public int ReturnSide(Vector3 start, Vector3 side)
    {
        // z is compared before x, so a point that differs on both axes counts as top or bottom:
        // start (0, 0, 0) and side (1, 0, 1) give 0. Equal x and z log an error and return -1; y
        // is ignored.
        if (side.z > start.z)
        {
            return 0;
        }
        else if (side.z < start.z)
        {
            return 1;
        }
        else if (side.x < start.x)
        {
            return 2;
        }
        else if (side.x > start.x)
        {
            return 3;
        }
        else
        {
            Debug.Log("ReturnSide error");
            return -1;
        }
    }

    // Sets active state of all children
    public static void SetActiveAllChildren(Transform transform, bool value)
    {
        // Depth first over the whole subtree; the Transform passed in is left as it is.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(value);
            SetActiveAllChildren(child, value);
        }
    }

    /// <summary>
    /// Divides the size by 1.25 while it is at least 1, so 1.0 becomes 0.8 and later calls stop
    /// there. Setting mapDiff also stops MouseFunctions from snapping the size back into its
    /// 1-to-base range.
    /// </summary>
    public static void MapDiffPlus()
    {
        if (Camera.main.orthographicSize >= 1.0f)
        {
            Camera.main.orthographicSize /= 1.25f;
        }
        mapDiff = true;
    }
    /// <summary>
    /// Multiplies by 1.25 while below 50, so 40 becomes 50, and 48 becomes 60, past the limit.
    /// </summary>
    public static void MapDiffMinus()
    {
        if (Camera.main.orthographicSize < 50.0f)
        {
            Camera.main.orthographicSize *= 1.25f;
        }
        mapDiff = true;
    }

    /// <summary>
    /// Spawns one car per stored road path through RoadManager.SpawnCar.
    /// </summary>
    public void SpawnAllCars()
    {
        for (var index = 0; index < fullPathMap.Count; ++index)
        {
            RoadManager.SpawnCar(fullPathMap[index]);
        }
    }

    public void SpawnRandomCar()
    {
        RoadManager.SpawnCar(ReturnRandomPath());
    }
}
