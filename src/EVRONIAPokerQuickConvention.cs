/*
 * Backs the poker quick-game panel. onCreate loads the preset for m_key and clears both preference
 * flags. onStart relabels the bet title, restores the player-count and bet-type groups from
 * m_filters, and runs each handler before onBetUpdate. Each handler copies the selection into
 * m_filters and sets one model field from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Poker.Convention;

public class EVRONIAPokerQuickConvention : EVRONIAGameQuickConvention {

	[SerializeField]
	protected Text m_placesTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_placesSelectable;

	[SerializeField]
	protected Text m_typeTitle;
	[SerializeField]
	protected EVRONIASelectableMultiGroup m_typeSelectable;

	/// <summary>
	/// Only onCreate assigns these flags, and it sets both to false, so multi-selections resolve to
	/// the smallest value.
	/// </summary>
	protected bool m_preferMulti;
	protected bool m_preferMini;

	protected override void onAwake() {
		base.onAwake();
		if (m_placesTitle != null) {
			m_placesTitle.text = localizable("game.game_convention_players", "");
		}

		if (m_typeTitle != null) {
			m_typeTitle.text = localizable("poker.poker_type", "");
		}
	}

	protected override void onCreate() {
		base.onCreate();
		VELDETOPokerConvention m = new VELDETOPokerConvention(m_table.m_handle);
		if (!m.loadQuick(m_key)) {
			return;
		}
		m_model = m;
		m_preferMulti = false;
		m_preferMini = false;
	}

	protected override void onStart() {
		base.onStart();
		m_betTitle.text = "Max Buy-in";

		VELDETOPokerConvention m = m_model as VELDETOPokerConvention;
		if (m == null) {
			return;
		}
		if (m_placesSelectable != null) {
			m_placesSelectable.setSelected(m.m_filters["places"]);
		}
		if (m_typeSelectable != null) {
			m_typeSelectable.setSelected(m.m_filters["typebet"]);
		}
		// Both handlers run before onBetUpdate, so the bet update sees the restored player count
		// and bet type.
		onPlacesChange(false);
		onTypeChange(false);
		onBetUpdate();
	}


	public void onPlacesChange(bool b) {
		List<string> arr = m_placesSelectable.selectedValues();
		m_model.m_filters["places"] = arr;
		if (arr.Count == 1) {
			m_model.m_placeCount = LGCommon.stringToInt(arr[0]);
		}
		else {
			// A selected "6" overrides everything else. Otherwise two or three values reduce to
			// their minimum or maximum; for example, "2" and "4" give 2 while m_preferMulti is
			// false. With no values, or more than three without "6", m_placeCount keeps its
			// previous value.
			if (arr.Contains("6")) {
				m_model.m_placeCount = 6;
			}
			else {
				if (arr.Count == 2) {
					if (m_preferMulti) {
						m_model.m_placeCount = Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
					}
					else {
						m_model.m_placeCount = Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
					}
				}
				else {
					if (arr.Count == 3) {
						if (m_preferMulti) {
							m_model.m_placeCount = Mathf.Max(Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), LGCommon.stringToInt(arr[2]));
						}
						else {
							m_model.m_placeCount = Mathf.Min(Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1])), LGCommon.stringToInt(arr[2]));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With three or more selected, only the first three values are read. With none selected,
	/// the previous type stays.
	/// </summary>
	public void onTypeChange(bool b) {
		List<string> arr = m_typeSelectable.selectedValues();
		m_model.m_filters["typebet"] = arr;
		VELDETOPokerConvention model = m_model as VELDETOPokerConvention;
		// A single selection is parsed and used directly as the bet type.
		if (arr.Count == 1) {
			model.m_typeBet = LGCommon.stringToInt(arr[0]);
		}
		else {			
			if (arr.Count == 2) {
				if (m_preferMini) {
					model.m_typeBet = Mathf.Max(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
				}
				else {
					model.m_typeBet = Mathf.Min(LGCommon.stringToInt(arr[0]), LGCommon.stringToInt(arr[1]));
				}
			}		
			else if (arr.Count >= 3) {
				if (m_preferMini) {
					model.m_typeBet = Mathf.Max(LGCommon.stringToInt(arr[0]), Mathf.Max(LGCommon.stringToInt(arr[1]), LGCommon.stringToInt(arr[2])));
				}
				else {
					model.m_typeBet = Mathf.Min(LGCommon.stringToInt(arr[0]), Mathf.Min(LGCommon.stringToInt(arr[1]), LGCommon.stringToInt(arr[2])));
				}
			}
		}
	}
}
