/*
 * Modal window for the nardi doubling-stakes vote and the step-confirm prompt. Each setup method
 * stores a window type in m_voteType and fills the title, message and button labels from localized
 * keys. The button handlers branch on that type and send the matching turn through the local
 * player's place held in m_data, then close the modal. When the timer runs out, the three vote
 * types take the button-2 choice, the message type just closes, and type 0 does nothing.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Nardi
{
public class EVRONIANardiVote : EVRONIAGameModal
{
	/// <summary>
	/// Window type codes kept in m_voteType. It stays 0 until a setup method runs.
	/// </summary>
	public const int LGNardiWindowTypeNone						= 0;
	public const int LGNardikWindowTypeRequestDoubledStakes		= 1;
	public const int LGNardikWindowTypeMessageDoubledStakes		= 2;
	public const int LGNardikWindowTypeOfferDoubledStakes		= 3;
	public const int LGNardikWindowTypeRequestConfirmStep		= 4;

    public Text m_title;
    public Text m_message;
    public Button m_button1;
    public Text m_button1Label;
    public Button m_button2;
    public Text m_button2Label;
    public Button m_button3;
    public Text m_button3Label;
    public Text m_timer;

    private int m_voteType;

    public void onDestroy() {}

    public void voteWindowWithRequestDoubledStakesOrRollWithStake(int stake) {
        m_voteType = LGNardikWindowTypeRequestDoubledStakes;

		m_title.text = localizable("nardi.nardik_vote_request_double_stakes_title", "voteWindowWithRequestDoubledStakesOrRollWithStake");
		m_message.text = "";
		// A label is filled only when its button exists; a missing button leaves its label
		// unchanged.
		if (m_button1) {
			m_button1Label.text = localizable("nardi.nardik_vote_request_double_stakes_yes");
		}
		if (m_button2) {
			m_button2Label.text = localizable("nardi.nardik_vote_request_double_stakes_roll_dice");
		}
    }
    
    public void voteWindowWithRequestConfirmStep(int stake) {
        m_voteType = LGNardikWindowTypeRequestConfirmStep;

		m_title.text = localizable("nardi.nardi_vote_request_confirm_step_title", "voteWindowWithRequestConfirmStep");
		m_message.text = "";
		if (m_button1) {
			m_button1Label.text = localizable("nardi.nardi_vote_request_confirm_step_cancel");
		}
		if (m_button2) {
			m_button2Label.text = localizable("nardi.nardi_vote_request_confirm_step_confirm");
		}
    }
    
    public void messageWindowWithDoubledStakesAcceptDecline(int info, int stake) {
        m_voteType = LGNardikWindowTypeMessageDoubledStakes;
        // info 0 shows the drop text and any other value shows the take text. The title and
        // buttons stay as they were.
        if (info == 0) {
            m_message.text = localizable("nardi.nardik_message_double_stakes_drop", "messageWindowWithDoubledStakesAcceptDecline");
        }
        else {
            m_message.text = localizable("nardi.nardik_message_double_stakes_take", "messageWindowWithDoubledStakesAcceptDecline");
        }
    }

    public void voteWindowWithOfferDoubledStakesWithStake() {
        m_voteType = LGNardikWindowTypeOfferDoubledStakes;

		// Unlike the request window, both labels are set without checking the buttons, so
		// m_button1Label and m_button2Label must be assigned. Button 3 gets no label here even
		// though onButton3Touch handles this type.
		m_title.text = localizable("nardi.nardik_vote_offer_double_stakes_title", "LGNardikWindowTypeOfferDoubledStakes");
		m_message.text = "";
		m_button1Label.text = localizable("nardi.nardik_vote_offer_double_stakes_yes");
		m_button2Label.text = localizable("nardi.nardik_vote_offer_double_stakes_no");
    }

    public void messageWindowWithDoubledStakesWithStake(int stake) {
        m_voteType = LGNardikWindowTypeMessageDoubledStakes;

        var model = m_data as VELDETOGamePlace;
        // The message is the localized offer text followed directly by the nick of the place's
        // user; m_data must be a VELDETOGamePlace here.
        m_message.text = localizable("nardi.nardik_message_double_stakes_offer") + model.m_user.m_user.m_nick;
    }
    
    public void onData() {}
    
    public void onShow() {}

    public void onHide() {}

    public void onButton1Touch() {
        var place = m_data as VELDETONardiPlaceMy;

        // For the request window, button 1 sets the game to the doubled-stakes state, records the
        // offer on this side, clears it on the opponent and sends upstake 1. For the offer window
        // it sends upstake 1, and for the confirm window it rolls the step back.
        if (m_voteType == LGNardikWindowTypeRequestDoubledStakes) {
            (place.m_game as VELDETONardi).m_state = VELDETONardi.LGNardiState.LGNardiStateDoubledStakes;
            place.m_doublingOffered = true;
            (place.m_game as VELDETONardi).opponent().m_doublingOffered = false;
            place.turnDoubledStakes(1);
        }
        else if (m_voteType == LGNardikWindowTypeOfferDoubledStakes) {
            (place.m_game as VELDETONardi).m_state = VELDETONardi.LGNardiState.LGNardiStateDoubledStakes;
            place.turnDoubledStakes(1);
        }
        else if (m_voteType == LGNardikWindowTypeRequestConfirmStep) {
            place.turnRollback();
        }

        hideModal();
    }
    
    public void onButton2Touch() {
        var place = m_data as VELDETONardiPlaceMy;
        // Button 2 rolls the dice for the request window, sends upstake 0 for the offer window and
        // commits the step for the confirm window.
        if (m_voteType == LGNardikWindowTypeRequestDoubledStakes) {
            (place.m_game as VELDETONardi).m_state = VELDETONardi.LGNardiState.LGNardiStateDice;
            place.turnDice();
        }
        else if (m_voteType == LGNardikWindowTypeOfferDoubledStakes) {
            (place.m_game as VELDETONardi).m_state = VELDETONardi.LGNardiState.LGNardiStateDoubledStakes;
            place.turnDoubledStakes(0);
        }
        else if (m_voteType == LGNardikWindowTypeRequestConfirmStep) {
            place.turnCommit();
        }

        hideModal();
    }

    public void onButton3Touch() {
        var place = m_data as VELDETONardiPlaceMy;
        // Only the offer window reacts to button 3: it records the offer on this side, clears it
        // on the opponent and sends upstake 2. Every other type just closes.
        if (m_voteType == LGNardikWindowTypeOfferDoubledStakes) {
            place.m_doublingOffered = true;
            (place.m_game as VELDETONardi).opponent().m_doublingOffered = false;
            place.turnDoubledStakes(2);
        }

        hideModal();
    }
    
    protected override void onTimer() {
        if (m_voteType == LGNardikWindowTypeRequestDoubledStakes) {
            onButton2Touch();
        } else if (m_voteType == LGNardikWindowTypeMessageDoubledStakes) {
            hideModal();
        } else if (m_voteType == LGNardikWindowTypeOfferDoubledStakes) {
            onButton2Touch();
        } else if (m_voteType == LGNardikWindowTypeRequestConfirmStep) {
            onButton2Touch();
        }
    }
}
}
