/*
 * Runs the program from its start with the text commands a user types (press, click, scroll, drag,
 * toggle), then checks the scene objects, camera and Globals state that follow. Game.OnMap and
 * Game.InPhase start a test further along, and Game.Tile, Children, Car and Body read back what
 * was built. Command positions are in tiles, and the asserts show ten world units per tile: a
 * click at 2.2 7.1 lands at x 22, z 71.
 */
using System;
using System.Linq;
using HeathenEngineering.UX.Samples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu, the four build phases, the car tools and the toggle, driven through the start with
/// the commands a user types.
/// </summary>
public class BuildTests
{
    [Fact]
    public void PlayLoadsTheGameScene()
    {
        Game game = new Game();
        Assert.Contains("scene 0", game.Do("show"));
        // Play moves from scene 0 to build index 1, where the WorldGenerator object exists.
        game.Do("press play");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("WorldGenerator"));
    }

    [Fact]
    public void GameSceneLaysTilesEndMarkersAndCentresTheCamera()
    {
        new Game("press play");
        Assert.Equal(100, Globals.ReturnObjMap().Length);
        Assert.Equal(new Vector3(30, 1, 20), Game.Tile(3, 2).transform.position);
        GameObject[] ends = GameObject.FindGameObjectsWithTag("End");
        // There are ten markers per side of the ten-by-ten grid, each one tile outside it. Row 5's
        // left marker sits at x -10 and column 4's upper one at z 100, and corner tile (0, 0)
        // holds both a left and a down marker.
        Assert.Equal(40, ends.Length);
        Assert.Equal(new Vector3(-10, 1, 50), ends.Single(e => e.name == "Endl 0 5").transform.position);
        Assert.Equal(new Vector3(40, 1, 100), ends.Single(e => e.name == "Endu 4 9").transform.position);
        Assert.Equal(new[] { "Endl 0 0", "Endd 0 0" }, Game.Children(0, 0, "End"));
        Assert.Equal(new Vector3(50, 30, 50), Camera.main.transform.position);
        Assert.Equal(5, Camera.main.orthographicSize);
    }

    [Fact]
    public void HandZoomsWithinLimitsAndPansClamped()
    {
        Game game = new Game("press play");
        Camera camera = Camera.main;
        // Scrolling 0.5 from size 5 zooms in to 4, and a large outward scroll settles back at the
        // limit of 5.
        game.Do("scroll 5 5 0.5");
        Assert.Equal(4, camera.orthographicSize, 3);
        game.Do("scroll 5 5 -2", "wait 1");
        Assert.Equal(5, camera.orthographicSize, 3);
        // Dragging half a tile left pans the camera 5 world units right, from x 50 to 55.
        game.Do("drag 5 5 4.5 5");
        Assert.Equal(55, camera.transform.position.x, 3);
        // Each drag starts at the camera's current centre, so the loop runs into the right edge.
        // There x is held at 100 - 5 × 1.15 × 1600 / 900, about 89.8, and from there tile (0, 0)
        // lies off the screen.
        for (int i = 0; i < 6; i++)
        {
            float x = camera.transform.position.x / Session.TileSize;
            game.Do(FormattableString.Invariant($"drag {x + 0.4f} 5 {x - 0.4f} 5"));
        }
        Assert.Equal(100 - 5 * 1.15f * camera.aspect, camera.transform.position.x, 3);
        game.Do("press zoomIn");
        Assert.Equal(4, camera.orthographicSize, 3);
        game.Do("press zoomOut");
        Assert.Equal(5, camera.orthographicSize, 3);
        Assert.Contains("off the screen", game.Do("click 0 0"));
    }

    [Fact]
    public void TileUnderTheMouseLightsUp()
    {
        Game game = new Game("press play", "press road", "scroll 5 5 0");
        Material tile = Game.Tile(5, 5).GetComponent<Renderer>().material;
        // Hovering with the road tool shows red, a click turns the tile green, and moving on to
        // (4, 5) leaves it white.
        Assert.Equal(Color.red, tile.color);
        game.Do("click 5 5");
        Assert.Equal(Color.green, tile.color);
        game.Do("scroll 4.3 5 0");
        Assert.Equal(Color.white, tile.color);
        Assert.Equal(Color.red, Game.Tile(4, 5).GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void RoadToolPaintsCyclesRotatesAndErases()
    {
        Game game = Game.OnMap("click 3 3");
        Assert.Equal(new[] { "Straight" }, Game.Children(3, 3, "Road"));
        // Each click on a painted tile swaps in the next piece, wrapping from Roundabout2 back to
        // Straight.
        foreach (string piece in new[] { "Turn", "Junction", "Junction2", "Crossing", "Crossing2", "Roundabout", "Roundabout2", "Straight" })
        {
            game.Do("click 3 3");
            Assert.Equal(new[] { piece }, Game.Children(3, 3, "Road"));
        }
        Assert.Contains("no button building", game.Do("press building"));
        Assert.True(Globals.ToolIsEqual(toolTypes.roadPaint));
        // The press over the UI leaves the piece under the mouse as it is.
        game.Do("scroll 3 3 1", "scroll 3 3 1", "press roadErase");
        // Two scrolls of 90 degrees give 180, and the mesh box centre staying at (30, 30) shows
        // the piece turns about its tile centre.
        Transform road = Game.Tile(3, 3).transform.GetChild(Game.Tile(3, 3).transform.childCount - 1);
        Assert.Equal(180, road.rotation.eulerAngles.y);
        Bounds box = road.GetComponent<MeshRenderer>().bounds;
        Assert.Equal(30, box.center.x, 3);
        Assert.Equal(30, box.center.z, 3);
        game.Do("click 3 3");
        Assert.Empty(Game.Children(3, 3, "Road"));
        Assert.True(Game.Tile(3, 3).GetComponent<isBuilded>().canUse);
    }

    [Fact]
    public void NextPhasePavesFindsRoutesAndDropsConnectors()
    {
        Game game = Game.OnMap(Game.Row(5));
        // Only the z 5 row links two ends, giving one route each way. The stray roads at (3, 7)
        // and (6, 2) go, and 90 tiles, 100 less the 10 route tiles, are paved.
        game.Do("click 3 7", "click 6 2", "click 7 2", "press next");
        Assert.Equal(1, Globals.ReturnActiveBuildPhase());
        var routes = Globals.ReturnFullPathMap();
        Assert.Equal(2, routes.Count);
        Assert.Equal(Enumerable.Range(0, 10), routes[0].Select(n => n.xPosition));
        Assert.Equal(Enumerable.Range(0, 10).Reverse(), routes[1].Select(n => n.xPosition));
        Assert.All(routes.SelectMany(r => r), n => Assert.Equal(5, n.zPosition));
        int paved = 0;
        for (int x = 0; x < 10; x++)
        {
            for (int z = 0; z < 10; z++)
            {
                paved += Game.Children(x, z, "Pavement").Count;
            }
        }
        Assert.Equal(90, paved);
        Assert.Empty(Game.Children(3, 7, "Road"));
        Assert.Empty(Game.Children(6, 2, "Road"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Connector"));
        Assert.Equal(new[] { "Endl 0 5", "Endr 9 5" }, GameObject.FindGameObjectsWithTag("End").Select(e => e.name).OrderBy(n => n));
    }

    [Fact]
    public void BuildingToolPaintsAlternatesRotatesAndErases()
    {
        Game game = Game.InPhase(1);
        game.Do("press building", "click 3 7");
        Assert.Equal(new[] { "Building1x1" }, Game.Children(3, 7, "Building"));
        // Repeated clicks on one tile alternate the 1x1 and 2x2 buildings, and one scroll turns
        // the building 90 degrees.
        game.Do("click 3 7");
        Assert.Equal(new[] { "Building2x2" }, Game.Children(3, 7, "Building"));
        game.Do("click 3 7");
        Assert.Equal(new[] { "Building1x1" }, Game.Children(3, 7, "Building"));
        game.Do("click 3 5", "scroll 3 7 1");
        Assert.Empty(Game.Children(3, 5, "Building"));
        Assert.Equal(90, Game.Tile(3, 7).transform.Cast<Transform>().Single(c => c.CompareTag("Building")).rotation.eulerAngles.y);
        game.Do("press buildingErase", "click 3 7");
        Assert.Empty(Game.Children(3, 7, "Building"));
        game.Do("press next");
        Assert.Equal(2, Globals.ReturnActiveBuildPhase());
    }

    [Fact]
    public void LeavingTheBuildingPhaseNeedsARoute()
    {
        Game game = Game.OnMap("press next");
        GameObject info = GameObject.Find("Canvas").transform.GetChild(4).gameObject;
        Assert.False(info.activeSelf);
        // With no road laid, next stays in phase 1 and shows the fifth Canvas child playing its
        // fade-out.
        game.Do("press next");
        Assert.Equal(1, Globals.ReturnActiveBuildPhase());
        Assert.True(info.activeSelf);
        Assert.Equal("Base Layer.textFadeOut", info.GetComponent<Animator>().playingState);
        Assert.Contains("playing Base Layer.textFadeOut", game.Do("show"));
    }

    [Fact]
    public void PropsCycleLandOnBareGroundRotateAndErase()
    {
        Game game = Game.InPhase(1);
        game.Do("press building", "click 3 7", "press next");
        Image button = GameObject.Find("EnvironmentNext").GetComponent<Image>();
        // After Props.Length presses the index wraps, so the button shows Props[0] again.
        for (int i = 1; i <= Scenes.Props.Length; i++)
        {
            game.Do("press environmentNext");
            Assert.Equal(Scenes.Props[i % Scenes.Props.Length], button.sprite.name);
        }
        // The prop keeps the clicked point rather than the tile centre, and no prop lands at (3.5,
        // 5) or on the building at (3, 7).
        game.Do("press environmentNext", "press environment", "click 2.2 7.1", "click 3.5 5", "click 3 7");
        Transform prop = Game.Tile(2, 7).transform.Cast<Transform>().Single(c => c.CompareTag("Environment"));
        Assert.Equal("chair(Clone)", prop.name);
        Assert.Equal(22, prop.position.x, 3);
        Assert.Equal(71, prop.position.z, 3);
        Assert.Empty(Game.Children(3, 5, "Environment"));
        Assert.Empty(Game.Children(3, 7, "Environment"));
        game.Do("scroll 2.2 7.1 1");
        Assert.Equal(90, prop.rotation.eulerAngles.y);
        game.Do("press environmentErase", "click 2.2 7.1");
        Assert.Empty(Game.Children(2, 7, "Environment"));
    }

    [Fact]
    public void CarToolSpawnsOnStartTilesAndNextQuits()
    {
        Game game = Game.InPhase(3);
        game.Do("press car", "click 5 5");
        Assert.Empty(Globals.cars);
        // A click mid-row spawns nothing. End tile (0, 5) spawns a car routed from x 0 to 9, set
        // 1.75 units off the row's centre line at z 50.
        game.Do("click 0 5");
        Assert.Single(Globals.cars);
        Assert.Equal((0, 9), (Game.Car(0).path[0].xPosition, Game.Car(0).path[^1].xPosition));
        Assert.Equal(0, Game.Body(0).position.x, 3);
        Assert.Equal(48.25f, Game.Body(0).position.z, 3);
        // Spawn all adds two cars here and spawn random one more.
        game.Do("press spawnAll");
        Assert.Equal(3, Globals.cars.Count);
        game.Do("press spawnRandom");
        Assert.Equal(4, Globals.cars.Count);
        Assert.False(game.Session.HasQuit);
        game.Do("press next");
        Assert.True(game.Session.HasQuit);
    }

    [Fact]
    public void CarCameraTurnsOnAndWrapsOverTheCars()
    {
        Game game = Game.InPhase(3);
        GameObject panel = GameObject.Find("Canvas").transform.GetChild(2).gameObject;
        // Without cars the camera button opens nothing. With three cars, next goes from 0 to 1,
        // two more presses wrap to 0, and back wraps to 2.
        game.Do("press camera");
        Assert.False(panel.activeSelf);
        game.Do("press spawnAll", "press spawnRandom", "press camera");
        Assert.True(panel.activeSelf);
        Assert.Equal(0, Rendering(game));
        game.Do("press cameraNext");
        Assert.Equal(1, Rendering(game));
        game.Do("press cameraNext", "press cameraNext");
        Assert.Equal(0, Rendering(game));
        game.Do("press cameraBack");
        Assert.Equal(2, Rendering(game));
        game.Do("press camera");
        Assert.False(panel.activeSelf);
        Assert.All(Globals.cars, car => Assert.False(car.transform.GetChild(0).GetChild(4).gameObject.activeSelf));
        // On again, only the first car's camera renders.
        game.Do("press camera");
        Assert.Equal(0, Rendering(game));

        // The viewed last car leaves the list, and next goes on from the one before it.
        game.Do("press cameraBack");
        Globals.RemoveCar(Globals.cars[2]);
        game.Do("press cameraNext");
        Assert.Equal(0, Rendering(game));
    }

    /// <summary>
    /// The one car whose camera is on and renders into the texture.
    /// </summary>
    static int Rendering(Game game)
    {
        // Single throws unless exactly one car camera is active and aimed at the session's
        // texture, so each call also checks that no other camera renders.
        return Enumerable.Range(0, Globals.cars.Count).Single(i =>
        {
            Camera camera = Game.Body(i).GetChild(4).GetComponent<Camera>();
            return camera.targetTexture == game.Session.CarCameraTexture && camera.gameObject.activeSelf;
        });
    }

    [Fact]
    public void ToggleSetsItsAnimatorBool()
    {
        // The toggle command sets the animator's isOn bool, which show also reports.
        Game game = new Game("toggle Toggle on");
        ToggleSetAnimatorBoolean toggle = GameObject.Find("Toggle").GetComponent<ToggleSetAnimatorBoolean>();
        Assert.True(toggle.animator.GetBool("isOn"));
        Assert.Contains("isOn true", game.Do("show"));
        game.Do("toggle Toggle off");
        Assert.False(toggle.animator.GetBool("isOn"));
    }
}
