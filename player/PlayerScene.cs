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
public static partial class PlayerScene
{
    // Each kind of game adds the art of its views to the tables below (PlayerScene.<kind>.cs).
    static PlayerScene()
    {
        durakBuraGames();
        trickGames();
        boardGames();
        casinoGames();
        billiardsGames();
        slotGames();
    }

    static partial void durakBuraGames();
    static partial void trickGames();
    static partial void boardGames();
    static partial void casinoGames();
    static partial void billiardsGames();
    static partial void slotGames();

    static readonly Assembly s_game = typeof(EVRONIARoot).Assembly;
    static readonly Type[] s_types = s_game.GetTypes();

    // Prefabs whose name is not their class's name: prefab name, class name.
    static readonly (string name, string type)[] s_scenePrefabs =
    {
        ("LGSRoom", "LGSRoomQuick"), ("LGSChat", "LGSCommunication"), ("LGSProfileMy", "LGSProfile"), ("LGSMiniProfileMy", "LGSProfile"),
        ("LGSLogonSocialVK", "LGSLogonSocial"), ("LGSLogonSocialFB", "LGSLogonSocial"), ("LGSLogonSocialOK", "LGSLogonSocial"),
    };
    static readonly (string name, string type)[] s_modalPrefabs =
    {
        ("EVRONIAWait", "EVRONIAModalWait"), ("EVRONIAWaitLarge", "EVRONIAModalWait"),
        ("EVRONIAPickerString", "EVRONIASinglePicker"), ("EVRONIAPickerCountry", "EVRONIASinglePicker"),
    };
    const string s_card = "SELSALIO.Game.Common.Card.EVRONIACard";
    // Prefab references whose field does not name their view: [owner class.]field, class name.
    static readonly Dictionary<string, string> s_fieldPrefabs = new Dictionary<string, string>
    {
        ["profilePrefab"] = "EVRONIAMiniProfile", ["infoPrefab"] = "EVRONIAMiniProfileUser", ["giftPrefab"] = "EVRONIAUserPresentList",
        ["awardPrefab"] = "EVRONIAUserAwardList", ["photoPrefab"] = "SELSALIO.Common.Photo.EVRONIAUserPhoto",
        ["EVRONIAModalProfile.photoPrefab"] = "SELSALIO.Common.Photo.EVRONIAModalUserPhoto", ["UserPhotoCellPrefab"] = "SELSALIO.Common.Photo.EVRONIAUserPhotoCell",
        ["UserGiftPrefab"] = "EVRONIAUserGiftList", ["UserPresentPrefab"] = "EVRONIAUserPresentList", ["UserAwardPrefab"] = "EVRONIAUserAwardList",
        ["chatViewPrefab"] = "EVRONIAChat", ["contactViewPrefab"] = "EVRONIAContacts", ["findViewPrefab"] = "EVRONIAUserFind",
        ["reportViewPrefab"] = "EVRONIABugReport", ["EVRONIANews.m_newsPrefab"] = "EVRONIANewsCell", ["GiftCellPrefab"] = "EVRONIAPresentCell",
        ["GiftCellHolderPrefab"] = "EVRONIAPresentCellHolder", ["UserGiftCellHolderPrefab"] = "EVRONIAScrollCellHolder",
        ["UserAwardCellHolderPrefab"] = "EVRONIAScrollCellHolder", ["UserCellHolderPrefab"] = "EVRONIAScrollCellHolder",
        ["m_commonUserCellHolderPrefab"] = "EVRONIAContactsUserCellHolder", ["m_commonUserCell"] = "EVRONIAUser", ["m_chatUserCell"] = "EVRONIAUser",
        ["m_chatUserMessageCell"] = "EVRONIAContactsMessage", ["m_chatMyMessageCell"] = "EVRONIAContactsMessage",
        ["m_contactsUserMessageToAllCell"] = "EVRONIAContactsMessage", ["m_contactsMyMessageToAllCell"] = "EVRONIAContactsMessage",
        ["statPrefab"] = "EVRONIAStatCell", ["gameStatPrefab"] = "PeltaTiatatCell", ["historyPrefab"] = "EVRONIAHistoryCell",
        ["historyAltPrefab"] = "EVRONIAHistoryAltCell", ["achievesPrefab"] = "EVRONIAAchievesCell",
        ["m_userInfoScreen"] = "LGSUserInfo", ["EVRONIATop.m_topUserCellPrefab1"] = "EVRONIATopUserCell",
        ["CellHolderPrefab"] = "EVRONIAScrollCellHolder", ["CellPrefab"] = "EVRONIAPickerItemString",   // a picker's wheel cells
        ["LGSCategory.categoryCellPrefab"] = "EVRONIACategoryCollectionCategoryCell", ["LGSCategory.roomCellPrefab"] = "EVRONIACategoryCollectionRoomCell",
        ["LGSCategory.quickCellPrefab"] = "EVRONIACategoryCollectionQuickCell", ["LGSCategory.emptyCellPrefab"] = "EVRONIACategoryCell",
        ["LGSRoomQuick.CellCollectionPrefab"] = "EVRONIAQuickCollection", ["EVRONIAQuickCollection.tableCellPrefab"] = "EVRONIAQuickTableCell",
        ["EVRONIAQuickCollection.freePrefab"] = "EVRONIAScrollCellHolder", ["tableInfoUserCellPrefab"] = "EVRONIAUser",
        ["tableInfoConventionCellPrefab"] = "EVRONIATableInfoCell", ["EVRONIAQuickUserPlace.m_manPrefab"] = "EVRONIAQuickMan",
        ["EVRONIACardSpriteStorage.CardPrefab"] = s_card, ["EVRONIACardSpriteStorage.CardTrumpPrefab"] = s_card + "Trump",
        ["EVRONIACardSpriteStorage.DeckPrefab"] = s_card + "Deck", ["EVRONIACardSpriteStorage.FieldPrefab"] = s_card + "Field",
        ["EVRONIACardSpriteStorage.FieldActivePrefab"] = s_card + "FieldActive", ["EVRONIACardSpriteStorage.FieldRoundPrefab"] = s_card + "FieldRound",
        ["EVRONIACardSpriteStorage.HandLinePrefab"] = s_card + "HandLine", ["EVRONIACardSpriteStorage.HandFanPrefab"] = s_card + "HandFan",
        ["EVRONIACardSpriteStorage.HandActivePrefab"] = s_card + "HandActive", ["EVRONIACardSpriteStorage.HandActiveClickPrefab"] = s_card + "HandActiveClick",
        ["EVRONIACardSpriteStorage.HandColumnActivePrefab"] = s_card + "HandColumnActive", ["EVRONIACardSpriteStorage.TrashPrefab"] = s_card + "Trash",
        ["EVRONIACardSpriteStorage.TrickPrefab"] = s_card + "Trick",
        ["EVRONIAGamePlace.placeBasePrefab"] = s_place + "Base", ["EVRONIAGamePlace.placeTimerGamePrefab"] = "SELSALIO.Game.EVRONIAGamePlaceTimer",
        ["EVRONIAGamePlace.placeTimerTurnPrefab"] = "SELSALIO.Game.EVRONIAGamePlaceTimer", ["EVRONIAGamePlace.placeTimerSinglePrefab"] = "SELSALIO.Game.EVRONIAGamePlaceTimer",
        ["EVRONIAGamePlace.placeShinePrefab"] = s_place + "Shine", ["EVRONIAGamePlace.placeScorePrefab"] = "EVRONIAGamePlaceScore",
        ["EVRONIAPokerChipStorage.PokerChipPrefab"] = "SELSALIO.Game.Poker.EVRONIAPokerChip", ["EVRONIAPokerChipStorage.PokerChipStackPrefab"] = "SELSALIO.Game.Poker.EVRONIAPokerChipStack",
        ["EVRONIAPokerChipStorage.PokerChipStackPlacePrefab"] = "SELSALIO.Game.Poker.EVRONIAPokerChipStack", ["EVRONIAGame.gameChatModalPrefab"] = "SELSALIO.Game.Common.Modal.EVRONIAGameChatModal",
        ["EVRONIAGame.modalGameRoundResultPrefab"] = "SELSALIO.Game.Common.Modal.EVRONIAGameRoundResult", ["EVRONIAGame.modalGameResultPrefab"] = "SELSALIO.Game.Common.Modal.EVRONIAGameResult",
    };

