/*
 * Finds a route across a grid of PathNode cells with A*, where two side-by-side cells count as
 * linked only if some connector colliders of their cell objects intersect. FindPath resets every
 * node's costs and back-link, then repeatedly expands the open node with the lowest fCost and
 * records cheaper routes in cameFromNode. When the end node is picked, CalculatePath rebuilds the
 * route by following those links back to the start. The open and closed lists are static fields
 * rebuilt on each call, and the search results stay written into the map's nodes. Null comes back
 * when start and end are the same node or no route exists.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AStarAlgorithm
{
    /// <summary>
    /// The cost of a straight step and of a diagonal step, roughly ten times 1 and sqrt(2) so costs
    /// stay integers.
    /// </summary>
    private const int MoveStraightCost = 10;
    private const int MoveDiagonalCost = 14;
    /// <summary>
    /// Nodes reached but not yet expanded; reassigned at the start of every FindPath call.
    /// </summary>
    private static List<PathNode> openList;
    /// <summary>
    /// Expanded nodes plus unwalkable neighbours; a node in here is skipped whenever it shows up
    /// again as a neighbour.
    /// </summary>
    private static List<PathNode> closedList;
    /// <summary>
    /// Both coordinate pairs must lie inside the map; every node's gCost, hCost, fCost and
    /// cameFromNode is overwritten during the search.
    /// </summary>
    public static List<PathNode> FindPath(PathNode[,] map, int startX, int startY, int endX, int endY)
    {
        PathNode startNode = map[startX, startY];
        PathNode endNode = map[endX, endY];

        // Compares node references, so asking for a path from a cell to itself skips the search
        // and falls through to the null return.
        if (map[startX, startY] != map[endX, endY])
        {
            openList = new List<PathNode> { startNode };
            closedList = new List<PathNode>();

            // gCost of int.MaxValue marks a node as unreached, so any real tentative cost beats
            // it; clearing cameFromNode stops links from an earlier search leaking into this path.
            for (int x = 0; x < map.GetLength(0); x++)
            {
                for (int z = 0; z < map.GetLength(1); z++)
                {
                    map[x, z].gCost = int.MaxValue;
                    map[x, z].CalculateFCost();
                    map[x, z].cameFromNode = null;
                }
            }

            startNode.gCost = 0;
            // Example: start (0,0) and end (3,1) give xDist 3 and zDist 1, so 14*1 + 10*2 = 34.
            startNode.hCost = CalculatePathCost(startNode, endNode);
            startNode.CalculateFCost();

            while (openList.Count > 0)
            {
                PathNode currentNode = GetLowestFCostNode(openList);
                // The end is accepted only when it is taken from the open list as the cheapest
                // node, not when it is first seen as a neighbour.
                if (currentNode == endNode)
                {
                    return CalculatePath(endNode);
                }

                openList.Remove(currentNode);
                closedList.Add(currentNode);

                foreach (PathNode neighbourNode in GetNeighbourList(map, currentNode))
                {
                    if (closedList.Contains(neighbourNode))
                    {
                        continue;
                    }
                    // Blocked cells go straight to the closed list so later expansions drop them
                    // at the first check.
                    if (!neighbourNode.isWalkable)
                    {
                        closedList.Add(neighbourNode);
                        continue;
                    }
                    // Neighbours differ by one on a single axis, so this step always costs 10.
                    int tenativeGCost = currentNode.gCost + CalculatePathCost(currentNode, neighbourNode);

                    // Only a strictly cheaper route replaces the back-link; on equal cost the
                    // route found first is kept.
                    if (tenativeGCost < neighbourNode.gCost)
                    {
                        neighbourNode.cameFromNode = currentNode;
                        neighbourNode.gCost = tenativeGCost;
                        neighbourNode.hCost = CalculatePathCost(neighbourNode, endNode);
                        neighbourNode.CalculateFCost();

                        // The Contains check keeps at most one entry per node in the open list.
                        if(!openList.Contains(neighbourNode)){
                            openList.Add(neighbourNode);
                        }
                    }
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Only the four orthogonal neighbours are tested, so the diagonal cost only ever appears in the
    /// heuristic.
    /// </summary>
    private static List<PathNode> GetNeighbourList(PathNode[,] map, PathNode Node)
    {
        List<PathNode> neighboursList = new List<PathNode>();
        // Each bounds check runs before ReturnConnectors is called for the neighbour's
        // coordinates.
        if (Node.xPosition - 1 >= 0)
        {
            //Left
            foreach (Transform child1 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition).transform)
            {
                foreach (Transform child2 in Globals.ReturnConnectors(Node.xPosition - 1, Node.zPosition).transform)
                {
                    if (child1.GetComponent<BoxCollider>().bounds.Intersects(child2.GetComponent<BoxCollider>().bounds))
                    {
                        // The neighbour is added once for each intersecting pair of connectors, so
                        // it can appear several times; on the repeat FindPath finds no lower cost
                        // and changes nothing. Every connector child must carry a BoxCollider.
                        neighboursList.Add(map[Node.xPosition - 1, Node.zPosition]);
                    }
                }
            }
        }
        if (Node.xPosition + 1 < map.GetLength(0))
        {
            //Right
            foreach (Transform child1 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition).transform)
            {
                foreach (Transform child2 in Globals.ReturnConnectors(Node.xPosition + 1, Node.zPosition).transform)
                {
                    if (child1.GetComponent<BoxCollider>().bounds.Intersects(child2.GetComponent<BoxCollider>().bounds))
                    {
                        neighboursList.Add(map[Node.xPosition + 1, Node.zPosition]);
                    }
                }
            }
        }
        if (Node.zPosition - 1 >= 0)
        {
            //Down
            foreach (Transform child1 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition).transform)
            {
                foreach (Transform child2 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition - 1).transform)
                {
                    if (child1.GetComponent<BoxCollider>().bounds.Intersects(child2.GetComponent<BoxCollider>().bounds))
                    {
                        neighboursList.Add(map[Node.xPosition, Node.zPosition - 1]);
                    }
                }
            }
        }
        if (Node.zPosition + 1 < map.GetLength(1))
        {
            //Up
            foreach (Transform child1 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition).transform)
            {
                foreach (Transform child2 in Globals.ReturnConnectors(Node.xPosition, Node.zPosition + 1).transform)
                {
                    if (child1.GetComponent<BoxCollider>().bounds.Intersects(child2.GetComponent<BoxCollider>().bounds))
                    {
                        neighboursList.Add(map[Node.xPosition, Node.zPosition + 1]);
                    }
                }
            }
        }

        return neighboursList;
    }
    /// <summary>
    /// Octile distance: one diagonal step per unit of the shorter axis, straight steps for the
    /// remainder. Example: dx 4, dz 1 gives 14*1 + 10*3 = 44.
    /// </summary>
    private static int CalculatePathCost(PathNode Node1, PathNode Node2)
    {
        int xDist = Mathf.Abs(Node1.xPosition - Node2.xPosition);
        int zDist = Mathf.Abs(Node1.zPosition - Node2.zPosition);
        int remainingDist = Mathf.Abs(xDist - zDist);

        return MoveDiagonalCost * Mathf.Min(xDist, zDist) + MoveStraightCost * remainingDist;
    }
    /// <summary>
    /// Linear scan over the list; on a tie the earlier entry wins. The list must not be empty,
    /// which FindPath guarantees by checking Count first.
    /// </summary>
    private static PathNode GetLowestFCostNode(List<PathNode> pathNodeList)
    {
        PathNode tenativeNode = pathNodeList[0];
        for (int i = 1; i < pathNodeList.Count; i++)
        {
            if (pathNodeList[i].fCost < tenativeNode.fCost)
            {
                tenativeNode = pathNodeList[i];
            }
        }
        return tenativeNode;
    }
    /// <summary>
    /// Walks cameFromNode back to the start, whose link stays null after the reset, then reverses
    /// so path[0] is the start and the last entry is the end.
    /// </summary>
    private static List<PathNode> CalculatePath(PathNode Node)
    {
        List<PathNode> path = new List<PathNode>();
        path.Add(Node);

        PathNode currentNode = Node;
        while (currentNode.cameFromNode != null)
        {
            path.Add(currentNode.cameFromNode);
            currentNode = currentNode.cameFromNode;
        }

        path.Reverse();
        return path;
    }
}
