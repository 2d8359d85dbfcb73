/*
 * Runs a two-ring jackpot wheel bonus. On its init event it resets both wheels, fills the inner
 * sector labels with multiplier times current bet, and posts a "start" request to the model's
 * script URL, whose reply enables the spin button. Pressing spin posts a "spin" request, and the
 * reply's stop indices, win and jackpot totals drive onScriptSpin, which works out the speeds and
 * stop angles. Update turns the inner wheel at once and the outer wheel half a second later, each
 * through a constant-speed phase and then a braking phase that snaps it onto the exact sector.
 * When the outer wheel stops, animWin picks the animations, coins and sounds from the landed
 * sectors and schedules bonusExit, which reports the win on the bonus end event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;

using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;

using SELSALIO.Solreria.Slots;

using SELSALIO;

namespace SELSALIO.Solreria.Bonus
{
	public class EVRONIASlotBonusWheelJackpot : EVRONIAObject, ILGVSlotBonus
	{
		/// <summary>
		/// When these fields hold a non-negative integer, spin sends their text as index_in and
		/// index_out in the request.
		/// </summary>
		public InputField m_ifIn;
		public InputField m_ifOut;

		[SerializeField]
		protected LGGameButton m_btnSpin;
		[SerializeField]
		protected Image m_bgBonus;
		[HeaderAttribute("число секторов на колесе")]
		[SerializeField]
		protected int m_sectorCountIn = 12;
		[SerializeField]
		protected int m_sectorCountOut = 12;
		[HeaderAttribute("максимальный угол отклонения поинтера")]
		[SerializeField]
		protected int m_pointerAngleMax = -14;
		[SerializeField]
		protected LGWSlot m_slot;

		[SerializeField]
		protected Sprite m_lampNormal;
		[SerializeField]
		protected Sprite m_lampFlash;
		[SerializeField]
		protected Image[] m_lampsImage;
		[SerializeField]
		protected Text[] m_pointsText;
		[SerializeField]
		protected Transform m_wheelIn;
		[SerializeField]
		protected Transform m_wheelOut;
		[SerializeField]
		protected Transform m_pointer;
		[SerializeField]
		protected EVRONIASlotCoinJumpManager m_coins;
		[SerializeField]
		protected GameObject m_mega;
		[SerializeField]
		protected GameObject m_lite;
		[SerializeField]
		protected GameObject m_multi3;
		[SerializeField]
		protected GameObject m_multi5;
		[SerializeField]
		protected GameObject m_jackpotNoTitle;
		[SerializeField]
		protected Text m_txtJackpotX5;
		[SerializeField]
		protected GameObject m_jackpotAnim;

		[SerializeField]
		protected EVRONIASlotJackpotWindow m_jackpotWindow;

		protected LGASlotTemplate m_lgaSlot;

		[SerializeField]
		protected Text m_txtJackpotLite;
		[SerializeField]
		protected Text m_txtJackpotMega;

		protected VELDETOSlotModel m_model;

		protected LGData m_bonus;
		protected string m_handle;
		protected int m_id;
		protected string m_actions;

		protected long m_win;

		protected bool m_isFlashNow;
		protected bool m_isFlashOdden;

		protected int countFlash;

		/// <summary>
		/// Outer sector labels, read by m_reelIndexOut. "mega" and "lite" select the jackpot
		/// outcomes and "0" a zero result. animWin, coinsFly and showJackpotWindow index this list,
		/// so it needs an entry for every index the server can return.
		/// </summary>
		protected List<string> m_pointsOut = new List<string>() { "mega", "1", "lite", "1", "2", "lite", "1", "lite", "2", "1", "lite", "0" };
		/// <summary>
		/// Inner sector multipliers, replaced by points_in from the bonus data. initBonus reads one
		/// entry per m_pointsText label, so the list must be at least that long.
		/// </summary>
		protected List<double> m_pointsIn = new List<double>() { 100, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1 };

		/// <summary>
		/// Spin kinematics, in degrees and milliseconds: s1 is the angle where constant speed ends,
		/// s2 the final angle, v0 the starting speed and v the current speed.
		/// </summary>
		protected float timeCurrent = 0f;
		protected float timeBraking_in;
		protected float v0_in;
		protected float v_in;
		protected float a_in;
		protected float s1_in;
		protected float s2_in;
		protected float t3_in;
		protected float angleWheelIn;
		protected float angleWheelOut;
		protected float anglePointer;

		protected float timeCurrent_out;
		protected float timeBraking_out;
		protected float v0_out;
		protected float v_out;
		protected float a_out;
		protected float s1_out;
		protected float s2_out;
		protected float t3_out;

		/// <summary>
		/// Stop sectors taken from the server. Inner index 0 selects the jackpot outcomes in
		/// animWin. Each value also serves as the starting position for the next spin.
		/// </summary>
		protected int m_reelIndexIn;
		protected int m_reelIndexOut;

		/// <summary>
		/// Spins done and spins allowed. The spin button is re-enabled after a stop only while
		/// m_step is below m_steps.
		/// </summary>
		protected int m_step;
		protected int m_steps = 1;

		protected double m_pointMax;

		/// <summary>
		/// The info node of the last spin reply. A state of "spin" makes Update call
		/// sendTurnMakeAfterGame once the outer wheel stops.
		/// </summary>
		protected LGData m_infoData;

		protected override void onCreate()
		{
			base.onCreate();

			m_lgaSlot = m_context as LGASlotTemplate;

			// The model must be set before bonusDataSet below, because that method reads bonus
			// parameters from it.
			m_model = m_slot.m_modelSlot;
			m_handle = m_lgaSlot.gameHandle();
			m_id = VELDETOSlotModel.BONUS_TYPE_WHEEL_JACKPOT;

			m_step = 0;

			m_jackpotWindow.hideWindow();

			// информация о текущих джекпотах
			if (m_txtJackpotLite != null)
				m_txtJackpotLite.text = VELDETOSlotUtil.points(m_model.jackpotLite(), false);
			if (m_txtJackpotMega != null)
				m_txtJackpotMega.text = VELDETOSlotUtil.points(m_model.jackpotMega(), false);

			bonusDataSet();
			foreach (Text txt in m_pointsText)
			{
				if (txt != null) txt.text = "";
			}

			eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
			eventSign("/event/slot/bonus/gamble/init", onBonusInit);
			if (m_bgBonus != null) m_bgBonus.gameObject.SetActive(false);

			m_isFlashNow = false;
			m_isFlashOdden = false;

			hideAnim();

			// flashLamps runs every half second from here on, until CancelInvoke in onRetire stops
			// it.
			InvokeRepeating("flashLamps", 0.5f, 0.5f);
		}

		protected void onBonusDataUpdate(LGEvent e)
		{
			bonusDataSet();
		}

		/// <summary>
		/// Only attributes present in the bonus data override the defaults. Without points_in, the
		/// built-in twelve multipliers stay; without steps, m_steps stays as it was. For example,
		/// points_in "100,1,2" gives m_pointsIn [100, 1, 2] and m_pointMax 100.
		/// </summary>
		protected void bonusDataSet()
		{
			VELDETOSlotBonusParam info = m_model.bonusParamFromId(m_id);
			if (info == null) return;
			if (info.data() == null) return;
			LGData data = info.data();
			if (data.isAttr("points_in"))
			{
				string[] points = data.attrStr("points_in").Split(',');

				m_pointsIn = new List<double>();

				m_pointMax = 0.0;
				for (int i = 0; i < points.Length; i++)
				{
					double p = LGCommon.stringToDouble(points[i]);
					m_pointsIn.Add(p);

					if (p > m_pointMax) m_pointMax = p;
				}
			}
			if (data.isAttr("steps"))
			{
				m_steps = data.attrInt("steps");
			}
		}

		protected void onBonusInit(LGEvent e)
		{
			// The event data must be a boxed int, or the cast throws. Init events for other bonus
			// ids are ignored.
			int i = (int)e.m_data;
			if (m_id == i)
				initBonus();
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/bonus/data/update", onBonusDataUpdate);
			eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

			// This also cancels pending Invoke calls such as bonusExit and spinOut, not only the
			// lamp timer.
			base.CancelInvoke();

			base.onRetire();
		}

		public void initBonus()
		{
			LGES.LogWarning("initBonus");

			if (m_bgBonus != null) m_bgBonus.gameObject.SetActive(true);

			hideAnim();
			show();

			if (m_txtJackpotLite != null)
				m_txtJackpotLite.text = VELDETOSlotUtil.points(m_model.jackpotLite(), false);
			if (m_txtJackpotMega != null)
				m_txtJackpotMega.text = VELDETOSlotUtil.points(m_model.jackpotMega(), false);

			// Setting indices and angles back to 0 makes the next spin's offset p zero, so travel
			// is counted from sector 0.
			m_step = 0;

			m_reelIndexIn = 0;
			m_reelIndexOut = 0;
			if (m_wheelIn != null) m_wheelIn.localEulerAngles = new Vector3(0f, 0f, 0f);
			if (m_wheelOut != null) m_wheelOut.localEulerAngles = new Vector3(0f, 0f, 0f);
			angleWheelIn = 0;
			angleWheelOut = 0;

			for (int i = 0; i < m_pointsText.Length; i++)
			{
				// For example, multiplier 2 with a current bet of 50 shows the points of 100.
				if (m_pointsText[i] != null) m_pointsText[i].text = VELDETOSlotUtil.points(m_pointsIn[i] * m_model.betCurrent(), false);
			}

			bonusStart();
		}

		protected void bonusStart()
		{
			LGData dataScript = new LGData("data");

			dataScript.nodeAdd("user");
			dataScript.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
			dataScript.attrAdd("user.act", "bonus");
			dataScript.attrAdd("user.bonus_id", m_id);
			dataScript.attrAdd("user.step", "start");
			dataScript.attrAdd("user.key", LGApplication.app().session().key());
			dataScript.attrAdd("user.handle", m_model.handle());
			dataScript.attrAdd("user.log_id", m_model.logId());

			LGApplication.app().session().httpSend(m_model.scriptUrl(), dataScript, onScriptStart);
		}

		/// <summary>
		/// The reply is only logged. The spin button is enabled whatever it contains.
		/// </summary>
		protected void onScriptStart(LGEvent e)
		{
			LGData result = (e.m_data as LGHttpData).responseData();
			Debug.Log("onScriptStart data=" + result.toPrettyString());

			m_btnSpin.setActive(true);
			m_btnSpin.m_btn.interactable = true;
		}

		protected void hideAnim()
		{
			if (m_lite != null) m_lite.SetActive(false);
			if (m_mega != null) m_mega.SetActive(false);
			if (m_multi3 != null) m_multi3.SetActive(false);
			if (m_multi5 != null) m_multi5.SetActive(false);

			if (m_jackpotAnim != null) m_jackpotAnim.SetActive(false);

			if (m_jackpotNoTitle != null) m_jackpotNoTitle.SetActive(false);
			if (m_txtJackpotX5 != null) m_txtJackpotX5.gameObject.SetActive(false);
		}

		/// <summary>
		/// The branches check the outer wheel's Wait state first. During the half second before the
		/// outer wheel starts, the chase pattern keeps running even though the inner wheel is
		/// already spinning.
		/// </summary>
		protected void flashLamps()
		{
			if (isShow() == false) return;

			if (m_lampNormal == null) return;
			if (m_lampFlash == null) return;
			if (m_lampsImage == null) return;

			m_isFlashNow = !m_isFlashNow;

			countFlash++;
			// Wrapping keeps the counter from overflowing. The modulo-5 pattern only skips a beat
			// at the wrap.
			if (countFlash > 100000) countFlash = 0;

			if (m_stateWheelOut == StateWheel.Wait)
			{
				//если все по очереди по 1 огню горят
				int counter = 0;
				foreach (Image img in m_lampsImage)
				{
					img.sprite = m_isFlashNow ? m_lampFlash : m_lampNormal;

					// The five-tick cycle goes: even lamps lit, odd lamps lit, all off, all on,
					// all off.
					if (countFlash % 5 == 0)
					{
						img.sprite = counter % 2 == 0 ? m_lampFlash : m_lampNormal;
					} else if (countFlash % 5 == 1)
					{
						img.sprite = counter % 2 == 1 ? m_lampFlash : m_lampNormal;
					} else if (countFlash % 5 == 2)
					{
						img.sprite = m_lampNormal;
					} else if (countFlash % 5 == 3)
					{
						img.sprite = m_lampFlash;
					} else if (countFlash % 5 == 4)
					{
						img.sprite = m_lampNormal;
					}

					counter++;
				}
			} else
			if (m_stateWheelIn == StateWheel.Spin)
			{
				//если случайным образом в моменты вращения
				int n1 = UnityEngine.Random.Range(0, m_lampsImage.Length);
				int n2 = UnityEngine.Random.Range(0, m_lampsImage.Length);
				int n3 = UnityEngine.Random.Range(0, m_lampsImage.Length);
				for (int i = 0; i < m_lampsImage.Length; i++)
				{
					m_lampsImage[i].sprite = (i == n1 || i == n2 || i == n3) ? m_lampFlash : m_lampNormal;
				}
			} else
			if (m_stateWheelOut == StateWheel.Spin)
			{
				//если попарно по 2 огня горят
				int n1 = UnityEngine.Random.Range(0, m_lampsImage.Length);
				int n2 = UnityEngine.Random.Range(0, m_lampsImage.Length);
				for (int i = 0; i < m_lampsImage.Length; i++)
				{
					m_lampsImage[i].sprite = (i == n1 || i == n2) ? m_lampFlash : m_lampNormal;
				}
			}
		}

		private void Update()
		{
			// Speeds are in degrees per millisecond, so the frame time is converted to
			// milliseconds.
			float delta = Time.deltaTime * 1000f;

			if (m_stateWheelIn == StateWheel.Spin)
			{
				//разрашает
				if (angleWheelIn < s1_in)
				{
					angleWheelIn += delta * v0_in;
					m_wheelIn.localEulerAngles = new Vector3(0f, 0f, angleWheelIn);

					v_in = v0_in;
				}
				else
				//торможение
				if (angleWheelIn < s2_in)
				{
					float s = s2_in - angleWheelIn;
					// This is the deceleration that would bring speed v to zero over exactly the
					// remaining distance s, so it is recomputed every frame.
					float a1 = v_in * v_in / (2f * s);

					v_in -= a1 * delta;
					// The floor at one hundredth of v0 keeps the wheel moving, so it always
					// reaches s2 and leaves the braking branch.
					if (v_in <= v0_in / 100f)
					{
						v_in = v0_in / 100f;
					}

					angleWheelIn += delta * v_in;
					m_wheelIn.localEulerAngles = new Vector3(0f, 0f, angleWheelIn);
				}
				else
				{
					// Snaps the wheel onto the exact sector so frame overshoot does not
					// accumulate, e.g. index 3 of 12 gives 90 degrees.
					angleWheelIn = 360f / m_sectorCountIn * m_reelIndexIn;
					m_wheelIn.localEulerAngles = new Vector3(0f, 0f, angleWheelIn);
					m_stateWheelIn = StateWheel.Wait;
				}
			}

			if (m_stateWheelOut == StateWheel.Spin)
			{
				// 360 / m_sectorCountOut is integer division: with 12 sectors that is 30, and the
				// half sector is 15.
				float halfSector = (360 / m_sectorCountOut) / 2;
				float angleSec = (360 / m_sectorCountOut);
				// The fraction of a sector passed before this frame's move, offset by half a
				// sector. If the fraction after moving is smaller, the wheel crossed a sector
				// boundary.
				float fAngle = (angleWheelOut + halfSector) / angleSec;
				fAngle -= Mathf.Floor(fAngle);
				//разрашает
				if (angleWheelOut < s1_out)
				{
					angleWheelOut += delta * v0_out;

					if (m_pointer != null)
					{
						float f = (angleWheelOut + halfSector) / angleSec;
						// Example: with 30-degree sectors, angle 44 gives fraction 0.97 and angle
						// 47 gives 0.07, so the pointer kicks to m_pointerAngleMax and a hit
						// plays. Otherwise its angle decays by 0.9 per frame.
						if ((f - Mathf.Floor(f)) < fAngle)
						{
							anglePointer = m_pointerAngleMax;
							m_pointer.localEulerAngles = new Vector3(0f, 0f, -anglePointer);
							m_slot.m_sounds.playHit();
						}
						else
						{
							anglePointer *= 0.9f;
							m_pointer.localEulerAngles = new Vector3(0f, 0f, -anglePointer);
						}
					}
					m_wheelOut.localEulerAngles = new Vector3(0f, 0f, -angleWheelOut);

					v_out = v0_out;
				}
				else
				//торможение
				if (angleWheelOut < s2_out)
				{
					timeBraking_out += delta;

					float s = s2_out - angleWheelOut;
					float a1 = v_out * v_out / (2f * s);

					v_out -= a1 * delta;
					if (v_out <= v0_out / 100f)
					{
						v_out = v0_out / 100f;
					}

					angleWheelOut += delta * v_out;
					if (m_pointer != null)
					{
						float f = (angleWheelOut + halfSector) / angleSec;
						if ((f - Mathf.Floor(f)) < fAngle)
						{
							anglePointer = m_pointerAngleMax;
							m_pointer.localEulerAngles = new Vector3(0f, 0f, -anglePointer);
							m_slot.m_sounds.playHit();
						}
						else
						{
							anglePointer *= 0.9f;
							m_pointer.localEulerAngles = new Vector3(0f, 0f, -anglePointer);
						}
					}
					m_wheelOut.localEulerAngles = new Vector3(0f, 0f, -angleWheelOut);
				}
				else
				{
					if (m_pointer != null) m_pointer.localEulerAngles = new Vector3(0f, 0f, 0f);
					// The outer wheel turns the negative way, so index 3 of 12 means (12 - 3) % 12
					// = 9 sectors, or 270 degrees shown as -270.
					angleWheelOut = 360f / m_sectorCountOut * ((m_sectorCountOut - m_reelIndexOut) % m_sectorCountOut);
					m_wheelOut.localEulerAngles = new Vector3(0f, 0f, -angleWheelOut);
					m_stateWheelOut = StateWheel.Wait;

					if (m_step < m_steps) m_btnSpin.m_btn.interactable = true;

					m_slot.m_sounds.stopWheelLoop();
					// Win handling starts only here, once the outer wheel has stopped. The inner
					// wheel has normally settled earlier.
					animWin();

					if (m_infoData != null && m_infoData.attrStr("state") == "spin")
						m_model.sendTurnMakeAfterGame();
				}
			}
		}

		protected void animWin()
		{
			if (m_txtJackpotLite != null)
				m_txtJackpotLite.text = VELDETOSlotUtil.points(m_model.jackpotLite(), false);
			if (m_txtJackpotMega != null)
				m_txtJackpotMega.text = VELDETOSlotUtil.points(m_model.jackpotMega(), false);

			Invoke("coinsFly", 0.5f);

			// Outcomes: inner 0 with mega or lite plays the jackpot animation and opens the window
			// after 7 or 6 seconds. Inner above 0 with mega or lite shows m_multi5 or m_multi3.
			// Inner 0 on any other nonzero sector shows five times the bet. Every other case just
			// exits.
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "mega")
			{
				if (m_jackpotAnim != null) m_jackpotAnim.SetActive(true);
				if (m_mega != null) m_mega.SetActive(true);
				Invoke("showJackpotWindow", 7.0f);
			} else
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "lite")
			{
				if (m_jackpotAnim != null) m_jackpotAnim.SetActive(true);
				if (m_lite != null) m_lite.SetActive(true);
				Invoke("showJackpotWindow", 6.0f);
			} else
			if (m_reelIndexIn > 0 && m_pointsOut[m_reelIndexOut] == "mega")
			{
				if (m_multi5 != null) m_multi5.SetActive(true);
				Invoke("bonusExit", 6.0f);
			} else
			if (m_reelIndexIn > 0 && m_pointsOut[m_reelIndexOut] == "lite")
			{
				if (m_multi3 != null) m_multi3.SetActive(true);
				Invoke("bonusExit", 6.0f);
			}
			else
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] != "0")
			{
				if (m_jackpotNoTitle != null) m_jackpotNoTitle.SetActive(true);
				if (m_txtJackpotX5 != null)
				{
					m_txtJackpotX5.gameObject.SetActive(true);
					m_txtJackpotX5.text = VELDETOSlotUtil.points(5 * m_model.betCurrent(), false);
				}
				Invoke("bonusExit", 5.0f);
			} else
			{
				Invoke("bonusExit", 5.0f);
			}
		}

		/// <summary>
		/// The indices have not changed since animWin, so the same tests pick the title. The window
		/// shows m_win for 6 seconds, and the bonus exits when it closes.
		/// </summary>
		protected void showJackpotWindow()
		{
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "mega")
			{
				m_jackpotWindow.showJackpot(m_win, "Mega Jackpot", 6.0f);
				hide();
				Invoke("bonusExit", 6.0f + 0.0f);
			} else
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "lite")
			{
				m_jackpotWindow.showJackpot(m_win, "Lite Jackpot", 6.0f);
				hide();
				Invoke("bonusExit", 6.0f + 0.0f);	   
			}
		}

		protected void coinsFly()
		{
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "mega")
				m_slot.m_sounds.playBonusJackpot();
			else
			if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "lite")
				m_slot.m_sounds.playBonusJackpot();
			else
			if (m_pointsOut[m_reelIndexOut] == "0")
				m_slot.m_sounds.playBonusZero();
			else
				m_slot.m_sounds.playBonusWin(0, false);

			// The sound has already played above even when there are no coins. A "0" sector flies
			// no coins at all.
			if (m_coins != null)
			{
				int n = 20;

				if (m_pointsOut[m_reelIndexOut] == "0") return;

				// Coin counts: jackpot mega 80, jackpot lite 60, inner above 0 with mega 50, with
				// lite 40, other inner above 0 30, and inner 0 on a plain sector 20.
				if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "mega") n = 4 * 20;
				else
				if (m_reelIndexIn == 0 && m_pointsOut[m_reelIndexOut] == "lite") n = 3 * 20;
				else
				if (m_reelIndexIn > 0 && m_pointsOut[m_reelIndexOut] == "mega") n = 5 * 10;
				else
				if (m_reelIndexIn > 0 && m_pointsOut[m_reelIndexOut] == "lite") n = 4 * 10;
				else
				if (m_reelIndexIn > 0) n = 3 * 10;
				else
					n = 2 * 10;

				m_coins.m_count = Mathf.FloorToInt(n);
				m_coins.startFly(1.0f);
			}
		}

		public void spin()
		{
			hideAnim();

			m_btnSpin.m_btn.interactable = false;
			// With a single step the button is hidden. With more steps, Update re-enables it while
			// steps remain.
			if (m_steps == 1) m_btnSpin.setActive(false);

			LGData dataScript = new LGData("data");

			dataScript.nodeAdd("user");
			dataScript.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
			dataScript.attrAdd("user.act", "bonus");
			dataScript.attrAdd("user.bonus_id", m_id);
			dataScript.attrAdd("user.step", "spin");
			int indexIn;
			if (m_ifIn != null && int.TryParse(m_ifIn.text, out indexIn) && indexIn >= 0) dataScript.attrAdd("user.index_in", m_ifIn.text);
			int indexOut;
			if (m_ifOut != null && int.TryParse(m_ifOut.text, out indexOut) && indexOut >= 0) dataScript.attrAdd("user.index_out", m_ifOut.text);
			dataScript.attrAdd("user.key", LGApplication.app().session().key());
			dataScript.attrAdd("user.handle", m_model.handle());
			dataScript.attrAdd("user.log_id", m_model.logId());

			LGApplication.app().session().httpSend(m_model.scriptUrl(), dataScript, onScriptSpin);
		}

		protected void onScriptSpin(LGEvent e)
		{
			LGData result = (e.m_data as LGHttpData).responseData();
			m_infoData = result.node("info");
			Debug.LogWarning("onScriptSpin info = " + result.toPrettyString());

			int prevIndexIn = m_reelIndexIn;
			int prevIndexOut = m_reelIndexOut;
				if (m_infoData != null)
				{
					m_reelIndexIn = m_infoData.attrInt("index_in");
					m_reelIndexOut = m_infoData.attrInt("index_out");
					m_step = m_infoData.attrInt("step");
					if (m_infoData.isAttr("steps")) m_steps = m_infoData.attrInt("steps");
					else m_steps = 1;
					m_model.bonusWinSet(m_infoData.attrLong("win"));

					m_win = m_infoData.attrLong("win");

					if (m_infoData.isAttr("jackpot_lite")) m_model.jackpotLiteSet(m_infoData.attrLong("jackpot_lite"));
					if (m_infoData.isAttr("jackpot_mega")) m_model.jackpotMegaSet(m_infoData.attrLong("jackpot_mega"));
				} else
				{
					m_steps = 1;
					// Without an info node, the inner index is always 0, because an int
					// Random.Range excludes its upper bound. The outer index is 0 to 2, and m_win
					// keeps its previous value.
					m_reelIndexIn = UnityEngine.Random.Range(0, 1);
					m_reelIndexOut = UnityEngine.Random.Range(0, 3);
				}

				Debug.Log("onScriptSpin m_reelIndex = " + m_reelIndexIn + " lastIndex=" + prevIndexIn);

				// p is the number of sectors from the previous stop forward to sector 0. Example:
				// previous 4, new 3 of 12 gives p 8 and 11 sectors of travel. From angle 120, s2
				// is 720 + 330 + 120 = 1170, which is 90 degrees, matching index 3.
				int p = prevIndexIn == 0 ? 0 : (m_sectorCountIn - prevIndexIn);
				// (m_reelIndexIn + p) / m_sectorCountIn is integer division, so the extra 0.11 is
				// added only when travel spans a full wheel. v0 is otherwise between 0.25 and
				// 0.40.
				v0_in = UnityEngine.Random.Range(0f, 0.15f) + 0.25f + ((m_reelIndexIn + p) / m_sectorCountIn) * (0.11f);
				a_in = v0_in * v0_in / 720f;
				s1_in = (360 + 360f / m_sectorCountIn * (m_reelIndexIn + p)) + angleWheelIn;
				s2_in = (720 + 360f / m_sectorCountIn * (m_reelIndexIn + p)) + angleWheelIn;
				timeBraking_in = 0f;

				anglePointer = 0f;

				int po = prevIndexOut == 0 ? 0 : (m_sectorCountOut - prevIndexOut);
				// The outer target is (count - index) % count sectors because this wheel turns the
				// negative way. It gets two constant turns before braking instead of one.
				v0_out = UnityEngine.Random.Range(0f, 0.10f) + 0.15f + (((m_sectorCountOut - m_reelIndexOut) % m_sectorCountOut + po) / m_sectorCountOut) * (0.11f);
				a_out = v0_out * v0_out / 720f;
				s1_out = 720f + (360f / m_sectorCountOut * ((m_sectorCountOut - m_reelIndexOut) % m_sectorCountOut + po)) + angleWheelOut;
				s2_out = 1080f + (360f / m_sectorCountOut * ((m_sectorCountOut - m_reelIndexOut) % m_sectorCountOut + po)) + angleWheelOut;

				timeBraking_out = 0f;

				m_slot.m_sounds.playWheelLoop(1f);

				m_stateWheelIn = StateWheel.Spin;
				// The outer wheel starts half a second after the inner one.
				Invoke("spinOut", 0.5f);
		}

		protected void spinOut()
		{
			m_stateWheelOut = StateWheel.Spin;
		}

		protected void bonusExit()
		{
			hideAnim();
			hide();

			if (m_bgBonus != null) m_bgBonus.gameObject.SetActive(false);

			// m_win is divided by 100 with integer division, so 12345 is reported as 123.
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100, null);
			eventSend("/event/slot/bonus/end", result, 0L);
		}

		/// <summary>
		/// Wait means idle or stopped; Spin means Update is animating that wheel.
		/// </summary>
		public enum StateWheel
		{
			Wait,
			Spin,
		}

		public EVRONIASlotBonusWheelJackpot.StateWheel m_stateWheelIn;
		public EVRONIASlotBonusWheelJackpot.StateWheel m_stateWheelOut;
	}
}
