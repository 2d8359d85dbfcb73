/*
 * Drives the blackjack table-creation screen. onCreate builds a blackjack convention from the
 * adapter's game handle and stores it as the model only if its defaults load, and onStart returns
 * early when no such model is set. onStart fills the titles, the two time dropdowns and the
 * hidden-bet choice from that model. The public handlers are UI callbacks that write each user
 * choice straight back into the same model.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Blackjack.Convention;

public class EVRONIABlackjackConvention : EVRONIAGameConvention
{
	[SerializeField] protected Text m_timeBetTitle;
	[SerializeField] protected Dropdown m_timeBetDropdown;

	//hide bet
	[SerializeField] protected Text m_hideBetTitle;
	[SerializeField] protected EVRONIASelectableGroup m_hideBetSelectable;

	protected override void onCreate()
	{
		base.onCreate();

		VELDETOBlackjackConvention convention = new VELDETOBlackjackConvention(m_adapter.gameHandle());
		if (convention.loadDefault() == false)
		{
			return;
		}
		m_model = convention;
	}

	protected override void onStart()
	{
		base.onStart();

		VELDETOBlackjackConvention convention = m_model as VELDETOBlackjackConvention;
		if (convention == null)
		{
			return;
		}
		m_timeBetTitle.text = localizable("blackjack.convention.time_bet");
		m_timeBetDropdown.ClearOptions();
		m_timeBetDropdown.AddOptions(m_timesList);
		// The dropdown lists m_timesList, but the selected position is taken from m_timeBetList,
		// so the two lists must share order.
		m_timeBetDropdown.value = convention.m_timeBetList.IndexOf(convention.m_timeBet);

		m_timeGame.text = localizable("blackjack.convention.time_round");
		m_timeGameDropdown.ClearOptions();
		m_timeGameDropdown.AddOptions(m_timesList);
		// The position is looked up in the game time list; onTimeGameChange
		// writes from m_timeGameList, so both match in order.
		m_timeGameDropdown.value = convention.m_timeGameList.IndexOf(convention.m_timeGame);
		
		m_hideBetTitle.text = localizable("blackjack.convention.hidebet");
		m_hideBetSelectable.getSelectable(0).text = localizable("blackjack.convention.hidebet_0");
		m_hideBetSelectable.getSelectable(1).text = localizable("blackjack.convention.hidebet_1");
		// onHideBetChange reads this group back as a parsed integer.
		m_hideBetSelectable.setSelected(convention.m_hideBet);

		m_betTitle.text = localizable("blackjack.convention.bet");
	}

	public void onBetChangeBlackjack(int num)
	{
		// num is a dropdown position and indexes m_betsList directly.
		int bet = m_model.m_betsList[num];
		(m_model as VELDETOBlackjackConvention).setBets(bet);
		// m_bet is read after setBets, so Create is enabled only when the new bet fits the session
		// balance; for example, a bet of 100 against a balance of 80 disables it.
		m_createButton.interactable = m_model.m_bet <= LGApplication.app().session().balance();
	}

	public void onTimeBetChange(int num)
	{
		(m_model as VELDETOBlackjackConvention).m_timeBet = (m_model as VELDETOBlackjackConvention).m_timeBetList[num];
	}

	public void onTimeGameChange(int num)
	{
		(m_model as VELDETOBlackjackConvention).m_timeGame = (m_model as VELDETOBlackjackConvention).m_timeGameList[num];
	}

	/// <summary>
	/// The bool argument is ignored; the value comes from the group's selected string, parsed to an
	/// int.
	/// </summary>
	public void onHideBetChange(bool b)
	{
		(m_model as VELDETOBlackjackConvention).m_hideBet = m_hideBetSelectable.selectedValue().stringToInt();
	}
}
