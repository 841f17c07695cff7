using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the scripts keep statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's own session with the commands a user types.
/// </summary>
public class Game
{
    readonly StringWriter output = new StringWriter();
    public readonly Session Session;

    public Game(params string[] commands)
    {
        Session = new Session(output);
        Do(commands);
    }

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    public string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Session.Execute(command);
        }
        return output.ToString().Substring(start);
    }

    public static string[] Repeat(string command, int times) => Enumerable.Repeat(command, times).ToArray();

    /// <summary>
    /// The game scene, zoomed out so the whole map is on the screen, with the road tool.
    /// </summary>
    public static Game OnMap(params string[] commands)
    {
        Game game = new Game("press play");
        game.Do(Repeat("press zoomOut", 11));
        game.Do("press road");
        game.Do(commands);
        return game;
    }

    /// <summary>
    /// Straight roads across row z, from the left edge to the right one.
    /// </summary>
    public static string[] Row(int z) => Enumerable.Range(0, 10).Select(x => "click " + x + " " + z).ToArray();

    /// <summary>
    /// A row of roads across z 5, then on to the phase given.
    /// </summary>
    public static Game InPhase(int phase, params string[] roads)
    {
        Game game = OnMap(Row(5));
        game.Do(roads);
        game.Do(Repeat("press next", phase));
        return game;
    }

    public static GameObject Tile(int x, int z) => Globals.ReturnObjMap()[x, z];

    /// <summary>
    /// The tile's last child: its road piece or pavement.
    /// </summary>
    public static Transform Piece(int x, int z) => Tile(x, z).transform.GetChild(Tile(x, z).transform.childCount - 1);

    public static List<string> Children(int x, int z, string tag) =>
        Tile(x, z).transform.Cast<Transform>().Where(c => c.CompareTag(tag)).Select(c => c.name.Replace("(Clone)", "")).ToList();

    /// <summary>
    /// The indices of the group's active children, as a wall group's entries or routes.
    /// </summary>
    public static int[] Active(Transform group) => Enumerable.Range(0, group.childCount).Where(i => group.GetChild(i).gameObject.activeSelf).ToArray();

    public static CarController Car(int index) => Globals.cars[index].GetComponent<CarController>();

    public static Transform Body(int index) => Globals.cars[index].transform.GetChild(0);
}
