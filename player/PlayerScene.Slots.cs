using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;

/// <summary>
/// The slot games' art: each handle's view holds the engine its game is written for (the Solreria reel slots, the
/// older reel engine SELSALIO.Slot, match-3), each engine's blank prefab with what it finds on itself and in its
/// children (state, animations, sounds, five reels of three symbols, pay table, popup, the bonus games), and the
/// one-seat table layout.
/// </summary>
public static partial class PlayerScene
{
    // The handles the Solreria engine plays (its files name them); the match-3 ones have their own view; the other slots
    // are the older engine's.
    static readonly string[] s_solreriaSlots = { "slots_m3aladdin", "slots_m3modern", "slots_m3xmas", "slots_m3elixir", "slots_m3forest" };
    const int s_slotSymbols = 12;   // the symbol art of a reel slot: ids 1..12, as its model's symbols count

    static partial void slotGames()
    {
        s_handleView = handle => handle.StartsWith("slots_") && !handle.StartsWith("slots_m3goldbag") && handle != "slots_m3dragon" ? slotView(handle) : null;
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
        s_fieldPrefabs["EVRONIAMatch3Template.m_prefabMatch3Web"] = s_fieldPrefabs["EVRONIAMatch3Template.m_prefabMatch3Mobile"] = "SELSALIO.Game.Match3.LGWMatch3";
    }

    // A reel slot's view: the slot template whose mobile prefab is its engine's blank slot (one a build per engine).
    static EVRONIAObject slotView(string handle)
    {
        Type engine = Array.IndexOf(s_solreriaSlots, handle) >= 0 ? typeof(SELSALIO.Solreria.Slots.LGWSlot) : typeof(SELSALIO.Slot.Slots.LGWSlot);
        var view = (SELSALIO.Game.Slots.EVRONIASlotTemplate)prefab("EVRONIASlotTemplate", typeof(SELSALIO.Game.Slots.EVRONIASlotTemplate));
        if (!s_prefabs.TryGetValue(engine, out EVRONIAObject slot))
            s_prefabs[engine] = slot = slotEngine(engine);
        set(view, "m_prefabSlotMobile", slot);
        set(view, "m_prefabSlotWeb", slot);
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
        toggles(go);

        // what the slot's parts take for their slot is the slot itself
        foreach (Component c in go.GetComponentsInChildren<Component>(true))
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType.IsAssignableFrom(engine) && f.FieldType != typeof(object) && f.GetValue(c) is Component wrong && wrong != slot)
                    {
                        UnityEngine.Object.DestroyImmediate(wrong.gameObject);
                        f.SetValue(c, slot);
                    }
        return (EVRONIAObject)slot;
    }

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
}
