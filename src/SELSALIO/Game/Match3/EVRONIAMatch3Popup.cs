/*
 * Shows a timed message. Each show method activates the popup, sets its text and restarts one
 * pending hidePopup call, so a newer message replaces the older one and gets the full delay.
 * hidePopup deactivates the object and clears the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3Popup : EVRONIAObject
    {

        [SerializeField] protected Text m_txt;

        protected override void onCreate () {
            base.onCreate();
            
        }

        void OnDestroy()
        {
            
        }
        
        public void showMessage( string msg, float time = 3.5f)
        {
            gameObject.SetActive(true);
            
            m_txt.text = msg;
            
            CancelInvoke("hidePopup");
            
            // Invoke finds hidePopup by its name string, so renaming that method leaves the popup
            // open.
            Invoke("hidePopup", time);
            
        }
        
        public void notMoney()
        {
            gameObject.SetActive(true);
            
            m_txt.text = localizable("match3.not_enough_money");
            
            CancelInvoke("hidePopup");
            
            Invoke("hidePopup", 3.5f);
            
        }
        public void betRating(int rating)
        {
            gameObject.SetActive(true);
            
            string text = localizable("match3.bet_rating");
            // Every #rating# in the localized text becomes the number; a text without the
            // placeholder shows no rating.
            text = text.Replace("#rating#", rating.ToString());
            
            
            m_txt.text = text;
            
            CancelInvoke("hidePopup");
            
            Invoke("hidePopup", 3.5f);
            
        }
        

        public void hidePopup()
        {
            gameObject.SetActive(false);
            m_txt.text = "";
        }
        
        
 
    }
}