    const string s_place = "SELSALIO.Game.Common.Place.EVRONIAGamePlace";

    // Arrays the code indexes by a length of its own: class, field, entries the prefab holds.
    static readonly List<(string type, string field, int length)> s_lengths = new List<(string, string, int)>
    {
        ("LGSHelpTopic", "topics", 7),   // one label per entry of m_helps
        ("EVRONIAGameResult", "Player", 6), ("EVRONIAGameRoundResult", "Player", 6),   // a standings row per seat, six as the code blanks them
    };

    // Named children a view's layout holds for the code to find: class, paths ("a/b" nests b in a).
    static readonly Dictionary<string, string[]> s_layout = new Dictionary<string, string[]>
    {
        ["EVRONIAGamePlaceBase"] = new[] { "Label - Nick" },
        ["EVRONIAPoker"] = new[] { "Chips:SELSALIO.Game.Poker.EVRONIAPokerChipStorage", "Button", "Tips" },
    };

    // The seats of a board game view: class, seat view of my place, seat view of the others'.
    static readonly Dictionary<string, (Type my, Type other)> s_seats = new Dictionary<string, (Type, Type)>
    {
        ["EVRONIAPoker"] = (typeof(SELSALIO.Game.Poker.Place.EVRONIAPokerPlaceMy), typeof(SELSALIO.Game.Poker.Place.EVRONIAPokerPlaceOther)),
    };
    static readonly string[] s_aligns = { "MY", "UR", "UL", "DR" };
    // What a prefab holds once its fields are filled (a control hidden until its view shows it): class, finisher.
    static readonly Dictionary<string, Action<Component>> s_art = new Dictionary<string, Action<Component>>();
    // The modules of the default pack: a builder each, given the Modules object.
    static readonly List<Func<GameObject, LGModule>> s_modules = new List<Func<GameObject, LGModule>>();
    // What a view's table layout holds beyond named children (widgets with their own values): view class, builder.
    static readonly Dictionary<string, Action<GameObject>> s_tableArt = new Dictionary<string, Action<GameObject>>();
    // A view's seat alignments when they are not s_aligns (view class), and a table's (view class_place count).
    static readonly Dictionary<string, string[]> s_seatAligns = new Dictionary<string, string[]>();
    // The place counts a view's conventions allow, each a table layout; a view not named has tables of two.
    static readonly Dictionary<string, int[]> s_places = new Dictionary<string, int[]>();
    // Children and prefabs the code finds by a name of their own: [owner class.]field or class, name.
    static readonly Dictionary<string, string> s_names = new Dictionary<string, string>
    {
        ["EVRONIAGamePlace.placeBasePlace"] = "BasePlace", ["EVRONIAGamePlaceBase"] = "GameBasePlaceMY2",
    };

