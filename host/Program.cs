// The start: plays Unity's part for the game. It creates the start scene's object (a GameObject with
// StartScene), runs the frame loop and reads typed commands from standard input, one a line:
//   frames N      run N frames
//   click PATH    invoke the onClick of the shown Button whose object path ends with PATH
//   drag PATH X1 Y1 X2 Y2   press the shown object whose path ends with PATH at screen point (X1, Y1),
//                 drag it to (X2, Y2) and let go, as Unity's EventSystem calls its handlers
//   quit          stop (so does the end of input)
using System;
using System.Collections.Generic;
using System.Linq;
using Miroza.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly HashSet<Component> _shown = new HashSet<Component>();

    public static void Main()
    {
        GameServer.Start();
        Start();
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
                    Button button = FindButton(arg);
                    if (button == null)
                        Console.WriteLine("no button at " + arg);
                    else
                    {
                        button.onClick.Invoke();
                        Frames(1);
                    }
                    break;
                case "drag":
                    string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Transform dragged = Find<Transform>(a[0]);
                    if (dragged == null)
                        Console.WriteLine("nothing at " + a[0]);
                    else
                        Drag(dragged.gameObject, new Vector2(float.Parse(a[1]), float.Parse(a[2])), new Vector2(float.Parse(a[3]), float.Parse(a[4])));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the start scene's object and, as each scene loads, the root objects that its scene file holds.
    /// </summary>
    public static void Start()
    {
        SceneManager.sceneLoaded += (scene, mode) => SceneRoots.Create(scene.name);
        new GameObject("StartScene").AddComponent<StartScene>();
    }

    /// <summary>
    /// Runs frames, printing each page and node that opens.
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
    /// The component of the shown object whose path ends with the given path.
    /// </summary>
    public static T Find<T>(string path) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => ("/" + PathOf(c.transform)).EndsWith("/" + path));
    }

    /// <summary>
    /// Presses the object at from, drags it to to and lets go, calling its handlers as Unity's EventSystem does.
    /// </summary>
    public static void Drag(GameObject go, Vector2 from, Vector2 to)
    {
        PointerEventData e = new PointerEventData(EventSystem.current) { position = from };
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
            h.OnPointerDown(e);
        Frames(1);
        Input.SetMousePosition(to);
        e.position = to;
        e.delta = to - from;
        foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>())
            h.OnBeginDrag(e);
        foreach (IDragHandler h in go.GetComponents<IDragHandler>())
            h.OnDrag(e);
        Frames(1);
        foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>())
            h.OnEndDrag(e);
        Input.SetMouseButton(0, false);
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
            h.OnPointerUp(e);
        Frames(1);
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
