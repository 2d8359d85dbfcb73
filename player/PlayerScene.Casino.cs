using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;

/// <summary>
/// The casino games' art (Poker, Roulette, Blackjack) and that of Yahtzee and Billiards: their seat views, table
/// layouts with the widgets their views find, and the common modules of Roulette and Blackjack.
/// </summary>
public static partial class PlayerScene
{
    const string s_roulette = "SELSALIO.Game.Roulette.";

    static partial void casinoGames()
    {
        // Roulette: four seats round one table; the table holds the wheel, the board's bet spaces (one per spot the
        // server lists: spot n + 1 is number n), the chips to choose, the panels and the camera that films the wheel.
        s_seats["EVRONIARoulette"] = (typeof(SELSALIO.Game.Roulette.Place.EVRONIARoulettePlace), typeof(SELSALIO.Game.Roulette.Place.EVRONIARoulettePlace));
        s_places["EVRONIARoulette"] = new[] { 4 };
        s_tableArt["EVRONIARoulette"] = rouletteTable;
        s_fieldPrefabs["EVRONIARoulettePrefabs.m_chipStack"] = s_roulette + "Content.ChipStack";
        s_fieldPrefabs["EVRONIARoulettePrefabs.m_modalMinMaxTip"] = s_roulette + "EVRONIARouletteMinMaxTip";
        s_parts["EVRONIARouletteTimer.m_timer"] = typeof(Image);   // the time bar
        s_modules.Add(modules => module(modules, "LGRouletteCommonModule", typeof(SELSALIO.Game.Roulette.LGRouletteCommonModule)));
    }

    static void rouletteTable(GameObject table)
    {
        foreach (string widget in new[] { "EVRONIARouletteInfo", "EVRONIARouletteTimer", "EVRONIARouletteMinMax", "EVRONIARouletteMinMaxTable",
            "EVRONIARouletteButtons", "EVRONIARouletteBalance", "Content.Wheel", "Content.CameraManager", "Content.AudioManager" })
            fill((Component)child(table, widget.Substring(widget.LastIndexOf('.') + 1), s_game.GetType(s_roulette + widget)), 0);
        fill((Component)child(table, "WinSequence", typeof(SELSALIO.Game.Roulette.Content.WinSequence)), 0);   // found by its name
        table.transform.Find("CameraManager").gameObject.AddComponent<Camera>();
        table.transform.Find("AudioManager").gameObject.AddComponent<AudioSource>();
        GameObject coins = (GameObject)child(table, "Coins", null);
        for (int i = 1; i <= 5; i++)
        {
            var coin = (SELSALIO.Game.Roulette.EVRONIARouletteCoin)child(coins, "Coin" + i, typeof(SELSALIO.Game.Roulette.EVRONIARouletteCoin));
            coin.gameObject.AddComponent<Toggle>();
            fill(coin, 0);
            coin.m_id = i;
        }
        var prefabs = (SELSALIO.Game.Roulette.EVRONIARoulettePrefabs)child(table, "Prefabs", typeof(SELSALIO.Game.Roulette.EVRONIARoulettePrefabs));
        fill(prefabs, 0);
        // the table's chip of each coin and of each seat, with its label
        prefabs.m_chipPrefabs = new GameObject[5];
        prefabs.m_chipOtherPrefabs = new GameObject[4];
        for (int i = 0; i < 9; i++)
        {
            var chip = (SELSALIO.Game.Roulette.EVRONIARouletteTableChip)child(prefabs.gameObject, i < 5 ? "Chip" + (i + 1) : "ChipSeat" + (i - 4), typeof(SELSALIO.Game.Roulette.EVRONIARouletteTableChip));
            chip.m_text = (Text)child(chip.gameObject, "m_text", typeof(Text));
            (i < 5 ? prefabs.m_chipPrefabs : prefabs.m_chipOtherPrefabs)[i < 5 ? i : i - 5] = chip.gameObject;
        }
        for (int i = 1; i <= 49; i++)   // the 37 numbers, then the twelve outside bets of the european board
            ((SELSALIO.Game.Roulette.Content.EVRONIARouletteBetSpace)child(prefabs.gameObject, "Space" + i, typeof(SELSALIO.Game.Roulette.Content.EVRONIARouletteBetSpace))).m_id = i;
    }

    // A common module of the default pack, with its empty storages, as a game's module prefab is.
    static LGModule module(GameObject modules, string name, Type type)
    {
        LGModule m = (LGModule)child(modules, name, type);
        m.m_isDefaultPack = true;
        m.m_specific = "";
        m.modules = new LGModule[0];
        set(m.m_gameStorage = m.gameObject.AddComponent<PeltaTiatorage>(), "games", new LGGameDescription[0]);
        (m.m_spriteStorage = m.gameObject.AddComponent<EVRONIASpriteStorage>()).m_collections = new EVRONIASpriteCollection[0];
        m.m_prefabStorage = m.gameObject.AddComponent<EVRONIAPrefabStorage>();
        set(m.m_prefabStorage, "scenes", new EVRONIAObject[0]);
        set(m.m_prefabStorage, "modals", new EVRONIAObject[0]);
        foreach (System.Reflection.FieldInfo f in type.GetFields())
            if (f.FieldType == typeof(Light))
                f.SetValue(m, child(m.gameObject, f.Name, typeof(Light)));
        return m;
    }
}
