/*
 * Drives a quick-match settings panel for Devatka with three multi-select groups: players, time
 * control and deck. onAwake sets the labels. onCreate loads a convention model for m_key and sets
 * the preference flags. onStart restores the model's filter lists into the groups and then runs
 * each handler once, so the derived values match. Each handler stores the selected values in
 * m_model.m_filters and derives a single setting from them. Key-specific or preference rules break
 * ties when the selection is not a single item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Devatka.Convention;
using SELSALIO.Common;

public class EVRONIADevatkaQuickConvention : EVRONIAGameQuickConvention
{
	[SerializeField]
	protected Text m_placesTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_placesSelectable;

	[SerializeField]
	protected Text m_timeTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_timeSelectable;

	[SerializeField]
	protected Text m_deckTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_deckSelectable;

	/// <summary>
	/// When two or more place values are selected, true picks the larger and false the smaller.
	/// </summary>
	protected bool m_preferMulti;

	/// <summary>
	/// When two or three deck values are selected and no key-specific rule applies, true picks the
	/// largest and false the smallest.
	/// </summary>
	protected bool m_preferDeck;

	/// <summary>
	/// When the time selection is not a single item, true uses index 0 of both time lists and false
	/// uses index 1.
	/// </summary>
	protected bool m_preferQuick;

	protected override void onAwake() 
	{
		base.onAwake();

		// Title
		if (m_placesTitle != null) {
			m_placesTitle.text = localizable("game.game_convention_players");
		}

		if (m_timeTitle != null) {
			m_timeTitle.text = localizable("nardi.nardi_convention_time");
		}

		// Selectable [1.20, 3.50]
		if (m_timeSelectable != null) {
			// These time labels are fixed text and are not localized.
			m_timeSelectable.getSelectable(0).text = "1m <i>+20s</i>";
			m_timeSelectable.getSelectable(1).text = "3m <i>+50s</i>";
		}

		if (m_deckTitle != null) {
			m_deckTitle.text = localizable("devatka.convention.deck");
		}

		if (m_deckSelectable != null) {
			// Each index gets its own label, so the order of these statements has no effect.
			m_deckSelectable.getSelectable(1).text = localizable("devatka.convention.deck_36");
			m_deckSelectable.getSelectable(0).text = localizable("devatka.convention.deck_40");
			m_deckSelectable.getSelectable(2).text = localizable("devatka.convention.deck_52");
		}
	}

	protected override void onCreate()
	{
		base.onCreate();

		var model = new VELDETODevatkaConvention(m_table.m_handle);
		if (!model.loadQuick(m_key)) {
			return;
		}

		m_preferMulti = false;
		m_preferQuick = true;
		m_preferDeck = false;

		m_model = model;
	}

	protected override void onStart()
	{
		base.onStart();

		// A failed load in onCreate leaves no Devatka model here, so the restore is skipped.
		var model = m_model as VELDETODevatkaConvention;
		if (model == null) {
			return;
		}

		// Selectable update [2-3 places, 1.20 3.50]
		if (m_placesSelectable != null) {
			m_placesSelectable.setSelected(model.m_filters["places"]);
		}
		if (m_timeSelectable != null) {
			m_timeSelectable.setSelected(model.m_filters["times"]);
		}
		if (m_deckSelectable != null) {
			m_deckSelectable.setSelected(model.m_filters["deck"]);
		}

		// The bool argument is not read; the calls only sync the derived fields with the restored
		// selection.
		onPlacesChange(false);
		onDeckChange(false);
		onTimeChange(false);
	}

	public void onTimeChange(bool b)
	{
		var list = m_timeSelectable.selectedValues();
		m_model.m_filters["times"] = list;
		if (list.Count == 1) {
			// A single selection picks index 0 when it equals timeGameList[0] + "+" +
			// timeTurnList[0] and index 1 otherwise, even if it matches neither entry; both lists
			// use the same index, so turn and game time stay paired.
			m_model.m_timeTurn = m_model.m_timeTurnList[list[0] == m_model.m_timeGameList[0] + "+" + m_model.m_timeTurnList[0] ? 0 : 1];
			m_model.m_timeGame = m_model.m_timeGameList[list[0] == m_model.m_timeGameList[0] + "+" + m_model.m_timeTurnList[0] ? 0 : 1];
		} else {
			m_model.m_timeTurn = m_model.m_timeTurnList[m_preferQuick ? 0 : 1];
			m_model.m_timeGame = m_model.m_timeGameList[m_preferQuick ? 0 : 1];
		}
	}

	public void onPlacesChange(bool b)
	{
		var list = m_placesSelectable.selectedValues();
		m_model.m_filters["places"] = list;

		// Single
		if (list.Count == 1) {
			m_model.m_placeCount = LGCommon.stringToInt(list[0]);
		} else if (list.Count >= 2) {
			// Double; with none selected the previous count stays.
			if (m_preferMulti) {
				m_model.m_placeCount = Mathf.Max(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
			} else {
				m_model.m_placeCount = Mathf.Min(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
			}
		}
	}

	/// <summary>
	/// The single-item case comes first, then the key checks in the order d36, d52, d40, which
	/// outrank m_preferDeck. For example, key "d36" with "0" and "2" selected gives 0. With nothing
	/// selected, no branch runs and m_deck is unchanged.
	/// </summary>
	public void onDeckChange(bool b)
	{
		var list = m_deckSelectable.selectedValues();
		m_model.m_filters["deck"] = list;

		// Single
		if (list.Count == 1) {
			(m_model as VELDETODevatkaConvention).m_deck = LGCommon.stringToInt(list[0]);
		} else if (list.Contains("0") && m_key == "d36") {
			(m_model as VELDETODevatkaConvention).m_deck = 0;
		} else if (list.Contains("1") && m_key == "d52") {
			(m_model as VELDETODevatkaConvention).m_deck = 1;
		} else if (list.Contains("2") && m_key == "d40") {
			(m_model as VELDETODevatkaConvention).m_deck = 2;
		} else {
			// Double
			if (list.Count == 2) {
				if (m_preferDeck) {
					(m_model as VELDETODevatkaConvention).m_deck = Mathf.Max(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
				} else {
					(m_model as VELDETODevatkaConvention).m_deck = Mathf.Min(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
				}
			} else if (list.Count == 3) { // Triple
				// Nested Max/Min covers all three values; for example, 0, 1 and 2 with
				// m_preferDeck false give 0.
				if (m_preferDeck) {
					(m_model as VELDETODevatkaConvention).m_deck = Mathf.Max(Mathf.Max(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1])), LGCommon.stringToInt(list[2]));
				} else {
					(m_model as VELDETODevatkaConvention).m_deck = Mathf.Min(Mathf.Min(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1])), LGCommon.stringToInt(list[2]));
				}
			}
		}
	}
}
