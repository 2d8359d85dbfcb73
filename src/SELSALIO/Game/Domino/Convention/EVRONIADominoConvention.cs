/*
 * Unity view for choosing domino conventions. It labels a max-score group and a dobor group from
 * localized strings and creates a default convention model for the adapter's game. It copies that
 * model into the selections and writes user changes back to it. Only the domino_classical variant
 * leaves every option open; other variants lock the choices to 100 and the value "2".
 */
namespace SELSALIO.Game.Domino.Convention
{
    using UnityEngine;
    using UnityEngine.UI;
    using SELSALIO.Common;
    using SELSALIO.Game.Common.Convention;

    public class EVRONIADominoConvention : EVRONIAGameConvention
    {
        [SerializeField] protected Text m_maxscoreTitle;
        [SerializeField] protected EVRONIASelectableGroup m_maxscoreSelectable;
        [SerializeField] protected Text m_doborTitle;
        [SerializeField] protected EVRONIASelectableGroup m_doborSelectable;

        protected override void onAwake()
        {
            base.onAwake();

            this.m_maxscoreTitle.text = this.localizable("domino.convention.maxscore", "");
            this.m_maxscoreSelectable.getSelectable(0).text = this.localizable("domino.convention.maxscore_50", "");
            this.m_maxscoreSelectable.getSelectable(1).text = this.localizable("domino.convention.maxscore_100", "");
            this.m_maxscoreSelectable.getSelectable(2).text = this.localizable("domino.convention.maxscore_150", "");

            this.m_doborTitle.text = this.localizable("domino.convention.dobor", "");
            // Index 1 of the dobor group is labelled on and index 0 off. Because onDoborChange
            // stores the selected index, choosing on gives an m_dobor of 1.
            this.m_doborSelectable.getSelectable(1).text = this.localizable("domino.convention.dobor_on", "");
            this.m_doborSelectable.getSelectable(0).text = this.localizable("domino.convention.dobor_off", "");
        }

        protected override void onCreate()
        {
            base.onCreate();
            VELDETODominoConvention convention = new VELDETODominoConvention(this.m_adapter.gameHandle());
            // If loading the defaults fails, no model is assigned, and onStart then leaves the
            // choices as they are.
            if (!convention.loadDefault())
            {
                return;
            }
            this.m_model = convention;
        }

        protected override void onStart()
        {
            base.onStart();
            VELDETODominoConvention convention = this.m_model as VELDETODominoConvention;
            if (convention == null)
            {
                return;
            }

            this.m_maxscoreSelectable.setSelected(convention.m_maxScore.ToString());
            this.m_doborSelectable.setSelected(convention.m_dobor == 1 ? "2" : "1");
            // Variants other than domino_classical first select the model's values. They then
            // disable 50, 150 and the dobor value "1", and force the selection to 100 and "2".
            if (convention.m_name != "domino_classical")
            {
                this.m_maxscoreSelectable.getSelectable("50").interactable = false;
                this.m_maxscoreSelectable.setSelected("100");
                this.m_maxscoreSelectable.getSelectable("150").interactable = false;
                this.m_doborSelectable.getSelectable("1").interactable = false;
                this.m_doborSelectable.setSelected("2");
            }
        }

        /// <summary>
        /// Parses the selected value of the max-score group into m_maxScore, so "150" becomes 150.
        /// </summary>
        public void onMaxscoreChange(bool b)
        {
            (this.m_model as VELDETODominoConvention).m_maxScore = LGCommon.stringToInt(this.m_maxscoreSelectable.selectedValue());
        }
        /// <summary>
        /// Stores the selected index, not its value, so off (index 0) gives 0 and on (index 1)
        /// gives 1.
        /// </summary>
        public void onDoborChange(bool b)
        {
            (this.m_model as VELDETODominoConvention).m_dobor = this.m_doborSelectable.selectedIndex();
        }
    }
}
