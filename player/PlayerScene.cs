using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;

/// <summary>
/// What the Unity scene file holds, built in code: the canvas with EVRONIARoot and its places, and
/// the default asset pack whose prefab storage has a blank prefab for every scene and modal class,
/// named after the class. A blank prefab's serialized UI fields hold blank children, as a prefab
/// with placeholder art would.
/// </summary>
public static class PlayerScene
{
    static readonly Assembly s_game = typeof(EVRONIARoot).Assembly;

    // Prefabs whose name is not their class's name: prefab name, class name.
    static readonly (string name, string type)[] s_scenePrefabs =
    {
        ("LGSRoom", "LGSRoomQuick"), ("LGSChat", "LGSCommunication"), ("LGSProfileMy", "LGSProfile"), ("LGSMiniProfileMy", "LGSProfile"),
        ("LGSLogonSocialVK", "LGSLogonSocial"), ("LGSLogonSocialFB", "LGSLogonSocial"), ("LGSLogonSocialOK", "LGSLogonSocial"),
    };
    static readonly (string name, string type)[] s_modalPrefabs =
    {
        ("EVRONIAWait", "EVRONIAModalWait"), ("EVRONIAWaitLarge", "EVRONIAModalWait"),
    };

    /// <summary>
    /// Builds the scene for a target LGConfig knows; EVRONIARoot starts the application on the
    /// first frame.
    /// </summary>
    public static GameObject build(string target)
    {
        if (LGConfig.application(target) == null)
            throw new ArgumentException("unknown target '" + target + "'");
        s_prefabs.Clear();

        GameObject root = new GameObject("Canvas");
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        EVRONIARoot er = root.AddComponent<EVRONIARoot>();
        er.m_targetName = target;
        er.MainWindow = (RectTransform)child(root, "MainWindow", typeof(RectTransform));
        er.NavigatorPlace = (RectTransform)child(er.MainWindow.gameObject, "NavigatorPlace", typeof(RectTransform));
        er.ModalPlace = (RectTransform)child(root, "ModalPlace", typeof(RectTransform));
        er.BlockInterface = (GameObject)child(root, "BlockInterface", null);
        er.Cutouts = (GameObject)child(root, "Cutouts", null);
        set(er, "DebugTextField", child(root, "DebugTextField", typeof(Text)));

        GameObject modules = (GameObject)child(root, "Modules", null);
        LGModule pack = modules.AddComponent<LGModule>();
        pack.m_isDefaultPack = true;
        pack.m_specific = "";
        pack.modules = new LGModule[0];
        pack.m_gameStorage = modules.AddComponent<PeltaTiatorage>();
        set(pack.m_gameStorage, "games", new LGGameDescription[0]);
        pack.m_spriteStorage = modules.AddComponent<EVRONIASpriteStorage>();
        pack.m_spriteStorage.m_collections = new EVRONIASpriteCollection[0];
        EVRONIAPrefabStorage storage = pack.m_prefabStorage = modules.AddComponent<EVRONIAPrefabStorage>();

        EVRONIALayoutNavbar layout = (EVRONIALayoutNavbar)prefab("Layout", typeof(EVRONIALayoutNavbar));
        layout.navbarType = (EVRONIAObject)prefab("NavBar", typeof(EVRONIANavBarBase));
        layout.m_waitType = (EVRONIAObject)prefab("Wait", typeof(EVRONIAWait));

        var scenes = new Dictionary<string, EVRONIAObject>();
        var modals = new Dictionary<string, EVRONIAObject>();
        foreach ((string name, string type) in s_scenePrefabs)
            register(scenes, name, s_game.GetType(type), layout);
        foreach ((string name, string type) in s_modalPrefabs)
            register(modals, name, s_game.GetType(type), null);
        foreach (Type type in s_game.GetTypes())
        {
            if (type.IsAbstract)
                continue;
            if (type.IsSubclassOf(typeof(EVRONIASceneBase)))
                register(scenes, type.Name, type, layout);
            else if (type.IsSubclassOf(typeof(EVRONIAModal)))
                register(modals, type.Name, type, null);
        }
        set(storage, "scenes", new List<EVRONIAObject>(scenes.Values).ToArray());
        set(storage, "modals", new List<EVRONIAObject>(modals.Values).ToArray());
        storage.sceneAppLoad = scenes["lgsappload"];
        scenes.TryGetValue("lgsnotavailable", out storage.sceneNotFound);
        scenes.TryGetValue("lgsdownloading", out storage.sceneDownloading);

        root.SetActive(true);
        return root;
    }

