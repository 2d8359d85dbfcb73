/*
 * Drives a quick-match settings panel for Debertz with three multi-select groups: players, target
 * score and the kharkov option. onAwake fills in the localized labels. onCreate loads a convention
 * model for m_key and sets the tie-break flags. onStart copies the model's stored filter lists
 * into the groups and runs each change handler once. Each handler writes the selection back into
 * m_model.m_filters and derives one concrete value on the model, using a preference flag when more
 * than one option is selected.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Debertz.Convention;
using SELSALIO.Common;

public class EVRONIADebertzQuickConvention : EVRONIAGameQuickConvention
{
	[SerializeField]
	protected Text m_placesTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_placesSelectable;

	[SerializeField]
	protected Text m_maxscoreTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_maxscoreSelectable;

	[SerializeField]
	protected Text m_kharkovTitle;

	[SerializeField]
	protected EVRONIASelectableMultiGroup m_kharkovSelectable;

	/// <summary>
	/// With two or more place values selected, true takes the larger and false the smaller;
	/// onCreate sets it false.
	/// </summary>
	protected bool m_preferMulti;

	/// <summary>
	/// Used for m_kharkov when the selection is not exactly one item; onCreate sets it false only
	/// for the "moscow" key.
	/// </summary>
	protected bool m_preferKharkov;

	/// <summary>
	/// With both score values selected, true takes the larger and false the smaller.
	/// </summary>
	protected bool m_preferLong;

	protected override void onAwake() 
	{
		base.onAwake();

		// Title
		if (m_placesTitle != null) {
			m_placesTitle.text = localizable("game.game_convention_players");
		}

		if (m_maxscoreTitle != null) {
			m_maxscoreTitle.text = localizable("debertz.convention.upto");
		}

		// Selectable [301, 501]
		if (m_maxscoreSelectable != null) {
			m_maxscoreSelectable.getSelectable(0).text = localizable("debertz.convention.upto_301");
			m_maxscoreSelectable.getSelectable(1).text = localizable("debertz.convention.upto_501");
		}

		if (m_kharkovTitle != null) {
			m_kharkovTitle.text = localizable("debertz.convention.kharkov");
		}

		if (m_kharkovSelectable != null) {
			m_kharkovSelectable.getSelectable(0).text = localizable("debertz.convention.kharkov_yes");
			m_kharkovSelectable.getSelectable(1).text = localizable("debertz.convention.kharkov_no");
		}
	}

	protected override void onCreate()
	{
		base.onCreate();

		var model = new VELDETODebertzConvention(m_table.m_handle);	
		// If loading fails the model is never assigned, so m_model stays as the base left it and
		// onStart then skips restoring the selections.
		if (!model.loadQuick(m_key)) {
			return;
		}

		m_preferMulti = false;
		m_preferLong = false;
		if (m_key == "moscow") {
			m_preferKharkov = false;
		} else {
			m_preferKharkov = true; 
		}

		// Assigned last, so m_model never holds a model whose flags are unset.
		m_model = model;
	}

	protected override void onStart()
	{
		base.onStart();

		// The cast gives null unless onCreate stored a Debertz model, and then nothing is
		// restored.
		var model = m_model as VELDETODebertzConvention;
		if (model == null) {
			return;
		}

		// Selectable update [2-3 places, to 301-501]
		if (m_placesSelectable != null) {
			m_placesSelectable.setSelected(model.m_filters["places"]);
		}
		if (m_maxscoreSelectable != null) {
			m_maxscoreSelectable.setSelected(model.m_filters["score_party"]);
		}
		if (m_kharkovSelectable != null) {
			m_kharkovSelectable.setSelected(model.m_filters["kharkov"]);
		}

		// These calls sync the derived fields with the restored selections before the user changes
		// anything; the bool argument is not read.
		onPlacesChange(false);
		onKharkovChange(false);
		onMaxscoreChange(false);
	}

	public void onMaxscoreChange(bool b)
	{
		var selected = m_maxscoreSelectable.selectedValues();
		m_model.m_filters["score_party"] = selected;

		// If nothing is selected, or more than two, m_score keeps its previous value; for example,
		// "301" and "501" with m_preferLong false give 301.
		if (selected.Count == 1) {
			(m_model as VELDETODebertzConvention).m_score = LGCommon.stringToInt(selected[0]);
		} else if (selected.Count == 2) {
			if (m_preferLong) {
				(m_model as VELDETODebertzConvention).m_score = Mathf.Max(LGCommon.stringToInt(selected[0]), LGCommon.stringToInt(selected[1]));
			} else {
				(m_model as VELDETODebertzConvention).m_score = Mathf.Min(LGCommon.stringToInt(selected[0]), LGCommon.stringToInt(selected[1]));
			}
		}
	}

	public void onKharkovChange(bool b)
	{
		var selected = m_kharkovSelectable.selectedValues();
		m_model.m_filters["kharkov"] = selected;

		// Only a parsed 1 counts as true; with zero or two selected, the key-based preference
		// applies.
		if (selected.Count == 1) { 
			(m_model as VELDETODebertzConvention).m_kharkov = LGCommon.stringToInt(selected[0]) == 1;
		} else {
			(m_model as VELDETODebertzConvention).m_kharkov = m_preferKharkov;
		}
	}

	public void onPlacesChange(bool b)
	{
		var list = m_placesSelectable.selectedValues();
		m_model.m_filters["places"] = list;

		// Single
		if (list.Count == 1) {
			(m_model as VELDETODebertzConvention).m_placeCount = LGCommon.stringToInt(list[0]);
		} else if (list.Count >= 2) {
			// Reads list[1], so this branch runs only with two or more items selected; with none
			// selected the previous count stays.
			if (m_preferMulti) {
				(m_model as VELDETODebertzConvention).m_placeCount = Mathf.Max(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
			} else {
				(m_model as VELDETODebertzConvention).m_placeCount = Mathf.Min(LGCommon.stringToInt(list[0]), LGCommon.stringToInt(list[1]));
			}
		}
	}
}
