/*
 * Shows a single slot message popup in response to slot events and hides it on a timer or when a
 * new spin starts. onCreate finds the Text child, the slot (taken from a parent if none is
 * assigned) and its model, then subscribes five handlers that onRetire removes again. A handler
 * that shows the popup hides the slot's win lines, picks a background among info, win and lose,
 * sets the message and restarts the hide timer. hidePopup undoes this: it restores the win lines,
 * clears the win and lose backgrounds and hides the object.
 */
namespace SELSALIO.Slot.Slots
{
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using SELSALIO.Game.Slots;

/// <summary>
/// Слот.
/// </summary>
public class EVRONIASlotPopup : EVRONIAObject
{     
    [SerializeField] protected LGWSlot m_slot;  
	protected VELDETOSlotModel m_model;
    protected Text m_text;
    [SerializeField] protected GameObject m_backInfo;
    [SerializeField] protected GameObject m_backWin;
    [SerializeField] protected GameObject m_backLose;
	//////////////////////////////////////////////////////////////

	protected override void onCreate()
	{
		base.onCreate();
        // Every message goes into whichever Text is found first among the children.
        m_text=GetComponentInChildren<Text>();   

        if(m_slot==null)
        {
            // Falls back to the nearest LGWSlot above this object when none is assigned in the
            // inspector; the model is always taken from that slot.
            m_slot=GetComponentInParent<LGWSlot>();
        }
        m_model = m_slot.m_modelSlot;
		
        eventSign("/event/slot/balance/less/bet", onBalanceLessBet);
        eventSign("/event/slot/freespin/first", onFreespinFirst);
        eventSign("/event/slot/popup/feature/win", onFeatureWin);
        eventSign("/event/slot/popup/bonus/win", onBonusResult);
		eventSign("/event/slot/spin/Start", onSpinStart);        
	}

	protected override void onRetire()
	{
        // Removes the same five subscriptions made in onCreate, before the base retirement runs.
        eventUnsign("/event/slot/balance/less/bet", onBalanceLessBet);
        eventUnsign("/event/slot/freespin/first", onFreespinFirst);
        eventUnsign("/event/slot/popup/feature/win", onFeatureWin);
        eventUnsign("/event/slot/popup/bonus/win", onBonusResult);
		eventUnsign("/event/slot/spin/Start", onSpinStart);

		base.onRetire();
	}

    protected void onBalanceLessBet(LGEvent e)
	{
        // hide win line 
        m_slot.linesShow(false);
        show();
        m_text.text = localizable("slots.not_enough_money");

        // Searches inactive children too, so the button is shown again after onFeatureWin has
        // hidden it.
        Button b =GetComponentInChildren<Button>(true);
        if(b!=null)
        {
            b.gameObject.SetActive(true);
        }
        if(m_backInfo!=null)
        {
            m_backInfo.SetActive(true);
        }
        if(m_backWin!=null)
        {
            m_backWin.SetActive(false);
        }
        if(m_backLose!=null)
        {
            m_backLose.SetActive(false);
        }

        // CancelInvoke clears any earlier pending hide, so only this 10-second timer remains;
        // hidePopup is called by name, so renaming it breaks every timer here.
        CancelInvoke();
        Invoke("hidePopup",10);
    }

    protected void onFreespinFirst(LGEvent e)
	{
		show();

        // Fills the template placeholders #freespins# and #multi# and turns #CR# into a line
        // break; the backgrounds and the button are left as they were.
        int freespins = m_model.freeroundAll();
        int multi = m_model.multiplicator();

        string txt = localizable("slots.freespin_in");
        txt = txt.Replace("#freespins#",freespins.ToString());
        txt = txt.Replace("#multi#",multi.ToString());
        txt = txt.Replace("#CR#","\n");
        m_text.text = txt;

        CancelInvoke();
        Invoke("hidePopup",5);
    }

