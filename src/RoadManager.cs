/*
 * Copies the road, pavement and car prefabs set in the inspector into static lists on Awake. This
 * lets the static spawn methods be called from anywhere without a reference to the manager.
 * SpawnRoad and SpawnPavement place prefabs as children of a grid cell. SpawnCar puts a car at the
 * first node of a path and links it to the end point of that path, and RotateRoadAround turns a
 * placed piece. Awake must run before any static call, since each of them reads the static lists.
 */
using System.Collections.Generic;
using UnityEngine;


public class RoadManager : MonoBehaviour
{
    /// <summary>
    /// Counter used only for car names; the post-increment makes the first car "Car 0".
    /// </summary>
    static int carNumber;
    static int carIndex;

    [SerializeField]
    private GameObject roadPrefabStraight;
    [SerializeField]
    private GameObject roadPrefabTurn;
    [SerializeField]
    private GameObject roadPrefabJunction;
    [SerializeField]
    private GameObject roadPrefabCrossing;
    [SerializeField]
    private GameObject roadPrefabRoundabout;
    [SerializeField]
    private GameObject roadPrefabPavement;
    [SerializeField]
    private GameObject roadPrefabJunction2;
    [SerializeField]
    private GameObject roadPrefabCrossing2;
    [SerializeField]
    private GameObject roadPrefabRoundabout2;
    [SerializeField]
    private GameObject carPrefab;

    static GameObject staticRoadPavement;

    static List<GameObject> roadsArray;
    static List<GameObject> carArray;

    void Awake()
    {
        // The list order fixes the roadNumber SpawnRoad takes: 0 straight, 1 turn, 2 junction, 3
        // junction2, 4 crossing, 5 crossing2, 6 roundabout, 7 roundabout2, so ReturnRoadSize gives
        // 8.
        roadsArray = new List<GameObject>();
        roadsArray.Add(roadPrefabStraight);
        roadsArray.Add(roadPrefabTurn);
        roadsArray.Add(roadPrefabJunction);
        roadsArray.Add(roadPrefabJunction2);
        roadsArray.Add(roadPrefabCrossing);
        roadsArray.Add(roadPrefabCrossing2);
        roadsArray.Add(roadPrefabRoundabout);
        roadsArray.Add(roadPrefabRoundabout2);
        staticRoadPavement = roadPrefabPavement;
        carArray = new List<GameObject>();
        carArray.Add(carPrefab);

        
        DontDestroyOnLoad(this);
    }


    public static void SpawnCar(List<PathNode> path)
    {
        // The path needs at least two nodes, as path[1] sets the facing, and node grid coordinates
        // are scaled by PlaneBounds; node (2, 3) with bounds (10, 10) spawns at (20, 1.5, 30).
        GameObject car = Instantiate(carArray[carIndex], new Vector3(path[0].xPosition * Globals.PlaneBounds.x, 1.5f, path[0].zPosition * Globals.PlaneBounds.z), Quaternion.identity);
        car.name = "Car " + carNumber++;
        car.GetComponent<CarController>().SetDestination(path);
        car.transform.LookAt(Globals.ReturnObjMap()[path[1].xPosition, path[1].zPosition].transform.position);
        car.transform.GetChild(0).transform.localPosition += new Vector3(1.75f, 0, 0);
        // The map object at the last path node must have an EndPoint on its first child, which is
        // handed the new car.
        Globals.ReturnObjMap()[path[path.Count - 1].xPosition, path[path.Count - 1].zPosition].transform.GetChild(0).GetComponent<EndPoint>().AddCarToEndPoint(car);
        car.transform.GetChild(0).GetChild(4).GetComponent<Camera>().gameObject.SetActive(false);

        Globals.AddCar(car);
        if (carIndex >= carArray.Count)
        {
            carIndex = 0;
        }
    }

    public static void SpawnRoad(int roadNumber, float positionX, float positionZ, Transform parentTransform)
    {
        // The cell's isBuilded component is marked unusable before the piece is placed.
        parentTransform.GetComponent<isBuilded>().canUse = false;

        if(roadNumber == 0)
        {
            // Only x is offset, by half the prefab's width, so a width of 10 at positionX 0 gives
            // x = 5 with z unchanged.
            GameObject straightRoad = Instantiate(roadsArray[roadNumber], new Vector3(positionX + roadsArray[roadNumber].GetComponent<MeshRenderer>().bounds.size.x / 2, 1.3f, positionZ), Quaternion.identity);
            straightRoad.transform.parent = parentTransform;
        }
        else
        {
            // Other pieces also shift z back by half their depth, so a 10 by 10 piece at (0, 0)
            // lands at (5, 1.3, -5).
            GameObject roadPiece = Instantiate(roadsArray[roadNumber], new Vector3(positionX + roadsArray[roadNumber].transform.GetComponent<MeshRenderer>().bounds.size.x / 2, 1.3f, positionZ - roadsArray[roadNumber].transform.GetComponent<MeshRenderer>().bounds.size.z / 2), Quaternion.identity);
            
            roadPiece.transform.parent = parentTransform;
        }
    }

    public static void SpawnPavement(float positionX, float positionZ, Transform parentTransform)
    {
        // Pavement is offset by a full width and depth rather than half, so a 4 by 4 slab at (0,
        // 0) sits at (4, 1.3, -4).
        GameObject pavement = Instantiate(staticRoadPavement, new Vector3(positionX + staticRoadPavement.GetComponent<MeshRenderer>().bounds.size.x, 1.3f, positionZ - staticRoadPavement.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity);
        pavement.transform.parent = parentTransform;
    }

    public static void RotateRoadAround(Transform road, float direction)
    {
        // Only children tagged Road turn, each by 90 degrees about the parent's position; a
        // negative direction flips the axis and so the turn.
        foreach (Transform child in road)
        {
            if (child.CompareTag("Road"))
                child.RotateAround(road.position, new Vector3(0, direction, 0), 90);
        }
    }

    public static int ReturnRoadSize()
    {
        return roadsArray.Count;
    }
}
