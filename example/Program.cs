// Plays Unity's part for the game's scripts: the scene, the frame loop and the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using BigGustave;
using UnityEngine;

public class Scene
{
    /// <summary>
    /// The words Run takes as command names; the column case checks the next argument against them
    /// to tell an optional status from the command after it.
    /// </summary>
    static readonly string[] commands = { "zoom", "zoom-set", "orbit", "orbit-now", "rotate", "rotate-to", "mode", "move", "hinge", "status", "column", "files", "screenshot" };

    public Game game;
    public Transform player;
    public PlayerScript playerScript;
    public Camera camera;
    public CameraScript cameraScript;
    public ColumnScript column;
    List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Set by the first Frame, so Start reaches each object once, before its first Update.
    /// </summary>
    bool started = false;

    public Scene()
    {
        // Fixed at a sixtieth of a second, so every Frame call passes the same time step to any
        // script that reads Time.deltaTime.
        Time.deltaTime = 1.0f / 60;
        // Game is added first, and its Awake runs inside AddComponent, so Game.Instance is already
        // set when each later component wakes.
        game = Add("Game", null, 0, 0, 0, 0).AddComponent<Game>();
        GameObject playerObject = Add("Player", null, 0, 0, 0, 0);
        player = playerObject.transform;
        playerScript = playerObject.AddComponent<PlayerScript>();
        Transform tracker = Add("PlayerTracker", null, 0, 0, 0, 0).transform;

        // The camera trackers and the camera sit behind and above the player, looking down at it.
        GameObject cameraObject = Add("MainCamera", tracker, 0, 2, -4, 26.565f);
        camera = cameraObject.AddComponent<Camera>();
        cameraScript = cameraObject.AddComponent<CameraScript>();
        cameraScript.chaseSkyboxPosition = new Vector3(0, 0, 1);
        GameObject cameraRotation = Add("CameraRotation", cameraObject.transform, 0, 0, 0, 0);

        GameObject columnObject = Add("Column", null, 2, 0, 0, 0);
        columnObject.AddComponent<Renderer>();
        column = columnObject.AddComponent<ColumnScript>();
        column.matDefault = new Material { name = "default" };
        column.matDefault_lightsout = new Material { name = "default_lightsout" };

        game.matHighlight = new Material { name = "highlight" };
        game.matHighlightRoot = new Material { name = "highlightRoot" };
        game.playerScript = playerScript;
        game.playerTransform = player;
        game.playerTrackerTransform = tracker;
        game.playerPositionTransform = Add("PlayerPosition", null, 0, 0, 0, 0).transform;
        // tan 18.435° is 1/3, so this tracker at (0, 1, -3) also looks at the tracker's origin;
        // the ortho and persp trackers start at the camera's own pose.
        game.camTrackerChaseTransform = Add("CamTrackerChase", tracker, 0, 1, -3, 18.435f).transform;
        game.camTrackerOrthoTransform = Add("CamTrackerOrtho", tracker, 0, 2, -4, 26.565f).transform;
        game.camTrackerPerspTransform = Add("CamTrackerPersp", tracker, 0, 2, -4, 26.565f).transform;
        game.mainCamera = camera;
        game.cameraRotation = cameraRotation;
        game.skyboxCamera = Add("SkyboxCamera", cameraRotation.transform, 0, 0, 0, 0).AddComponent<Camera>();
    }

    GameObject Add(string name, Transform parent, float x, float y, float z, float pitch)
    {
        GameObject gameObject = new GameObject(name);
        // The parent is set while the object is still at the origin and unturned, before the local
        // pose. The parent setter keeps the world pose, so setting the parent after the local pose
        // would turn these offsets into world coordinates.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y, z);
        gameObject.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
        objects.Add(gameObject);
        return gameObject;
    }

    public void Frame()
    {
        if (!started)
        {
            foreach (GameObject gameObject in objects)
            {
                gameObject.SendMessage("Start");
            }
            started = true;
        }
        foreach (GameObject gameObject in objects)
        {
            gameObject.SendMessage("Update");
        }
    }

    // Runs frames until the step under way has ended.
    public void Settle()
    {
        // At least one frame runs even when nothing moves, so a command that only sets a field
        // still gets an Update before State is printed.
        do
        {
            Frame();
        }
        while (cameraScript.zooming || cameraScript.orbiting || cameraScript.rotating);
    }

