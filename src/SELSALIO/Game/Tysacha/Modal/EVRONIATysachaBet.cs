/*
 * Runs one bet dialog used both to make a bet and to change one. The variant depends only on
 * whether the prefab assigns m_buttonRaspisat, which picks the title and the main button label.
 * update writes the step and range into Text fields. The plus and minus handlers parse those texts
 * back to int, so apart from m_betStep the shown numbers are the dialog's only state. The bet and
 * pass buttons act on the place in m_data according to the game stage, and the timer runs one of
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Tysacha.Place;

namespace SELSALIO.Game.Tysacha.Modal
{
    public class EVRONIATysachaBet : EVRONIAGameModal
    {
        /// <summary>
        /// Amount each plus or minus press moves the bet; set by update.
        /// </summary>
        [HideInInspector]
        public int m_betStep;

        public Text m_title;

        public Button m_buttonMinus;
        public Text m_betMinusLabel;
        public Text m_betMinusStep;
        public Text m_betMin;
        public Text m_bet;
        public Button m_buttonPlus;
        public Text m_betPlusLabel;
        public Text m_betPlusStep;
        public Text m_betMax;

        public Button m_buttonBet;
        public Text m_buttonBetLabel;

        public Button m_buttonPass;
        public Text m_buttonPassLabel;

        public Button m_buttonRaspisat;
        public Text m_buttonRaspisatLabel;

        protected override void onAwake()
        {
            base.onAwake();

		    // An assigned Raspisat button marks the change-bet prefab, so it picks the change
		    // title and the change label.
		    if (m_buttonRaspisat != null) 
                { m_title.text = localizable("tysacha.game.bet_change_title"); }
		    else 
                { m_title.text = localizable("tysacha.game.bet_make_title"); }
            m_betMinusLabel.text = localizable("tysacha.game.bet_min");
            // Placeholder values until update writes the real step and range.
            m_betMinusStep.text = "-0";
            m_betMin.text = "0";
            m_betPlusLabel.text = localizable("tysacha.game.bet_max");
            m_betPlusStep.text = "+0";
            m_betMax.text = "0";
            m_bet.text = "0";

            if (m_buttonBetLabel != null)
            {
                 if (m_buttonRaspisat != null)
                { m_buttonBetLabel.text = localizable("tysacha.game.bet_change"); }
                else 
                { m_buttonBetLabel.text = localizable("tysacha.game.bet_make"); }
            }
            if (m_buttonPassLabel != null) 
                { m_buttonPassLabel.text = localizable("tysacha.game.bet_pass"); }
            if (m_buttonRaspisatLabel != null) 
                { m_buttonRaspisatLabel.text = localizable("tysacha.game.bet_raspisat"); }
        }

        protected override void onStart()
        {
            base.onStart();
        }

        /// <summary>
        /// Lowers the bet by one step unless that would go below the minimum. With min 100, step 5
        /// and bet 105, the bet becomes 100 and the minus button hides, since 95 is below 100.
        /// </summary>
        public void onButtonMinusTouch()
        {
            int bet = LGCommon.stringToInt(m_bet.text);
            int betMin = LGCommon.stringToInt(m_betMin.text);
            int betMax = LGCommon.stringToInt(m_betMax.text);

            if ((bet - m_betStep) < betMin) return;

            bet -= m_betStep;
            m_bet.text = bet.ToString();

            m_buttonMinus.gameObject.SetActive((bet - m_betStep) >= betMin);
            // Both buttons are rechecked from the new bet, so each shows only while one more step
            // stays in range.
            m_buttonPlus.gameObject.SetActive((bet + m_betStep) <= betMax);
        }

        /// <summary>
        /// Raises the bet by one step unless that would pass the maximum. With max 120, step 5 and
        /// bet 115, the bet becomes 120 and the plus button hides.
        /// </summary>
        public void onButtonPlusTouch()
        {
            int bet = LGCommon.stringToInt(m_bet.text);
            int betMin = LGCommon.stringToInt(m_betMin.text);
            int betMax = LGCommon.stringToInt(m_betMax.text);

            if ((bet + m_betStep) > betMax) return;

            bet += m_betStep;
            m_bet.text = bet.ToString();

            m_buttonMinus.gameObject.SetActive((bet - m_betStep) >= betMin);
            m_buttonPlus.gameObject.SetActive((bet + m_betStep) <= betMax);
        }

        public void onButtonBetTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            // stageTorg sends the shown amount as a new bet and stageStavka sends it as a changed
            // bet. In any other stage nothing is sent, but the dialog still closes.
            if (place.m_gameTysacha.m_stage == VELDETOTysacha.stageTorg)
            {
                place.makeBet(0.01f, LGCommon.stringToInt(m_bet.text), true);
            }
            else if (place.m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
            {
                place.changeBet(0.01f, LGCommon.stringToInt(m_bet.text), true);
            }
            hideModal();
        }

        public void onButtonPassTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            // In stageTorg this passes. In stageStavka it sends changeBet with the shown minimum
            // instead of a pass.
            if (place.m_gameTysacha.m_stage == VELDETOTysacha.stageTorg)
            {
                place.pass(0.01f, true);
            }
            else if (place.m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
            {
                place.changeBet(0.01f, LGCommon.stringToInt(m_betMin.text), true);
            }
            hideModal();
        }

        public void onButtonRaspisatTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            // Raspisat is sent only in stageStavka; the dialog closes in every stage.
            if (place.m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
            {
                place.raspisat(0.01f, true, true);
            }
            hideModal();
        }

        protected override void onTimer()
        {
            // On timeout, a dialog with both Raspisat and bet buttons submits the shown bet, and
            // otherwise a dialog with a pass button passes. A bet-make prefab with no Raspisat
            // button therefore passes on timeout.
            if (m_buttonRaspisat != null && m_buttonBet != null)
                onButtonBetTouch();
            else if (m_buttonPass != null)
                onButtonPassTouch();
        }

        public void update(int betStep, int betMin, int betMax)
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;

            m_betStep = betStep;
            m_betMinusStep.text = "-" + betStep.ToString();
            m_betMin.text = betMin.ToString();
            // The bet starts at the minimum.
            m_bet.text = betMin.ToString();
            m_betPlusStep.text = "+" + betStep.ToString();
            m_betMax.text = betMax.ToString();

            // Unity's bool test on the button is true only when it is assigned and not destroyed.
            if (m_buttonRaspisat)
            {
                m_buttonRaspisat.gameObject.SetActive(place.m_mayRaspisat);
            }
 
            int bet = LGCommon.stringToInt(m_bet.text);
            m_bet.text = bet.ToString();

            // With min 100, max 120 and step 5, the minus button starts hidden and the plus button
            // shown.
            m_buttonMinus.gameObject.SetActive((bet - m_betStep) >= betMin);
            m_buttonPlus.gameObject.SetActive((bet + m_betStep) <= betMax);
        }
    }
}
