/*
 * Shows the local player's own seat in a Debertz game, mirroring the other-player place but with
 * an interactive hand. onCreate hides all badges, builds the hand, trick and trump views from the
 * model, and replays stored combo strings into the terz/berz and bella badges. updateDebertz
 * refreshes labels and trump visibility, and then updateDebertz2 positions the visible badges from
 * preset slot arrays. Trump replacement runs through replaceBegin, a scheduled "DebertzReplace"
 * event, replaceEnd and onMovEnd.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine;

namespace SELSALIO.Game.Debertz.Place
{
	/// <summary>
	/// Debertz Place My view
	/// </summary>
	public class EVRONIADebertzPlaceMy : EVRONIAGamePlaceMy, ILGVDebertzPlace
	{
		/// <summary>
		/// Bella badge; it is first in the layout order used by updateDebertz2.
		/// </summary>
		public EVRONIADebertzBella m_bella;

		/// <summary>
		/// Terz/berz badges, filled in order 1, 2, 3.
		/// </summary>
		public EVRONIADebertzBella m_terz1;

		public EVRONIADebertzBella m_terz2;
		
		public EVRONIADebertzBella m_terz3;

		/// <summary>
		/// Slot arrays for 1 to 4 visible badges; array N needs N entries.
		/// </summary>
		public RectTransform[] m_bellaPlace1;
		
		public RectTransform[] m_bellaPlace2;
		
		public RectTransform[] m_bellaPlace3;
		
		public RectTransform[] m_bellaPlace4;

		/// <summary>
		/// Interactive hand: a click variant on web, Windows and Mac, otherwise the base type.
		/// </summary>
		[NonSerialized]
		public EVRONIACardHandActive m_hand = null;

		[NonSerialized]
		public EVRONIACardTrick m_trick = null;

		[NonSerialized]
		public EVRONIACardTrump m_trump = null;
		
		/// <summary>
		/// Typed model set in onSetModel and read by every later step.
		/// </summary>
		[NonSerialized]
		public VELDETODebertzPlaceMy m_debertz = null;

		/// <summary>
		/// m_debertz stays null when the model is not an VELDETODebertzPlaceMy, and every later step
		/// assumes it is set.
		/// </summary>
		override protected void onSetModel(VELDETOGamePlace model)
		{
			base.onSetModel(model);
			m_debertz = (model as VELDETODebertzPlaceMy);
		}

		override protected void onCreate()
		{
			base.onCreate();
			hideCombo(m_bella);
			hideCombo(m_terz1);
			hideCombo(m_terz2);
			hideCombo(m_terz3);
			// Web and desktop platforms get the click-driven hand; other platforms use the base
			// active hand.
			if ((LGApplication.app().isWeb() == true) || (LGApplication.app().platformIsWindows() == true) || (LGApplication.app().platformIsMac() == true))
			{
				m_hand = EVRONIACardHandActiveClick.handActive(m_debertz.hand(), m_game as EVRONIAGame, this);
			}
			else
			{
				m_hand = EVRONIACardHandActive.handActive(m_debertz.hand(), m_game as EVRONIAGame, this);
			}
			m_trick = EVRONIACardTrick.trick(m_debertz.trick(), m_game as EVRONIAGame, this);
			m_trump = EVRONIACardTrump.trump(m_debertz.trump(), this);
			// The first nine characters select the combo; "comb_tres" maps to terz (2),
			// "comb_fift" to berz (1), and "comb_bell" to bella. The card value is the text after
			// '='.
			foreach (string s in m_debertz.m_combo)
			{
				if (s.Substring(0, 9) == "comb_tres")
				{
					declareCombo(2, s.Split('=')[1]);
				}

				if (s.Substring(0, 9) == "comb_fift")
				{
					declareCombo(1, s.Split('=')[1]);
				}

				if (s.Substring(0, 9) == "comb_bell")
				{
					declareBella(0.0f);
				}
			}
			
			updateDebertz();
		}

		override protected void onDestroy()
		{
			// Views are released once and nulled; base teardown runs after them.
			if (m_hand != null)
			{
				m_hand.destroy();
				m_hand = null;
			}

			if (m_trick != null)
			{
				m_trick.destroy();
				m_trick = null;
			}
			
			if (m_trump != null)
			{
				m_trump.destroy();
				m_trump = null;
			}

			base.onDestroy();
		}

		override protected void onPlayerEnter()
		{
			updateDebertz();
		}

		override protected void onPlayerLeave()
		{
			// Hides every badge, so the following layout pass has nothing to place.
			hideCombo(m_bella);
			hideCombo(m_terz1);
			hideCombo(m_terz2);
			hideCombo(m_terz3);
			updateDebertz();
		}

		override protected void onRoundEnd()
		{
			hideCombo(m_bella);
			hideCombo(m_terz1);
			hideCombo(m_terz2);
			hideCombo(m_terz3);
			updateDebertz();
		}

		override protected void onGameEnd()
		{
			updateDebertz();
		}

		public void updateDebertz()
		{
			// Does nothing until the view is created, because labels and m_trump are not ready
			// before then.
			if (isCreate() == false)
			{
				return;
			}

			m_scoreGameLabel.gameObject.SetActive(m_debertz.m_gameDebertz.isGameRun());
			m_scoreRoundLabel.gameObject.SetActive(m_debertz.m_gameDebertz.isGameRun());
			m_scoreOrderLabel.gameObject.SetActive(m_debertz.m_gameDebertz.isGameRun());
			// The order label shows play first, then vist, then pass, and is otherwise empty.
			if (m_debertz.m_play == true)
			{
				m_scoreOrderLabel.text = localizable("debertz.game.place_play");
			}
			else if (m_debertz.m_vist == true)
			{
				m_scoreOrderLabel.text = localizable("debertz.game.place_vist");
			}
			else if (m_debertz.m_bidPasser == true)
			{
				m_scoreOrderLabel.text = localizable("debertz.game.place_pass");
			}
			else
			{
				m_scoreOrderLabel.text = "";
			}
			
			// Trump is visible only during a running game and only for the playing place.
			m_trump.gameObject.SetActive((m_debertz.m_gameDebertz.isGameRun() == true) && (m_debertz.m_play == true));

			updateDebertz2();
		}

		/// <summary>
		/// A new view for `trump` is made, stacked on the current trump view and parented to the
		/// owner of `my`'s view. The event carries `my` into replaceEnd.
		/// </summary>
		public void replaceBegin(VELDETOCard trump, VELDETOCard my)
		{
			hideCombo(m_terz1);
			hideCombo(m_terz2);
			hideCombo(m_terz3);

			EVRONIACard card = EVRONIACard.card(EVRONIACardSpriteStorage.current.CardPrefab, m_game as EVRONIAGame, trump);
			trump.m_view = card;
			card.m_owner = my.m_view.m_owner;
			card.transform.SetParent(card.m_owner.transform);
			card.transform.position = (m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIACard).transform.position;
			card.transform.rotation = (m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIACard).transform.rotation;
			card.transform.localScale = (m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIACard).transform.localScale;

			string eventName = "DebertzReplace";
			eventSign(eventName, replaceEnd);
			eventSchedule(eventName, 1L, 500L, 500L, my);
		}

		public void updateDebertz2()
		{
			if (isCreate() == false)
			{
				return;
			}

			// The fixed collection order decides which badge takes slot 0, and only slot 0 copies
			// sizeDelta. Example: only bella and terz3 visible gives count 2, so bella takes
			// m_bellaPlace2[0] and terz3 takes m_bellaPlace2[1].
			List<RectTransform> visible = new List<RectTransform>();
			if (m_bella.gameObject.activeSelf == true)
			{
				visible.Add(m_bella.transform as RectTransform);
			}
			if (m_terz1.gameObject.activeSelf == true)
			{
				visible.Add(m_terz1.transform as RectTransform);
			}
			if (m_terz2.gameObject.activeSelf == true)
			{
				visible.Add(m_terz2.transform as RectTransform);
			}
			if (m_terz3.gameObject.activeSelf == true)
			{
				visible.Add(m_terz3.transform as RectTransform);
			}

			if (visible.Count == 1)
			{
				visible[0].localPosition = m_bellaPlace1[0].localPosition;
				visible[0].sizeDelta = m_bellaPlace1[0].sizeDelta;
			}
			else if (visible.Count == 2)
			{
				visible[0].localPosition = m_bellaPlace2[0].localPosition;
				visible[0].sizeDelta = m_bellaPlace2[0].sizeDelta;
				visible[1].localPosition = m_bellaPlace2[1].localPosition;
			}
			else if (visible.Count == 3)
			{
				visible[0].localPosition = m_bellaPlace3[0].localPosition;
				visible[0].sizeDelta = m_bellaPlace3[0].sizeDelta;
				visible[1].localPosition = m_bellaPlace3[1].localPosition;
				visible[2].localPosition = m_bellaPlace3[2].localPosition;
			}
			else if (visible.Count == 4)
			{
				visible[0].localPosition = m_bellaPlace4[0].localPosition;
				visible[0].sizeDelta = m_bellaPlace4[0].sizeDelta;
				visible[1].localPosition = m_bellaPlace4[1].localPosition;
				visible[2].localPosition = m_bellaPlace4[2].localPosition;
				visible[3].localPosition = m_bellaPlace4[3].localPosition;
			}
		}

		private void replaceEnd(LGEvent e)
		{
			// Unsubscribing keeps one replaceBegin to one handling.
			eventUnsign(e.m_name, replaceEnd);

			VELDETOCard my = e.m_data as VELDETOCard;
			// Removal from the model and view hands, followed by displayCards, re-spreads the
			// remaining cards.
			m_debertz.hand().cards().Remove(my);
			m_hand.cards().Remove(my.m_view);
			m_hand.displayCards(0.0f);

			(my.m_view as EVRONIAObject).transform.SetParent((m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIAObject).transform.parent);
			(my.m_view as EVRONIAObject).moveTo((m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIAObject).x(), (m_debertz.m_gameDebertz.m_trumpCard.m_view as EVRONIAObject).y(), 0.5f, 0.0f, EVRONIATweenBase.Method.EaseInOut);
			(my.m_view as EVRONIAObject).onMoveEnd = onMovEnd;
		}

		/// <summary>
		/// The trump model takes the delivered card's id; then the view drops its model and is
		/// destroyed.
		/// </summary>
		public void onMovEnd(MonoBehaviour o)
		{
			EVRONIACard view = o as EVRONIACard;
			m_debertz.m_gameDebertz.m_trumpCard.m_id = view.m_model.m_id;
			view.m_model = null;
			Destroy(view.gameObject);
		}
		
		/// <summary>
		/// The slot is chosen by the first inactive of terz1 and terz2, else terz3. Combo 1 builds
		/// a "berz" string and combo 2 a "terz" string; any other value does nothing.
		/// </summary>
		public void declareCombo(int combo, string card)
		{
			if (m_terz1.gameObject.activeSelf == false)
			{
				if (combo == 1)
				{
					showCombo("berz" + card, m_terz1);
				}
				else if (combo == 2)
				{
					showCombo("terz" + card, m_terz1);
				}
			}
			else if (m_terz2.gameObject.activeSelf == false)
			{
				if (combo == 1)
				{
					showCombo("berz" + card, m_terz2);
				}
				else if (combo == 2)
				{
					showCombo("terz" + card, m_terz2);
				}
			}
			else
			{
				if (combo == 1)
				{
					showCombo("berz" + card, m_terz3);
				}
				else if (combo == 2)
				{
					showCombo("terz" + card, m_terz3);
				}
			}
		}
		
		public void declareBella(float delay)
		{
			// Only an exact 0.0 shows the badge immediately; any other delay schedules
			// "DebertzBella", which shows it later with a splash.
			if (delay == 0.0f)
			{
				showCombo("bella", m_bella);
			}
			else
			{
				string eventName = "DebertzBella";
				eventSign(eventName, bellaEnd);
				eventSchedule(eventName, 1L, 500L, 500L, this);
			}
		}

		private void bellaEnd(LGEvent e)
		{
			eventUnsign(e.m_name, bellaEnd);
			showCombo("bella", m_bella);
			m_bella.splash();
		}

		/// <summary>
		/// Splitting on 'z' separates the kind from the card: "terzX" becomes ["ter","X"] and goes
		/// to makeTerz("X"). Only the "ber" prefix selects makeBerz.
		/// </summary>
		private void showCombo(string combo, EVRONIADebertzBella v)
		{
			if (combo == "bella")
			{
				v.makeBella();
			}
			else if (combo == "terz0")
			{
				v.makeTerz();
			}
			else if (combo == "berz0")
			{
				v.makeBerz();
			}
			else
			{
				string[] data = combo.Split('z');
				if (data[0] == "ber")
				{
					v.makeBerz(data[1]);
				}
				else
				{
					v.makeTerz(data[1]);
				}
			}
			// The badge is activated before the relayout so that it is counted among the visible
			// ones.
			v.gameObject.SetActive(true);
			updateDebertz2();
		}
		
		private void hideCombo(EVRONIADebertzBella img)
		{
			img.gameObject.SetActive(false);
		}
	}
}
