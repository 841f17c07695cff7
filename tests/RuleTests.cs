using System.Linq;
using Unity.MLAgents.Sensors;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: sides, routes, camera wrap, resets, node advance, wall index and
/// the reward paths.
/// </summary>
public class RuleTests
{
    [Fact]
    public void ReturnSideNamesEachSideZBeforeX()
    {
        Vector3 centre = new Vector3(10, 4, 10);
        Assert.Equal(0, Globals.ReturnSide(centre, new Vector3(10, 4, 20)));
        Assert.Equal(1, Globals.ReturnSide(centre, new Vector3(10, 4, 0)));
        Assert.Equal(2, Globals.ReturnSide(centre, new Vector3(0, 4, 10)));
        Assert.Equal(3, Globals.ReturnSide(centre, new Vector3(20, 4, 10)));
        Assert.Equal(1, Globals.ReturnSide(centre, new Vector3(20, 4, 0)));
        Assert.Equal(-1, Globals.ReturnSide(centre, centre));
    }

    /// <summary>
    /// Left edge along z 5 to a turn on 4 5, then up to the top edge; in the car phase.
    /// </summary>
    static Game TurnMap()
    {
        Game game = Game.OnMap("click 0 5", "click 1 5", "click 2 5", "click 3 5", "click 4 5", "click 4 5");
        for (int z = 6; z < 10; z++)
        {
            game.Do("click 4 " + z, "scroll 4 " + z + " 1");
        }
        game.Do("press next", "press next", "press next");
        return game;
    }

    [Fact]
    public void RoutesFollowJoinedConnectorsOnly()
    {
        TurnMap();
        var routes = Globals.ReturnFullPathMap();
        Assert.Equal(2, routes.Count);
        Assert.Equal(new[] { (0, 5), (1, 5), (2, 5), (3, 5), (4, 5), (4, 6), (4, 7), (4, 8), (4, 9) }, routes[0].Select(n => (n.xPosition, n.zPosition)));
        Assert.Null(AStarAlgorithm.FindPath(Globals.ReturnPathMap(), 4, 9, 4, 9));

        // A crossing on a corner touches two end markers, yet its tile is one exit.
        Game.OnMap(Game.Repeat("click 0 0", 5)).Do("click 1 0", "click 2 0", "click 3 0", "click 4 0", "click 5 0", "click 6 0", "click 7 0", "click 8 0", "click 9 0", "press next");
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("End").Length);
        Assert.Equal(2, Globals.ReturnFullPathMap().Count);

