/*
 * Holds one grid cell for pathfinding: its grid position, walk and use flags, g, h and f costs,
 * and the node it was reached from. It can also place a tile prefab at that cell.
 */
using UnityEngine;

public class PathNode
{
    public int xPosition;
    public int zPosition;

    public int gCost;
    public int hCost;
    public int fCost;

    public bool isWalkable;
    public bool isUsed;

    public PathNode cameFromNode;

    public PathNode(int xPosition, int zPosition)
    {
        this.xPosition = xPosition;
        this.zPosition = zPosition;
        this.isWalkable = true;
        this.isUsed = false;
    }

    // Creates node
    public GameObject CreateNode(GameObject mapTilePrefab, Transform parent)
    {
        // World position is the grid index times the prefab's renderer size at height 1: a
        // 2-unit-wide tile at x 3 lands at x 6.
        GameObject newNode = GameObject.Instantiate(mapTilePrefab, new Vector3(xPosition * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.x, 1, zPosition * mapTilePrefab.GetComponent<MeshRenderer>().bounds.size.z), Quaternion.identity, parent);
        newNode.name = "Tile " + xPosition.ToString() + " " + zPosition.ToString();
        return newNode;
    }

    // Calculate fCost
    public void CalculateFCost()
    {
        // fCost is valid only after gCost and hCost are set.
        fCost = gCost + hCost;
    }
}