    // The values of a form's options where they are a convention's codes: owner class.field of the choice group, values.
    static readonly Dictionary<string, string[]> s_options = new Dictionary<string, string[]>();

    // The form's handler a choice group's toggles call when they change, as its prefab wires them: owner class.field, handler.
    static readonly Dictionary<string, string> s_handlers = new Dictionary<string, string>();

    // Values a prefab sets in its fields: owner class.field, value.
    static readonly Dictionary<string, object> s_values = new Dictionary<string, object>
    {
        ["EVRONIANavBarLobby.m_screenGift"] = "LGSUserGift", ["EVRONIANavBarLobby.m_screenAward"] = "LGSUserAward",
        ["EVRONIACompetition.m_userCount"] = 15,   // the rows a competition tab holds
    };

    static string[] names(string format, int rows, int cols, string alt = null)
    {
        var list = new List<string>();
        for (int y = 0; y < rows; y++)
            for (int x = 0; x < cols; x++)
            {
                list.Add(string.Format(format, y, x));
                if (alt != null)
                    list.Add(string.Format(alt, y, x));
            }
        return list.ToArray();
    }

    /// <summary>
    /// Builds the scene for a target LGConfig knows; EVRONIARoot starts the application on the
    /// first frame.
    /// </summary>
    public static GameObject build(string target)
    {
        if (LGConfig.application(target) == null)
            throw new ArgumentException("unknown target '" + target + "'");
        s_prefabs.Clear();
        s_namedPrefabs.Clear();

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
        er.m_camera = (Camera)child(root, "Main Camera", typeof(Camera));
        set(er, "DebugTextField", child(root, "DebugTextField", typeof(Text)));
        // the sound player with its three audio sources; no sound storages (there are no clips here)
        var sounds = (SELSALIO.Common.Sound.EVRONIASoundPlayer)child(root, "Sounds", typeof(SELSALIO.Common.Sound.EVRONIASoundPlayer));
        sounds.sourceOneShot = (AudioSource)child(sounds.gameObject, "OneShot", typeof(AudioSource));
        sounds.sourceLoop1 = (AudioSource)child(sounds.gameObject, "Loop1", typeof(AudioSource));
        sounds.sourceLoop2 = (AudioSource)child(sounds.gameObject, "Loop2", typeof(AudioSource));
        set(er, "Sounds", sounds.gameObject);

        GameObject modules = (GameObject)child(root, "Modules", null);
        LGModule pack = modules.AddComponent<LGModule>();
        pack.m_isDefaultPack = true;
        pack.m_specific = "";
        pack.modules = s_modules.ConvertAll(m => m(modules)).ToArray();   // the games' common modules (lights, materials)
        pack.m_gameStorage = modules.AddComponent<PeltaTiatorage>();
        set(pack.m_gameStorage, "games", games(target));
        pack.m_spriteStorage = modules.AddComponent<EVRONIASpriteStorage>();
        pack.m_spriteStorage.m_collections = new EVRONIASpriteCollection[0];
        EVRONIAPrefabStorage storage = pack.m_prefabStorage = modules.AddComponent<EVRONIAPrefabStorage>();

        EVRONIALayoutNavbar layout = (EVRONIALayoutNavbar)prefab("Layout", typeof(EVRONIALayoutNavbar));
        layout.navbarType = (EVRONIAObject)prefab("NavBar", typeof(EVRONIANavBarBase));
        layout.m_waitType = (EVRONIAObject)prefab("Wait", typeof(EVRONIAWait));
        // The lobby and the bank carry the lobby bars: the navbar with the balance, and the top toolbar.
        EVRONIALayoutNavbarToolbar lobbyLayout = (EVRONIALayoutNavbarToolbar)prefab("LayoutLobby", typeof(EVRONIALayoutNavbarToolbar));
        lobbyLayout.navbarType = (EVRONIAObject)prefab("NavBarLobby", typeof(EVRONIANavBarLobby));
        lobbyLayout.toolbarType = (EVRONIAObject)prefab("ToolBarLobby", typeof(EVRONIAToolBarLobby));
        lobbyLayout.m_waitType = layout.m_waitType;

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
                register(scenes, type.Name, type, type == typeof(LGSLobby) || type == typeof(LGSBank) ? lobbyLayout : layout);
            else if (type.IsSubclassOf(typeof(EVRONIAModal)))
                register(modals, type.Name, type, null);
        }
        foreach ((Component c, FieldInfo f, string name) in s_sceneRefs)
            f.SetValue(c, scenes.GetValueOrDefault(name.ToLower()));
        s_sceneRefs.Clear();
        set(storage, "scenes", new List<EVRONIAObject>(scenes.Values).ToArray());
        set(storage, "modals", new List<EVRONIAObject>(modals.Values).ToArray());
        storage.sceneAppLoad = scenes["lgsappload"];
        scenes.TryGetValue("lgsnotavailable", out storage.sceneNotFound);
        scenes.TryGetValue("lgsdownloading", out storage.sceneDownloading);

