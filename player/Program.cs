using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using SELSALIO.Common;
using SELSALIO.Config;

/// <summary>
/// Starts a target as the Unity player would: builds the scene and runs the player loop until the
/// application quits or, with --seconds N, for N seconds.
/// Usage: dotnet run --project player -- [target] [--seconds N]; the target defaults to durak.
/// Input, one line at a time on standard input: `type <name> <text>` fills the InputField of the
/// active object with that name, `press <name>` clicks that Button or, with no such button, calls
/// the current scene's handler of that name or its layout's (the handlers a prefab wires), `scene` prints the scene.
/// </summary>
public static class Program
{
    static readonly ConcurrentQueue<string> s_input = new ConcurrentQueue<string>();

    public static int Main(string[] args)
    {
        string target = "durak";
        double seconds = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length)
                seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
            else
                target = args[i];
        }

        if (LGConfig.application(target) == null)
        {
            Console.Error.WriteLine("unknown target '" + target + "'");
            return 2;
        }

        new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) s_input.Enqueue(l); }) { IsBackground = true }.Start();
        PlayerScene.build(target);
        // The input is handed to the main thread between frames, as Unity delivers it.
        StandInPlayer.Run(seconds, () => { while (s_input.TryDequeue(out string l)) input(l.Trim()); return false; });
        return 0;
    }

    static void input(string line)
    {
        string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var scene = LGApplication.app()?.navigator()?.LastSceneInStack();
        GameObject go = w.Length > 1 ? GameObject.Find(w[1]) : null;
        // the handler: the scene's own, else one of its layout's (the navbar's buttons)
        object owner = scene;
        MethodInfo handler = w.Length > 1 && scene != null ? scene.GetType().GetMethod(w[1], Type.EmptyTypes) : null;
        if (handler == null && w.Length > 1 && scene?.m_layout != null)
            foreach (MonoBehaviour c in scene.m_layout.GetComponentsInChildren<MonoBehaviour>(true))
                if (handler == null && (handler = c.GetType().GetMethod(w[1], Type.EmptyTypes)) != null)
                    owner = c;
        if (w.Length > 0 && w[0] == "scene")
            Console.WriteLine("scene: " + (scene != null ? scene.GetType().Name : "none"));
        else if (w.Length > 1 && w[0] == "type" && go?.GetComponent<InputField>() != null)
            go.GetComponent<InputField>().text = w.Length > 2 ? w[2] : "";
        else if (w.Length > 1 && w[0] == "press" && go?.GetComponent<Button>() != null)
            go.GetComponent<Button>().onClick.Invoke();
        else if (w.Length > 1 && w[0] == "press" && handler != null)
            handler.Invoke(owner, null);
        else if (line.Length > 0)
            Console.WriteLine("input: nothing takes '" + line + "'");
    }
}
