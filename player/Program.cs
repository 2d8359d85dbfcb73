using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Modules.Navigator;

/// <summary>
/// Starts a target as the Unity player would: builds the scene and runs the player loop until the
/// application quits or, with --seconds N, for N seconds.
/// Usage: dotnet run --project player -- [target] [--seconds N]; the target defaults to durak.
/// Input, one line at a time on standard input: `type <name> <text>` fills the InputField of the
/// active object with that name; `press <name> [n]` clicks the n-th active Button of that name or calls
/// the n-th handler of that name: the current scene's, its layout's, then any active component's on the
/// screen (a cell's, a dialog's), or with `object.handler` that of the object of that name only; `tap <name or id> [n]`
/// taps the n-th active object of that name or model id (a card, a bone, a cell: its own pointer handlers or its nearest
/// parent's take the touch; a 3D object such as a bet space gets Unity's mouse messages); `tap <name> at <name or id> [m]`
/// taps that object where the m-th object of that name or id shows (the billiards table where a ball lies:
/// `tap AngleTable at Ball1`); `drag <name> [n] <dx> <dy>` drags the n-th active object of that name by dx, dy pixels
/// (y up): it gets the drag's begin, one move and its end (a cue's strength bar pulled down and let go:
/// `drag StrengthHit 0 -60`); `touch <name or id> [n]` touches the table where that object lies, through the game
/// view's pointer handlers (a free place the field offers a chosen card); `show <class>` lists the active objects of
/// that class with their ids, texts and, for a game piece, where it lies and whether it takes a touch now; `scene`
/// prints the scene.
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
        string what = w.Length > 1 ? w[1] : null;
        int nth = w.Length > 2 && int.TryParse(w[2], out int n) && n > 0 ? n - 1 : 0;
        if (w.Length > 0 && w[0] == "scene")
            Console.WriteLine("scene: " + (scene != null ? scene.GetType().Name : "none"));
        else if (w.Length > 1 && w[0] == "type" && GameObject.Find(what)?.GetComponent<InputField>() != null)
            GameObject.Find(what).GetComponent<InputField>().text = w.Length > 2 ? w[2] : "";
        else if (w.Length > 1 && w[0] == "press" && press(scene, what, nth))
            return;
        else if (w.Length > 1 && w[0] == "tap" && tap(what, nth, line))
            return;
        else if (w.Length > 1 && w[0] == "drag" && drag(what, line))
            return;
        else if (w.Length > 1 && w[0] == "touch" && touch(what, nth))
            return;
        else if (w.Length > 1 && w[0] == "show")
            show(what);
        else if (line.Length > 0)
            Console.WriteLine("input: nothing takes '" + line + "'");
    }

    // What a press reaches, in order: the active Buttons of that name, the scene's handler of that name, its
    // layout's (the navbar's buttons), then that handler of every other active component on the screen, the
    // modals' among them (a cell's onCellTouch, a dialog's onButtonOk). The n-th of them takes the press.
    static bool press(EVRONIASceneBase scene, string name, int nth)
    {
        var found = new List<(object owner, MethodInfo handler)>();
        foreach (Button b in UnityEngine.Object.FindObjectsOfType(typeof(Button)))
            if (b.name == name)
                found.Add((b, null));
        var owners = new List<Component>();
        if (scene != null)
            owners.Add(scene);
        if (scene?.m_layout != null)
            owners.AddRange(scene.m_layout.GetComponentsInChildren<MonoBehaviour>());
        foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            if (!owners.Contains(c))
                owners.Add(c);
        // "object.handler" takes the handler of the object of that name only (a blackjack box's click)
        string only = name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null;
        name = name.Substring(name.LastIndexOf('.') + 1);
        foreach (Component c in owners)
            if ((only == null || c.name == only) && c.GetType().GetMethod(name, Type.EmptyTypes) is MethodInfo m && m.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly)
                found.Add((c, m));
        if (nth >= found.Count)
            return false;
        if (found[nth].handler == null)
            ((Button)found[nth].owner).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
        else
            found[nth].handler.Invoke(found[nth].owner, null);
        return true;
    }

    // A tap on the n-th active object of that name or of that model id (a card, a bone, a board cell, a ball):
    // its pointer handlers get a press and a release where it stands, else the game piece gets the touch
    // that begins and ends there, as its game passes a tap on. Of the objects of one id (a point and the
    // checkers on it), those the game has lit come first; a finger lands a little off an object's middle.
    // With "at <name or id> [m]" the tap lands where the m-th such object shows on the screen.
    static bool tap(string name, int nth, string line)
    {
        GameObject at = find(name, nth);
        string[] where = line.Split(" at ", 2)[1..];
        string[] to = where.Length > 0 ? where[0].Split(' ', StringSplitOptions.RemoveEmptyEntries) : null;
        GameObject spot = to?.Length > 0 ? find(to[0], to.Length > 1 && int.TryParse(to[1], out int m) && m > 0 ? m - 1 : 0) : at;
        if (at == null || spot == null)
            return false;
        Vector2 position = screen(spot) + (spot == at ? Vector2.one : Vector2.zero);
        var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = position, pressPosition = position,
            pointerCurrentRaycast = new RaycastResult { screenPosition = position } };
        // the pointer's handlers are the object's, else its nearest parent's, as Unity passes a press up
        Func<Component, bool> pointed = c => c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler;
        Transform holder = at.transform;
        while (holder != null && !Array.Exists(holder.GetComponents<Component>(), c => pointed(c)))
            holder = holder.parent;
        var handlers = (holder ?? at.transform).GetComponents<Component>();
        if (holder != null)
        {
            // a touch enters the object, presses, releases and leaves it
            foreach (Component c in handlers) (c as IPointerEnterHandler)?.OnPointerEnter(pointer);
            foreach (Component c in handlers) (c as IPointerDownHandler)?.OnPointerDown(pointer);
            foreach (Component c in handlers) (c as IPointerUpHandler)?.OnPointerUp(pointer);
            foreach (Component c in handlers) (c as IPointerClickHandler)?.OnPointerClick(pointer);
            foreach (Component c in handlers) (c as IPointerExitHandler)?.OnPointerExit(pointer);
            return true;
        }
        if (mouse(at))
            return true;
        var touched = at.GetComponent<SELSALIO.Game.Common.EVRONIAGameObject>();
        if (touched == null)
            return false;
        Vector2 touch = position / LGApplication.app().scale();
        touched.touchesBegan(touch);
        touched.touchesEnded(touch);
        return true;
    }

    // The n-th active object of that name or of that model id, or null.
    static GameObject find(string name, int nth)
    {
        List<GameObject> found = objects(name);
        if (!found.Exists(go => go.name == name))
            found = found.OrderBy(go => member(go.GetComponent<SELSALIO.Game.Common.EVRONIAGameObject>(), "m_model") is object m && member(m, "m_active") is true ? 0 : 1).ToList();
        return nth < found.Count ? found[nth] : null;
    }

    // Where an object shows on the screen: a UI object where it stands, an object of the 3D scene (a ball) where the
    // camera shows it.
    static Vector2 screen(GameObject go)
    {
        return go.transform is RectTransform || Camera.main == null ? go.transform.position : Camera.main.WorldToScreenPoint(go.transform.position);
    }

    // A drag of the n-th active object of that name by dx, dy pixels from where it stands: its drag handlers get the
    // drag's begin, one move and its end. False when it takes no drag.
    static bool drag(string name, string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int nth = w.Length > 4 && int.TryParse(w[2], out int n) && n > 0 ? n - 1 : 0;
        GameObject at = find(name, nth);
        if (at == null || w.Length < 4 || !float.TryParse(w[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
            || !float.TryParse(w[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
            return false;
        var handlers = at.GetComponents<Component>();
        if (!Array.Exists(handlers, c => c is IDragHandler))
            return false;
        Vector2 from = at.transform.position, to = from + new Vector2(dx, dy);
        var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from, pressPosition = from,
            pointerCurrentRaycast = new RaycastResult { screenPosition = from } };
        foreach (Component c in handlers) (c as IBeginDragHandler)?.OnBeginDrag(pointer);
        pointer.delta = to - from;
        pointer.position = to;
        pointer.pointerCurrentRaycast = new RaycastResult { screenPosition = to };
        foreach (Component c in handlers) (c as IDragHandler)?.OnDrag(pointer);
        foreach (Component c in handlers) (c as IEndDragHandler)?.OnEndDrag(pointer);
        return true;
    }

    // A click on an object of the 3D scene (a roulette bet space): Unity sends its scripts OnMouseDown, then
    // OnMouseUpAsButton and OnMouseUp. False when none of its scripts takes them.
    static bool mouse(GameObject at)
    {
        bool taken = false;
        foreach (string message in new[] { "OnMouseDown", "OnMouseUpAsButton", "OnMouseUp" })
            foreach (MonoBehaviour c in at.GetComponents<MonoBehaviour>())
                if (c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is MethodInfo m)
                {
                    m.Invoke(c, null);
                    taken = true;
                }
        return taken;
    }

    // The active objects of that name or of that model id.
    static List<GameObject> objects(string name)
    {
        var found = new List<GameObject>();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            if (go.name == name || (go.GetComponent<SELSALIO.Game.Common.EVRONIAGameObject>() is Component piece && id(piece) == name))
                found.Add(go);
        return found;
    }

    // A touch on the table where the n-th active object of that name or model id lies (a free place the field
    // offers a chosen card): the game view's pointer handlers get a press and a release there, as the table
    // passes a touch on to whatever lies on top at that point.
    static bool touch(string name, int nth)
    {
        List<GameObject> found = objects(name);
        var game = nth < found.Count ? found[nth].GetComponentInParent<SELSALIO.Game.Common.EVRONIAGame>() : null;
        if (game == null)
            return false;
        Vector2 position = found[nth].transform.position;
        var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = -1, position = position, pressPosition = position };
        game.onPointerDown(pointer);
        game.onPointerUp(pointer);
        return true;
    }

    // The active objects of a kind (a component class, such as EVRONIACard, Button or EVRONIAQuickTableCell),
    // one line each: its number for press or tap, its name, its model's id, where a card lies, "active" for a piece that
    // takes a tap (a card offered) and the text it shows.
    static void show(string kind)
    {
        int i = 0;
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
        {
            Component c = Array.Find(go.GetComponents<Component>(), x => x.GetType().Name == kind);
            if (c == null)
                continue;
            var texts = new List<string>();
            foreach (Text t in go.GetComponentsInChildren<Text>())
                if (!string.IsNullOrEmpty(t.text))
                    texts.Add(t.text);
            // a game piece says where it lies: the view of the collection its model is in (a hand in its place, the field)
            Transform at = (member(member(member(c, "m_model"), "m_location"), "m_view") as Component)?.transform ?? go.transform.parent;
            string where = c is SELSALIO.Game.Common.EVRONIAGameObject && at != null ? " in " + (at.parent != null ? at.parent.name + "/" : "") + at.name : "";
            string active = c is SELSALIO.Game.Common.EVRONIAActiveObject piece && piece.m_active ? " active" : "";   // a piece that takes a touch now
            Console.WriteLine("show: " + ++i + " " + go.name + (id(c) != null ? " id=" + id(c) : "") + where + active + (texts.Count > 0 ? " \"" + string.Join(" | ", texts) + "\"" : ""));
        }
        Console.WriteLine("show: " + i + " " + kind);
    }

    // The id of what a view shows (a card's or a cell's model, a board piece's square, a table cell's table, a room tile's room: its handle), or null.
    static string id(Component c)
    {
        object model = member(c, "m_model") ?? member(c, "m_room") ?? member(c, "m_context");
        return (member(member(model, "m_cell"), "m_id") ?? member(model, "m_handle") ?? member(model, "m_id"))?.ToString();
    }

    // The value of a field or a property of that name (a card's model and its id are properties), or null.
    static object member(object o, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (o == null)
            return null;
        if (o.GetType().GetField(name, all) is FieldInfo f)
            return f.GetValue(o);
        return Array.Find(o.GetType().GetProperties(all), p => p.Name == name && p.GetIndexParameters().Length == 0)?.GetValue(o);
    }
}
