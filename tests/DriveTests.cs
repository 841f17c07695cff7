using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Spawned cars drive by the arrow keys, score and queue.
/// </summary>
public class DriveTests
{
    static string Texture(int car) => Game.Body(car).GetComponent<Renderer>().material.mainTexture.name;

    /// <summary>
    /// Runs frames with the up arrow held until the condition holds, at most the given count.
    /// </summary>
    static bool DriveUntil(Game game, Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            game.Do("key UpArrow 1");
            if (condition())
            {
                return true;
            }
        }
        return false;
    }

    [Fact]
    public void CarDrivesToMaxSpeedSteersReversesAndPaysForTime()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5", "wait 10");
        CarController car = Game.Car(0);
        // The start tile's checkpoint, then 1/MaxStep a step.
        Assert.Equal(25 - 10f / car.MaxStep, car.GetCumulativeReward(), 4);
        game.Do("key UpArrow 150");
        Assert.InRange(car.currentSpeed, car.maxSpeed, car.maxSpeed + 1);
        game.Do("key UpArrow 50");
        Assert.InRange(car.currentSpeed, car.maxSpeed, car.maxSpeed + 1);
        Assert.True(car.currentNode >= 2);
        Assert.Equal(48.25f, Game.Body(0).position.z, 2);
        Assert.Equal("normal", Texture(0));
        game.Do("key LeftArrow 5");
        Assert.InRange(Game.Body(0).rotation.eulerAngles.y, 45, 89);
        game.Do("key RightArrow 10");
        Assert.InRange(Game.Body(0).rotation.eulerAngles.y, 91, 135);
        float slowest = 0;
        for (int i = 0; i < 300; i++)
        {
            game.Do("key DownArrow 1");
            slowest = Math.Min(slowest, car.currentSpeed);
        }
        // Reverse speeds up to maxSpeed and no further.
        Assert.InRange(slowest, -car.maxSpeed - 1, -car.maxSpeed);
        Assert.True(car.currentSpeed < 0);
        Assert.Contains("Car", game.Do("show"));
    }

    [Fact]
    public void CarBrakesForACarAheadOnItsRay()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5", "key UpArrow 90", "click 0 5");
        Assert.True(DriveUntil(game, () => Texture(1) == "braking", 200));
        Assert.False(Game.Car(1).isBreaking);
        Assert.Equal("normal", Texture(0));
    }

    [Fact]
    public void CarScoresCheckpointsAndIsResetAtItsOwnEndMarkerOnly()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 0 5");
        CarController car = Game.Car(0);
        Assert.True(DriveUntil(game, () => Game.Body(0).position.x > 12, 400));
        Assert.Equal(50, car.GetCumulativeReward(), 0);
        Assert.True(DriveUntil(game, () => car.currentNode == 9, 800));
        Assert.Equal(225, car.GetCumulativeReward(), 0);
        Assert.True(DriveUntil(game, () => car.currentNode == 1, 200));
        Assert.Equal(0, Game.Body(0).position.x, 1);
        Assert.InRange(car.GetCumulativeReward(), -0.01f, 25);

        // The car of the other route reverses into this route's end marker: it is not reset.
        game.Do("click 9 5", "key DownArrow 130");
        Assert.True(Game.Body(1).position.x > 93);
        Assert.Equal(1, Game.Car(1).currentNode);
    }

    [Fact]
    public void JunctionLetsOneCarCrossAtATime()
    {
        Game game = Game.OnMap(Game.Row(5));
        game.Do(Game.Repeat("click 4 5", 3));
        game.Do("press next", "press next", "press next", "press spawnAll");
        SmartRoad junction = Game.Piece(4, 5).GetComponent<SmartRoad>();
        CarController first = Game.Car(0), second = Game.Car(1);
        Assert.True(DriveUntil(game, () => junction.currentCar == first && second.isBreaking, 600));
        Assert.True(DriveUntil(game, () => junction.currentCar == first && second.currentSpeed < 0.5f, 100));
        // The waiting car leaves the trigger and comes back: it is still queued once.
        Vector3 waiting = Game.Body(1).position;
        Game.Body(1).position = waiting + new Vector3(10, 0, 0);
        game.Do("wait 1");
        Game.Body(1).position = waiting;
        Assert.True(DriveUntil(game, () => junction.currentCar == second, 300));
        Assert.False(second.isBreaking);
        // Heading -x is entry 2; straight on is route 0.
        Transform walls = junction.transform.GetChild(junction.transform.childCount - 1);
        Assert.Equal(new[] { 2 }, Game.Active(walls));
        Assert.Equal(new[] { 0 }, Game.Active(walls.GetChild(2)));
        Assert.True(DriveUntil(game, () => junction.currentCar == null, 300));
    }

    [Fact]
    public void RoundaboutQuadrantReleasesItsCarsOnceItsZoneIsEmpty()
    {
        Game game = RoundaboutMap();
        // A loose box that is no car lies in the second car's quadrant.
        GameObject stray = new GameObject("Stray");
        stray.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        stray.AddComponent<Rigidbody>();
        stray.transform.position = new Vector3(43.5f, 1.5f, 37);
        game.Do("press car", "click 0 4", "click 4 0");
        SmartRoundabout roundabout = Game.Piece(4, 4).GetComponent<SmartRoundabout>();
        RoundaboutPartColliderCheck zone = roundabout.transform.Cast<Transform>().Single(c => c.name == "10Check").GetChild(0).GetComponent<RoundaboutPartColliderCheck>();
        CarController first = Game.Car(0), second = Game.Car(1);
        Assert.True(DriveUntil(game, () => second.isBreaking && zone.ReturnColliders().Count > 0, 600));
        Assert.Equal(first, roundabout.currentCar);
        Assert.True(DriveUntil(game, () => !second.isBreaking, 200));
        Assert.Empty(zone.ReturnColliders());
        Assert.Equal(first, roundabout.currentCar);
    }

    /// <summary>
    /// Roads from the left edge along z 4 and up from the bottom edge along x 4, meeting at a
    /// Roundabout2 on 4 4; in the car phase.
    /// </summary>
    public static Game RoundaboutMap()
    {
        Game game = Game.OnMap("click 0 4", "click 1 4", "click 2 4", "click 3 4");
        game.Do(Game.Repeat("click 4 4", 8));
        for (int z = 0; z < 4; z++)
        {
            game.Do("click 4 " + z, "scroll 4 " + z + " 1");
        }
        game.Do("press next", "press next", "press next");
        return game;
    }
}
