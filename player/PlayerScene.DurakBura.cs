using System.Collections.Generic;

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
        // places and the join grid come with the table layout each enter instantiates.
        foreach ((string view, string[] places) in new[] { ("EVRONIADurak", new[] { "Trump", "Suit", "Deck", "Trash", "Field", "Player 0 Field=800x140" }),
            ("EVRONIABura", new[] { "Trump", "Suit", "Deck", "Trash", "Field", "Turner", "Player 0 Field=800x140" }) })
            foreach (int count in s_places[view])
            {
                var table = new List<string>(cardPlaces(places));
                for (int i = 0; i < (count == 22 ? 4 : count); i++)
                    table.Add("Place" + i + "/card=60x84");   // the frame the others' fans and tricks take their size from
                table.Add("Conditions/Grid:SELSALIO.Game.Common.EVRONIAGrid");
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
    }

    // Card places of a table, each with the card frame its collection scales the cards to ("name=WxH" sizes the place).
    static IEnumerable<string> cardPlaces(params string[] places)
    {
        foreach (string place in places)
        {
            string name = place.Split('=')[0];
            yield return place.Contains("=") ? place : name + "=100x140";
            yield return name + "/card=100x140";
        }
    }
}
