using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandIn;
using SELSALIO.Game.Common.Place;

/// <summary>
/// The art of the board games' views as their prefabs hold it: Shashki (with poddavki and ugolki),
/// Shahmati, Nardi and Domino: the boards with their squares laid out, the pieces, the seats and the
/// table layouts, the pointer wiring of the cells and the views, the convention forms' options.
/// </summary>
public static partial class PlayerScene
{
    const string s_shashki = "SELSALIO.Game.Shashki.EVRONIAShashki", s_shahmati = "SELSALIO.Game.Shahmati.EVRONIAShahmati",
        s_nardi = "SELSALIO.Game.Nardi.EVRONIANardi", s_bone = "SELSALIO.Game.Common.Bone.EVRONIABone";

    static partial void boardGames()
    {
        foreach (var art in new Dictionary<string, string>
        {
            ["EVRONIAShashki.boardPrefab"] = s_shashki + "Board", ["EVRONIAShashki.panelPrefab"] = s_shashki + "Panel",
            ["EVRONIAShashkiBoard.shashkiCellPrefab"] = s_shashki + "Cell", ["EVRONIAShashkiCell.shashkaPrefab"] = s_shashki + "Shashka",
            ["EVRONIAShahmati.boardPrefab"] = s_shahmati + "Board", ["EVRONIAShahmati.panelPrefab"] = s_shahmati + "Panel",
            ["EVRONIAShahmatiBoard.shahmatiCellPrefab"] = s_shahmati + "Cell", ["EVRONIAShahmatiCell.shashkaPrefab"] = s_shahmati + "Shahmata",
            ["EVRONIAShahmati.m_modalChangeFigurePrefab"] = "SELSALIO.Game.Shahmati.Modal.EVRONIAShahmatiShahmatiChangeFigure",
            ["EVRONIANardi.boardPrefab"] = s_nardi + "Board", ["EVRONIANardi.panelPrefab"] = s_nardi + "Panel",
            ["EVRONIANardi.dicePrefab"] = "SELSALIO.Game.Common.Board.EVRONIABoardDice", ["EVRONIANardiBoard.nardiCellPrefab"] = s_nardi + "Cell",
            ["EVRONIANardiCell.shashkaPrefab"] = s_nardi + "Shashka",
            ["EVRONIANardiFirstDice.dicePrefab"] = "SELSALIO.Game.Common.Board.EVRONIABoardDice", ["EVRONIANardi.modalNardiConfirmStepPrefab"] = s_nardi + "Vote",
            ["EVRONIANardi.modalNardikRequestDoubledStakesPrefab"] = s_nardi + "Vote", ["EVRONIANardi.modalNardikMessagePrefab"] = s_nardi + "Vote",
            ["EVRONIABoneSpriteStorage.BonePrefab"] = s_bone, ["EVRONIABoneSpriteStorage.DeckPrefab"] = s_bone + "Deck",
            ["EVRONIABoneSpriteStorage.FieldPrefab"] = s_bone + "Field", ["EVRONIABoneSpriteStorage.HandFanPrefab"] = s_bone + "HandFan",
            ["EVRONIABoneSpriteStorage.HandActivePrefab"] = s_bone + "HandActive", ["EVRONIABoneSpriteStorage.HandActiveClickPrefab"] = s_bone + "HandActiveClick",
        })
            s_fieldPrefabs[art.Key] = art.Value;

        // The boards: 8x8 squares of 80 and Nardi's points, 1-12 along the top, 13-24 along the bottom, the bars
        // between the halves and the bear-off cells beside them (RevCell: the places of a board turned to black).
        var squares = new List<string> { "BoardGroup=640x640", "Board", "NPanel" };
        for (int cell = 0; cell < 64; cell++)
            squares.Add("Desk/" + cell / 8 + "-" + cell % 8 + "=80x80@" + (cell % 8 * 80 - 280) + "," + (280 - cell / 8 * 80));
        s_layout["EVRONIAShashkiBoard"] = s_layout["EVRONIAShahmatiBoard"] = squares.GetRange(3, 64).ToArray();
        s_layout["EVRONIAShashki"] = s_layout["EVRONIAShahmati"] = squares.GetRange(0, 3).ToArray();
        var points = new List<string>();
        for (int cell = 0; cell < 28; cell++)
        {
            (int x, int y) at = cell == 0 ? (400, 150) : cell == 25 ? (400, -150) : cell == 26 ? (0, 150) : cell == 27 ? (0, -150)
                : cell <= 12 ? (325 - (cell - 1) * 50 - (cell > 6 ? 100 : 0), 150) : (-325 + (cell - 13) * 50 + (cell > 18 ? 100 : 0), -150);
            points.Add("Desk/Cell " + cell + "=50x250@" + at.x + "," + at.y);
            points.Add("Desk/RevCell " + cell + "=50x250@" + -at.x + "," + -at.y);
        }
        s_layout["EVRONIANardiBoard"] = points.ToArray();
        s_layout["EVRONIANardi"] = new[] { "BoardGroup=900x600", "Board", "NPanel", "Dice1", "Dice2", "razmetka" };
        // the skins the cells and pieces light by their state (skinFind), under the pieces standing there
        Func<string[], string[]> skins = names => Array.ConvertAll(names, n => n + ":UnityEngine.UI.Image");
        s_layout["EVRONIAShashkiCell"] = s_layout["EVRONIAShahmatiCell"] = skins(new[] { "skin_select", "skin_path", "skin_path_select" });
        s_layout["EVRONIANardiCell"] = skins(new[] { "XWhite", "XRed", "Count" });
        s_layout["EVRONIANardiCell"][2] = "Count:UnityEngine.UI.Text";   // the stack's count
        s_layout["EVRONIAShashkiShashka"] = skins(new[] { "skin_white_back", "skin_black_back", "skin_white", "skin_black", "skin_white_king", "skin_black_king",
            "skin_select", "skin_white_active", "skin_black_active", "skin_white_king_active", "skin_black_king_active" });
        var figures = new List<string>();
        foreach (string colour in new[] { "white", "black" })
            foreach (string figure in new[] { "pawn", "knight", "bishop", "rook", "queen", "king" })
                figures.AddRange(new[] { "skin_" + colour + "_" + figure, "skin_" + colour + "_" + figure + "_select" });
        s_layout["EVRONIAShahmatiShahmata"] = skins(figures.ToArray());
        s_layout["EVRONIANardiShashka"] = skins(new[] { "FishkaWhite", "FishkaRed", "PlaceWhite", "PlaceRed", "SvetWhite", "SvetRed" });
        // Domino's view loses its children when a table is left (EVRONIADomino.onDestroy), so its table is in the table
        // layouts it is rebuilt from (two to four places): the stock, the field, my hand's row below it, the stock panel, the bone
        // art, the table's conditions and each seat's bone frame; an opponent's fan opens around the avatar of the seat.
        s_layout["EVRONIADomino"] = new string[0];
        s_layout["EVRONIADomino_table"] = new[] { "Deck/card=40x80", "Field=800x600", "Field/card=40x80", "Player 0 Field=800x100@0,-350", "Player 0 Field/card=40x80",
            "HeapPanel", "Bones:" + s_bone + "SpriteStorage", "Conditions/Grid:SELSALIO.Game.Common.EVRONIAGrid", "Place0/card=40x80", "Place1/card=40x80", "Place2/card=40x80", "Place3/card=40x80" };
        s_layout["EVRONIADominoPlace"] = s_layout["EVRONIADominoPlaceMy"] = new[] { "View - avatar" };
        s_places["EVRONIADomino"] = new[] { 2, 3, 4 };

        s_seats["EVRONIAShashki"] = (typeof(EVRONIAGamePlaceMy), typeof(EVRONIAGamePlace));
        s_seats["EVRONIAShahmati"] = (typeof(EVRONIAGamePlaceMy), typeof(EVRONIAGamePlace));
        s_seats["EVRONIANardi"] = (typeof(SELSALIO.Game.Nardi.Place.EVRONIANardiPlaceMy), typeof(EVRONIAGamePlace));
        s_seats["EVRONIADomino"] = (typeof(SELSALIO.Game.Domino.Place.EVRONIADominoPlaceMy), typeof(SELSALIO.Game.Domino.Place.EVRONIADominoPlace));

        // Touches: the squares and pieces of Shashki and Shahmati have their own pointer entries; on Nardi's and
        // Domino's views the view takes the pointer and passes it to the piece under it.
        foreach (string pointed in new[] { "EVRONIAShashkiCell", "EVRONIAShashkiShashka", "EVRONIAShahmatiCell", "EVRONIAShahmatiShahmata", "EVRONIANardi", "EVRONIADomino" })
            s_parts[pointed] = typeof(BoardPointerEntries);
        foreach (string view in new[] { "EVRONIAShashki", "EVRONIAShahmati", "EVRONIANardi", "EVRONIADomino" })
            s_art[view] = c => ((SELSALIO.Game.Common.EVRONIAGame)c).m_gameLayer = (RectTransform)c.transform;   // the view is its game layer
        foreach (string piece in new[] { "EVRONIAShashkiShashka", "EVRONIAShahmatiShahmata" })
            s_art[piece] = c => { var rt = (RectTransform)c.transform; rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; };   // a piece covers its square
        // a checker is as wide as its point and as tall as wide, stacked from the point's edge
        s_art["EVRONIANardiShashka"] = c => { var rt = (RectTransform)c.transform; rt.anchorMin = new Vector2(0, 0.4f); rt.anchorMax = new Vector2(1, 0.6f); };
        // my Nardi seat's nick plate is the board games' one
        s_art["EVRONIANardiPlaceMy"] = c =>
        {
            FieldInfo f = typeof(EVRONIAGamePlace).GetField("placeBasePrefab", BindingFlags.Instance | BindingFlags.NonPublic);
            GameObject plate = UnityEngine.Object.Instantiate((GameObject)f.GetValue(c));
            plate.name = "GameBasePlaceBoardMY";
            StandInPlayer.MarkAsset(plate);
            f.SetValue(c, plate);
        };

        // references the views set while they run, none in the prefab: the first-roll window (a modal the view opens), the
        // bone the field last froze
        s_values["EVRONIANardi.m_firstDice"] = s_values["EVRONIABoneField.m_wasFreeze"] = null;

        // The convention forms' options, valued as the conventions' codes.
        s_options["EVRONIAShashkiConvention.m_limitationSelectable"] = new[] { "0", "1" };
        s_options["EVRONIANardikConvention.m_maxscoreSelectable"] = new[] { "1", "3", "5", "7" };
        s_options["EVRONIADominoConvention.m_maxscoreSelectable"] = new[] { "50", "100", "150" };
        s_options["EVRONIADominoConvention.m_doborSelectable"] = new[] { "1", "2" };
    }

    /// <summary>
    /// An EventTrigger as a board prefab sets it: each pointer event calls the handler its entry names on the
    /// object's own view (pointerEnter, pointerExit, onPointerDown and onPointerUp with the event), where the view
    /// has one.
    /// </summary>
    public sealed class BoardPointerEntries : EventTrigger
    {
        public override void OnPointerEnter(PointerEventData e) { call("pointerEnter"); }
        public override void OnPointerExit(PointerEventData e) { call("pointerExit"); }
        public override void OnPointerDown(PointerEventData e) { call("onPointerDown", e); }
        public override void OnPointerUp(PointerEventData e) { call("onPointerUp", e); }

        void call(string handler, params object[] args)
        {
            foreach (MonoBehaviour view in GetComponents<EVRONIAObject>())
                view.GetType().GetMethod(handler, Array.ConvertAll(args, a => typeof(BaseEventData)))?.Invoke(view, args);
        }
    }
}
