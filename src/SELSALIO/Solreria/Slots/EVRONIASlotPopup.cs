/*
 * Shows a message popup over a slot for a few game events: the balance falling below the bet, the
 * first free spin, and the result of a feature. It hides itself on a timer or when a spin starts.
 * onCreate resolves the text, the slot and its model and subscribes the handlers, and onRetire
 * removes the same four subscriptions. Each handler cancels any pending hide before scheduling a
 * new one, so the latest message gets its full display time, and hidePopup turns back on the
 * slot's lines that the handlers switched off.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotPopup : EVRONIAObject
	{
		[SerializeField]
		protected LGWSlot m_slot;
		protected VELDETOSlotModel m_model;
		/// <summary>
		/// The first Text found among the children; every message is written to it.
		/// </summary>
		protected Text m_text;
        [SerializeField]
        protected GameObject m_backInfo;
        [SerializeField]
        protected GameObject m_backWin;
        [SerializeField]
        protected GameObject m_backLose;

        protected override void onCreate()
		{
			base.onCreate();

			// Must run before the subscriptions, since the handlers write to m_text and read
			// m_model.
			m_text = GetComponentInChildren<Text>();

			if (m_slot == null)
			{
				m_slot = GetComponentInParent<LGWSlot>();
			}
			m_model = m_slot.m_modelSlot;

			eventSign("/event/slot/balance/less/bet", onBalanceLessBet);
			eventSign("/event/slot/freespin/first", onFreespinFirst);
			eventSign("/event/slot/popup/feature/win", onFeatureWin);
			eventSign("/event/slot/spin/Start", onSpinStart);
		}

		/// <summary>
		/// Unsubscribing before base.onRetire stops the handlers from firing on a retired popup.
		/// </summary>
		protected override void onRetire()
		{
			eventUnsign("/event/slot/balance/less/bet", onBalanceLessBet);
			eventUnsign("/event/slot/freespin/first", onFreespinFirst);
			eventUnsign("/event/slot/popup/feature/win", onFeatureWin);
			eventUnsign("/event/slot/spin/Start", onSpinStart);

			base.onRetire();
		}

		/// <summary>
		/// Turns off the paylines, shows the message with its button and the info background, and
		/// hides after 10 seconds.
		/// </summary>
		protected void onBalanceLessBet(LGEvent e)
		{
			m_slot.linesShow(false);
			show();
			m_text.text = localizable("slots.not_enough_money");
			Button b = GetComponentInChildren<Button>(true);
			if(b != null)
			{
				b.gameObject.SetActive(true);
			}
            if(m_backInfo != null)
            {
                m_backInfo.SetActive(true);
            }
            if(m_backWin != null)
            {
                m_backWin.SetActive(false);
            }
            if(m_backLose != null)
            {
                m_backLose.SetActive(false);
            }
			// CancelInvoke drops an earlier scheduled hide; Invoke calls hidePopup by its name, so
			// renaming that method breaks the timer.
			CancelInvoke();
			Invoke("hidePopup", 10.0f);
		}

		/// <summary>
		/// Fills the template's #freespins#, #multi# and #CR# placeholders, for example 10 spins at
		/// x3, and leaves the backgrounds and button as they are.
		/// </summary>
		protected void onFreespinFirst(LGEvent e)
		{
			show();
			int freespins = m_model.freeroundAll();
			int multi = m_model.multiplicator();
			string freespin_in = localizable("slots.freespin_in");
			freespin_in = freespin_in.Replace("#freespins#", freespins.ToString());
			freespin_in = freespin_in.Replace("#multi#", multi.ToString());
			freespin_in = freespin_in.Replace("#CR#", "\n");
			m_text.text = freespin_in;
			CancelInvoke();
			Invoke("hidePopup", 5.0f);
		}

		/// <summary>
		/// A positive win shows the win background and the formatted amount; zero shows the lose
		/// background only for handles containing the checked marker; a negative value shows
		/// nothing.
		/// </summary>
		protected void onFeatureWin(LGEvent e)
		{
            int win = m_model.freeroundWin();
			if (win > 0)
			{
				show();
				m_slot.linesShow(false);
                if (m_backInfo != null)
                {
                    m_backInfo.SetActive(false);
                }
                if (m_backWin != null)
                {
                    m_backWin.SetActive(true);
                }
                if (m_backLose != null)
                {
                    m_backLose.SetActive(false);
                }

                string freespin_result = localizable("slots.freespin_result");
				freespin_result = freespin_result.Replace("#win#", VELDETOSlotUtil.points(win, true));
				freespin_result = freespin_result.Replace("#CR#", "\n");

                // For handles containing this marker, the localized result is replaced by a fixed
                // English text.
                if(m_model.handle().IndexOf("slots_snowqueen") >= 0)
                {
                    freespin_result = "Congratulations!\nYou won in a feature\n" + VELDETOSlotUtil.points(win, false) + " points.";
                }


                m_text.text = freespin_result;
				CancelInvoke();
				Invoke("hidePopup", 5.0f);
            }
            else if (win == 0)
            {
                if(m_model.handle().IndexOf("slots_snowqueen") >= 0)
                {
                    show();
                    m_slot.linesShow(false);
                    if (m_backInfo != null)
                    {
                        m_backInfo.SetActive(false);
                    }
                    if (m_backWin != null)
                    {
                        m_backWin.SetActive(false);
                    }
                    if (m_backLose != null)
                    {
                        m_backLose.SetActive(true);
                    }

                    m_text.text = "I'm stronger!\nSee you...";
                    CancelInvoke();
                    Invoke("hidePopup", 5.0f);
                }
            }

            // Runs for every outcome, so the button is hidden even when no popup was shown.
            Button b = GetComponentInChildren<Button>(true);
            if (b != null)
            {
                b.gameObject.SetActive(false);
            }
        }

		protected void onSpinStart(LGEvent e)
		{
			hidePopup();
		}

		/// <summary>
		/// Does nothing once retired or when not shown, so a late timer or a spin start without a
		/// popup has no effect; the info background is left as it is.
		/// </summary>
		public void hidePopup()
		{
			if(isRetire())
			{
				return;
			}

			if (isShow())
			{
				m_slot.linesShow(true);
                if (m_backWin != null)
                {
                    m_backWin.SetActive(false);
                }
                if (m_backLose != null)
                {
                    m_backLose.SetActive(false);
                }
                hide();
				CancelInvoke();
			}
		}
	}
}