        // One straight turned across the row leaves no route, and the phase stays.
        Game game = Game.OnMap(Game.Row(5));
        game.Do("scroll 1 5 1", "press next", "press next");
        Assert.Empty(Globals.ReturnFullPathMap());
        Assert.Equal(1, Globals.ReturnActiveBuildPhase());
    }

    [Fact]
    public void CarCameraStaysWithOneCar()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5", "press camera", "press cameraNext", "press cameraBack");
        Camera camera = Game.Body(0).GetChild(4).GetComponent<Camera>();
        Assert.Equal(game.Session.CarCameraTexture, camera.targetTexture);
        Assert.True(camera.gameObject.activeSelf);
    }

    static void Place(int car, float x, float z)
    {
        Game.Body(car).position = new Vector3(x, 1.5f, z);
    }

    [Fact]
    public void CarIsResetAtMinus250AndBelowMinus20()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5", "key UpArrow 150");
        CarController car = Game.Car(0);
        car.AddReward(-300);
        game.Do("wait 1");
        Assert.Equal(1, car.currentNode);
        Assert.Equal(0, Game.Body(0).position.x, 2);
        Assert.Equal(48.25f, Game.Body(0).position.z, 2);
        Assert.InRange(car.GetCumulativeReward(), -1, 25);

        // Reversing off the map's edge, it falls with nothing below it.
        game.Do("key DownArrow 150");
        Assert.InRange(Game.Body(0).position.y, -20, 0);
        game.Do("wait 100");
        Assert.Equal(1.5f, Game.Body(0).position.y, 2);
        Assert.Equal(0, Game.Body(0).position.x, 2);
        Assert.InRange(car.GetCumulativeReward(), -1, 25);
    }

    [Fact]
    public void NodeAdvancesNearItsTileCentreAndStopsAtTheLast()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5");
        CarController car = Game.Car(0);
        car.currentNode = 3;
        Place(0, 30, 48.5f);
        game.Do("wait 1");
        Assert.Equal(4, car.currentNode);
        car.currentNode = 9;
        Place(0, 90, 48.5f);
        Assert.Equal("", game.Do("wait 2"));
        Assert.Equal(9, car.currentNode);
    }

    [Fact]
    public void CarObservesItsTargetNodeBodyAndSpeed()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5", "key UpArrow 120");
        CarController car = Game.Car(0);
        VectorSensor sensor = new VectorSensor(6);
        car.CollectObservations(sensor);
        Vector3 body = Game.Body(0).position;
        Assert.Equal(new[] { car.path[car.currentNode].xPosition, 5, body.x, body.y, body.z, car.currentSpeed }, sensor.Observations);
    }

    /// <summary>
    /// A Crossing2 on 4 5 of the row, turned by quarter turns, with a car from the left edge
    /// released into it, going straight on or, with its exit moved to 4 4, turning right. A nudge
    /// turns the piece a little further, as float rotations read slightly off.
    /// </summary>
    static Game CrossingWithCar(int quarterTurns, bool turnRight = false, float nudge = 0)
    {
        Game game = Game.OnMap(Game.Row(5));
        game.Do(Game.Repeat("click 4 5", 5));
        game.Do(Game.Repeat("scroll 4 5 1", quarterTurns));
        Game.Piece(4, 5).RotateAround(Game.Tile(4, 5).transform.position, Vector3.up, nudge);
        game.Do("press next", "press next", "press next", "press car", "click 0 5");
        if (turnRight)
        {
            Game.Car(0).path[5] = new PathNode(4, 4);
        }
        Game.Car(0).currentNode = 4;
        Place(0, 37, 48.25f);
        game.Do("wait 2");
        return game;
    }

    [Fact]
    public void WallIndexFollowsThePieceRotationAndRouteFollowsTheExit()
    {
        // Entering heading +x is side 3; the turned pieces shift it as SmartRoad's switch says.
        int[] expected = { 3, 0, 2, 1 };
        for (int turns = 0; turns < 4; turns++)
        {
            // Route 0 straight on, route 1 a right turn: the exit lies beyond the body's +-10;
            // then straight on with the piece a thousandth of a degree short of its turn.
            for (int route = 0; route < 3; route++)
            {
                CrossingWithCar(turns, route == 1, route == 2 ? -0.001f : 0);
                Transform crossing = Game.Piece(4, 5);
                if (route < 2)
                {
                    Assert.Equal(turns * 90, crossing.rotation.eulerAngles.y);
                }
                Assert.Equal(Game.Car(0), crossing.GetComponent<SmartRoad>().currentCar);
                Transform walls = crossing.GetChild(crossing.childCount - 1);
                Assert.Equal(new[] { expected[turns] }, Game.Active(walls));
                Transform group = walls.GetChild(expected[turns]);
                Assert.Equal(new[] { route % 2 }, Game.Active(group));
            }
        }
    }

    static void Steps(Game game, CarController car, params float[] rewards)
    {
        foreach (float reward in rewards)
        {
            float before = car.GetCumulativeReward();
            game.Do("wait 1");
            Assert.Equal(reward, car.GetCumulativeReward() - before, 2);
        }
    }

    [Fact]
    public void ZonesWallsAndCarsChargeOnEntryThenEachStep()
    {
        Game game = CrossingWithCar(0);
        CarController car = Game.Car(0);
        // Against the wall closing the right-hand exit.
        Place(0, 40, 46.1f);
        Steps(game, car, -10, -1);
        // Wrong-way zone along the straight's edge, then pavement.
        Place(0, 22.6f, 53.5f);
        Steps(game, car, -15, -1);
        Place(0, 22.6f, 40);
        Steps(game, car, -25, -25);
        // Two cars spawned on one spot.
        game.Do("click 0 5", "click 0 5");
        Steps(game, Game.Car(1), -75, -5);
    }

    [Fact]
    public void WrongWayGroupChargesOncePerEntry()
    {
        Game game = TurnMap();
        game.Do("press car", "click 0 5");
        CarController car = Game.Car(0);
        Game.Body(0).rotation = Quaternion.identity;
        Place(0, 43.8f, 50);
        Steps(game, car, -15, -1);
        Place(0, 43.8f, 47.5f);
        Steps(game, car, -1, -2);
        Place(0, 40, 51);
        Steps(game, car, 0);
        Place(0, 43.8f, 50);
        Steps(game, car, -15);
    }
}
