/*
 * The local player's seat view in a Durak game. onStart binds the model, finds the nick label,
 * creates the active hand (the click variant on web, Windows and Mac), hides the colored buttons
 * and runs updateDurak. updateDurak runs again on user updates while the game is running and after
 * recovery data loads. It decides which hand cards are active or shadowed and which of the take,
 * pass or turn buttons, or the nick label, is visible. showstart chains two move callbacks so a
 * card moves out and back.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Convention;

namespace SELSALIO.Game.Durak.Place {
public class EVRONIADurakPlaceMy : EVRONIAGamePlaceMy, ILGVDurakPlaceMy, ILGVGamePlaceMy, ILGVGamePlace
{
	public	bool		m_phaseEnd;

	public	Transform	m_nick;

	[System.NonSerialized]
	public	EVRONIACardHandActive		m_hand;
	[System.NonSerialized]
	public	VELDETODurakPlace		m_durak;

	protected override void
	onSetModel(VELDETOGamePlace model)
	{
		base.onSetModel(model);
	}

	protected override void
	onStart()
	{
		base.onStart();

		m_durak = m_model as VELDETODurakPlace;

		// Depends on these exact child names in the seat's hierarchy.
		m_nick = transform.Find("BasePlace").Find("GameBasePlaceMY1(Clone)").Find("Label - Nick");

		if(LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
		{
			m_hand = EVRONIACardHandActiveClick.handActive(m_durak.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
		}
		else
		{
			m_hand = EVRONIACardHandActive.handActive(m_durak.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
		}
		m_hand.m_swiping = true;
		m_hand.m_dragging = true;

		buttonTitleEmpty(localizable("game.game_exit"));

		m_buttonWhite.gameObject.SetActive(false);
		m_buttonRed.gameObject.SetActive(false);
		m_buttonYellow.gameObject.SetActive(false);
		m_buttonGreen.gameObject.SetActive(false);

		updateDurak();
	}

	protected sealed override void
	onEnterAsCreator()
	{

	}

	protected sealed override void
	onLeaveAsCreator()
	{

	}

	protected sealed override void
	onEnterAsWaiter()
	{

	}

	protected sealed override void
	onLeaveAsWaiter()
	{
		onDestroy();
	}

	protected sealed override void
	onEnterAsPlayer()
	{

	}

	protected sealed override void
	onLeaveAsPlayer()
	{
		onDestroy();
	}

	protected sealed override void
	onEnterAsWatcher()
	{

	}

	protected sealed override void
	onLeaveAsWatcher()
	{
		onDestroy();
	}

	protected override void
	onUserUpdate()
	{
		if(m_game.m_model.isGameRun()) updateDurak();
	}

	protected sealed override void
	onDestroy()
	{

	}

	protected sealed override void
	onGameEnd()
	{
		blockButton();
	}

	protected sealed override void
	onLoadRecoverData(LGData data, bool immediate)
	{
		if(m_hand != null)
		{
			// The immediate flag covers only this restore and is cleared afterwards.
			m_hand.m_immediate = immediate;
			m_hand.restore();
			m_hand.m_immediate = false;
		}
		updateDurak();
	}

	public void
	updateDurak()
	{
		// Cleared on every update; only the priority turn case below sets it.
		m_phaseEnd = false;

		bool	o = false;
		if(m_hand != null)
		{
			foreach(EVRONIACard c in m_hand.cards())
			{
				// With priority on, every card is inactive unless this seat holds priority or
				// prepriority; otherwise a card is active only if the game's available set
				// contains its id.
				if((m_game.m_model.m_convention as VELDETODurakConvention).m_priority && (m_game.m_model as VELDETODurak).priority() != m_model.m_id && (m_game.m_model as VELDETODurak).prepriority() != m_model.m_id)
				{
					c.m_active = false;
				}
				else if((m_game.m_model as VELDETODurak).getAvail().ContainsKey(c.m_model.m_id))
				{
					c.m_active = true;
					o = true;
				}
				else
				{
					c.m_active = false;
				}
			}

			// o is true when some card is playable or the seat is active. Only then are
			// unavailable cards shadowed, so a seat with nothing to do shows an unshadowed hand.
			if(m_model.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive) o = true;

			foreach(EVRONIACard c in m_hand.cards())
			{
				if((m_game.m_model as VELDETODurak).getAvail().ContainsKey(c.m_model.m_id))
				{
					c.shadowed = false;
				}
				else
				{
					c.shadowed = o;
				}
			}
		}

		if(m_buttonRed == null || m_buttonGreen == null || m_game == null || m_durak == null) return;

		// With priority on, a seat without priority gets no action buttons, only the nick label.
		if((m_game.m_model.m_convention as VELDETODurakConvention).m_priority && (m_game.m_model as VELDETODurak).priority() != m_model.m_id)
		{
			m_buttonRed.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
			if(m_buttonBack != null) m_buttonBack.gameObject.SetActive(false);

			if(m_nick != null) m_nick.gameObject.SetActive(true);
		}
		else if((m_game.m_model as VELDETODurak).next() == m_durak.m_place.m_id)
		{
			m_buttonRed.gameObject.SetActive(true);
			buttonTitleRed(localizable("durak.durak_game_take"));
			m_buttonGreen.gameObject.SetActive(false);
			if(m_buttonBack != null) m_buttonBack.gameObject.SetActive(false);

			bool	p = false;
			foreach(VELDETOCard c in (m_game.m_model as VELDETODurak).m_field.cards())
			{
				if(c.m_gap)
				{
					p = true;
				}
			}
			if((m_game.m_model as VELDETODurak).takes() == 1)
			{
				p = false;
			}

			if(p)
			{
				m_buttonRed.gameObject.SetActive(true);
				if(m_nick != null) m_nick.gameObject.SetActive(false);
			}
			else
			{
				m_buttonRed.gameObject.SetActive(false);
				if(m_nick != null) m_nick.gameObject.SetActive(true);
			}
		}
		else
		{
			m_buttonRed.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(true);
			if(m_nick != null) m_nick.gameObject.SetActive(false);
			buttonTitleGreen(localizable("durak.durak_game_pass"));
			bool	p = false;
			foreach(VELDETOCard c in (m_game.m_model as VELDETODurak).m_field.cards())
			{
				if(c.m_gap)
				{
					p = true;
				}
			}
			if((m_game.m_model as VELDETODurak).takes() == 1)
			{
				p = false;
				buttonTitleGreen(localizable("durak.durak_game_pass1"));
			}
			if((m_game.m_model as VELDETODurak).m_field.cardCount() == 0 || m_durak.m_hand.cardCount() == 0)
			{
				p = true;
			}

			m_buttonGreen.gameObject.SetActive(!p);
			if(m_nick != null) m_nick.gameObject.SetActive(p);

			// With priority on, the current seat with cards on the field in phase 0 or 3 gets the
			// green button titled "turn", and m_phaseEnd is set.
			if((m_game.m_model.m_convention as VELDETODurakConvention).m_priority)
			{
				if((m_game.m_model as VELDETODurak).current() == m_model.m_id && (m_game.m_model as VELDETODurak).m_field.cardCount() != 0)
				{
					if((m_game.m_model as VELDETODurak).getphase() == 0 || (m_game.m_model as VELDETODurak).getphase() == 3)
					{
						m_phaseEnd = true;
						m_buttonGreen.gameObject.SetActive(true);
						if(m_nick != null) m_nick.gameObject.SetActive(false);
						buttonTitleGreen(localizable("durak.durak_game_turn"));
					}
				}
			}
		}

		// When no action is allowed, every button is hidden except the empty one, which onStart
		// titled with the exit text.
		if(m_game.canPerformActions())
		{
			if(m_buttonEmpty != null) m_buttonEmpty.gameObject.SetActive(false);
		}
		else
		{
			if(m_buttonWhite != null) m_buttonWhite.gameObject.SetActive(false);
			if(m_buttonRed != null) m_buttonRed.gameObject.SetActive(false);
			if(m_buttonYellow != null) m_buttonYellow.gameObject.SetActive(false);
			if(m_buttonGreen != null) m_buttonGreen.gameObject.SetActive(false);
			if(m_buttonBack != null) m_buttonBack.gameObject.SetActive(false);
			if(m_buttonEmpty != null) m_buttonEmpty.gameObject.SetActive(true);
			if(m_nick != null) m_nick.gameObject.SetActive(true);
		}
	}

	public void
	blockButton()
	{
		m_buttonRed.gameObject.SetActive(false);
		m_buttonGreen.gameObject.SetActive(false);
		if(m_buttonBack != null) m_buttonBack.gameObject.SetActive(false);
		if(m_nick != null) m_nick.gameObject.SetActive(true);
	}

	public void
	showstart(int card)
	{
		// Ids below 1 and cards missing from the hand are ignored. The hook fires showCard1 when
		// the card's current move ends.
		if(card < 1) return;

		if(m_hand != null)
		{
			VELDETOCard	c = m_hand.m_model.cardFind(card);
			if(c == null) return;
			(c.m_view as EVRONIACard).onMoveEnd = showCard1;
		}
	}

	void
	showCard1(MonoBehaviour oo)
	{
		EVRONIACard	c = oo as EVRONIACard;
		if(c == null) return;
		c.onMoveEnd = showCard2;
		// Offsets along the card's rotation: at 0 degrees the move is (0, 70); at 90 degrees it is
		// (-70, 0).
		int	k = 70;
		c.move(-k*Mathf.Sin(c.rotation()*Mathf.PI/180), k*Mathf.Cos(c.rotation()*Mathf.PI/180), 0.5f, 0);
	}

	void
	showCard2(MonoBehaviour oo)
	{
		EVRONIACard	c = oo as EVRONIACard;
		if(c == null) return;
		// Clearing the callback ends the chain. With k at -70 the card moves back along the same
		// line.
		c.onMoveEnd = null;
		int	k = -70;
		c.move(-k*Mathf.Sin(c.rotation()*Mathf.PI/180), k*Mathf.Cos(c.rotation()*Mathf.PI/180), 0.5f, 0.5f);
	}
}

} // namespace SELSALIO.Game.Durak.Place
