using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Game.Match3;

/// <summary>
/// The slot games' art: each handle's view holds the engine its game is written for (the Solreria reel slots, the
/// older reel engine SELSALIO.Slot, match-3), each engine's blank prefab with what it finds on itself and in its
/// children (state, animations, sounds, five reels of three symbols, pay table, popup, the Triplets bonus; the match-3
/// window's field, score, titles, bars and bets), and the one-seat table layout.
/// </summary>
public static partial class PlayerScene
{
    // The handles the Solreria engine plays (its files name them); the match-3 ones have their own view; the other slots
    // are the older engine's.
    static readonly string[] s_solreriaSlots = { "slots_m3aladdin", "slots_m3modern", "slots_m3xmas", "slots_m3elixir", "slots_m3forest" };
    static readonly string[] s_match3Slots = { "slots_m3goldbag", "slots_m3goldbag2", "slots_m3dragon" };
    const int s_slotSymbols = 12;   // the symbol art of a reel slot: ids 1..12, as its model's symbols count

    static partial void slotGames()
    {
        s_handleView = handle => !handle.StartsWith("slots_") ? null : Array.IndexOf(s_match3Slots, handle) >= 0 ? match3View() : slotView(handle);
        foreach (string view in new[] { "EVRONIASlotTemplate", "EVRONIAMatch3Template" })
        {
            s_seats[view] = (typeof(SELSALIO.Game.Slots.Place.EVRONIASlotTemplatePlaceMy), typeof(SELSALIO.Game.Slots.Place.EVRONIASlotTemplatePlaceMy));
            s_places[view] = new[] { 1 };
        }
        // the slots' common module: the line and symbol materials and the animated balance the slots place beside theirs
        s_modules.Add(modules =>
        {
            var common = (SELSALIO.Game.Slots.LGSlotCommonModule)child(modules, "SlotCommon", typeof(SELSALIO.Game.Slots.LGSlotCommonModule));
            fill(common, 1);
            common.m_animBalance.gameObject.AddComponent<Animator>();   // the balance's rise animation
            common.m_lineMaterial = new Material((Shader)null);
            common.m_symbolMaterial = new Material((Shader)null);
            return common;
        });
    }

    // A reel slot's view: the slot template whose mobile prefab is its engine's blank slot (one a build per engine).
    static EVRONIAObject slotView(string handle)
    {
        Type engine = Array.IndexOf(s_solreriaSlots, handle) >= 0 ? typeof(SELSALIO.Solreria.Slots.LGWSlot) : typeof(SELSALIO.Slot.Slots.LGWSlot);
        var view = (SELSALIO.Game.Slots.EVRONIASlotTemplate)prefab("EVRONIASlotTemplate", typeof(SELSALIO.Game.Slots.EVRONIASlotTemplate));
        if (!s_prefabs.TryGetValue(engine, out EVRONIAObject slot))
            s_prefabs[engine] = slot = slotEngine(engine);
        prefabField(view, "m_prefabSlotMobile", slot);
        prefabField(view, "m_prefabSlotWeb", slot);
        return view;
    }

