/*
 * Builds a mapWidth by mapLength grid of tiles, each paired with a PathNode, and places end
 * markers just outside every edge tile. Awake lays out the grid and hands both maps to Globals.
 * FillRoadMap runs later, once tiles carry road children. It paves empty tiles and blocks paved
 * cells for the path search. It keeps only the end markers a connector touches, finds routes
 * between every pair of kept exits, and paves unused tiles that link to at most one neighbour.
 * pathsMap and gameObjectMap share indices, so [x, z] in one always matches the same cell in the
 * other.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorldGenerator : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Indexed [x, z] like gameObjectMap; its isWalkable flags are set in FillRoadMap and its
    /// isUsed flags in CheckFullPaths.
    /// </summary>
    private PathNode[,] pathsMap;
    private GameObject[,] gameObjectMap;
    /// <summary>
    /// Holds one route per ordered pair of distinct kept exits, so both A to B and B to A are
    /// stored when they are found.
    /// </summary>
    private List<List<PathNode>> fullPathMap;
    /// <summary>
    /// Holds the edge tiles that carry end markers, each listed once even at corners, until
    /// CheckFullPaths replaces it with the tiles whose marker touched a connector.
    /// </summary>
    private List<PathNode> endNodes;

    /// <summary>
    /// Static, so every WorldGenerator shares it and the last one to run Awake sets it.
    /// </summary>
    public static Vector2 mapPixelSize;
    public static Vector2 mapTileSize;

    #endregion Variables

    #region Serialize Fields

    [SerializeField]
    private GameObject mapTilePrefab;
    [SerializeField]
    private GameObject endPrefab;

    [SerializeField]
    private int mapWidth;
    [SerializeField]
    private int mapLength;

    #endregion Serialized Fields

    #region Actions World Generation

    private void Awake()
    {
        // World size is the tile count times the prefab's mesh extent: 10 tiles wide with a 4-unit
        // mesh gives 40. The bounds' z axis maps to the grid's length.
        mapPixelSize = new Vector2(mapWidth * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, mapLength * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z);
        mapTileSize = new Vector2(mapWidth, mapLength);

        CreateFlatTileMap();

        Globals.PlaneBounds = mapTilePrefab.GetComponent<MeshRenderer>().bounds.size;

        // Globals gets the maps only after CreateFlatTileMap has filled them, so this order must
        // stay.
        Globals.CopyPathMap(pathsMap);
        Globals.CopyObjMap(gameObjectMap);
    }

    private void CreateFlatTileMap()
    {

        // Destroy is deferred to the end of the frame, so the old children still exist while the
        // new grid is built.
        if (this.transform.childCount > 0)
        {
            foreach (Transform child in this.transform)
            {
                Destroy(child.gameObject);
            }
        }

        pathsMap = new PathNode[mapWidth, mapLength];
        gameObjectMap = new GameObject[mapWidth, mapLength];

        endNodes = new List<PathNode>();

        for (int x = 0; x < mapWidth; x++)
        {
            for (int z = 0; z < mapLength; z++)
            {
                pathsMap[x, z] = new PathNode(x, z);
                gameObjectMap[x, z] = pathsMap[x, z].CreateNode(mapTilePrefab, this.transform);

                // Edge tiles get a marker one tile beyond the grid at height 1, parented to the
                // tile. The x tests use else-if, so with mapWidth 1 only the left marker appears.
                if (x == 0)
                {
                    GameObject endMarker = Instantiate(endPrefab, new Vector3((x - 1) * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, 1, z * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity, gameObjectMap[x, z].transform);
                    endMarker.name = "Endl " + x + " " + z;
                    endMarker.transform.localScale *= 4;

                    if (!endNodes.Contains(pathsMap[x, z]))
                    {
                        endNodes.Add(pathsMap[x, z]);
                    }
                }
                else if (x == mapWidth - 1)
                {
                    GameObject endMarker = Instantiate(endPrefab, new Vector3((x + 1) * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, 1, z * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity, gameObjectMap[x, z].transform);
                    endMarker.name = "Endr " + x + " " + z;
                    endMarker.transform.localScale *= 4;

                    if (!endNodes.Contains(pathsMap[x, z]))
                    {
                        endNodes.Add(pathsMap[x, z]);
                    }
                }

                // These tests are separate from the x tests, so a corner tile such as (0, 0) gets
                // both a side and a bottom marker, while the Contains checks keep it listed once.
                if (z == 0)
                {
                    GameObject endMarker = Instantiate(endPrefab, new Vector3(x * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, 1, (z - 1) * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity, gameObjectMap[x, z].transform);
                    endMarker.name = "Endd " + x + " " + z;
                    endMarker.transform.localScale *= 4;

                    if (!endNodes.Contains(pathsMap[x, z]))
                    {
                        endNodes.Add(pathsMap[x, z]);
                    }
                }
                else if (z == mapLength - 1)
                {
                    GameObject endMarker = Instantiate(endPrefab, new Vector3(x * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, 1, (z + 1) * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity, gameObjectMap[x, z].transform);
                    endMarker.name = "Endu " + x + " " + z;
                    endMarker.transform.localScale *= 4;

                    if (!endNodes.Contains(pathsMap[x, z]))
                    {
                        endNodes.Add(pathsMap[x, z]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Must run after FillRoadMap has set isWalkable, because pathsMap is passed to the A* search
    /// below.
    /// </summary>
    private void CheckFullPaths()
    {
        fullPathMap = new List<List<PathNode>>();
        List<PathNode> nodesToKeep = new List<PathNode>();
        for (int i = 0; i < endNodes.Count; i++)
        {
            // An exit counts as used when any connector Globals returns for that tile overlaps the
            // tile's End marker collider. The tile is then kept.
            foreach (Transform child in Globals.ReturnConnectors(endNodes[i].xPosition, endNodes[i].zPosition).transform)
            {
                foreach (Transform child2 in gameObjectMap[endNodes[i].xPosition, endNodes[i].zPosition].transform)
                {
                    if (child2.CompareTag("End"))
                    {
                        if (child.GetComponent<BoxCollider>().bounds.Intersects(child2.GetComponent<BoxCollider>().bounds))
                        {
                            child2.GetComponent<EndPoint>().isUsed = true;
                            // A corner tile can touch two markers; it is kept once, so each pair
                            // of exits gets one route.
                            if (!nodesToKeep.Contains(endNodes[i]))
                                nodesToKeep.Add(endNodes[i]);
                        }
                    }
                }
            }
        }

        // Any marker left with isUsed false is destroyed here.
        for (int i = 0; i < endNodes.Count; i++)
        {
            foreach (Transform child in gameObjectMap[endNodes[i].xPosition, endNodes[i].zPosition].transform)
            {
                if (child.CompareTag("End") && !child.GetComponent<EndPoint>().isUsed)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        endNodes.Clear();
        endNodes = nodesToKeep;

        // Every ordered pair of kept exits at different positions is searched, so 4 exits cost 12
        // searches. Null results are skipped.
        for (int i = 0; i < endNodes.Count; i++)
        {
            for (int j = 0; j < endNodes.Count; j++)
            {
                if ((endNodes[i].xPosition != endNodes[j].xPosition) || (endNodes[i].zPosition != endNodes[j].zPosition))
                {
                    List<PathNode> path = AStarAlgorithm.FindPath(pathsMap, endNodes[i].xPosition, endNodes[i].zPosition, endNodes[j].xPosition, endNodes[j].zPosition);
                    if (path != null)
                    {
                        fullPathMap.Add(path);
                    }
                }
            }
        }

        // Marking each node on a found route keeps that tile from being paved in FillRoadMap.
        foreach (List<PathNode> list in fullPathMap)
        {
            foreach (PathNode node in list)
            {
                node.isUsed = true;
            }
        }

    }

    #endregion Actions World Generation

    #region Actions funcs

    /// <summary>
    /// The order of steps matters: empty tiles are paved, paved cells are blocked, routes are found
    /// and dead ends are paved. Connectors are destroyed last because every bounds test before that
    /// needs them.
    /// </summary>
    public void FillRoadMap()
    {
        foreach (Transform child in this.transform)
        {
            int contentCount = 0;
            foreach (Transform child2 in child)
            {
                // End markers are not counted, so a tile that holds only markers is treated as
                // empty.
                if (!child2.transform.CompareTag("End"))
                {
                    contentCount++;
                }
            }

            if (contentCount == 0)
            {
                RoadManager.SpawnPavement(child.transform.position.x, child.transform.position.z, child.transform);
            }
        }

        for (int i = 0; i < mapWidth; i++)
        {
            for (int j = 0; j < mapLength; j++)
            {
                // Relies on newly spawned pavement being the tile's last child.
                if (gameObjectMap[i, j].transform.GetChild(gameObjectMap[i, j].transform.childCount - 1).CompareTag("Pavement"))
                {
                    pathsMap[i, j].isWalkable = false;
                }
            }
        }

        CheckFullPaths();

        for (int i = 0; i < pathsMap.GetLength(0); i++)
        {
            for (int j = 0; j < pathsMap.GetLength(1); j++)
            {
                // Only tiles that lie on no route can be paved.
                if (!pathsMap[i, j].isUsed)
                {
                    int counter = 0;
                    foreach (Transform child2 in gameObjectMap[i, j].transform)
                    {
                        // Gets the connector bounds of neighbouring tiles; the same list is
                        // fetched again for each child.
                        List<Bounds> adjacentConnectors = Globals.ReturnAllAdjacentConnectors(i, j);

                        if (adjacentConnectors.Count > 0)
                        {
                            // Counts every overlap between this tile's connector colliders and a
                            // neighbour's connector, so a straight road linked at both ends scores
                            // 2 and stays.
                            foreach (Transform child3 in child2.GetChild(0).transform)
                            {
                                foreach (Bounds bound in adjacentConnectors)
                                {
                                    if (child3.GetComponent<BoxCollider>().bounds.Intersects(bound))
                                    {
                                        counter++;
                                    }
                                }
                            }
                        }
                    }

                    // A count of zero or one marks an isolated or dead-end tile, so its contents
                    // are replaced with pavement.
                    if (counter <= 1)
                    {
                        foreach (Transform child in gameObjectMap[i, j].transform)
                        {
                            Destroy(child.gameObject);
                        }

                        RoadManager.SpawnPavement(gameObjectMap[i, j].transform.position.x, gameObjectMap[i, j].transform.position.z, gameObjectMap[i, j].transform);
                    }
                }
            }
        }

        Globals.CopyFullPathMap(fullPathMap);

        foreach (GameObject child in GameObject.FindGameObjectsWithTag("Connector"))
        {
            Destroy(child);
        }
    }

    /// <summary>
    /// Removes pavement only when it is a tile's first child; a tile with no children makes
    /// GetChild throw.
    /// </summary>
    public void DeleteRoadMap()
    {
        foreach (Transform child in this.transform)
        {
            if (child.transform.GetChild(0).CompareTag("Pavement"))
            {
                Destroy(child.transform.GetChild(0).gameObject);
            }
        }
    }


    #endregion Actions funcs
}
