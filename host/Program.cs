// The start: plays Unity's part for the game. It creates the start scene's object (a GameObject with
// StartScene), runs the frame loop and reads typed commands from standard input, one a line:
//   frames N      run N frames
//   click PATH    invoke the onClick of the Button whose object path ends with PATH
//   quit          stop (so does the end of input)
using System;
using System.Collections.Generic;
using System.Linq;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly HashSet<Component> _shown = new HashSet<Component>();

    public static void Main()
    {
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
    /// The Button whose object path ends with the given path, inactive ones too.
    /// </summary>
    public static Button FindButton(string path)
    {
        return UnityEngine.Object.FindObjectsOfType<Button>(true).FirstOrDefault(b => ("/" + PathOf(b.transform)).EndsWith("/" + path));
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
