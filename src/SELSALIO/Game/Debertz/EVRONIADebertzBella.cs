/*
 * Shows a badge for a declared combination using one of three sign objects, a left and a right
 * text label, four suit icons and an animation. Every make method sets which sign and labels are
 * visible and switches all four suit icons off. The string overloads then call set, which lights
 * one suit icon and writes the card's rank on the right label. splash plays the Animation that
 * Awake takes from the same game object.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Debertz {
    public class EVRONIADebertzBella : EVRONIAObject {
        public GameObject m_sign2;
        public GameObject m_sign3;
        public GameObject m_sign4;
        
        public Text m_left;
        public Text m_right;
        
        public GameObject m_suitSpade;
        public GameObject m_suitClub;
        public GameObject m_suitHeart;
        public GameObject m_suitDiamond;

        public Animation m_animation;
        
        private void Awake() {
            // Awake replaces any Animation assigned in the inspector with the one found on this
            // game object, which splash then plays.
            m_animation = GetComponent<Animation>();    
        }

        public void makeBella() {
            m_sign2.SetActive(true);
            m_sign3.SetActive(false);
            m_sign4.SetActive(false);
            // The bella badge always reads K and Q with the two-sign object, and needs no card.
            m_left.text = "K";
            m_right.text = "Q";

            m_left.gameObject.SetActive(true);
            m_right.gameObject.SetActive(true);

            m_suitSpade.SetActive(false);
            m_suitClub.SetActive(false);
            m_suitHeart.SetActive(false);
            m_suitDiamond.SetActive(false);
        }
        
        public void makeBerz() {
            m_sign2.SetActive(false);
            m_sign3.SetActive(false);
            m_sign4.SetActive(true);
            // Without a card both labels show a question mark; only the sign object visible tells
            // makeBerz from makeTerz.
            m_left.text = "?";
            m_right.text = "?";

            m_left.gameObject.SetActive(true);
            m_right.gameObject.SetActive(true);

            m_suitSpade.SetActive(false);
            m_suitClub.SetActive(false);
            m_suitHeart.SetActive(false);
            m_suitDiamond.SetActive(false);
        }

        public void makeTerz() {
            m_sign2.SetActive(false);
            m_sign3.SetActive(true);
            m_sign4.SetActive(false);
            m_left.text = "?";
            m_right.text = "?";

            m_left.gameObject.SetActive(true);
            m_right.gameObject.SetActive(true);

            m_suitSpade.SetActive(false);
            m_suitClub.SetActive(false);
            m_suitHeart.SetActive(false);
            m_suitDiamond.SetActive(false);
        }
        
        public void makeBerz(string card) {
            m_sign2.SetActive(false);
            m_sign3.SetActive(false);
            m_sign4.SetActive(true);

            // The left label is hidden and set writes only the right one, after the card string is
            // parsed to an int card value.
            m_left.gameObject.SetActive(false);
            m_right.gameObject.SetActive(true);

            m_suitSpade.SetActive(false);
            m_suitClub.SetActive(false);
            m_suitHeart.SetActive(false);
            m_suitDiamond.SetActive(false);

            set(LGCommon.stringToInt(card));
        }

        public void makeTerz(string card) {
            m_sign2.SetActive(false);
            m_sign3.SetActive(true);
            m_sign4.SetActive(false);

            m_left.gameObject.SetActive(false);
            m_right.gameObject.SetActive(true);

            m_suitSpade.SetActive(false);
            m_suitClub.SetActive(false);
            m_suitHeart.SetActive(false);
            m_suitDiamond.SetActive(false);

            set(LGCommon.stringToInt(card));
        }

        public void set(int value) {
            // set only turns suit icons on, so it relies on a make method having switched all four
            // off first; suit index 0 lights spade, 1 club, 2 diamond, 3 heart, and any other
            // index lights none.
            int suit = (value-1) / VELDETOCard.piecesInSuit;
            
            if (suit == 0) {
                m_suitSpade.SetActive(true);
            }
            if (suit == 1) {
                m_suitClub.SetActive(true);
            }
            if (suit == 2) {
                m_suitDiamond.SetActive(true);
            }
            if (suit == 3) {
                m_suitHeart.SetActive(true);
            }

            // The rank is the zero-based position within the suit plus 2, so the lowest value of a
            // suit prints 2. Example: value 1 gives suit 0, spade, and rank 0 + 2 = 2, shown as
            // "2"; ranks 11 to 14 print J, Q, K and A instead of numbers.
            value = (value - 1) % VELDETOCard.piecesInSuit + 2;
            if (value == 11) {
                m_right.text = "J";
            }
            else if (value == 12) {
                m_right.text = "Q";
            }
            else if (value == 13) {
                m_right.text = "K";
            }
            else if (value == 14) {
                m_right.text = "A";
            }
            else {
                m_right.text = "" + value;
            }
        }

        public void splash() {
            m_animation.Play();
        }
    }
}
