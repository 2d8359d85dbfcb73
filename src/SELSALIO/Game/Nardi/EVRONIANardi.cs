/*
 * Drives the on-screen nardi game for a player or a watcher. On entering, it builds the board, two
 * dice and the side panel, links them to the model, and restores the dice from the left or right
 * place's stored values; if neither place has a pair, it may open the first-dice modal instead.
 * Leaving as player, watcher or waiter tears these objects down through onDestroy. The remaining
 * public methods are entry points that roll the dice, forward first-dice offers and throws to that
 * modal, and open vote or message modals for doubling stakes or confirming a step. Left and right
 * places are picked from places 1 and 2 by their alignment strings.
 */
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Common;
using SELSALIO.Game.Nardi.Place;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// Game view that owns the board, dice, panel and first-dice modal for one nardi table.
	/// </summary>
	public class EVRONIANardi:EVRONIAGame, ILGVNardi
	{
		public EVRONIABoardDice m_dice1;
		public EVRONIABoardDice m_dice2;
		/// <summary>
		/// Created lazily by createFirstDiceWindow and only hidden, not destroyed, in onDestroy.
		/// </summary>
		public EVRONIANardiFirstDice m_firstDice;

		[SerializeField] protected EVRONIAObject boardPrefab;
		[SerializeField] protected EVRONIAObject dicePrefab;
		[SerializeField] protected EVRONIAObject panelPrefab;
		[SerializeField] protected EVRONIAObject modalNardiFirstDicePrefab;
		[SerializeField] protected EVRONIAObject modalNardikRequestDoubledStakesPrefab;
		[SerializeField] protected EVRONIAObject modalNardikMessagePrefab;
		[SerializeField] protected EVRONIAObject modalNardiConfirmStepPrefab;
		/// <summary>
		/// When this toggle is on, the roll-or-double prompt is skipped and the dice are rolled at
		/// once.
		/// </summary>
		[SerializeField] public Toggle m_auto;
		[SerializeField] public GameObject m_autoGO;
		[SerializeField] public Text m_autoYes;
		[SerializeField] public Text m_autoNo;
		[SerializeField] public Text m_autoA;

		/// <summary>
		/// Set in onStart by casting m_model; onEnter and most other methods dereference it, so
		/// onStart must run first.
		/// </summary>
		[NonSerialized] public VELDETONardi m_nardi;
		[NonSerialized] public EVRONIANardiBoard m_board;
		[NonSerialized] public EVRONIANardiPanel m_panel;

		/// <summary>
		/// Builds the view in a fixed order: board, dice, dice values or first-dice modal, colours,
		/// panel, board refresh. setColor runs before the panel view exists but writes only to the
		/// model.
		/// </summary>
		private void onEnter()
		{
			// Cleared so the first-dice branch below creates a fresh modal rather than reusing one
			// from an earlier session.
			m_firstDice = null;
			m_board = EVRONIABoard.board(boardPrefab, this, find<RectTransform>("Board")) as EVRONIANardiBoard;
			// The board is laid over the "BoardGroup" placeholder by copying its anchors, position
			// and size.
			RectTransform boardGroup = find<RectTransform>("BoardGroup");
			RectTransform bR = m_board.transform as RectTransform;
			bR.anchorMin = boardGroup.anchorMin;
			bR.anchorMax = boardGroup.anchorMax;
			bR.anchoredPosition = boardGroup.anchoredPosition;
			bR.sizeDelta = boardGroup.sizeDelta;
			m_board.m_model = m_nardi.m_board;
			VELDETOGamePlace lPlace = placeLeft().m_model;
			VELDETONardiPlace lNPlace = lPlace as VELDETONardiPlace;
			VELDETONardiPlaceMy lNMPlace = lPlace as VELDETONardiPlaceMy;
			VELDETOGamePlace rPlace = placeRight().m_model;
			VELDETONardiPlace rNPlace = rPlace as VELDETONardiPlace;
			VELDETONardiPlaceMy rNMPlace = rPlace as VELDETONardiPlaceMy;
			RectTransform d1 = find<RectTransform>("Dice1");
			RectTransform d2 = find<RectTransform>("Dice2");
			m_dice1 = EVRONIABoardDice.dice(dicePrefab, d1, this, d1, 1);
			m_dice2 = EVRONIABoardDice.dice(dicePrefab, d2, this, d2, 2);
			// Dice start hidden; rollTo below sets a face only when a stored pair exists.
			hideDices();
			int d11 = 0, d12 = 0;
			// A place model is either the plain or the "My" variant, and the dice fields are read
			// from whichever cast matches the exact runtime type.
			if (lPlace.GetType() == typeof(VELDETONardiPlace))
			{
				d11 = lNPlace.m_dice1;
				d12 = lNPlace.m_dice2;
			}
			else
			{
				d11 = lNMPlace.m_dice1;
				d12 = lNMPlace.m_dice2;
			}
			int d21 = 0, d22 = 0;
			if (rPlace.GetType() == typeof(VELDETONardiPlace))
			{
				d21 = rNPlace.m_dice1;
				d22 = rNPlace.m_dice2;
			}
			else
			{
				d21 = rNMPlace.m_dice1;
				d22 = rNMPlace.m_dice2;
			}
			// The left pair wins when both sides have dice: left (3,5) and right (2,6) shows 3 and
			// 5. A pair counts only if both values are above zero.
			if (d11 > 0 && d12 > 0)
			{
				m_dice1.rollTo(d11);
				m_dice2.rollTo(d12);
			}
			else if (d21 > 0 && d22 > 0)
			{
				m_dice1.rollTo(d21);
				m_dice2.rollTo(d22);
			}
			else
			{
				// With no pair on either side, the first-dice values decide: if both are set,
				// nothing happens here; if only one is set, the modal opens showing it, left as
				// high priority and right as low.
				int l = 0;
				int r = 0;
				if (lPlace.GetType() == typeof(VELDETONardiPlace))
					l = lNPlace.m_firstDice;
				else
					l = lNMPlace.m_firstDice;
				if (rPlace.GetType() == typeof(VELDETONardiPlace))
					r = rNPlace.m_firstDice;
				else
					r = rNMPlace.m_firstDice;
				if (l > 0 && r > 0)
				{
					// Ничего не делать, а ждать от сервера сообщения первым
				}
				else if (l > 0)
				{
					if (m_firstDice == null)
						createFirstDiceWindow();
					m_firstDice.setHighPriorityDiceWithValue(l, lPlace);
				}
				else if (r > 0)
				{
					if (m_firstDice == null)
						createFirstDiceWindow();
					m_firstDice.setLowPriorityDiceWithValue(r, rPlace);
				}
			}
			setColor();
			RectTransform rect = find<RectTransform>("NPanel");
			m_panel = EVRONIANardiPanel.panel(panelPrefab, this, rect);
			m_panel.m_model = m_nardi.m_panel;
			m_board.update();
			// The doubling cube text is refreshed only when the game is not the long variant.
			if (!m_nardi.isLong())
				updateDoublingCube();
			// onNardiEnter unsubscribes itself, so it handles this scheduled event once.
			eventSign("nardiEnter", onNardiEnter);
			eventSchedule("nardiEnter", 1, 100, 100, this);

			if (m_autoYes != null)
				m_autoYes.text = localizable("nardi.nardi_info_yes");
			if (m_autoNo != null)
				m_autoNo.text = localizable("nardi.nardi_info_no");
			if (m_autoA != null)
				m_autoA.text = localizable("nardi.nardi_info_auto");
			// Moves the grid's grandparent under the board's parent so both share one container.
			if (m_grid != null)
				m_grid.transform.parent.parent = m_board.transform.parent;
		}

		/// <summary>
		/// Handles the scheduled "nardiEnter" event. If the dice are missing, it rebuilds them
		/// under "razmetka", sized to the Dice1 and Dice2 placeholders, and reapplies the same
		/// left-before-right pair rule as onEnter, without the first-dice branch.
		/// </summary>
		protected void onNardiEnter(LGEvent e)
		{
			eventUnsign("nardiEnter", onNardiEnter);
			if (m_dice1 == null)
			{
				VELDETOGamePlace lPlace = placeLeft().m_model;
				VELDETONardiPlace lNPlace = lPlace as VELDETONardiPlace;
				VELDETONardiPlaceMy lNMPlace = lPlace as VELDETONardiPlaceMy;
				VELDETOGamePlace rPlace = placeRight().m_model;
				VELDETONardiPlace rNPlace = rPlace as VELDETONardiPlace;
				VELDETONardiPlaceMy rNMPlace = rPlace as VELDETONardiPlaceMy;
				RectTransform d1 = find<RectTransform>("Dice1");
				RectTransform d2 = find<RectTransform>("Dice2");
				RectTransform ds = find<RectTransform>("razmetka");
				m_dice1 = EVRONIABoardDice.dice(dicePrefab, ds, this, d1, 1);
				m_dice2 = EVRONIABoardDice.dice(dicePrefab, ds, this, d2, 2);
				RectTransform rt1 = m_dice1.transform as RectTransform;
				RectTransform rt2 = m_dice2.transform as RectTransform;
				rt1.sizeDelta = d1.rect.size;
				rt2.sizeDelta = d2.rect.size;
				hideDices();
				int d11 = 0, d12 = 0;
				if (lPlace.GetType() == typeof(VELDETONardiPlace))
				{
					d11 = lNPlace.m_dice1;
					d12 = lNPlace.m_dice2;
				}
				else
				{
					d11 = lNMPlace.m_dice1;
					d12 = lNMPlace.m_dice2;
				}
				int d21 = 0, d22 = 0;
				if (rPlace.GetType() == typeof(VELDETONardiPlace))
				{
					d21 = rNPlace.m_dice1;
					d22 = rNPlace.m_dice2;
				}
				else
				{
					d21 = rNMPlace.m_dice1;
					d22 = rNMPlace.m_dice2;
				}
				if (d11 > 0 && d12 > 0)
				{
					m_dice1.rollTo(d11);
					m_dice2.rollTo(d12);
				}
				else if (d21 > 0 && d22 > 0)
				{
					m_dice1.rollTo(d21);
					m_dice2.rollTo(d22);
				}
			}
		}

		protected sealed override void onEnterAsCreator()
		{
		}

		protected sealed override void onLeaveAsCreator()
		{
		}

		protected sealed override void onEnterAsWaiter()
		{
		}

		/// <summary>
		/// A waiter never builds a view, so leaving only runs the teardown.
		/// </summary>
		protected sealed override void onLeaveAsWaiter()
		{
			onDestroy();
		}

		/// <summary>
		/// Only a seated player sees the auto-roll control; watchers have it hidden.
		/// </summary>
		protected sealed override void onEnterAsPlayer()
		{
			onEnter();
			m_autoGO.gameObject.SetActive(true);
		}

		protected sealed override void onLeaveAsPlayer()
		{
			onDestroy();
			m_autoGO.gameObject.SetActive(false);
		}

		protected sealed override void onEnterAsWatcher()
		{
			onEnter();
			m_autoGO.gameObject.SetActive(false);
		}

		protected sealed override void onLeaveAsWatcher()
		{
			onDestroy();
			m_autoGO.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each reference is set to null after teardown, so repeated calls and a later onEnter do
		/// not touch destroyed objects.
		/// </summary>
		protected sealed override void onDestroy()
		{
			if (m_board != null)
			{
				m_board.destroy();
				m_board = null;
			}
			if (m_firstDice != null)
			{
				m_firstDice.hideModal();
				m_firstDice = null;
			}
			if (m_dice1 != null)
			{
				m_dice1.destroy();
				m_dice1 = null;
			}
			if (m_dice2 != null)
			{
				m_dice2.destroy();
				m_dice2 = null;
			}
			if (m_panel != null)
			{
				m_panel.destroy();
				m_panel = null;
			}
		}

		public void hideDices()
		{
			if (m_dice1 != null)
				m_dice1.Hide();
			if (m_dice2 != null)
				m_dice2.Hide();
		}

		/// <summary>
		/// Returns whichever of places 1 and 2 is aligned "DL" or "MY", checking place 1 first, or
		/// null if neither is.
		/// </summary>
		EVRONIAGamePlace placeLeft()
		{
			EVRONIAGamePlace p1 = m_places[1];
			if (p1.m_align.Equals("DL") || p1.m_align.Equals("MY"))
				return p1;
			EVRONIAGamePlace p2 = m_places[2];
			if (p2.m_align.Equals("DL") || p2.m_align.Equals("MY"))
				return p2;
			return null;
		}

		/// <summary>
		/// Returns whichever of places 1 and 2 is aligned "DR", "UL" or "UR", checking place 1
		/// first, or null if neither is.
		/// </summary>
		EVRONIAGamePlace placeRight()
		{
			EVRONIAGamePlace p1 = m_places[1];
			if (p1.m_align.Equals("DR") || p1.m_align.Equals("UL") || p1.m_align.Equals("UR"))
				return p1;
			EVRONIAGamePlace p2 = m_places[2];
			if (p2.m_align.Equals("DR") || p2.m_align.Equals("UL") || p2.m_align.Equals("UR"))
				return p2;
			return null;
		}

		/// <summary>
		/// Copies the left place's colour to both the board model and the panel's left colour, and
		/// the right place's colour to the panel's right colour. A side with no place is left
		/// unchanged.
		/// </summary>
		void setColor()
		{
			EVRONIAGamePlace place = placeLeft();
			if (place != null)
			{
				VELDETOGamePlace pl = place.m_model;
				if (pl.GetType() == typeof(VELDETONardiPlace))
					m_nardi.m_board.m_color = (pl as VELDETONardiPlace).m_color;
				else
					m_nardi.m_board.m_color = (pl as VELDETONardiPlaceMy).m_color;
				m_nardi.m_panel.m_colorLeft = m_nardi.m_board.m_color;
			}
			place = placeRight();
			if (place != null)
			{
				VELDETOGamePlace pr = place.m_model;
				m_nardi.m_panel.m_colorRight = (pr as VELDETONardiPlace).m_color;
			}
		}

		protected sealed override void onStart()
		{
			base.onStart();
			m_nardi = m_model as VELDETONardi;
			m_doesShowToolbar = false;
			// The auto-roll group stays hidden until onEnterAsPlayer shows it.
			m_autoGO.gameObject.SetActive(false);
		}

		protected sealed override void onRoundBegin(bool begin)
		{
			if (!begin)
				return;
			setColor();
		}

		protected sealed override void onTurnOffer(VELDETOGamePlace place)
		{
		}

		protected sealed override void onTurnMake(bool make, VELDETOGamePlace place)
		{
		}

		/// <summary>
		/// The panel model is cleaned and the colours are recomputed for the next round.
		/// </summary>
		protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
		{
			m_nardi.m_panel.clean();
			setColor();
		}

		protected sealed override void onGameEnd(VELDETOGameResult result)
		{
		}

		/// <summary>
		/// Opens the first-dice modal and hands it the game model before showing it.
		/// </summary>
		void createFirstDiceWindow()
		{
			m_firstDice = modalCreate(modalNardiFirstDicePrefab, this, true) as EVRONIANardiFirstDice;
			m_firstDice.m_nardi = m_nardi;
			m_firstDice.showModal();
		}

		/// <summary>
		/// When the local player is seated, every offer routed here goes to the low-priority slot.
		/// When only watching, the left place gets the high-priority slot and the right place the
		/// low one. The modal is created on demand.
		/// </summary>
		public void firstDiceWindowOfferToThePlace(VELDETONardiPlace place)
		{
			if (m_firstDice == null) createFirstDiceWindow();
			if (m_nardi.placeMy() != null)
			{
				m_firstDice.lowPriorityOffer(place);
			}
			else
			{
				VELDETONardiPlace lPlace = (placeLeft().m_model as VELDETONardiPlace);
				if (place == lPlace)
				{
					m_firstDice.highPriorityOffer(place);
				}
				else
				{
					m_firstDice.lowPriorityOffer(place);
				}
			}
		}

		public void firstDiceWindowOfferToTheMyPlace(VELDETONardiPlaceMy place)
		{
			if (m_firstDice == null) createFirstDiceWindow();
			m_firstDice.highPriorityOffer(place);
		}

		/// <summary>
		/// Uses the same slot routing as firstDiceWindowOfferToThePlace. It expects the modal to
		/// exist already, because m_firstDice is used without creating it.
		/// </summary>
		public void firstDiceWindowTurnToThePlaceWithRetry(int value, VELDETONardiPlace place, bool retry)
		{
			if (m_nardi.placeMy() != null)
			{
				m_firstDice.lowPriorityTurnWithValue(value, retry, place);
			}
			else
			{
				VELDETONardiPlace lPlace = (VELDETONardiPlace)placeLeft().m_model;
				if (place == lPlace)
				{
					m_firstDice.highPriorityTurnWithValue(value, retry, place);
				}
				else
				{
					m_firstDice.lowPriorityTurnWithValue(value, retry, place);
				}
			}
		}

		/// <summary>
		/// The local player's own throw always goes to the high-priority slot.
		/// </summary>
		public void firstDiceWindowTurnToTheMyPlaceWithRetry(int value, VELDETONardiPlaceMy place, bool retry)
		{
			m_firstDice.highPriorityTurnWithValue(value, retry, place);
		}

		/// <summary>
		/// Two dice arrive packed as a two-digit number, tens for the first die and units for the
		/// second: 53 rolls 5 and 3.
		/// </summary>
		public void rollDices(int dices)
		{
			int d1 = dices / 10;
			int d2 = dices % 10;
			m_dice1.animationRollTo(d1);
			m_dice2.animationRollTo(d2);
			LGApplication.app().sounds().playNardiDice(0, 1.0f);
		}

		/// <summary>
		/// The second showModal argument is the place's total time capped at 60: 75 gives 60, 40
		/// gives 40.
		/// </summary>
		public void showVoteWindowWithRequestDoubledStakesOrRollForPlace(VELDETONardiPlaceMy place)
		{
			if (m_auto != null && m_auto.isOn)
			{
				place.turnDice();
				return;
			}
			EVRONIANardiVote r = modalCreate(modalNardikRequestDoubledStakesPrefab, this, true) as EVRONIANardiVote;
			r.m_data = place;
			r.voteWindowWithRequestDoubledStakesOrRollWithStake(m_nardi.m_stake);
			r.showModal(0.01f, place.totalTime() > 60f ? 60f : place.totalTime());
		}

		public void showVoteWindowWithRequestConfirmStepForPlace(VELDETONardiPlaceMy place)
		{
			EVRONIANardiVote r = modalCreate(modalNardiConfirmStepPrefab , this, true) as EVRONIANardiVote;
			r.m_data = place;
			r.voteWindowWithRequestConfirmStep(m_nardi.m_stake);
			r.showModal(0.01f, place.totalTime() > 60f ? 60f : place.totalTime());
		}

		/// <summary>
		/// Any open "EVRONIANardikMessage" modal is destroyed first, so only one message is shown;
		/// the new one is shown with 3 as its second argument.
		/// </summary>
		public void showMessageWindowWithDoubledStakesAcceptDeclineFromPlace(int info, VELDETONardiPlace place)
		{
			modalDestroy("EVRONIANardikMessage");
			EVRONIANardiVote r = modalCreate(modalNardikMessagePrefab, this, true) as EVRONIANardiVote;
			r.m_data = place;
			r.messageWindowWithDoubledStakesAcceptDecline(info, m_nardi.m_stake);
			r.showModal(0.01f, 3);
		}

		/// <summary>
		/// Only data[0] is used, as the modal's data.
		/// </summary>
		public void showVoteWindowWithOfferDoubledStakesForPlace(List<object> data)
		{
			EVRONIANardiVote r = modalCreate(modalNardikRequestDoubledStakesPrefab, this, true) as EVRONIANardiVote;
			r.m_data = data[0];
			r.voteWindowWithOfferDoubledStakesWithStake();
			r.showModal(0.01f, 10f);
		}

		public void showMessageWindowWithDoubledStakesData(List<object> data)
		{
			modalDestroy("EVRONIANardikMessage");
			EVRONIANardiVote r = modalCreate(modalNardikMessagePrefab, this, true) as EVRONIANardiVote;
			r.m_data = data[0];
			r.voteWindowWithOfferDoubledStakesWithStake();
			r.showModal(0.01f, 10f);
		}

		/// <summary>
		/// Supplies no round-end modal.
		/// </summary>
		protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
		{
			return null;
		}

		public void showDoublingCube()
		{
		}

		/// <summary>
		/// Shows twice the current stake once the stake is above 1: stake 2 shows "4". At stake 1
		/// the text is left as it was.
		/// </summary>
		public void updateDoublingCube()
		{
			if (m_nardi.m_stake > 1)
				m_board.backDaveText.text = (m_nardi.m_stake * 2).ToString();
		}

		public void hideDoubligCube()
		{
		}
	}
}
