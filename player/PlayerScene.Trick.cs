using System.Collections.Generic;
using System.Linq;
using SELSALIO.Game.Debertz.Place;
using SELSALIO.Game.Devatka.Place;
using SELSALIO.Game.Joker.Place;
using SELSALIO.Game.Pref.Place;
using SELSALIO.Game.Tysacha.Place;

/// <summary>
/// The art of the trick games' tables (Debertz, Devatka, Joker, Preference, Thousand): their seat views, the
/// table layouts for each place count with the card places the views and seats find, their own modals and the
/// codes their convention forms' options carry.
/// </summary>
public static partial class PlayerScene
{
    const string s_tysachaModal = "SELSALIO.Game.Tysacha.Modal.EVRONIATysacha", s_debertzModal = "SELSALIO.Game.Debertz.Modal.EVRONIADebertz",
        s_prefModal = "SELSALIO.Game.Pref.Modal.EVRONIAPref";

    static partial void trickGames()
    {
        s_seats["EVRONIAJoker"] = (typeof(EVRONIAJokerPlaceMy), typeof(EVRONIAJokerPlace));
        s_seats["EVRONIATysacha"] = (typeof(EVRONIATysachaPlaceMy), typeof(EVRONIATysachaPlace));
        s_seats["EVRONIADebertz"] = (typeof(EVRONIADebertzPlaceMy), typeof(EVRONIADebertzPlace));
        s_seats["EVRONIADevatka"] = (typeof(EVRONIADevatkaPlaceMy), typeof(EVRONIADevatkaPlace));
        s_seats["EVRONIAPref"] = (typeof(EVRONIAPrefPlaceMy), typeof(EVRONIAPrefPlace));

        // the place counts their conventions allow
        s_places["EVRONIAJoker"] = new[] { 2, 3, 4 };
        s_places["EVRONIATysacha"] = new[] { 3 };
        s_places["EVRONIADebertz"] = new[] { 2, 3 };
        s_places["EVRONIADevatka"] = new[] { 3, 4 };
        s_places["EVRONIAPref"] = new[] { 3 };

        // A table: the trick field with a marker per seat (card (1) mine, (2) the upper left, (3) the upper right,
        // (4) the lower right seat's), the deck, the trump and its suit, the trick and trash piles and my hand's row;
        // each seat template holds the card frame the others' fanned hands take.
        string[] cards = { "Field=600x400", "Field/card=100x140", "Field/card (1)=100x140", "Field/card (2)=100x140", "Field/card (3)=100x140",
            "Field/card (4)=100x140", "Deck", "Deck/card=100x140", "Trump", "Trump/card=100x140", "Suit", "Suit/card=100x140", "Trash",
            "Trash/card=100x140", "Player 0 Field=800x140", "Player 0 Field/card=100x140" };
        tables("EVRONIAJoker", cards);
        tables("EVRONIATysacha", cards.Append("ZolotoyPanel:UnityEngine.UI.Image"));   // the golden round's sign
        // Debertz: the field of the cards laid open beside the trump, and the two trump frames (the card, the suit)
        tables("EVRONIADebertz", cards.Concat(new[] { "Fres=400x140", "Fres/card=100x140", "Trump2", "Trump2/card=100x140", "Trump3", "Trump3/card=100x140" }));
        // Devatka: the field of four suit rows with the labels of its three deck sizes (36, 40, 52 cards), hidden but the table's
        tables("EVRONIADevatka", new[] { "Field=800x500", "Field/card=60x84", "Field/Deck36:UnityEngine.UI.Text!", "Field/Deck40:UnityEngine.UI.Text!",
            "Field/Deck52:UnityEngine.UI.Text!", "Deck", "Deck/card=100x140", "Player 0 Field=800x140", "Player 0 Field/card=100x140" });
        // Preference: the trick field, the line of open cards, the widow, the score sheet's button place and the hands
        tables("EVRONIAPref", new[] { "RoundField=600x400", "RoundField/card=100x140", "RoundField/card (1)=100x140", "RoundField/card (2)=100x140",
            "RoundField/card (3)=100x140", "LineField=600x140", "LineField/card=100x140", "Prikup=200x140", "Prikup/card=100x140", "Deck", "Deck/card=100x140",
            "Trash", "Trash/card=100x140", "Player 0 Field=800x140", "Player 0 Field/card=100x140", "Player 1 Field=400x140", "Player 1 Field/card=100x140",
            "Player 2 Field=400x140", "Player 2 Field/card=100x140" });
        // the seats' parts: the avatar a fanned hand sits at, a Thousand seat's trump frame
        foreach (string seat in new[] { "EVRONIAJokerPlace", "EVRONIAJokerPlaceMy", "EVRONIADebertzPlace", "EVRONIADebertzPlaceMy", "EVRONIADevatkaPlace",
            "EVRONIADevatkaPlaceMy", "EVRONIATysachaPlace", "EVRONIATysachaPlaceMy" })
            s_layout[seat] = new[] { "View - avatar" };
        s_layout["EVRONIATysachaPlace"] = s_layout["EVRONIATysachaPlaceMy"] = new[] { "View - avatar", "trump1", "trump1/card=60x84" };

        // Joker's bid buttons (no trick to nine) and its joker buttons (ask or take with each suit), in their panels
        s_lengths.Add(("EVRONIAJoker", "m_betButtons", 10));
        s_lengths.Add(("EVRONIAJoker", "m_jokerWantButtons", 4));
        s_lengths.Add(("EVRONIAJoker", "m_jokerTakeButtons", 4));
        var panels = new List<(string, string)> { ("m_jokerHighButton", "m_jokerAddPanel"), ("m_jokerLowButton", "m_jokerAddPanel") };
        for (int i = 0; i < 10; i++)
            panels.Add(("m_betButtons" + i, "m_betPanel"));
        for (int i = 0; i < 4; i++)
            panels.AddRange(new[] { ("m_jokerWantButtons" + i, "m_jokerPanel"), ("m_jokerTakeButtons" + i, "m_jokerPanel") });
        s_nested["EVRONIAJoker"] = panels.ToArray();

        // the games' own modals, where the field does not name the class
        s_fieldPrefabs["EVRONIATysacha.m_modalTysachaBetMakePrefab"] = s_tysachaModal + "Bet";
        s_fieldPrefabs["EVRONIATysacha.m_modalTysachaBetChangePrefab"] = s_tysachaModal + "Bet";
        s_fieldPrefabs["EVRONIADebertz.m_modalDebertzBetMakePrefab"] = s_debertzModal + "Bet";
        s_fieldPrefabs["EVRONIADebertz.m_modalDebertzBetPassPrefab"] = s_debertzModal + "Bet";
        s_fieldPrefabs["EVRONIAPref.m_modalPrefBidPrefab"] = s_fieldPrefabs["EVRONIAPref.m_modalPrefOrderPrefab"] = s_prefModal + "Bid";
        s_fieldPrefabs["EVRONIAPrefPlace.placeScorePrefab"] = s_fieldPrefabs["EVRONIAPrefPlaceMy.placeScorePrefab"] = "EVRONIAPrefPlaceScore";
        foreach (string vote in new[] { "MisereSelect", "WhistOrPass1", "WhistOrPass2", "WhistOrPass3", "OpenOrClose", "SelfGame", "WaitSelfGame", "ReturnSnos" })
            s_fieldPrefabs["EVRONIAPref.m_modalPref" + vote + "Prefab"] = s_prefModal + "Vote";

        s_values["EVRONIADebertzBet.m_suits"] = new UnityEngine.Sprite[4];   // a suit button's image, one per suit

        // the convention forms' options valued as the conventions' codes
        s_options["EVRONIAJokerConvention.m_gameTypeSelectable"] = new[] { "6", "7" };   // the full game, the short one
        s_options["EVRONIADevatkaConvention.m_deckSelectable"] = new[] { "2", "0", "1" };   // 40, 36 and 52 cards
        s_options["EVRONIADebertzConvention.m_score"] = new[] { "301", "501" };
        s_options["EVRONIAPrefConvention.m_gameTypeSelectableGroup"] = new[] { "1", "2", "3" };   // Sochi, Leningrad, Rostov
        s_options["EVRONIAPrefConvention.m_pulyaDlinaSelectableGroup"] = new[] { "10", "20", "30" };   // the bullet's length
        s_options["EVRONIAPrefConvention.m_raspasyProgressSelectableGroup"] = new[] { "0", "1", "2", "3", "4" };
        s_options["EVRONIAPrefConvention.m_raspasyExitSelectableGroup"] = new[] { "1", "2", "3" };
        // the form's handler each choice group's toggles call
        s_handlers["EVRONIAJokerConvention.m_gameTypeSelectable"] = "onGametypeChange";
        s_handlers["EVRONIADevatkaConvention.m_deckSelectable"] = "onMaxscoreChange";
        foreach (string group in new[] { "Kharkov", "Score", "Greedy", "Multihang", "Responsibility", "Replace" })
            s_handlers["EVRONIADebertzConvention.m_" + group.ToLower()] = "on" + group + "Change";
        foreach (string group in new[] { "Raspisat", "Shtraf", "Peresdacha", "Prikup", "Zolotoy", "Bochka", "Minus", "Samosval" })
            s_handlers["EVRONIATysachaConvention.m_" + group.ToLower()] = "on" + group + "Change";
        s_handlers["EVRONIATysachaConvention.m_tysovy"] = "onTuzovyChange";
        foreach (string group in new[] { "GameType", "PulyaDlina", "RaspasyProgress", "RaspasyExit", "Whist10", "Stalingrad", "ExitWithout3", "NoWhistRaspasyExit",
            "BonusForPrikup", "RaspasySlide", "PassPassWhist", "FirstTurnVsvetluy" })
            s_handlers["EVRONIAPrefConvention.m_" + char.ToLower(group[0]) + group.Substring(1) + "SelectableGroup"] = "on" + group + "Change";
    }

    // The table layouts of a view, one per place count it allows, each with the card places, a card frame in every seat template,
    // the table's conditions panel and the card art (a Devatka view clears all it holds when its waiter sits down).
    static void tables(string view, IEnumerable<string> paths)
    {
        foreach (int count in s_places[view])
            s_layout[view + "_" + count] = paths.Concat(Enumerable.Range(0, count).Select(i => "Place" + i + "/card=100x140"))
                .Append("Conditions/Grid:SELSALIO.Game.Common.EVRONIAGrid").Append("Cards:SELSALIO.Game.Common.Card.EVRONIACardSpriteStorage").ToArray();
    }
}