        root.SetActive(true);
        return root;
    }

    // The games of the asset pack: handle prefix, adapter class, game view class, convention view stem.
    static readonly (string prefix, string adapter, string view, string convention)[] s_games =
    {
        ("durak2", "SELSALIO.Game.Durak.LGADurak", "EVRONIADurak", "Durak"), ("bura", "SELSALIO.Game.Bura.LGABura", "EVRONIABura", "Bura"),
        ("debertz", "SELSALIO.Game.Debertz.LGADebertz", "EVRONIADebertz", "Debertz"), ("devatka", "SELSALIO.Game.Devatka.LGADevatka", "EVRONIADevatka", "Devatka"),
        ("joker", "SELSALIO.Game.Joker.LGAJoker", "EVRONIAJoker", "Joker"), ("preference", "SELSALIO.Game.Pref.LGAPref", "EVRONIAPref", "Pref"),
        ("thousand", "SELSALIO.Game.Tysacha.LGATysacha", "EVRONIATysacha", "Tysacha"), ("domino", "SELSALIO.Game.Domino.LGADomino", "EVRONIADomino", "Domino"),
        ("nardik", "SELSALIO.Game.Nardi.LGANardi", "EVRONIANardi", "Nardik"), ("nardid", "SELSALIO.Game.Nardi.LGANardi", "EVRONIANardi", "Nardid"),
        ("shahmati", "SELSALIO.Game.Shahmati.LGAShahmati", "EVRONIAShahmati", "Shahmati"), ("shashki", "SELSALIO.Game.Shashki.LGAShashki", "EVRONIAShashki", "Shashki"),
        ("poddavki", "SELSALIO.Game.Shashki.LGAShashki", "EVRONIAShashki", "Shashki"), ("ugolki", "SELSALIO.Game.Shashki.LGAShashki", "EVRONIAShashki", "Shashki"),
        ("pokers", "SELSALIO.Game.Poker.LGAPoker", "EVRONIAPoker", "Poker"), ("roulette", "SELSALIO.Game.Roulette.LGARoulette", "EVRONIARoulette", "Roulette"),
        ("blackjack", "SELSALIO.Game.Blackjack.LGABlackjack", "EVRONIABlackjack", "Blackjack"), ("snooker", "SELSALIO.Game.Billiards.LGABilliards", "EVRONIABilliards", "Snooker"),
        ("pool", "SELSALIO.Game.Billiards.LGABilliards", "EVRONIABilliards", "Pool8"), ("piramida", "SELSALIO.Game.Billiards.LGABilliards", "EVRONIABilliards", "Pool8"),
        ("yahtzee", "SELSALIO.Game.Yahtzee.LGAYahtzee", "EVRONIAYahtzee", "Yahtzee"), ("slots_m3goldbag", "SELSALIO.Game.Match3.LGAMatch3", "EVRONIAMatch3Template", "Match3"),
        ("slots_m3dragon", "SELSALIO.Game.Match3.LGAMatch3", "EVRONIAMatch3Template", "Match3"),
        ("slots", "SELSALIO.Game.Slots.LGASlotTemplate", "EVRONIASlotTemplate", "Match3"),   // a reel slot's fixed convention is match-3's
    };

    /// <summary>
    /// One description per game the target supports, named as LGModule.hasAvailableGame looks it up
    /// ("lg" + handle without underscores + "description"), with blank window, view and convention
    /// prefabs. Offline games are left out: the client has no adapter for them.
    /// </summary>
    static LGGameDescription[] games(string target)
    {
        var list = new List<LGGameDescription>();
        EVRONIAObject window = (EVRONIAObject)prefab("EVRONIAGameWindow", typeof(EVRONIAGameWindow));
        for (int id = 1; id < 100; id++)   // LGConfig numbers its games below 100
        {
            string handle = LGConfig.handle(id);
            if (handle == null || LGConfig.isOfflineGame(handle) || !LGConfig.isGameSupportedByTarget(id, target))
                continue;
            var g = Array.Find(s_games, x => handle.StartsWith(x.prefix));
            LGGame game = (LGGame)prefab("lg" + handle.Replace("_", "") + "description", typeof(LGGame));
            game.gameName = handle;
            game.isCasinoGame = LGConfig.isCasinoGame(handle);
            game.isSlotGame = LGConfig.isSlotGame(handle);
            game.serverVersion = "1.2";
            game.clientVersion = "1.0";
            game.m_gameAdapterName = g.adapter;
            game.GameWindow = window;
            game.GameView = s_handleView?.Invoke(handle) ?? viewPrefab(g.view, typeof(SELSALIO.Game.Common.EVRONIAGame));
            gameArt(game.GameView, Array.IndexOf(s_cardGames, g.convention) >= 0);
            game.GameConventionView = viewPrefab("EVRONIA" + g.convention + "Convention", typeof(SELSALIO.Game.Common.Convention.EVRONIAGameConvention));
            game.GameQuickConventionView = viewPrefab("EVRONIA" + g.convention + "QuickConvention", typeof(SELSALIO.Game.Common.Convention.EVRONIAGameQuickConvention));
            list.Add(game);
        }
        return list.ToArray();
    }

    // The game view of a handle whose own prefab holds other art than its view class's blank one (a slot's engine), else null.
    static Func<string, EVRONIAObject> s_handleView;

    static readonly string[] s_cardGames = { "Durak", "Bura", "Debertz", "Devatka", "Joker", "Pref", "Tysacha", "Poker", "Blackjack" };

    // A game view's placeholder art: the table-conditions panel with its grid and, in a card game, the card storage.
    static void gameArt(EVRONIAObject view, bool cards)
    {
        string name = view.GetType().Name;
        if (s_places.ContainsKey(name) && s_layout.ContainsKey(name + "_" + s_places[name][0]))
            return;   // its table layouts hold its art (PlayerScene.<kind>.cs)
        if (view.GetComponentInChildren<SELSALIO.Game.Common.EVRONIAGrid>(true) == null)
            fill((Component)child((GameObject)child(view.gameObject, "Conditions", null), "Grid", typeof(SELSALIO.Game.Common.EVRONIAGrid)), 1);
        if (!cards || view.GetComponentInChildren<SELSALIO.Game.Common.Card.EVRONIACardSpriteStorage>(true) != null)
            return;
        fill((Component)child(view.gameObject, "Cards", typeof(SELSALIO.Game.Common.Card.EVRONIACardSpriteStorage)), 1);
        foreach (string place in new[] { "Trump", "Suit", "Deck", "Trash", "Field", "Hand", "HandOpen", "Turner", "Fres", "trump1", "Trump2", "Trump3" })
        {
            // the card places of the table, each with the card frame the collections scale to
            RectTransform at = (RectTransform)child(view.gameObject, place, typeof(RectTransform));
            at.sizeDelta = ((RectTransform)child(at.gameObject, "card", typeof(RectTransform))).sizeDelta = new Vector2(100, 140);
        }
    }

    // The blank prefab of the view class of that name, or of the common class when the game has none.
    static EVRONIAObject viewPrefab(string name, Type common)
    {
        Type type = Array.Find(s_game.GetTypes(), t => t.Name == name && common.IsAssignableFrom(t)) ?? common;
        if (!s_prefabs.TryGetValue(type, out EVRONIAObject p))
            s_prefabs[type] = p = (EVRONIAObject)prefab(type.Name, type);
        return p;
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
        Component c = go.AddComponent(type);
        if (c is Button button)
            button.targetGraphic = go.AddComponent<Image>();   // a button's art is its image, as Unity's default button
        if (c is ScrollRect scroll)
            scroll.content = (RectTransform)child(go, "Content", typeof(RectTransform));   // a scroll view holds its content
        return c;
    }

    /// <summary>
    /// Sets the fields Unity would deserialize for a prefab made with placeholder art: empty
    /// strings, arrays and lists, new serializable objects, and a blank child for each scene
    /// object reference; the game's own components are filled two levels deep. References to
    /// other prefabs (typed EVRONIAObject) hold the whole blank prefab of their view; hidden fields stay empty.
    /// </summary>
    static void fill(Component c, int depth)
    {
        if (s_parts.TryGetValue(c.GetType().Name, out Type own))
            c.gameObject.AddComponent(own);
        if (c is EVRONIASelectableGroup group)
            choices(group);
        layout(c, depth);
        for (Type t = c.GetType(); t != null && t != typeof(EVRONIAObject) && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), false))
                    continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;

                if (s_values.TryGetValue(t.Name + "." + f.Name, out object value))
                {
                    f.SetValue(c, value);
                    continue;
                }
                Type ft = f.FieldType;
                bool unset = f.GetValue(c) == null;
                if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    int length = s_lengths.Find(l => l.type == t.Name && l.field == f.Name).length;
                    if (unset && length > 0)
                    {
                        // as many blank children as the code indexes
                        Array a = Array.CreateInstance(ft.GetElementType(), length);
                        for (int i = 0; i < length; i++)
                        {
                            object e = child(c.gameObject, f.Name + i, ft.GetElementType());
                            if (e is Component row && row.GetType().Assembly == s_game)
                                fill(row, depth + 1);   // a row of the game's own class holds its parts
                            a.SetValue(e, i);
                        }
                        f.SetValue(c, a);
                    }
                    else if (unset)
                        f.SetValue(c, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                    if (ft == typeof(EVRONIAObject[]) && ((Array)f.GetValue(c)).Length == 0 && prefabOf(f.Name, t.Name, t) is EVRONIAObject one)
                        f.SetValue(c, new[] { one });   // a list of cell prefabs holds one blank cell
                }
                else if (ft == typeof(GameObject))
                {
                    // a template prefab (a board's cell) is the blank prefab of its view, else a blank child
                    string owner = s_fieldPrefabs.ContainsKey(c.GetType().Name + "." + f.Name) ? c.GetType().Name : t.Name;   // a subclass's own art first
                    EVRONIAObject template = s_fieldPrefabs.ContainsKey(owner + "." + f.Name) ? prefabOf(f.Name, owner, c.GetType()) : null;
                    f.SetValue(c, template != null ? template.gameObject : child(c.gameObject, s_names.GetValueOrDefault(t.Name + "." + f.Name) ?? f.Name, null));
                }
                else if (ft == typeof(EVRONIAObject))
                {
                    if (unset)
                        f.SetValue(c, prefabOf(f.Name, t.Name, t));
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (typeof(EVRONIASceneBase).IsAssignableFrom(ft))
                    {
                        if (s_fieldPrefabs.TryGetValue(f.Name, out string scene))
                            s_sceneRefs.Add((c, f, scene));   // set once the scene prefabs are made
                        continue;
                    }
                    if (ft == typeof(Graphic) || ft == typeof(MaskableGraphic))
                        ft = typeof(Image);   // placeholder art: an image
                    if (ft.IsAbstract || ft == typeof(MonoBehaviour) || (ft.Assembly == s_game && depth >= 3))
                        continue;
                    if (f.Name == "m_owner")
                    {
                        // a part's owner is the nearest parent of that type, as the prefab wires it
                        for (Transform p = c.transform.parent; p != null && f.GetValue(c) == null; p = p.parent)
                            f.SetValue(c, p.GetComponent(ft));
                        continue;
                    }
                    // a cell's UserView is the cell's own object
                    Component v = f.Name == "UserView" ? c.gameObject.AddComponent(ft) : (Component)child(c.gameObject, s_names.GetValueOrDefault(t.Name + "." + f.Name) ?? f.Name, ft);
                    if (v != null && s_parts.TryGetValue(t.Name + "." + f.Name, out Type part))
                        v.gameObject.AddComponent(part);
                    if (v != null && ft.Assembly == s_game)
                        fill(v, depth + 1);
                    if (v is EVRONIASelectableGroup options && s_options.TryGetValue(t.Name + "." + f.Name, out string[] values))
                        choices(options, values);
                    if (v is EVRONIASelectableGroup && s_handlers.TryGetValue(t.Name + "." + f.Name, out string handler))
                        v.gameObject.AddComponent<ToggleHandler>().wire(c, handler);
                    f.SetValue(c, v);
                }
                else if (unset && ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !ft.IsAbstract
                    && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
            if (s_nested.TryGetValue(t.Name, out (string child, string parent)[] nests))
                foreach ((string child, string parent) nest in nests)
                    c.transform.Find(nest.child).SetParent(c.transform.Find(nest.parent), false);
        }
        s_art.GetValueOrDefault(c.GetType().Name)?.Invoke(c);
    }


    // A view's named children (a board's cells) and a game's seats: a seat view prefab named for each
    // alignment, and the table layouts with a template per seat.
    static void layout(Component c, int depth)
    {
        string view = c.GetType().Name;
        if (s_layout.TryGetValue(view, out string[] paths))
            build(c.gameObject, paths, depth);
        if (!s_seats.TryGetValue(view, out (Type my, Type other) seat))
            return;
        var views = new List<EVRONIAObject>();
        string[] aligns = s_seatAligns.GetValueOrDefault(view) ?? s_aligns;
        for (int i = 0; i < aligns.Length; i++)
            views.Add((EVRONIAObject)prefab(view + "_" + aligns[i], i == 0 ? seat.my : seat.other, depth + 1));
        set(c, "placeViewPrefabs", views.ToArray());
        // The table layouts the view instantiates when one enters as player or as waiter or watcher: one per
        // place count its conventions allow ("Table_N"; 22 is a team table of four), each with a seat template
        // per place and the table's own children.
        var tables = new List<EVRONIAObject>();
        foreach (int count in s_places.GetValueOrDefault(view) ?? new[] { 2 })
        {
            EVRONIAObject table = (EVRONIAObject)prefab("Table_" + count, typeof(EVRONIAObject), depth + 1);
            string[] at = s_seatAligns.GetValueOrDefault(view + "_" + count) ?? aligns;
            for (int i = 0; i < (count == 22 ? 4 : count); i++)
                ((SELSALIO.Views.UI.EVRONIATemplate)child(table.gameObject, "Place" + i, typeof(SELSALIO.Views.UI.EVRONIATemplate))).context = at[i];
            if (s_layout.TryGetValue(view + "_" + count, out paths) || s_layout.TryGetValue(view + "_table", out paths))
                build(table.gameObject, paths, depth + 1);
            s_tableArt.GetValueOrDefault(view)?.Invoke(table.gameObject);
            tables.Add(table);
        }
        set(c, "placePPrefabs", tables.ToArray());
        set(c, "placeWPrefabs", tables.ToArray());
    }

    // Named children under a prefab object: "a/b" nests b in a, "name:class" holds that component (a game class
    // filled, as the bone art does, or a UI part: "name:UnityEngine.UI.Text"), "name=WxH" has that size, "name=WxH@X,Y"
    // that place too, and a last "!" keeps it hidden.
    static void build(GameObject root, string[] paths, int depth)
    {
        foreach (string path in paths)
        {
            GameObject at = root;
            string[] sized = path.Split('=');
            foreach (string name in sized[0].Split(':')[0].Split('/'))
            {
                Transform t = at.transform.Find(name);
                at = t != null ? t.gameObject : (GameObject)child(at, name, null);
            }
            if (sized[0].Contains(":") && s_game.GetType(sized[0].Split(':')[1].TrimEnd('!')) is Type own)
                fill(at.AddComponent(own), depth + 1);
            else if (sized[0].Contains(":"))
                at.AddComponent(typeof(Text).Assembly.GetType(sized[0].Split(':')[1].TrimEnd('!')));   // a UI part (a label, an image)
            if (path.EndsWith("!"))
                at.SetActive(false);
            if (sized.Length > 1)
            {
                string[] wh = sized[1].Split('@')[0].Split('x'), xy = (sized[1] + "@0,0").Split('@')[1].Split(',');
                ((RectTransform)at.transform).sizeDelta = new Vector2(int.Parse(wh[0]), int.Parse(wh[1]));
                ((RectTransform)at.transform).anchoredPosition = new Vector2(int.Parse(xy[0]), int.Parse(xy[1]));
            }
        }
    }

    // A choice group's placeholder art: six toggles valued "1" to "6", as a form's options are, or the
    // values its form's options carry (a convention's codes).
    static void choices(EVRONIASelectableGroup group, string[] values = null)
    {
        if (group.m_toggles != null)
            foreach (EVRONIASelection old in group.m_toggles)
                UnityEngine.Object.DestroyImmediate(old.gameObject);
        group.m_toggles = new List<EVRONIASelection>();
        values ??= new[] { "1", "2", "3", "4", "5", "6" };
        for (int i = 0; i < values.Length; i++)
        {
            EVRONIASelection s = (EVRONIASelection)child(group.gameObject, "Option" + (i + 1), typeof(EVRONIASelection));
            s.m_index = i;
            s.m_value = values[i];
            s.m_text = (Text)child(s.gameObject, "Label", typeof(Text));
            s.m_toggle = s.gameObject.AddComponent<Toggle>();
            s.m_toggle.group = group;
            group.m_toggles.Add(s);
        }
    }

    // Parts placeholder art nests: class, (its field's child, the field's child it sits in).
    static readonly Dictionary<string, (string, string)[]> s_nested = new Dictionary<string, (string, string)[]>
    {
        ["EVRONIACategoryCell"] = new[] { ("count", "iconCount") },   // a tile's counter in its badge
        ["EVRONIAUserGiftList"] = new[] { ("GiftBuyButton", "GiftsPlace") },   // the list's first cell, kept when the list clears
        // each tab's content in its tab, so a hidden tab's list starts only when the tab shows
        ["EVRONIAModalUserInfo"] = new[] { ("infoPlace", "profileTab"), ("giftPlace", "giftTab"), ("awardPlace", "awardTab"), ("photoPlace", "photoTab") },
        ["LGSProfile"] = new[] { ("profilePlace", "profileTab"), ("giftPlace", "giftTab"), ("awardPlace", "awardTab"), ("photoPlace", "photoTab") },
    };

    // Components placeholder art carries beside the ones the fields name: class or owner class.field, component.
    static readonly Dictionary<string, Type> s_parts = new Dictionary<string, Type>
    {
        ["LGSRoomQuick.CellCollectionPlace"] = typeof(ScrollRect), ["EVRONIAQuickTableCell.BackShine"] = typeof(Image), ["EVRONIAQuickCollection"] = typeof(GridLayoutGroup),
        ["EVRONIAGame.m_gameLayer"] = typeof(SELSALIO.Game.Common.EVRONIAGameObject), ["EVRONIAPoker"] = typeof(SELSALIO.Game.Poker.EVRONIAAnimHandler),
        ["EVRONIAPoker.m_button1"] = typeof(Text), ["EVRONIAPoker.m_button2"] = typeof(Text), ["EVRONIAPoker.m_button3"] = typeof(Text), ["EVRONIAPoker.m_button4"] = typeof(Text),
        ["EVRONIAPoker.m_button5"] = typeof(Text), ["EVRONIAPoker.m_button21"] = typeof(Text), ["EVRONIAPoker.m_button22"] = typeof(Text),   // the action buttons' labels
        ["EVRONIAUserGiftList"] = typeof(RectMask2D), ["EVRONIAUserPresentList"] = typeof(RectMask2D), ["EVRONIAUserAwardList"] = typeof(RectMask2D),
        ["EVRONIAUserFind"] = typeof(RectMask2D),   // a list's scroll view clips its cells
        ["EVRONIATopUserCellHolder"] = typeof(LayoutElement),   // a top row's height
    };

    static readonly Dictionary<Type, EVRONIAObject> s_prefabs = new Dictionary<Type, EVRONIAObject>();
    static readonly Dictionary<string, EVRONIAObject> s_namedPrefabs = new Dictionary<string, EVRONIAObject>();
    static readonly List<(Component, FieldInfo, string)> s_sceneRefs = new List<(Component, FieldInfo, string)>();

    /// <summary>
    /// A reference to another prefab names its view: AvatarPrefab holds an EVRONIAAvatar. One
    /// blank prefab per view class; null when no class fits the name.
    /// </summary>
    static EVRONIAObject prefabOf(string field, string owner, Type near = null)
    {
        // a modal's field names it after "modal": modalGameVoteBeginPrefab holds an EVRONIAGameVoteBegin
        string name = s_fieldPrefabs.GetValueOrDefault(owner + "." + field) ?? s_fieldPrefabs.GetValueOrDefault(field)
            ?? "EVRONIA" + System.Text.RegularExpressions.Regex.Replace(field, "^(m_)?(modal(?=[A-Z]))?|Prefab$", "");
        Type type = s_game.GetType(name, false, true) ?? nearest(name, near);
        if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(EVRONIAObject)))
            return null;
        // a prefab of the view under a name of its own (a game's own seat plate) is a prefab apart
        string named = s_names.GetValueOrDefault(owner + "." + field);
        if (named != null ? !s_namedPrefabs.TryGetValue(named, out EVRONIAObject p) : !s_prefabs.TryGetValue(type, out p))
        {
            // A referenced prefab is a whole prefab: filled from its top, cached first so references back to it end.
            GameObject go = new GameObject(named ?? s_names.GetValueOrDefault(type.Name) ?? type.Name);
            StandInPlayer.MarkAsset(go);
            go.AddComponent<RectTransform>();
            p = (EVRONIAObject)go.AddComponent(type);
            if (named != null) s_namedPrefabs[named] = p; else s_prefabs[type] = p;
            fill(p, 0);
        }
        return p;
    }

    // The view class of that short name whose namespace is nearest to the owner's (a game's modal in its own folder).
    static Type nearest(string name, Type owner)
    {
        Type best = null;
        int shared = -1;
        foreach (Type t in s_types)
        {
            if (!t.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || t.IsAbstract || !t.IsSubclassOf(typeof(EVRONIAObject)))
                continue;
            int n = 0;
            while (owner?.Namespace != null && t.Namespace != null && n < Math.Min(t.Namespace.Length, owner.Namespace.Length) && t.Namespace[n] == owner.Namespace[n])
                n++;
            if (n > shared)
                (best, shared) = (t, n);
        }
        return best;
    }

    static void set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }
}

/// <summary>
/// A choice group's serialized change event: each of its toggles calls the owner's handler with its new state, as a
/// form's prefab wires its toggles (the owner is the clone's own form, the references of an instantiated prefab being
/// its own parts).
/// </summary>
public class ToggleHandler : MonoBehaviour
{
    public Component m_owner;
    public string m_handler;

    public void wire(Component owner, string handler)
    {
        m_owner = owner;
        m_handler = handler;
    }

    void Awake()
    {
        foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
            t.onValueChanged.AddListener(on =>
            {
                MethodInfo m = m_owner.GetType().GetMethod(m_handler, new[] { typeof(bool) });
                if (m != null)
                    m.Invoke(m_owner, new object[] { on });
                else
                    m_owner.GetType().GetMethod(m_handler, Type.EmptyTypes).Invoke(m_owner, null);   // a handler that reads the toggle itself (a casino coin's)
            });
    }
}
