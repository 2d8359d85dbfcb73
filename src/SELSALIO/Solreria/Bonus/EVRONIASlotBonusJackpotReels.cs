/*
 * Runs the jackpot-reels bonus round. When the bonus-init event carries this bonus's id, it posts
 * a start request to the model's script URL and reads the win from the reply's info node. It then
 * shows a localized message and runs a fixed timeline of delayed calls that ends in the bonus-end
 * event. The model comes from m_slot, so that field must be assigned in the inspector before
 * onCreate runs. Pending Invoke calls are cancelled on exit and on retire.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Bonus
{
    public class EVRONIASlotBonusJackpotReels : EVRONIAObject, ILGVSlotBonus
    {
        /// <summary>
        /// Host taken from m_context with an as-cast; if the context is not a slot template this is
        /// null and the gameHandle() call in onCreate throws.
        /// </summary>
        protected LGASlotTemplate m_lgaSlot;
        protected VELDETOSlotModel m_model;        
        protected LGData m_bonus;
        protected string m_handle;
        protected int m_id;

        /// <summary>
        /// Win from the latest start reply, in cents as logged by bonusExit; reset to 0 on every
        /// reply.
        /// </summary>
        protected long m_win;
        [SerializeField]
        protected LGWSlot m_slot;

        protected LGData m_infoData;
        [SerializeField]
        protected Text m_txtInfo;

        /// <summary>
        /// Localized message templates; onScriptStart replaces the #score token inside them with
        /// the formatted win.
        /// </summary>
        private string m_strJackpotAll;
        private string m_strJackpotPart;

        protected override void onCreate()
        {
            base.onCreate();

            m_lgaSlot = m_context as LGASlotTemplate;

            m_model = m_slot.m_modelSlot;            
            m_handle = m_lgaSlot.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_JACKPOT_REELS; //id бонуса

            m_txtInfo.text = "";
            // The keys are built from the model handle, so each slot game supplies its own pair of
            // texts.
            m_strJackpotAll = localizable("slots." + m_model.handle() + ".jackpot_all", "");
            m_strJackpotPart = localizable("slots." + m_model.handle() + ".jackpot_part", "");

            bonusDataSet();

            //event
            eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
            // The init event carries a bonus id, so onBonusInit starts this round only when that
            // id equals m_id.
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }
        
        protected void onBonusDataUpdate(LGEvent e)
        {
            bonusDataSet();
        }
        
        protected void bonusDataSet()
        {
        }
        
        protected void onBonusInit(LGEvent e)
        {
            // Unboxing cast; it throws if the event data is anything other than a boxed int.
            int id = (int)e.m_data;

            if (m_id == id)
                bonusStart();
        }

        protected override void onRetire() 
        {
            //event
            eventUnsign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

            // Drops any timeline steps still queued by onScriptStart so that none of them fire
            // after the object retires.
            CancelInvoke();
            
            base.onRetire();
        }                        

        protected void bonusStart()
        {
            LGData d = new LGData("data");

            d.nodeAdd("user");
            d.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);            
            d.attrAdd("user.act", "bonus");
            d.attrAdd("user.bonus_id", m_id);
            d.attrAdd("user.bonus_act", "start");

            d.attrAdd("user.key", LGApplication.app().session().key());
            d.attrAdd("user.handle", m_model.handle());
            d.attrAdd("user.log_id", m_model.logId());
                        
            // The reply is handled later in onScriptStart, but the balance refresh below runs at
            // once, before that reply arrives.
            LGApplication.app().session().httpSend(m_model.scriptUrl(), d, onScriptStart);

            m_slot.balanceFromServerShowIfRise("");
        }
        
        protected void onScriptStart(LGEvent e)
        {
            LGData res = (e.m_data as LGHttpData).responseData();
            
            Debug.Log("onScriptStart data=" + res.toPrettyString());

            m_infoData = res.node("info");

            m_win = 0;
            string strWin = "some";
            if (m_infoData != null)
            {
                m_win = m_infoData.attrLong("win");
                // Cents become whole units by integer division before formatting, so 12345 becomes
                // 123.
                strWin = VELDETOSlotUtil.points(m_win / 100);
            }            
            
            // The model stores the full win in cents before the panel is shown.
            m_model.bonusWinSet(m_win);

            show();

            string txt = "";

            // A max bet shows the full-jackpot text, and any other bet shows the partial one.
            if (m_model.isBetMax())
            {
                txt = m_strJackpotAll;
            }
            else
            {
                txt = m_strJackpotPart;
            }

            m_txtInfo.text = txt.Replace("#score", strWin);

            // Timeline measured from the reply: the turn is sent at 2 s, the balance is requested
            // at 3 s and displayed at 5 s, and the round exits at 10 s.
            Invoke("sendTurnMakeAfterGame", 2.0f);
            Invoke("requestBalance", 3.0f);
            Invoke("updateBalance", 5.0f);

            Invoke("bonusExit", 10.0f);
        }

        protected void sendTurnMakeAfterGame()
        {
            Debug.LogWarning("sendTurnMakeAfterGame");

            m_model.sendTurnMakeAfterGame();
        }

        protected void requestBalance()
        {
            Debug.LogWarning("requestBalance");

            LGApplication.app().session().balance(true);
        }

        protected void updateBalance()
        {
            Debug.LogWarning("updateBalance");
                        
            m_slot.balanceFromServerShowIfRise("big");
        }

        protected void bonusExit()
        {
            Debug.LogWarning("bonusExit win(cents) :" + m_win.ToString());

            // Clears any timeline call that is still queued before the end event goes out.
            CancelInvoke();

            // Reports the win in whole units, cents divided by 100 and truncated, together with
            // this bonus's id.
            VELDETOSlotBonusOrGambleResult r = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100, null);

            eventSend("/event/slot/bonus/end", r);

            hide();
        }
    }
}
