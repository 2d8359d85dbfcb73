/*
 * Draws the chip stack for one place's split-hand bet and animates its payout. onCreate reads the
 * model and convention, draws the current split stake, and subscribes to state, split, double-down
 * and split-win events. onRetire cancels pending invokes and unsubscribes from all four. Every
 * redraw goes through setValue, which rebuilds the child chips from an amount. After a flight,
 * onFlyEnd empties the stack and returns it to the position captured by the last setValue.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using System;
using UnityEngine.UI;
using SELSALIO.Game.Blackjack.Convention;
using SELSALIO.Game.Blackjack.Common;

namespace SELSALIO.Game.Blackjack {
	public class EVRONIABlackjackChipStackBetSplit : EVRONIAObject {
		public int m_placeId;
		public EVRONIAObject m_dealer;
		int m_value;
		Vector3 m_initialPosition;
		List<GameObject> m_chips;
		Vector3 m_targetPosition;
		VELDETOBlackjack m_model;
		bool m_hideBet;
		private Image m_chipImage;
		void Awake() {
			m_chipImage = GetComponent<Image>();
			m_chipImage.enabled = false;
		}
		protected override void onRetire() {
			CancelInvoke();
			eventUnsign("/event/Blackjack/change/state", onChangeState);
			eventUnsign("/event/Blackjack/split", new System.Action<LGEvent>(onSplit));
			eventUnsign("/event/Blackjack/double_down", new System.Action<LGEvent>(onDoubleDown));
			eventUnsign("/event/Blackjack/show/win/place/split", onShowWinForPlaceSplit);
			base.onRetire();
		}
		protected override void onCreate() {
			base.onCreate();
			m_model = (VELDETOBlackjack)m_context;
			VELDETOBlackjackConvention convetion = (VELDETOBlackjackConvention)m_model.m_convention;
			m_hideBet = false;
			if (convetion != null && convetion.m_hideBet > 0) {
				m_hideBet = true;
			}
			m_chips = new List<GameObject>();
			m_initialPosition = transform.position;
			setValue();
			eventSign("/event/Blackjack/change/state", onChangeState);
			eventSign("/event/Blackjack/split", new System.Action<LGEvent>(onSplit));
			eventSign("/event/Blackjack/double_down", new System.Action<LGEvent>(onDoubleDown));
			eventSign("/event/Blackjack/show/win/place/split", onShowWinForPlaceSplit);
		}
		protected void onChangeState(LGEvent e) {
			bringToFront();
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet) {
				clear();
				return;
			}
			setValue();
		}
		protected void onSplit(LGEvent e) {
			Debug.LogWarning("!!! EVRONIABlackjackChipStackBetSplit onSplit");
			setValue();
		}
		protected void onDoubleDown(LGEvent e) {
			// Acts only for this place, and only when it is split. The amount already drawn is
			// doubled, not re-read from the model. If the split hand's weight string converts to
			// more than 21, the chips go to the dealer after 0.6 s.
			if (m_placeId == (int)e.m_data) {
				var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
				Debug.LogWarning("!!! place.m_split=" + place.m_split);
				if (place.m_split == true) {
					setValue(m_value * 2);
					if (LGCommon.stringToInt(place.m_weightsSplit) > 21) {
						Invoke("flyToDealer", 0.6f);
					}
				}
			}
		}
		protected void onShowWinForPlaceSplit(LGEvent e) {
			int id = (int)e.m_data;
			if (m_placeId == id) {
				var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
				// A positive win is drawn and flown to the player. The bet sound plays only if the
				// win exceeds the split stake. With no win but a stake, the chips go to the
				// dealer; with neither, nothing moves.
				if (place.m_winBetSplit > 0) {
 					setValue(place.m_winBetSplit);
					if (place.m_winBetSplit > place.m_betSplit) {
						AudioManager.instance().bet();
					}
					flyToMe();
				} else
				if (place.m_betSplit > 0) {
					flyToDealer();
				}
			}
		}
		public void clear(float delay) {
			Invoke("clear", delay);
		}
		public void clear() {
			m_value = 0;
			if (m_chips != null) {
				foreach (var item in m_chips) {
					Destroy(item);
				}
			}
			m_chips = new List<GameObject>();
		}

		/// <summary>
		/// The default of -1 draws the model's split bet, and any value of zero or more replaces
		/// it. The stack is cleared first, so a missing place or a zero amount leaves nothing
		/// drawn.
		/// </summary>
		public void setValue(int value = -1) {
			clear();
			var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
 			if (place == null) {
				return;
			}
			m_initialPosition = transform.position;
			m_value = place.m_betSplit;
			Debug.LogWarning("!!! EVRONIABlackjackChipStackBetSplit setValue place.m_betSplit=" + place.m_betSplit);
			if (value >= 0) {
				m_value = value;
			}
			if (m_value == 0) return;
			int remainingValue = m_value;
			bool isMy = false;
			if (place != null && place.isMyPlace()) {
				isMy = true;
			}
			m_chips = new List<GameObject>();
			// Breaks the amount into chips greedily from the top denomination, so m_coins needs at
			// least as many entries as chipPrefabs. With top coins of 50 and 10, an amount of 70
			// gives one 50, then the index drops and two 10s follow: three chips. At index 0, a
			// remainder smaller than the coin still gets one last chip.
			int index = EVRONIABlackjackPrefabs.chipPrefabs.Length - 1;
			GameObject chip = null;
			while (remainingValue > 0) {
				int chipValue = remainingValue - m_model.m_coins[index];
				if (chipValue < 0 && index > 0) {
					index--;
				} else {
					if (chipValue < 0 && index == 0) {
						remainingValue = 0;
					} else {
						remainingValue = chipValue;
					}
					if (isMy) {
						chip = Instantiate(EVRONIABlackjackPrefabs.chipPrefabs[index]);
					} else {
						chip = Instantiate(EVRONIABlackjackPrefabs.chipOtherPrefabs[m_placeId - 1]);
					}
					chip.transform.SetParent(transform);
					RectTransform rect = (RectTransform)chip.transform;
					float width = m_chipImage.rectTransform.rect.width;
					float height = m_chipImage.rectTransform.rect.height;
					m_chips.Add(chip);
					chip.transform.localPosition = new Vector3(0, (m_chips.Count - 1) * 9, 0);
					setSize(rect, new Vector2(width, height));
					var chipComponent = chip.GetComponent<EVRONIABlackjackChip>();
					if (chipComponent != null) {
						int chipPrice = m_model.m_convention.m_chipPrice;
						// Each chip shows the whole stack's total in integer arithmetic: a price
						// of 50 and an amount of 70 give 3500 / 100 = 35. The label is blank on
						// other players' places when the convention hides bets.
						chipComponent.m_text.text = !isMy && m_hideBet ? "" :
							LGCommon.moneyFormattedPokerShort((chipPrice * m_value) / 100);
					}
				}
			}
		}
		/// <summary>
		/// Changes the rect's size while keeping its pivot fixed. Growing the width from 40 to 60
		/// with pivot x at 0.5 moves offsetMin.x by -10 and offsetMax.x by +10.
		/// </summary>
		protected void setSize(RectTransform trans, Vector2 newSize) {
			Vector2 oldSize = trans.rect.size;
			Vector2 deltaSize = newSize - oldSize;
			trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x,
				deltaSize.y * trans.pivot.y);
			trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x),
				deltaSize.y * (1f - trans.pivot.y));
		}
		protected void flyToDealer() {
			AudioManager.instance().flyDealer(0.1f);
			transform.SetAsLastSibling();
			onMoveEnd = onFlyEnd;
			moveTo(m_dealer.x(), m_dealer.y(), 0.7f, 0, Method.EaseInOut);
		}
		protected void flyToMe() {
			AudioManager.instance().clearBets(0.5f);
			transform.SetAsLastSibling();
			onMoveEnd = onFlyEnd;
			moveTo(x() + 120f, y() - 30f, 0.7f, 0.5f, Method.EaseInOut);
		}
		protected void onFlyEnd(MonoBehaviour ob = null) {
			clear();
			transform.position = m_initialPosition;
		}
	}
}
