/*
 * Shows one place's insurance stake as a chip stack and animates its settlement. The stack redraws
 * on an insurance event only if the place is not split, and empties when the game enters the
 * betting or game state. At a finished round's win event, the chips fly to the player or to the
 * dealer. onFlyEnd then clears them and restores the position recorded by setValue.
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
	public class EVRONIABlackjackChipStackInsurance : EVRONIAObject {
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
			eventUnsign("/event/Blackjack/insurance", new System.Action<LGEvent>(onInsurance));
			eventUnsign("/event/Blackjack/show/win/place", onShowWinForPlace);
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
			eventSign("/event/Blackjack/insurance", new System.Action<LGEvent>(onInsurance));
			eventSign("/event/Blackjack/show/win/place", onShowWinForPlace);
		}
		/// <summary>
		/// Only empties the stack; nothing here redraws it. A new stack appears only through
		/// onInsurance.
		/// </summary>
		protected void onChangeState(LGEvent e) {
			if (m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet ||
				m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame) {
				clear();
			}
		}
		/// <summary>
		/// Split places are skipped; their insurance goes through the split insurance stack
		/// instead.
		/// </summary>
		protected void onInsurance(LGEvent e) {
			var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
			if (m_placeId == (int)e.m_data && place.m_split == false) {
				setValue();
			}
		}
		/// <summary>
		/// Ignored outside the finish state. A positive insurance win is drawn and flown to the
		/// player with the bet sound. A stake with no win goes to the dealer.
		/// </summary>
		protected void onShowWinForPlace(LGEvent e) {
			if (m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish) {
				return;
			}
			int id = (int)e.m_data;
			if (m_placeId == id) {
				var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
				if (place.m_winInsurance > 0) {
					setValue(place.m_winInsurance);
					AudioManager.instance().bet();
					flyToMe();
				} else
				if (place.m_insurance > 0) {
					flyToDealer();
				} else
				if (m_value > 0) {
					Debug.LogWarning("### id=" + m_placeId + " onShowWinForPlace m_value больше нуля!");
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
		/// Draws place.m_insurance unless value is zero or more. The stack is cleared first, and
		/// m_initialPosition is re-captured for onFlyEnd.
		/// </summary>
		public void setValue(int value = -1) {
			clear();
			var place = (VELDETOBlackjackPlace)m_model.placeById(m_placeId);
 			if (place == null) {
				return;
			}
			m_initialPosition = transform.position;
			m_value = place.m_insurance;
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
			// Greedy breakdown, from the last chipPrefabs index down. For example, 30 with coins
			// of 25 and 5 gives two chips.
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
						// The label shows the stack total, not each chip's value, and is blank for
						// other players when bets are hidden.
						chipComponent.m_text.text = !isMy && m_hideBet ? "" :
							LGCommon.moneyFormattedPokerShort((chipPrice * m_value) / 100);
					}
				}
			}
		}
		/// <summary>
		/// Resizes around the pivot by splitting the size change between offsetMin and offsetMax.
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
			AudioManager.instance().flyDealer(0.2f);
			transform.SetAsLastSibling();
			onMoveEnd = onFlyEnd;
			moveTo(m_dealer.x(), m_dealer.y(), 0.7f, 0, Method.EaseInOut);
		}

		/// <summary>
		/// The player-side target is offset +100, -250 from the current position.
		/// </summary>
		protected void flyToMe() {
			AudioManager.instance().clearBets(0.5f);
			transform.SetAsLastSibling();
			onMoveEnd = onFlyEnd;
			moveTo(x() + 100, y() - 250f, 0.7f, 0.5f, Method.EaseInOut);
		}

		protected void onFlyEnd(MonoBehaviour ob = null) {
			clear();
			transform.position = m_initialPosition;
		}
	}
}
