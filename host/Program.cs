// The start: plays Unity's part for the game. It creates the start scene's object (a GameObject with
// StartScene, or with the scene-start class named as the first argument, e.g. AssetBundleDownload), runs the
// frame loop and reads typed commands from standard input, one a line:
//   frames N      run N frames
//   click PATH [N]  invoke the onClick of the shown, interactable Button whose object path ends with
//                 PATH, flip the shown Toggle there, or else call the pointer-click handlers there; N
//                 picks the Nth such object (default the first); under a canvas whose GraphicRaycaster
//                 is off nothing is reached (touch off)
//   type PATH TEXT  set the text of the shown InputField whose object path ends with PATH
//   text PATH [N] print the text of the (Nth) shown Text whose object path ends with PATH
//   show PATH [N] print where the (Nth) shown object whose path ends with PATH is and how far it is turned
//   tap X Y       press and release the left mouse button at screen point (X, Y)
//   drag [PATH|right] X1 Y1 X2 Y2 [HOLD [STEPS [X Y]...]]   press at (X1, Y1), hold HOLD frames, move
//                 to (X2, Y2) and on through each further point, over STEPS frames each, and let go;
//                 with PATH the shown object there gets its pointer and drag handlers as from Unity's
//                 EventSystem; with right, the right mouse button
//   scroll D      turn the mouse wheel by D for one frame
//   quit          stop (so does the end of input)
// What a handler that click or drag runs throws is logged and the session goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly HashSet<Component> _shown = new HashSet<Component>();
    static string _music;
    static object _script, _shoot;

    public static void Main(string[] args)
    {
        try
        {
            GameServer.Start();
        }
        catch (System.Net.HttpListenerException)
        {
            // Another host runs the server: this one is a second player of it.
            Console.WriteLine("server already running: using it");
        }
        Start(args.Length > 0 ? args[0] : "StartScene");
        Frames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "quit":
                    return;
                case "frames":
                    Frames(int.Parse(arg));
                    break;
                case "click":
                    Button button = FindNth<Button>(arg);
                    Toggle toggle = FindNth<Toggle>(arg);
                    Transform clicked = FindNth<Transform>(arg);
                    Component target = button != null ? button : toggle != null ? toggle : clicked;
                    if (target != null && !Reached(target.gameObject))
                        Console.WriteLine("touch off: " + arg);
                    else if (button != null && button.interactable)
                        Run(button.onClick.Invoke);
                    else if (button != null)
                        Console.WriteLine("not interactable: " + arg);
                    else if (toggle != null)
                        Run(() => toggle.isOn = !toggle.isOn);
                    else if (clicked != null && clicked.GetComponent<IPointerClickHandler>() != null)
                        Handle<IPointerClickHandler>(clicked.gameObject, h => h.OnPointerClick(new PointerEventData(EventSystem.current)));
                    else
                        Console.WriteLine("no button at " + arg);
                    Frames(1);
                    break;
                case "type":
                    string[] t = arg.Split(' ', 2);
                    InputField field = Find<InputField>(t[0]);
                    if (field == null)
                        Console.WriteLine("no input field at " + t[0]);
                    else
                        field.text = t.Length > 1 ? t[1] : "";
                    break;
                case "text":
                    Text text = FindNth<Text>(arg);
                    Console.WriteLine(text == null ? "no text at " + arg : arg + ": " + text.text);
                    break;
                case "show":
                    Transform shown = FindNth<Transform>(arg);
                    Console.WriteLine(shown == null ? "nothing at " + arg : string.Format("{0}: at ({1:0.##}, {2:0.##}, {3:0.##}) turned {4:0.#}", arg,
                        shown.position.x, shown.position.y, shown.position.z, shown.eulerAngles.z));
                    break;
                case "tap":
                    float[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                    Drag(null, 0, new Vector2(p[0], p[1]), new Vector2(p[0], p[1]), 0, 0);
                    break;
                case "drag":
                    List<string> a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                    int mouse = a[0] == "right" ? 1 : 0;
                    Transform dragged = null;
                    if (!float.TryParse(a[0], out _))
                    {
                        if (mouse == 0 && (dragged = Find<Transform>(a[0])) == null)
                        {
                            Console.WriteLine("nothing at " + a[0]);
                            break;
                        }
                        a.RemoveAt(0);
                    }
                    float[] d = a.Select(float.Parse).ToArray();
                    Vector2[] more = Enumerable.Range(0, Math.Max(0, d.Length - 6) / 2).Select(i => new Vector2(d[6 + 2 * i], d[7 + 2 * i])).ToArray();
                    Drag(dragged == null ? null : dragged.gameObject, mouse, new Vector2(d[0], d[1]), new Vector2(d[2], d[3]), d.Length > 4 ? (int)d[4] : 0, d.Length > 5 ? (int)d[5] : 1, more);
                    break;
                case "scroll":
                    Input.SetMouseScroll(float.Parse(arg));
                    Frames(1);
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the start scene's object, with the scene-start class of that name, and, as each scene loads,
    /// the root objects that its scene file holds.
    /// </summary>
    public static void Start(string startClass = "StartScene")
    {
        SceneManager.sceneLoaded += (scene, mode) => SceneRoots.Create(scene.name);
        new GameObject(startClass).AddComponent(typeof(StartScene).Assembly.GetType(startClass));
    }

    /// <summary>
    /// Runs frames, printing each page and node that opens, the music that starts or stops, and a tutorial script
    /// that starts, a Play lesson's next step (its event waits anew) and the end.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Player.Step();
            foreach (Component c in UnityEngine.Object.FindObjectsOfType<Page>().Cast<Component>().Concat(UnityEngine.Object.FindObjectsOfType<Node>()))
            {
                if (_shown.Add(c))
                    Console.WriteLine(c is Page ? "page opened: " + c.name.Replace("(Clone)", "") : "node opened: " + c.GetType().Name);
            }
            _shown.RemoveWhere(c => c == null || !c.gameObject.activeInHierarchy);
            AudioManager audio = UnityEngine.Object.FindObjectOfType<AudioManager>();
            AudioSource source = audio == null ? null : audio.GetComponent<AudioSource>();
            string music = source != null && source.isPlaying ? source.clip.name : null;
            if (music != _music)
                Console.WriteLine(music == null ? "music stops" : "music: " + music);
            _music = music;
            object script = TutorialManager.Instance.GetCurrentScript(), shoot = RegisterGeneralTutorialEvent.GeneralShoot;
            if (script != _script || shoot != _shoot)
                Console.WriteLine(script == null ? "tutorial ended" : "tutorial step");
            _script = script;
            _shoot = shoot;
        }
    }

    /// <summary>
    /// The shown Button whose object path ends with the given path.
    /// </summary>
    public static Button FindButton(string path)
    {
        return Find<Button>(path);
    }

    /// <summary>
    /// The component of the nth shown object whose path ends with the given path.
    /// </summary>
    public static T Find<T>(string path, int nth = 1) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => ("/" + PathOf(c.transform)).EndsWith("/" + path)).Skip(nth - 1).FirstOrDefault();
    }

    /// <summary>
    /// The component found by a command's "PATH [N]": the Nth shown object there (default the first).
    /// </summary>
    static T FindNth<T>(string arg) where T : Component
    {
        int space = arg.LastIndexOf(' '), nth;
        return space > 0 && int.TryParse(arg.Substring(space + 1), out nth) ? Find<T>(arg.Substring(0, space).Trim(), nth) : Find<T>(arg);
    }

    /// <summary>
    /// Presses the mouse button at from, holds it still for hold frames, moves it to to and on through the
    /// further points, over steps frames each, and lets go. A given object gets its pointer and drag handlers
    /// as Unity's EventSystem calls them.
    /// </summary>
    public static void Drag(GameObject go, int mouse, Vector2 from, Vector2 to, int hold, int steps, params Vector2[] more)
    {
        Vector2[] path = new[] { from, to }.Concat(more).ToArray();
        PointerEventData e = new PointerEventData(EventSystem.current) { position = from };
        Input.SetMousePosition(from);
        Input.SetMouseButton(mouse, true);
        Frames(1);
        // The EventSystem hands the press on after the scripts that read the button in that frame.
        Handle<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        Frames(hold);
        for (int i = 1; i <= steps * (path.Length - 1); i++)
        {
            int leg = (i - 1) / steps;
            Vector2 at = path[leg] + (path[leg + 1] - path[leg]) * ((float)(i - leg * steps) / steps);
            e.delta = at - e.position;
            e.position = at;
            Input.SetMousePosition(at);
            if (i == 1)
                Handle<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
            Handle<IDragHandler>(go, h => h.OnDrag(e));
            Frames(1);
        }
        if (steps > 0)
            Handle<IEndDragHandler>(go, h => h.OnEndDrag(e));
        Input.SetMouseButton(mouse, false);
        Handle<IPointerUpHandler>(go, h => h.OnPointerUp(e));
        Frames(1);
    }

    static void Handle<T>(GameObject go, Action<T> call)
    {
        if (go != null && Reached(go))
            foreach (T h in go.GetComponents<T>())
                Run(() => call(h));
    }

    /// <summary>
    /// Whether the EventSystem reaches the object: not under a canvas whose GraphicRaycaster is off.
    /// </summary>
    static bool Reached(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
                return raycaster.enabled;
        }
        return true;
    }

    /// <summary>
    /// Runs a handler as the EventSystem does: what it throws is logged and the game goes on.
    /// </summary>
    static void Run(Action handler)
    {
        try
        {
            handler();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
