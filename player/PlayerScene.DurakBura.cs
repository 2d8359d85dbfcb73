using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The art of the Durak and Bura tables, as their prefabs hold it: the seat views of my place and of the
/// others', the table layouts per place count with the card places the views find in them, and the seat
/// plates the seat views look their nick up in.
/// </summary>
public static partial class PlayerScene
{
    static partial void durakBuraGames()
    {
        const string durak = "SELSALIO.Game.Durak.Place.EVRONIADurakPlace", bura = "SELSALIO.Game.Bura.Place.EVRONIABuraPlace";
        s_seats["EVRONIADurak"] = (s_game.GetType(durak + "My"), s_game.GetType(durak));
        s_seats["EVRONIABura"] = (s_game.GetType(bura + "My"), s_game.GetType(bura));
        // Durak seats two to six, a team table four (22); Bura two to four.
        s_places["EVRONIADurak"] = new[] { 2, 3, 4, 5, 6, 22 };
        s_places["EVRONIABura"] = new[] { 2, 3, 4 };
        s_seatAligns["EVRONIADurak"] = new[] { "MY", "UR", "UL", "DR", "DL", "UC" };

        // The view's onDestroy takes every child of the view away (Durak keeps its team backs), so the card
        // places, the card art and the join grid come with the table layout each enter instantiates. A table of 1000x700: the
        // field in the middle, the deck, trump and trash beside it, my hand below (Bura's chosen cards above it),
        // the seats round the table.
        var field = new[] { "Field=600x240@0,80", "Deck=100x140@-420,40", "Trump=100x140@-420,-120", "Suit=60x60@-420,200", "Trash=100x140@420,40", "Player 0 Field=800x140@0,-280" };
        foreach ((string view, string[] places) in new[] { ("EVRONIADurak", field), ("EVRONIABura", field.Append("Turner=400x140@0,-130").ToArray()) })
            foreach (int count in s_places[view])
            {
                var table = new List<string>(cardPlaces(places));
                int seats = count == 22 ? 4 : count;
                for (int i = 0; i < seats; i++)
                {
                    // my seat first, at the bottom; in each the card frame the others' fans and tricks take their size from
                    double a = -Math.PI / 2 + 2 * Math.PI * i / seats;
                    table.Add("Place" + i + "=200x120@" + (int)(450 * Math.Cos(a)) + "," + (int)(280 * Math.Sin(a)));
                    table.Add("Place" + i + "/card=60x84");
                }
                table.Add("Conditions/Grid:SELSALIO.Game.Common.EVRONIAGrid");
                table.Add("Cards:SELSALIO.Game.Common.Card.EVRONIACardSpriteStorage");
                s_layout[view + "_" + count] = table.ToArray();
            }
        // The others' hands fan out from their avatars.
        s_layout["EVRONIADurakPlace"] = new[] { "View - avatar" };
        s_layout["EVRONIABuraPlace"] = new[] { "View - avatar" };

        // Durak's seat plate is its own prefab, the one its seat view finds the nick in.
        s_fieldPrefabs["EVRONIADurakPlaceMy.placeBasePrefab"] = s_place + "Base";
        s_names["EVRONIADurakPlaceMy.placeBasePrefab"] = "GameBasePlaceMY1";
        // The team tables' backs, named as the view's onDestroy keeps them.
        s_names["EVRONIADurak.back22P"] = "Back22P";
        s_names["EVRONIADurak.back22W"] = "Back22W";
        // Bura's maximum score is the convention's code (2, 6 or 12 points).
        s_options["EVRONIABuraConvention.m_maxscoreSelectable"] = new[] { "2", "6", "12" };
        // The forms' choices reach their conventions through the handlers the prefabs wire to their toggles.
        foreach (string group in new[] { "GameType", "Priority", "Neighbours" })
            s_handlers["EVRONIADurakConvention.m_" + char.ToLower(group[0]) + group.Substring(1) + "Selectable"] = "on" + group + "Change";
        s_handlers["EVRONIABuraConvention.m_maxscoreSelectable"] = "onMaxscoreChange";
        s_handlers["EVRONIABuraConvention.m_facedownSelectable"] = "onFacedownChange";
    }

    // Card places of a table, each with the card frame its collection scales the cards to.
    static IEnumerable<string> cardPlaces(string[] places)
    {
        foreach (string place in places)
        {
            yield return place;
            yield return place.Split('=')[0] + "/card=100x140";
        }
    }
}
