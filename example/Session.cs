using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using HeathenEngineering.UX.Samples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the scenes, runs the frames, turns typed commands into mouse, keys and
/// button clicks, and prints the screen as text.
/// </summary>
public class Session
{
    public const float TileSize = 10f;
    static Session current;
    readonly TextWriter output;
    readonly Dictionary<string, (GameObject button, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();
    readonly Dictionary<string, ToggleSetAnimatorBoolean> toggles = new Dictionary<string, ToggleSetAnimatorBoolean>();

    static Session()
    {
        Application.quitting += () => current.HasQuit = true;
    }

    public Session(TextWriter output)
    {
        current = this;
        this.output = output;
        Engine.Reset();
        Engine.Log = output.WriteLine;
        Engine.AddScene(() => Build(Scenes.BuildMenu));
        Engine.AddScene(() => Build(Scenes.BuildGame));
        Engine.LoadScene(0);
        Engine.RunFrame();
    }

    public bool HasQuit { get; private set; }

    public RenderTexture CarCameraTexture { get; set; }

    /// <summary>
    /// A scene load leaves the old scene's buttons and toggles behind.
    /// </summary>
    void Build(Action<Session> scene)
    {
        buttons.Clear();
        toggles.Clear();
        scene(this);
    }

    public void AddButton(string name, GameObject button, Action click)
    {
        buttons[name] = (button, click);
    }

    public void AddToggle(ToggleSetAnimatorBoolean toggle)
    {
        toggles[toggle.name] = toggle;
    }

    public const string Help = "commands: click X Z | drag X1 Z1 X2 Z2 | scroll X Z V | key UpArrow|DownArrow|LeftArrow|RightArrow N | wait N | press BUTTON | toggle NAME on|off | show";

    /// <summary>
    /// Runs one command line; each runs at least one frame, but for show and refused input.
    /// </summary>
    public void Execute(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        int scene = SceneManager.GetActiveScene().buildIndex;
        try
        {
            Run(words);
            // A scene loads at the end of a frame; one more frame starts it.
            if (SceneManager.GetActiveScene().buildIndex != scene)
            {
                Engine.RunFrame();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            output.WriteLine("cannot read '" + line + "'. " + Help);
        }
    }

    void Run(string[] words)
    {
        switch (words[0])
        {
            case "click":
                if (Point(words[1], words[2], out Vector3 clicked))
                {
                    EventSystem.pointerOverUI = false;
                    Input.SetMouse(clicked, true);
                    Engine.RunFrame();
                    Input.SetMouse(clicked, false);
                }
                break;
            case "drag":
                if (Point(words[1], words[2], out Vector3 from) && Point(words[3], words[4], out Vector3 to))
                {
                    EventSystem.pointerOverUI = false;
                    for (int step = 0; step <= 10; step++)
                    {
                        Input.SetMouse(from + (to - from) * (step / 10f), true);
                        Engine.RunFrame();
                    }
                    Input.SetMouse(to, false);
                    Engine.RunFrame();
                }
                break;
            case "scroll":
                if (Point(words[1], words[2], out Vector3 over))
                {
                    EventSystem.pointerOverUI = false;
                    Input.SetMouse(over, false, Number(words[3]));
                    Engine.RunFrame();
                }
                break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(words[1]);
                Input.SetKey(key, true);
                Frames(words[2]);
                Input.SetKey(key, false);
                break;
            case "wait":
                Frames(words[1]);
                break;
            case "press":
                Press(words[1]);
                break;
            case "toggle":
                if (!toggles.TryGetValue(words[1], out ToggleSetAnimatorBoolean toggle) || !toggle.gameObject.activeInHierarchy)
                {
                    output.WriteLine("no toggle " + words[1] + " on the screen");
                    return;
                }
                bool value = words[2] == "on" ? true : words[2] == "off" ? false : throw new FormatException();
                Engine.RunFrame(() => toggle.SetBoolean(value));
                break;
            case "show":
                output.Write(Show());
                break;
            default:
                output.WriteLine(Help);
                break;
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    void Frames(string count)
    {
        int frames = int.Parse(count, CultureInfo.InvariantCulture);
        for (int i = 0; i < frames && !HasQuit; i++)
        {
            Engine.RunFrame();
        }
    }

    /// <summary>
    /// A click on a UI button: the pointer is over the UI, and the button calls its method.
    /// </summary>
    void Press(string name)
    {
        if (!buttons.TryGetValue(name, out (GameObject button, Action click) entry) || !entry.button.activeInHierarchy)
        {
            output.WriteLine("no button " + name + " on the screen");
            return;
        }
        EventSystem.pointerOverUI = true;
        Input.SetMouse(Input.mousePosition, true);
        Engine.RunFrame(entry.click);
        Input.SetMouse(Input.mousePosition, false);
    }

    /// <summary>
    /// The screen pixel over tile coordinates X Z, if it is on the screen.
    /// </summary>
    bool Point(string x, string z, out Vector3 screen)
    {
        screen = Vector3.zero;
        Camera camera = Camera.main;
        if (camera == null)
        {
            output.WriteLine("no map on the screen");
            return false;
        }
        screen = camera.WorldToScreenPoint(new Vector3(Number(x) * TileSize, 1, Number(z) * TileSize));
        screen.z = 0;
        if (screen.x < 0 || screen.y < 0 || screen.x >= Screen.width || screen.y >= Screen.height)
        {
            output.WriteLine("tile " + x + " " + z + " is off the screen: zoom or pan first");
            return false;
        }
        return true;
    }

    public string Show()
    {
        StringBuilder text = new StringBuilder();
        int scene = SceneManager.GetActiveScene().buildIndex;
        text.AppendLine("scene " + scene + (scene == 0 ? " (menu)" : " (game)"));
        foreach (ToggleSetAnimatorBoolean toggle in toggles.Values.Where(t => t.gameObject.activeInHierarchy))
        {
            text.AppendLine("toggle " + toggle.name + ": " + toggle.booleanName + " " + toggle.animator.GetBool(toggle.booleanName).ToString().ToLowerInvariant());
        }
        Camera camera = Camera.main;
        if (camera == null)
        {
            text.AppendLine("buttons: " + string.Join(" ", buttons.Where(b => b.Value.button.activeInHierarchy).Select(b => b.Key)));
            return text.ToString();
        }
        string tool = Enum.GetValues<toolTypes>().First(Globals.ToolIsEqual).ToString();
        text.AppendLine("phase " + Globals.ReturnActiveBuildPhase() + "  tool " + tool + "  camera " + Format(camera.transform.position) + " size " + Format(camera.orthographicSize));
        GameObject[,] map = Globals.ReturnObjMap();
        List<string> details = new List<string>();
        List<string> ends = new List<string>();
        for (int z = map.GetLength(1) - 1; z >= 0; z--)
        {
            StringBuilder row = new StringBuilder(z + " ");
            for (int x = 0; x < map.GetLength(0); x++)
            {
                row.Append(' ').Append(Describe(map[x, z], x, z, details, ends));
            }
            text.AppendLine(row.ToString());
        }
        text.AppendLine("  " + string.Concat(Enumerable.Range(0, map.GetLength(0)).Select(x => " " + x)));
        text.AppendLine("end markers: " + ends.Count + (ends.Count <= 8 ? " " + string.Join(", ", ends) : ""));
        details.ForEach(line => text.AppendLine(line));
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out RaycastHit hit, Mathf.Infinity, 1 << Scenes.ClickableLayer))
        {
            text.AppendLine("mouse over " + hit.collider.name + " " + ColourName(hit.collider.GetComponent<Renderer>().material.color));
        }
        else
        {
            text.AppendLine("mouse over nothing");
        }
        text.AppendLine(ShowUi());
        List<List<PathNode>> routes = Globals.ReturnFullPathMap();
        if (routes != null)
        {
            text.AppendLine("routes: " + routes.Count + (routes.Count == 0 ? "" : " " + string.Join(", ", routes.Select(r => "(" + r[0].xPosition + " " + r[0].zPosition + ")->(" + r[r.Count - 1].xPosition + " " + r[r.Count - 1].zPosition + ")"))));
        }
        foreach (GameObject car in Globals.cars)
        {
            text.AppendLine(ShowCar(car.GetComponent<CarController>()));
        }
        return text.ToString();
    }

    static readonly Dictionary<string, char> Codes = new Dictionary<string, char>
    {
        { "Straight", 'S' }, { "Turn", 'T' }, { "Junction", 'J' }, { "Junction2", 'j' }, { "Crossing", 'X' },
        { "Crossing2", 'x' }, { "Roundabout", 'O' }, { "Roundabout2", 'o' }, { "Building1x1", 'B' }, { "Building2x2", 'B' },
    };

    /// <summary>
    /// One letter a tile for the map: a road piece, else a building, a prop (e), pavement (P) or
    /// nothing (.); road pieces, buildings and props are listed below it.
    /// </summary>
    static char Describe(GameObject tile, int x, int z, List<string> details, List<string> ends)
    {
        char code = '.';
        List<string> parts = new List<string>();
        foreach (Transform child in tile.transform)
        {
            string name = child.name.Replace("(Clone)", "");
            if (child.CompareTag("End"))
            {
                ends.Add(name);
            }
            else if (child.CompareTag("Pavement"))
            {
                code = code == '.' ? 'P' : code;
            }
            else if (Codes.TryGetValue(name, out char piece))
            {
                code = piece;
                parts.Add(name + " rot " + Format(child.rotation.eulerAngles.y));
            }
            else
            {
                code = code == '.' || code == 'P' ? 'e' : code;
                parts.Add(name + " at " + Format(child.position.x / TileSize) + " " + Format(child.position.z / TileSize) + " rot " + Format(child.rotation.eulerAngles.y));
            }
        }
        if (parts.Count > 0)
        {
            details.Add("tile " + x + " " + z + ": " + string.Join(", ", parts));
        }
        return code;
    }

    string ShowUi()
    {
        GameObject canvas = GameObject.Find("Canvas");
        string panel = string.Join(" ", canvas.transform.GetChild(0).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        GameObject info = canvas.transform.GetChild(4).gameObject;
        string text = "ui: panel " + panel + ", prop button " + buttons["environmentNext"].button.GetComponent<Image>().sprite.name;
        text += ", info text " + (info.activeSelf ? "'" + info.GetComponent<Text>().text + "' playing " + info.GetComponent<Animator>().playingState : "off");
        text += ", car camera " + (canvas.transform.GetChild(2).gameObject.activeSelf ? "on" : "off");
        foreach (GameObject car in Globals.cars)
        {
            Camera carCamera = car.transform.GetChild(0).GetChild(4).GetComponent<Camera>();
            if (carCamera.targetTexture == CarCameraTexture && carCamera.targetTexture != null)
            {
                text += " from " + car.name;
            }
        }
        return text;
    }

    static string ShowCar(CarController car)
    {
        Transform body = car.transform.GetChild(0);
        return car.name + ": at " + Format(body.position.x / TileSize) + " " + Format(body.position.z / TileSize)
            + " heading " + Format(body.rotation.eulerAngles.y) + " node " + car.currentNode + "/" + (car.path.Count - 1)
            + " (" + car.path[car.currentNode].xPosition + " " + car.path[car.currentNode].zPosition + ")"
            + " speed " + Format(car.currentSpeed) + (car.isBreaking ? " braking" : "")
            + " texture " + body.GetComponent<Renderer>().material.mainTexture?.name
            + " reward " + Format(car.GetCumulativeReward());
    }

    static string ColourName(Color colour)
    {
        return colour.r == 1 && colour.g == 0 && colour.b == 0 ? "red" : colour.r == 0 && colour.g == 1 && colour.b == 0 ? "green" : colour.r == 1 && colour.g == 1 && colour.b == 1 ? "white" : "other";
    }

    static string Format(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    static string Format(Vector3 value) => "(" + Format(value.x) + ", " + Format(value.y) + ", " + Format(value.z) + ")";
}
