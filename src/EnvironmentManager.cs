/*
 * Keeps the environment prop prefabs and their UI sprites in two static lists filled in Awake in
 * the same order, so one index picks both a prop and its picture. Static methods spawn a prop by
 * index, rotate a placed prop, return a sprite and report how many props exist. Awake must run
 * before any static call, and DontDestroyOnLoad keeps this object across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
    //GameObject 
    [SerializeField]
    private GameObject benchPrefab;
    [SerializeField]
    private GameObject chairPrefab;
    [SerializeField]
    private GameObject hydrantPrefab;
    [SerializeField]
    private GameObject pole1Prefab;
    [SerializeField]
    private GameObject pole2Prefab;
    [SerializeField]
    private GameObject pole3Prefab;
    [SerializeField]
    private GameObject poleTrafficPrefab;
    [SerializeField]
    private GameObject sewer1Prefab;
    [SerializeField]
    private GameObject sewer2Prefab;
    [SerializeField]
    private GameObject tablePrefab;
    [SerializeField]
    private GameObject trafficConePrefab;
    [SerializeField]
    private GameObject trafficLightPrefab;
    [SerializeField]
    private GameObject trashCanPrefab;
    [SerializeField]
    private GameObject treePrefab;
    /// <summary>
    /// Fourteen prefabs, index 0 the bench through 13 the tree.
    /// </summary>
    private static List<GameObject> environmentArray;
    //Image
    [SerializeField]
    private Sprite benchPrefabTexture;
    [SerializeField]
    private Sprite chairPrefabTexture;
    [SerializeField]
    private Sprite hydrantPrefabTexture;
    [SerializeField]
    private Sprite pole1PrefabTexture;
    [SerializeField]
    private Sprite pole2PrefabTexture;
    [SerializeField]
    private Sprite pole3PrefabTexture;
    [SerializeField]
    private Sprite poleTrafficPrefabTexture;
    [SerializeField]
    private Sprite sewer1PrefabTexture;
    [SerializeField]
    private Sprite sewer2PrefabTexture;
    [SerializeField]
    private Sprite tablePrefabTexture;
    [SerializeField]
    private Sprite trafficConePrefabTexture;
    [SerializeField]
    private Sprite trafficLightPrefabTexture;
    [SerializeField]
    private Sprite trashCanPrefabTexture;
    [SerializeField]
    private Sprite treePrefabTexture;
    /// <summary>
    /// Parallel to environmentArray: entry i is the picture for prefab i.
    /// </summary>
    private static List<Sprite> environmentArrayImage;
    private void Awake()
    {
        // The order here defines the indices; reordering it without the sprite block below breaks
        // the pairing.
        environmentArray = new List<GameObject>();
        environmentArray.Add(benchPrefab);
        environmentArray.Add(chairPrefab);
        environmentArray.Add(hydrantPrefab);
        environmentArray.Add(pole1Prefab);
        environmentArray.Add(pole2Prefab);
        environmentArray.Add(pole3Prefab);
        environmentArray.Add(poleTrafficPrefab);
        environmentArray.Add(sewer1Prefab);
        environmentArray.Add(sewer2Prefab);
        environmentArray.Add(tablePrefab);
        environmentArray.Add(trafficConePrefab);
        environmentArray.Add(trafficLightPrefab);
        environmentArray.Add(trashCanPrefab);
        environmentArray.Add(treePrefab);

        // Same order as the prefab list above.
        environmentArrayImage = new List<Sprite>();
        environmentArrayImage.Add(benchPrefabTexture);
        environmentArrayImage.Add(chairPrefabTexture);
        environmentArrayImage.Add(hydrantPrefabTexture);
        environmentArrayImage.Add(pole1PrefabTexture);
        environmentArrayImage.Add(pole2PrefabTexture);
        environmentArrayImage.Add(pole3PrefabTexture);
        environmentArrayImage.Add(poleTrafficPrefabTexture);
        environmentArrayImage.Add(sewer1PrefabTexture);
        environmentArrayImage.Add(sewer2PrefabTexture);
        environmentArrayImage.Add(tablePrefabTexture);
        environmentArrayImage.Add(trafficConePrefabTexture);
        environmentArrayImage.Add(trafficLightPrefabTexture);
        environmentArrayImage.Add(trashCanPrefabTexture);
        environmentArrayImage.Add(treePrefabTexture);

        DontDestroyOnLoad(this);
    }
    public static void SpawnEnvironment(int environmentNumber, float positionX, float positionZ, Transform parentTransform)
    {
        // Placed at the fixed height 1.4 with no rotation; an index outside 0 to 13 throws
        // ArgumentOutOfRangeException.
        GameObject environmentClone = Instantiate(environmentArray[environmentNumber], new Vector3(positionX, 1.4f, positionZ), Quaternion.identity);

        environmentClone.transform.parent = parentTransform;
    }
    public static void RotateEnvironmentAround(Transform enviroment, float direction)
    {
        // A quarter turn about the vertical axis through the prop's own position; the sign of
        // direction picks the way.
        enviroment.RotateAround(enviroment.position, new Vector3(0f, direction, 0f), 90f);

    }
    public static Sprite ReturnEnvironmentSprite(int EnvironmentNumber)
    {
        // Uses the same indices as SpawnEnvironment.
        return environmentArrayImage[EnvironmentNumber];
    }
    public static int ReturnSizeOfArray()
    {
        // Counts the prefabs; the sprite list holds the same number because Awake fills both with
        // fourteen entries.
        return environmentArray.Count;
    }
}