    static EVRONIAObject slotEngine(Type engine)
    {
        bool solreria = engine.Namespace.StartsWith("SELSALIO.Solreria");
        string ns = solreria ? "SELSALIO.Solreria.Slots." : "SELSALIO.Slot.Slots.";
        Component slot = prefab(engine.Name, engine);
        GameObject go = slot.gameObject;
        fill(go.AddComponent<SELSALIO.Game.Slots.EVRONIASlotState>(), 0);
        clips(go.AddComponent(s_game.GetType(ns + "EVRONIASlotSounds")));
        fill(go.AddComponent(s_game.GetType(ns + "EVRONIASlotAnims")), 0);
        fill(go.AddComponent(s_game.GetType(solreria ? "SELSALIO.Solreria.Slots.EVRONIAAnimHandler" : "SELSALIO.Game.Slots.EVRONIAAnimHandler") ?? typeof(SELSALIO.Game.Slots.EVRONIAAnimHandler)), 0);

        // the plain slot has no match-3 gamble or bonus
        foreach (string part in new[] { "m_match3", "m_match3Bonus", "m_match3Gamble" })
            if (engine.GetField(part)?.GetValue(slot) is Component match3)
            {
                UnityEngine.Object.DestroyImmediate(match3.gameObject);
                set(slot, part, null);
            }

        // five reels of three symbol images, the symbols' art
        var reels = new List<EVRONIAObject>();
        for (int r = 1; r <= 5; r++)
        {
            Component reel = (Component)child(go, "Reel" + r, s_game.GetType(ns + "EVRONIASlotReel"));
            fill(reel, 1);
            set(reel, "m_id", r);
            var images = new List<Image>();
            for (int i = 0; i < 3; i++)
            {
                Image image = (Image)child(reel.gameObject, "Symbol" + i, typeof(Image));
                image.rectTransform.localPosition = new Vector3(0, 150 - 150 * i, 0);
                images.Add(image);
            }
            set(reel, "m_slots", images);
            reels.Add((EVRONIAObject)reel);
        }
        set(slot, "m_reels", reels);
        // a win's animation over each window cell: an animator with the cell's image, in one animation layer
        GameObject layer = (GameObject)child(go, "Anims", null);
        var animators = new Animator[15];
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i] = (Animator)child(layer, "Cell" + (i + 1), typeof(Animator));
            animators[i].gameObject.AddComponent<Image>();
        }
        set(go.GetComponent(s_game.GetType(ns + "EVRONIASlotAnims")), "m_animators", animators);
        var sprites = new Sprite[s_slotSymbols];
        for (int i = 0; i < sprites.Length; i++)
            sprites[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        foreach (string art in new[] { "m_symbols", "m_symbolsSmall", "m_symbolsShadow", "m_symbolsExpanding" })
            set(slot, art, sprites);   // a symbol's picture, small, shadowed and expanded
        set(slot, "m_materialSpriteReels", new Material((Shader)null));
        set(slot, "m_materialSpriteTint", new Material((Shader)null));

        // the pay table, the popup with its text and button, the place of the animated balance beside the balance
        fill((Component)child(go, "PayTable", s_game.GetType(ns + "EVRONIASlotPayTable")), 1);
        Component popup = (Component)child(go, "Popup", s_game.GetType(ns + "EVRONIASlotPopup"));
        child(popup.gameObject, "Text", typeof(Text));
        child(popup.gameObject, "Button", typeof(Button));
        fill(popup, 1);
        child(go, "balance_placer", typeof(RectTransform));
        if (solreria)
            triplets(go);
        toggles(go);

        owner(slot);
        return (EVRONIAObject)slot;
    }

    // What the parts of a game's window take for their window is the window itself (not a blank child of its own).
    static void owner(Component window)
    {
        foreach (Component c in window.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType.IsAssignableFrom(window.GetType()) && f.GetValue(c) is Component wrong && wrong != window && wrong.GetType() == window.GetType())
                    {
                        UnityEngine.Object.DestroyImmediate(wrong.gameObject);
                        f.SetValue(c, window);
                    }
    }

    // The Triplets bonus of a Solreria slot: its popup with the start button, the texts of its score, timer and ten
    // colour wins, and the field with the cell it clones (an animated piece with its cursor).
    static void triplets(GameObject slot)
    {
        var bonus = (SELSALIO.Solreria.Triplets.LGWTriplets)child(slot, "Triplets", typeof(SELSALIO.Solreria.Triplets.LGWTriplets));
        fill(bonus, 1);
        bonus.m_txtWins = new Text[s_tripletColors];
        for (int i = 0; i < s_tripletColors; i++)
            bonus.m_txtWins[i] = (Text)child(bonus.gameObject, "Win" + (i + 1), typeof(Text));
        var board = (SELSALIO.Solreria.Triplets.EVRONIATripletsField)child(bonus.gameObject, "Field", typeof(SELSALIO.Solreria.Triplets.EVRONIATripletsField));
        fill(board, 1);
        Image template = field<Image>(board, "m_cell");
        var cell = template.gameObject.AddComponent<SELSALIO.Solreria.Triplets.EVRONIATripletsCell>();
        fill(cell, 1);
        foreach (Component blank in new Component[] { cell.m_animator, cell.m_field })
            UnityEngine.Object.DestroyImmediate(blank.gameObject);
        cell.m_animator = template.gameObject.AddComponent<Animator>();   // the cell's own animator, its field and piece
        cell.m_field = board;
        cell.m_obj = cell;
        template.gameObject.AddComponent<CellArt>().m_ends = new[] { "disappear" };
        child(template.gameObject, "Label", typeof(Text));
    }
    const int s_tripletColors = 10;   // the Triplets board's colours, one win a colour

    // A slot toggle's art: the Toggle, its Background image and the Checkmark image in it (LGGameToggle finds them).
    static void toggles(GameObject root)
    {
        foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (m.GetType().Name != "LGGameToggle" || m.transform.Find("Background") != null)
                continue;
            Toggle toggle = m.GetComponent<Toggle>() ?? m.gameObject.AddComponent<Toggle>();
            Image back = (Image)child(m.gameObject, "Background", typeof(Image));
            toggle.targetGraphic = back;
            child(back.gameObject, "Checkmark", typeof(Image));
        }
    }

    // A sound set's blank clips: one a clip field, as many as the symbols a list of them (a clip a symbol or a step).
    static void clips(Component sounds)
    {
        fill(sounds, 0);
        for (Type t = sounds.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(AudioClip))
                    f.SetValue(sounds, AudioClip.Create(f.Name, 441, 1, 44100, false));
                else if (f.FieldType == typeof(AudioClip[]))
                {
                    var list = new AudioClip[s_slotSymbols];
                    for (int i = 0; i < list.Length; i++)
                        list[i] = AudioClip.Create((f.Name == "bonus_in_array" ? "bonus-" : "clip_") + (i + 1), 441, 1, 44100, false);   // named by the id it plays for
                    f.SetValue(sounds, list);
                }
            }
    }

    // The match-3 view: the template whose web and mobile prefabs are the match-3 window, one for the three handles.
    static EVRONIAObject match3View()
    {
        if (s_prefabs.TryGetValue(typeof(EVRONIAMatch3Template), out EVRONIAObject view))
            return view;
        view = (EVRONIAObject)prefab("EVRONIAMatch3Template", typeof(EVRONIAMatch3Template));
        EVRONIAObject window = match3Window();
        prefabField(view, "m_prefabMatch3Web", window);
        prefabField(view, "m_prefabMatch3Mobile", window);
        return s_prefabs[typeof(EVRONIAMatch3Template)] = view;
    }

    // A view's field that holds the prefab it instantiates on entering (its game's window), not a blank child of its own.
    static void prefabField(Component view, string name, EVRONIAObject prefab)
    {
        if (field<Component>(view, name) is Component blank)
            UnityEngine.Object.DestroyImmediate(blank.gameObject);
        set(view, name, prefab);
    }

    // The match-3 window: its sounds, the field with the cell it clones, the score, titles, progress bars, balance and
    // popup it finds in its children, the five bet toggles with the buttons over the locked ones, start and auto.
    static EVRONIAObject match3Window()
    {
        var window = (LGWMatch3)prefab("LGWMatch3", typeof(LGWMatch3));
        GameObject go = window.gameObject;
        clips(go.AddComponent<EVRONIAMatch3Sounds>());
        field<Component>(window, "m_buttonStart").gameObject.AddComponent<Outline>();   // the start button blinks by its outline

        var field = (EVRONIAMatch3FieldCorner)child(go, "Field", typeof(EVRONIAMatch3FieldCorner));
        field.gameObject.AddComponent<EVRONIAAnimHandler>();
        fill(field, 1);
        set(field, "m_boosters", null);   // the plain game has no boosters
        foreach (MonoBehaviour boosters in field.GetComponentsInChildren<SELSALIO.Slot.Match3.EVRONIAMatch3Boosters>(true))
            UnityEngine.Object.DestroyImmediate(boosters.gameObject);
        // the cell: an animated piece whose art shows its colour, with its cursor, line and freezing marks
        var cell = field.m_cell.gameObject.AddComponent<SELSALIO.Slot.Match3.EVRONIAMatch3Cell>();
        cell.gameObject.AddComponent<Animator>();
        fill(cell, 1);
        cell.m_obj = cell;
        cell.m_line.AddComponent<Animator>();
        cell.gameObject.AddComponent<CellArt>().m_ends = new[] { "disappear", "lightning_disappear", "chest_open" };
        child(cell.gameObject, "Label", typeof(Text));
        // the flashes of a line, an explosion and a lightning's bullet
        foreach (Image effect in new[] { field.m_lineHor, field.m_lineVert, field.m_explosion, field.m_bullet })
            effect.gameObject.AddComponent<Animator>();
        field.m_lineHor.gameObject.AddComponent<EVRONIAMatch3Line>();
        field.m_lineVert.gameObject.AddComponent<EVRONIAMatch3Line>();
        field.m_explosion.gameObject.AddComponent<SELSALIO.Slot.Match3.EVRONIAMatch3Explosion>();
        field.m_bullet.gameObject.AddComponent<EVRONIAObject>();
        foreach (Image effect in new[] { field.m_lineHor, field.m_lineVert, field.m_explosion })
            effect.gameObject.AddComponent<CellArt>().m_ends = new[] { "hor", "vert", "explosion" };

        // the score's flying text, the titles, the progress bars with their scalers, the balance, the popup
        var score = (Component)child(go, "Score", typeof(EVRONIAMatch3Score));
        ((Text)child(score.gameObject, "Text", typeof(Text))).gameObject.AddComponent<EVRONIAObject>();
        var title = (Component)child(go, "Title", typeof(EVRONIAMatch3Title));
        fill(title, 1);
        foreach (string part in new[] { "m_shadow", "m_gamewin", "m_gameover", "m_youwin", "m_bigwin", "m_megawin", "m_totalclear", "m_chestisdown" })
            set(title, part, child(title.gameObject, part, typeof(EVRONIAObject)));
        foreach (Type part in new[] { typeof(EVRONIAMatch3Progress), typeof(EVRONIAMatch3ProgressWin), typeof(EVRONIAMatch3ProgressBet), typeof(EVRONIAMatch3Popup) })
        {
            var bar = (Component)child(go, part.Name.Substring(12), part);
            fill(bar, 1);
            if (part.GetField("m_scaler", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(bar) is Image scaler)
                scaler.gameObject.AddComponent<EVRONIAObject>();
        }
        child(go, "Balance", typeof(EVRONIAMatch3Balance));
        window.m_tfBalance.gameObject.AddComponent<EVRONIAObject>();

        // the bets: a toggle group of five, each toggle with its label, and a button over each (shown while it is locked)
        GameObject bets = (GameObject)child(go, "Bets", null);
        ToggleGroup group = bets.AddComponent<ToggleGroup>();
        window.m_togglesBet = new Toggle[s_match3Bets];
        window.m_buttonsBet = new Button[s_match3Bets];
        for (int i = 0; i < s_match3Bets; i++)
        {
            Toggle toggle = window.m_togglesBet[i] = (Toggle)child(bets, "Bet" + (i + 1), typeof(Toggle));
            toggle.group = group;
            toggle.isOn = false;
            toggle.gameObject.AddComponent<SELSALIO.Game.Match3.LGGameToggle>();
            child(toggle.gameObject, "Label", typeof(Text));
            window.m_buttonsBet[i] = (Button)child(bets, "BetLocked" + (i + 1), typeof(Button));
        }
        toggles(go);
        field<Component>(window, "m_checkAuto").GetComponent<Toggle>().isOn = false;   // auto play starts off
        owner(window);
        return window;
    }
    const int s_match3Bets = 5;   // the bets a match-3 game offers (the adapter's prices)

    static T field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o); }

    /// <summary>
    /// The placeholder clips of a board piece (a match-3 or Triplets cell, a line's or an explosion's flash): the clips the
    /// real art plays to their end call the piece's destroy() there (a cell's disappearing or opening, a flash), as their
    /// clip events do. A cell's label shows its place and the colour its animator is given (the real art picks its sprite
    /// by it), and a click on the cell is the cell's click, as its button wires it.
    /// </summary>
    public class CellArt : MonoBehaviour, IPointerClickHandler
    {
        public string[] m_ends;   // the states (or the int parameter) whose clip ends in destroy()
        float m_end = -1;
        const float s_clip = 0.3f;

        public void OnPointerClick(PointerEventData pointer)
        {
            GetComponent<SELSALIO.Slot.Match3.EVRONIAMatch3Cell>()?.click();
            GetComponent<SELSALIO.Solreria.Triplets.EVRONIATripletsCell>()?.click();
        }

        void Update()
        {
            Animator animator = GetComponent<Animator>();
            if (GetComponent<SELSALIO.Slot.Match3.EVRONIAMatch3Cell>() is SELSALIO.Slot.Match3.EVRONIAMatch3Cell cell)
                GetComponentInChildren<Text>().text = cell.posX() + "," + cell.posY() + " " + animator.GetInteger("color");
            if (GetComponent<SELSALIO.Solreria.Triplets.EVRONIATripletsCell>() is SELSALIO.Solreria.Triplets.EVRONIATripletsCell triplet)
                GetComponentInChildren<Text>().text = triplet.posX() + "," + triplet.posY() + " " + animator.GetInteger("color");
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            if (m_end < 0 && Array.Exists(m_ends, end => state.IsName(end) || animator.GetInteger(end) > 0))
                m_end = Time.time + s_clip;
            if (m_end < 0 || Time.time < m_end)
                return;
            m_end = float.MaxValue;
            foreach (MonoBehaviour piece in GetComponents<MonoBehaviour>())
                piece.GetType().GetMethod("destroy", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null)?.Invoke(piece, null);
        }
    }
}