    static void register(Dictionary<string, EVRONIAObject> into, string name, Type type, EVRONIAObject layout)
    {
        if (type == null || into.ContainsKey(name.ToLower()))
            return;
        Component c = prefab(name, type);
        if (layout != null)
            c.gameObject.AddComponent<EVRONIASceneLayout>().m_layout = layout;
        into.Add(name.ToLower(), (EVRONIAObject)c);
    }

    /// <summary>
    /// A prefab asset: a GameObject outside the scene with the component, filled.
    /// </summary>
    static Component prefab(string name, Type type, int depth = 0)
    {
        GameObject go = new GameObject(name);
        StandInPlayer.MarkAsset(go);
        go.AddComponent<RectTransform>();
        Component c = go.AddComponent(type);
        fill(c, depth);
        return c;
    }

    /// <summary>
    /// A child of parent with a RectTransform: the GameObject for a null type, else the component.
    /// </summary>
    static object child(GameObject parent, string name, Type type)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        RectTransform rt = go.AddComponent<RectTransform>();
        if (type == null)
            return go;
        if (type == typeof(RectTransform) || type == typeof(Transform))
            return rt;
        return go.AddComponent(type);
    }

    /// <summary>
    /// Sets the fields Unity would deserialize for a prefab made with placeholder art: empty
    /// strings, arrays and lists, new serializable objects, and a blank child for each scene
    /// object reference; the game's own components are filled two levels deep. References to
    /// other prefabs (typed EVRONIAObject) and hidden fields stay empty.
    /// </summary>
    static void fill(Component c, int depth)
    {
        for (Type t = c.GetType(); t != null && t != typeof(EVRONIAObject) && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), false))
                    continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;

                Type ft = f.FieldType;
                bool unset = f.GetValue(c) == null;
                if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (unset)
                        f.SetValue(c, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                }
                else if (ft == typeof(GameObject))
                {
                    f.SetValue(c, child(c.gameObject, f.Name, null));
                }
                else if (ft == typeof(EVRONIAObject))
                {
                    if (unset && depth < 2)
                        f.SetValue(c, prefabOf(f.Name, depth + 1));
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (ft.IsAbstract || ft == typeof(MonoBehaviour) || (ft.Assembly == s_game && depth >= 2))
                        continue;
                    Component v = (Component)child(c.gameObject, f.Name, ft);
                    if (v != null && ft.Assembly == s_game)
                        fill(v, depth + 1);
                    f.SetValue(c, v);
                }
                else if (unset && ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !ft.IsAbstract
                    && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }
    }

    static readonly Dictionary<Type, EVRONIAObject> s_prefabs = new Dictionary<Type, EVRONIAObject>();

    /// <summary>
    /// A reference to another prefab names its view: AvatarPrefab holds an EVRONIAAvatar. One
    /// blank prefab per view class; null when no class fits the name.
    /// </summary>
    static EVRONIAObject prefabOf(string field, int depth)
    {
        string name = "EVRONIA" + System.Text.RegularExpressions.Regex.Replace(field, "^m_|Prefab$", "");
        Type type = s_game.GetType(name, false, true);
        if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(EVRONIAObject)))
            return null;
        if (!s_prefabs.TryGetValue(type, out EVRONIAObject p))
            s_prefabs[type] = p = (EVRONIAObject)prefab(type.Name, type, depth);
        return p;
    }

    static void set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }
}