    protected void onBonusResult(LGEvent e)
    {
        // Event data of any other type is ignored.
        VELDETOSlotBonusOrGambleResult bs = e.m_data as VELDETOSlotBonusOrGambleResult;
        if(bs==null)
        {
            return;
        }

        long win=bs.win();

        // Only handles containing one of these two substrings get a bonus popup, and only for a
        // nonzero win; for every other handle the event does nothing.
        if(m_model.handle().IndexOf("slots_cleo") >= 0 || m_model.handle().IndexOf("slots_gusar") >= 0)
        {
            if(win == 0)
            {
                return;
            }

            // hide win line 
            show();
            m_slot.linesShow(false);

            if(m_backInfo!=null)
            {
                m_backInfo.SetActive(false);
            }
            if(m_backWin!=null)
            {
                m_backWin.SetActive(true);
            }
            if(m_backLose!=null)
            {
                m_backLose.SetActive(false);
            }

            string txt = localizable("slots.congratulations") + "\n" + localizable("slots.bonus_win");
            txt += "\n";
            txt += VELDETOSlotUtil.points(win,false) + " " + localizable("slots.points");
            m_text.text = txt;

            CancelInvoke();
            Invoke("hidePopup",5);
        }
    }

    protected void onFeatureWin(LGEvent e)
    {
        // A nonzero feature win shows the win background and the localized result; a handle
        // containing "slots_snowqueen" replaces that text with a fixed English message.
        int win = m_model.freeroundWin();
        if(win > 0)
        {
		    show();
            // hide win line 
            m_slot.linesShow(false);

            if(m_backInfo!=null)
            {
                m_backInfo.SetActive(false);
            }
            if(m_backWin!=null)
            {
                m_backWin.SetActive(true);
            }
            if(m_backLose!=null)
            {
                m_backLose.SetActive(false);
            }
            
            string txt = localizable("slots.freespin_result");
            txt = txt.Replace("#win#",VELDETOSlotUtil.points(win,true));
            txt = txt.Replace("#CR#","\n");
            if(m_model.handle().IndexOf("slots_snowqueen") >= 0)
            {
                txt="Congratulations!\nYou won in a feature\n"+VELDETOSlotUtil.points(win,false)+" points.";
            }
            m_text.text =txt;

            CancelInvoke();
            Invoke("hidePopup",5.0f);
        }
        else if(win==0 && m_model.handle().IndexOf("slots_snowqueen") >= 0)
        {
            // hide win line 
            show();
            // A zero win shows the lose background only for that handle; other slots show nothing.
            m_slot.linesShow(false);

            if(m_backInfo!=null)
            {
                m_backInfo.SetActive(false);
            }
            if(m_backWin!=null)
            {
                m_backWin.SetActive(false);
            }
            if(m_backLose!=null)
            {
                m_backLose.SetActive(true);
            }
            
            m_text.text ="I'm stronger!\nSee you...";

            CancelInvoke();
            Invoke("hidePopup",5);
        }

        // Runs after whichever branch was taken, so the button is hidden even when no popup
        // appears.
        Button b =GetComponentInChildren<Button>(true);
        if(b!=null)
        {
            b.gameObject.SetActive(false);
        }
    }

	protected void onSpinStart(LGEvent e)
	{
        // A new spin closes any open popup at once and cancels its timer.
        hidePopup();
	}

    public void hidePopup()
    {
        // A timer may still fire after retirement, and returning here keeps the slot from being
        // touched then.
        if(isRetire())
        {
            return;
        }
        // Does nothing when the popup is already hidden, so a spin start and a later timer can
        // both call this without effect.
        if(isShow()) 
        {
            m_slot.linesShow(true);
            // The info background is left as it is; only the win and lose backgrounds are cleared.
            if(m_backWin!=null)
            {
                m_backWin.SetActive(false);
            }
            if(m_backLose!=null)
            {
                m_backLose.SetActive(false);
            }
            hide();
            CancelInvoke();        
        }
    }

}
}