    // Puts the PNG's pixels on the screen, then runs the coroutine, each yield ending a frame.
    public void Screenshot(string framePath)
    {
        Png frame = Png.Open(framePath);
        Screen.width = frame.Width;
        Screen.height = frame.Height;
        Screen.pixels = new Color[frame.Width * frame.Height];
        for (int y = 0; y < frame.Height; y++)
        {
            for (int x = 0; x < frame.Width; x++)
            {
                // Screen.pixels holds the bottom row first and a PNG the top row first, so screen
                // row y takes PNG row Height - 1 - y; with a height of 2, screen row 0 takes PNG
                // row 1.
                Pixel pixel = frame.GetPixel(x, frame.Height - 1 - y);
                Screen.pixels[y * frame.Width + x] = new Color(pixel.R / 255.0f, pixel.G / 255.0f, pixel.B / 255.0f);
            }
        }
        IEnumerator routine = cameraScript.Screenshot();
        // Each MoveNext runs the coroutine to its next yield, and a frame follows every yield; no
        // frame runs once MoveNext gives false.
        while (routine.MoveNext())
        {
            Frame();
        }
    }

    public string State()
    {
        // Invariant culture keeps a decimal point whatever the machine's locale; sizes show at
        // most three decimals, and the column shows none when its renderer has no material.
        return string.Format(CultureInfo.InvariantCulture,
            "camera {0} angles {1} orthographic {2} size {3:0.###} fov {4:0.###} near {5:0.###} zoom {6:0.###} orbit {7} rotation {8} tracker {9} cameraRotation {10} column {11}",
            camera.transform.position, camera.transform.localEulerAngles, camera.orthographic, camera.orthographicSize, camera.fieldOfView, camera.nearClipPlane,
            cameraScript.ZoomGet(), cameraScript.currentOrbitIndex, cameraScript.currentRotationDegrees, game.playerTrackerTransform.position,
            game.cameraRotation.transform.rotation.eulerAngles, column.renderer.material == null ? "none" : column.renderer.material.name);
    }

    /// <summary>
    /// Each command takes its own arguments with args[++i], then the scene settles and the state
    /// line is printed. A missing argument throws IndexOutOfRangeException and a bad number
    /// FormatException; an unknown command is reported and ends the run, and the commands before it
    /// stay done.
    /// </summary>
    public void Run(string[] args)
    {
        game.orientationChanged += () => Console.WriteLine("orientation changed");
        for (int i = 0; i < args.Length; i++)
        {
            string command = args[i];
            switch (command)
            {
                case "zoom": cameraScript.Zoom(int.Parse(args[++i])); break;
                case "zoom-set": cameraScript.ZoomSet(Number(args[++i])); break;
                case "orbit": cameraScript.Orbit(int.Parse(args[++i])); break;
                case "orbit-now": cameraScript.Orbit(int.Parse(args[++i]), true); break;
                case "rotate": cameraScript.Rotate(int.Parse(args[++i])); break;
                case "rotate-to": Console.WriteLine("old rotation = " + cameraScript.RotateTo(int.Parse(args[++i]))); break;
                // "ortho" gives an orthographic camera, "chase" a perspective one with chase on,
                // and any other word perspective with chase off.
                case "mode": camera.orthographic = args[++i] == "ortho"; cameraScript.chaseCamEnabled = args[i] == "chase"; break;
                case "move": player.position = new Vector3(Number(args[++i]), Number(args[++i]), Number(args[++i])); break;
                case "hinge": playerScript.hingeRoll = args[++i] == "on"; break;
                case "status": game.status = args[++i]; break;
                // "column highlight zoom 1" passes highlight, while "column zoom 1" calls
                // setStatus() and then runs zoom, as does column as the last argument.
                case "column": if (i + 1 < args.Length && Array.IndexOf(commands, args[i + 1]) < 0) column.setStatus(args[++i]); else column.setStatus(); break;
                case "files": game.filesystemAccess = args[++i] == "on"; break;
                case "screenshot": Screenshot(args[++i]); break;
                default: Console.Error.WriteLine("unknown command: " + command); return;
            }
            Settle();
            Console.WriteLine(command + ": " + State());
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}

public class Program
{
    static void Main(string[] args)
    {
        new Scene().Run(args);
    }
}
