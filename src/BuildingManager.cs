/*
 * Keeps the building prefabs in a static list so other scripts can spawn or rotate buildings by
 * index without holding a reference; Awake must run before either static method is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    [SerializeField]
    private GameObject building1x1Prefab;
    [SerializeField]
    private GameObject building2x2Prefab;
    private static List<GameObject> buildingArray;
    private void Awake()
    {
        buildingArray = new List<GameObject>();

        buildingArray.Add(building1x1Prefab);
        buildingArray.Add(building2x2Prefab);

        DontDestroyOnLoad(this);
    }
    public static void SpawnBuild(int buildingNumber, float positionX, float positionZ, Transform parentTransform)
    {
        // The index follows the order in Awake: 0 is the 1x1 prefab and 1 the 2x2; the clone sits
        // at the fixed height 1.3 under the given parent.
        GameObject buildingClone = Instantiate(buildingArray[buildingNumber], new Vector3(positionX, 1.3f, positionZ), Quaternion.identity);

        buildingClone.transform.parent = parentTransform;
    }
    public static void RotateBuildingAround(Transform building, float direction)
    {
        foreach (Transform child in building)
        {
            // Only children tagged Building turn, each a quarter turn about the parent's position;
            // the sign of direction flips the axis and so the turning way.
            if (child.CompareTag("Building"))
            {
                child.RotateAround(building.position, new Vector3(0f, direction, 0f), 90f);
            }
        }

    }
}
