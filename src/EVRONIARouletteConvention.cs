/*
 * Builds the roulette game-creation form on top of EVRONIAGameConvention. onCreate loads a
 * VELDETORouletteConvention with its defaults, and onStart fills the titles and labels from
 * localized keys and sets each control from that model. The public change handlers then write the
 * player's choices back into the same m_model, casting it on every call, so they rely on onCreate
 * having stored it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

using SELSALIO.Game.Roulette.Convention;

public class EVRONIARouletteConvention : EVRONIAGameConvention {
    
	[SerializeField] protected Text m_gameTypeTitle;
	[SerializeField] protected EVRONIASelectableGroup m_gameTypeSelectable;

	[SerializeField] protected Text m_timeBetTitle;
	[SerializeField] protected Dropdown m_timeBetDropdown;

    [SerializeField] protected Text m_hideBetTitle;
    [SerializeField] protected EVRONIASelectableGroup m_hideBetSelectable;

    protected override void onCreate() {
		base.onCreate();
		VELDETORouletteConvention model = new VELDETORouletteConvention(m_adapter.gameHandle());
        // If the defaults fail to load, m_model stays as the base class left it; onStart then
        // returns early, and the change handlers cast it to VELDETORouletteConvention without a
        // result they can rely on.
        if (!model.loadDefault()) return;
		m_model = model;
    }

	protected override void onStart() {
		base.onStart();

		VELDETORouletteConvention model = m_model as VELDETORouletteConvention;
		if (model == null) {
			return;
		}

		m_gameTypeTitle.text = this.localizable("roulette.convention.game_type", "");
		m_gameTypeSelectable.getSelectable(0).text = this.localizable("roulette.convention.game_type_0", "");
		m_gameTypeSelectable.getSelectable(1).text = this.localizable("roulette.convention.game_type_1", "");

		// The selected index mirrors the model: option 1 only when m_onePlay is exactly 1, and
		// option 0 for any other value.
		m_gameTypeSelectable.setSelected(model.m_onePlay == 1 ? 1 : 0);

		m_timeBetTitle.text = this.localizable("roulette.convention.time_bet", "");
		m_timeBetDropdown.ClearOptions();
		m_timeBetDropdown.AddOptions(m_timesList);
		// The options come from m_timesList but the index is looked up in model.m_timeBetList, so
		// both lists must hold the same times in the same order. onTimeChangeRoulette maps the
		// index back through m_timeBetList.
		m_timeBetDropdown.value = model.m_timeBetList.IndexOf(model.m_timeBet);

        m_hideBetTitle.text = this.localizable("roulette.convention.hidebet");
        m_hideBetSelectable.getSelectable(0).text = this.localizable("roulette.convention.hidebet_0");
        m_hideBetSelectable.getSelectable(1).text = this.localizable("roulette.convention.hidebet_1");
        m_hideBetSelectable.setSelected(model.m_hideBet == 1 ? 1 : 0);


        m_betTitle.text = this.localizable("roulette.convention.bet");
	}

	/// <summary>
	/// num is a position in m_model.m_betsList.
	/// </summary>
	public void onBetChangeRoulette(int num) {
        int bet = m_model.m_betsList[num];
		(m_model as VELDETORouletteConvention).setBets(bet);

        // Creating stays possible only while the model's bet, read after setBets, fits the session
        // balance. For example, a bet of 200 against a balance of 150 disables the button.
        m_createButton.interactable = (m_model.m_bet <= LGApplication.app().session().balance());
    }

    public void onTimeChangeRoulette(int num) {
		(m_model as VELDETORouletteConvention).m_timeBet = (m_model as VELDETORouletteConvention).m_timeBetList[num];
	}

	/// <summary>
	/// The bool argument is ignored. The value is parsed from the group's selected value string, so
	/// it follows whatever string that option carries.
	/// </summary>
	public void onHideBetChange(bool b) {
		(m_model as VELDETORouletteConvention).m_hideBet = LGCommon.stringToInt(m_hideBetSelectable.selectedValue());
    }

	public void onGameTypeChange(bool b) {
		(m_model as VELDETORouletteConvention).m_onePlay = LGCommon.stringToInt(m_gameTypeSelectable.selectedValue());
		Debug.LogWarning("m_onePlay=" + (m_model as VELDETORouletteConvention).m_onePlay.ToString());
    }
}
