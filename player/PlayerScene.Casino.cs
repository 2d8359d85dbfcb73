using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;

/// <summary>
/// The casino games' art (Poker, Roulette, Blackjack) and Yahtzee's: their seat views, table layouts with the widgets
/// their views find, and the common modules of Roulette and Blackjack.
/// </summary>
public static partial class PlayerScene
{
    const string s_roulette = "SELSALIO.Game.Roulette.";

    static partial void casinoGames()
    {
        // Poker: a table of six seats, mine at the bottom.
        s_places["EVRONIAPoker"] = new[] { 6 };
        s_seatAligns["EVRONIAPoker"] = new[] { "MY", "DL", "UL", "UP", "UR", "DR" };
        // The view keeps only its controls when a role leaves it, so the card art lives in the table layout it
        // instantiates on each enter: the cards' storage, the deck, the trash and the board; each seat has its hands.
        s_layout["EVRONIAPoker_table"] = new[] { "Cards:SELSALIO.Game.Common.Card.EVRONIACardSpriteStorage", "Deck=100x140", "Deck/card=100x140",
            "Trash=100x140", "Trash/card=100x140", "Field=500x140", "Field/card=100x140" };
        // a seat's hands in their holder, its dealer button (moved to the table's when it comes) and its winnings' label in theirs
        s_layout["EVRONIAPokerPlaceMy"] = s_layout["EVRONIAPokerPlaceOther"] = new[] { "Cards/Hand=200x140", "Cards/Hand/card=100x140", "Cards/HandOpen=200x140",
            "Cards/HandOpen/card=100x140", "Button:EVRONIAObject", "Plus" };
        s_nested["EVRONIAPokerPlaceOther"] = new[] { ("m_plusBalance", "Plus") };
        // the field's chip places, where the bets' and the wins' chips fly, are "Chips" containers, which the view keeps
        // when a role leaves it (its creator enters again as player)
        s_names["EVRONIAPokerChipStorage.m_field"] = s_names["EVRONIAPokerChipStorage.m_fieldChips"] = "Chips";
        // the raise slider is hidden until a raise is offered: it starts (and listens) when it first shows
        s_art["EVRONIAPoker"] = view => ((Component)view.GetType().GetField("m_roll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(view)).gameObject.SetActive(false);
        // a chip's five colours
        s_values["EVRONIAPokerChip.m_colors"] = Array.ConvertAll(new int[5], i => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));
        s_fieldPrefabs["EVRONIAPokerPlaceMy.placeTimerWaitPrefab"] = s_fieldPrefabs["EVRONIAPokerPlaceOther.placeTimerWaitPrefab"] = "SELSALIO.Game.EVRONIAGamePlaceTimer";

        // Roulette: four seats round one table; the table holds the wheel, the board's bet spaces (one per spot the
        // server lists: spot n + 1 is number n), the chips to choose, the panels and the camera that films the wheel.
        s_seats["EVRONIARoulette"] = (typeof(SELSALIO.Game.Roulette.Place.EVRONIARoulettePlace), typeof(SELSALIO.Game.Roulette.Place.EVRONIARoulettePlace));
        s_places["EVRONIARoulette"] = new[] { 4 };
        s_tableArt["EVRONIARoulette"] = rouletteTable;
        s_fieldPrefabs["EVRONIARoulettePrefabs.m_chipStack"] = s_roulette + "Content.ChipStack";
        s_fieldPrefabs["EVRONIARoulettePrefabs.m_modalMinMaxTip"] = s_roulette + "EVRONIARouletteMinMaxTip";
        s_parts["EVRONIARouletteTimer.m_timer"] = typeof(Image);   // the time bar
        s_modules.Add(modules => module(modules, "LGRouletteCommonModule", typeof(SELSALIO.Game.Roulette.LGRouletteCommonModule)));

        // Yahtzee: tables of one to three seats (see yahtzeeTable).
        s_seats["EVRONIAYahtzee"] = (typeof(SELSALIO.Game.Yahtzee.Place.EVRONIAYahtzeePlaceMy), typeof(SELSALIO.Game.Yahtzee.Place.EVRONIAYahtzeePlace));
        s_places["EVRONIAYahtzee"] = new[] { 1, 2, 3 };
        s_tableArt["EVRONIAYahtzee"] = yahtzeeTable;

        // Blackjack: three boxes, each with its seat button, bet and insurance stacks, hand places and info; the
        // dealer's hand and info, the shoe ("Deck") and the chips to choose.
        s_seats["EVRONIABlackjack"] = (typeof(SELSALIO.Game.Blackjack.Place.EVRONIABlackjackPlace), typeof(SELSALIO.Game.Blackjack.Place.EVRONIABlackjackPlace));
        s_places["EVRONIABlackjack"] = new[] { 3 };
        s_tableArt["EVRONIABlackjack"] = blackjackTable;
        s_fieldPrefabs["EVRONIABlackjackPrefabs.m_modalMessage"] = s_blackjack + "EVRONIABlackjackMessage";
        s_parts["EVRONIABlackjackTimer.m_strip"] = typeof(Image);   // the time bar
        foreach (string stack in new[] { "Bet", "BetSplit", "Insurance", "InsuranceSplit" })
            s_parts["EVRONIABlackjackChipStack" + stack] = typeof(Image);   // the chip frame a stack sizes its chips to
        s_parts["EVRONIABlackjackPlaceButton"] = typeof(Button);   // a box's button, with its image
        s_modules.Add(modules => module(modules, "LGBlackjackCommonModule", typeof(SELSALIO.Game.Blackjack.LGBlackjackCommonModule)));
    }

    const string s_blackjack = "SELSALIO.Game.Blackjack.";

    // Yahtzee: a table of one to three seats: my box of five dice with its throw buttons (one per seat), a box for each
    // other seat ("Box1", "Box2" in turn order after mine), and the score table of the thirteen categories with a
    // column per seat.
    static void yahtzeeTable(GameObject table)
    {
        var my = (SELSALIO.Game.Yahtzee.EVRONIAYahtzeeBoxMy)child(table, "BoxMy", typeof(SELSALIO.Game.Yahtzee.EVRONIAYahtzeeBoxMy));
        fill(my, 0);
        set(my, "m_dices", children(my.gameObject, "Dice", 5, typeof(Toggle), c => ((Toggle)c).image = c.gameObject.AddComponent<Image>()).Cast<Toggle>().ToArray());
        set(my, "m_animators", children(my.gameObject, "Anim", 5, typeof(Animator)).Cast<Animator>().ToArray());
        set(my, "m_buttonThrows", children(my.gameObject, "Throw", 3, typeof(Button)).Cast<Button>().ToArray());   // one per seat
        for (int b = 1; b <= 2; b++)
        {
            var other = (SELSALIO.Game.Yahtzee.EVRONIAYahtzeeBoxOther)child(table, "Box" + b, typeof(SELSALIO.Game.Yahtzee.EVRONIAYahtzeeBoxOther));
            fill(other, 0);
            set(other, "m_dices", children(other.gameObject, "Dice", 5, typeof(Image)).Cast<Image>().ToArray());
            set(other, "m_locks", children(other.gameObject, "Lock", 5, typeof(Transform)).Select(c => c.gameObject).ToArray());
            set(other, "m_animators", children(other.gameObject, "Anim", 5, typeof(Animator)).Cast<Animator>().ToArray());
        }
        var scores = (SELSALIO.Game.Yahtzee.EVRONIAYahtzeeScoreTable)child(table, "ScoreTable", typeof(SELSALIO.Game.Yahtzee.EVRONIAYahtzeeScoreTable));
        fill(scores, 0);
        set(scores, "m_textScoreTotal", children(scores.gameObject, "Total", 3, typeof(Text)).Cast<Text>().ToArray());   // a column per seat
        set(scores, "m_combinations", Array.ConvertAll(SELSALIO.Game.Yahtzee.VELDETOYahtzee.COMBINATIONS, category =>
        {
            var row = (SELSALIO.Game.Yahtzee.EVRONIAYahtzeeCombination)child(scores.gameObject, category, typeof(SELSALIO.Game.Yahtzee.EVRONIAYahtzeeCombination));
            fill(row, 0);
            row.m_textScore = children(row.gameObject, "Score", 3, typeof(Text)).Cast<Text>().ToArray();
            row.m_buttons = children(row.gameObject, "Take", 3, typeof(Button)).Cast<Button>().ToArray();
            row.m_textButtons = Array.ConvertAll(row.m_buttons, b => (Text)child(b.gameObject, "Text", typeof(Text)));
            row.m_buttonEffects = Array.ConvertAll(row.m_buttons, b => (Image)child(b.gameObject, "Effect", typeof(Image)));   // the flash over a take button
            row.m_backEffects = children(row.gameObject, "Back", 3, typeof(Image)).Cast<Image>().ToArray();
            return row;
        }));
    }

    // count children named name1.. holding that component, each finished by then.
    static Component[] children(GameObject parent, string name, int count, Type type, Action<Component> then = null)
    {
        var list = new Component[count];
        for (int i = 0; i < count; i++)
        {
            list[i] = (Component)child(parent, name + (i + 1), type);
            then?.Invoke(list[i]);
        }
        return list;
    }

    static void blackjackTable(GameObject table)
    {
        foreach (string widget in new[] { "EVRONIABlackjackTimer", "EVRONIABlackjackMinMax", "EVRONIABlackjackInfo", "EVRONIABlackjackButtons",
            "EVRONIABlackjackBalance", "EVRONIABlackjackDealerInfo" })
            fill((Component)child(table, widget, s_game.GetType(s_blackjack + widget)), 0);
        fill((Component)child(table, "AudioManager", typeof(SELSALIO.Game.Blackjack.Common.AudioManager)), 0);
        coins(table, typeof(SELSALIO.Game.Blackjack.EVRONIABlackjackCoin), typeof(SELSALIO.Game.Blackjack.Common.LGGameToggleGroup), 3);
        var prefabs = (SELSALIO.Game.Blackjack.EVRONIABlackjackPrefabs)child(table, "Prefabs", typeof(SELSALIO.Game.Blackjack.EVRONIABlackjackPrefabs));
        fill(prefabs, 0);
        prefabs.m_chipPrefabs = new GameObject[3];
        prefabs.m_chipOtherPrefabs = new GameObject[3];
        prefabs.m_hands = new RectTransform[3];
        prefabs.m_handsSplit = new RectTransform[3];
        for (int i = 0; i < 3; i++)
        {
            prefabs.m_chipPrefabs[i] = chip(prefabs.gameObject, "Chip" + (i + 1));
            prefabs.m_chipOtherPrefabs[i] = chip(prefabs.gameObject, "ChipSeat" + (i + 1));
            prefabs.m_hands[i] = slot(table, "Hand" + (i + 1));
            prefabs.m_handsSplit[i] = slot(table, "HandSplit" + (i + 1));
            foreach (string widget in new[] { "EVRONIABlackjackPlaceButton", "EVRONIABlackjackPlaceInfo", "EVRONIABlackjackPlaceInfoSplit",
                "EVRONIABlackjackChipStackBet", "EVRONIABlackjackChipStackBetSplit", "EVRONIABlackjackChipStackInsurance", "EVRONIABlackjackChipStackInsuranceSplit" })
                seatWidget(table, widget + (i + 1), s_game.GetType(s_blackjack + widget), i + 1);
        }
        prefabs.m_handDealer = slot(table, "HandDealer");
    }

    // The chips to choose, "Coin1".. of that class: each a toggle that calls its onChangeCoin, the coins' toggles one
    // radio group (their m_group).
    static void coins(GameObject table, Type type, Type groupType, int count)
    {
        GameObject coins = (GameObject)child(table, "Coins", null);
        Component group = coins.AddComponent(groupType);
        var toggles = new Toggle[count];
        for (int i = 1; i <= count; i++)
        {
            Component coin = (Component)child(coins, "Coin" + i, type);
            toggles[i - 1] = coin.gameObject.AddComponent<Toggle>();
            fill(coin, 0);
            UnityEngine.Object.DestroyImmediate(((Component)type.GetField("m_group").GetValue(coin)).gameObject);
            type.GetField("m_group").SetValue(coin, group);
            type.GetField("m_id").SetValue(coin, i);
            coin.gameObject.AddComponent<ToggleHandler>().wire(coin, "onChangeCoin");
        }
        groupType.GetField("m_toggles").SetValue(group, toggles);
    }

    // A hand's place on the table, with the card frame its cards are drawn to.
    static RectTransform slot(GameObject table, string name)
    {
        RectTransform at = (RectTransform)child(table, name, typeof(RectTransform));
        at.sizeDelta = new Vector2(300, 140);
        ((RectTransform)child(at.gameObject, "card", typeof(RectTransform))).sizeDelta = new Vector2(100, 140);
        return at;
    }

    // A chip's prefab: its image and label.
    static GameObject chip(GameObject parent, string name)
    {
        GameObject chip = (GameObject)child(parent, name, null);
        chip.AddComponent<Image>();
        child(chip, "Text", typeof(Text));
        return chip;
    }

    // A widget of one box, given the box's id in its own id field.
    static void seatWidget(GameObject table, string name, Type type, int id)
    {
        Component c = (Component)child(table, name, type);
        fill(c, 0);
        (type.GetField("m_id") ?? type.GetField("m_placeId")).SetValue(c, id);
        if (type.GetField("m_dealer") is System.Reflection.FieldInfo dealer)
            dealer.SetValue(c, table.transform.Find("Dealer")?.GetComponent<EVRONIAObject>() ?? child(table, "Dealer", typeof(EVRONIAObject)));   // where lost chips fly
        if (type.GetField("m_tipObject") is System.Reflection.FieldInfo tip)
            tip.SetValue(c, child(c.gameObject, "Tip", typeof(EVRONIAObject)));   // the box's tip that fades out
        if (c.GetComponent<Button>() != null)
            c.gameObject.AddComponent<Image>();   // a box's button shows its image
    }

    static void rouletteTable(GameObject table)
    {
        foreach (string widget in new[] { "EVRONIARouletteInfo", "EVRONIARouletteTimer", "EVRONIARouletteMinMax", "EVRONIARouletteMinMaxTable",
            "EVRONIARouletteButtons", "EVRONIARouletteBalance", "Content.Wheel", "Content.CameraManager", "Content.AudioManager" })
            fill((Component)child(table, widget.Substring(widget.LastIndexOf('.') + 1), s_game.GetType(s_roulette + widget)), 0);
        fill((Component)child(table, "WinSequence", typeof(SELSALIO.Game.Roulette.Content.WinSequence)), 0);   // found by its name
        table.transform.Find("CameraManager").gameObject.AddComponent<Camera>();
        table.transform.Find("AudioManager").gameObject.AddComponent<AudioSource>();
        coins(table, typeof(SELSALIO.Game.Roulette.EVRONIARouletteCoin), typeof(SELSALIO.Game.Roulette.Common.LGGameToggleGroup), 5);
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
