/*
 * Holds four lists of car objects, one per roundabout quadrant keyed 00, 01, 10 and 11.
 * RoundaboutPartCheck children fill and empty them through the Add and Remove pairs. Add does not
 * check for duplicates, and Remove takes out one occurrence. The Return methods hand out the live
 * lists, so later Add and Remove calls show up in a list a caller already holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoundaboutScript : MonoBehaviour
{
    private List<GameObject> RoadCheck00 = new List<GameObject>();
    private List<GameObject> RoadCheck01 = new List<GameObject>();
    private List<GameObject> RoadCheck10 = new List<GameObject>();
    private List<GameObject> RoadCheck11 = new List<GameObject>();

    public void Add00(GameObject newCar)
    {
        RoadCheck00.Add(newCar);
    }

    public void Add01(GameObject newCar)
    {
        RoadCheck01.Add(newCar);
    }

    public void Add10(GameObject newCar)
    {
        RoadCheck10.Add(newCar);
    }

    public void Add11(GameObject newCar)
    {
        RoadCheck11.Add(newCar);
    }

    public void Remove00(GameObject oldCar)
    {
        RoadCheck00.Remove(oldCar);
    }

    public void Remove01(GameObject oldCar)
    {
        RoadCheck01.Remove(oldCar);
    }

    public void Remove10(GameObject oldCar)
    {
        RoadCheck10.Remove(oldCar);
    }

    public void Remove11(GameObject oldCar)
    {
        RoadCheck11.Remove(oldCar);
    }

    public List<GameObject> Return00()
    {
        return this.RoadCheck00;
    }

    public List<GameObject> Return01()
    {
        return this.RoadCheck01;
    }

    public List<GameObject> Return10()
    {
        return this.RoadCheck10;
    }

    public List<GameObject> Return11()
    {
        return this.RoadCheck11;
    }
}
