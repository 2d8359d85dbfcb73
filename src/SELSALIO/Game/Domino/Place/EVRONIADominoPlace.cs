/*
 * Unity view for another player's seat at a domino table. Once started, it builds an
 * EVRONIABoneHandFan for the model's hand and puts it behind the seat's other children. Leaving as
 * waiter, player or watcher tears the view down through onDestroy, and a game end clears the hand.
 */
namespace SELSALIO.Game.Domino.Place
{
    using SELSALIO.Common;
    using SELSALIO.Game.Common;
    using SELSALIO.Game.Common.Place;
    using SELSALIO.Game.Common.Bone;
    
    public class EVRONIADominoPlace : EVRONIAGamePlace
    {
        [System.NonSerialized] public EVRONIABoneHandFan m_hand;
        [System.NonSerialized] public VELDETODominoPlace m_domino;

        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }
        protected override void onStart()
        {
            base.onStart();
            // The model must be a VELDETODominoPlace by now; otherwise m_domino is null and
            // building the hand fails.
            this.m_domino = this.m_model as VELDETODominoPlace;
            this.m_hand = EVRONIABoneHandFan.handFan(this.m_domino.m_hand, this.m_game as EVRONIAGame, this, "");
            // As the first sibling, the hand is drawn first and so lies under the seat's other UI
            // elements.
            this.m_hand.transform.SetAsFirstSibling();
        }
        
        protected sealed override void onEnterAsCreator()
        {
        }
        protected sealed override void onLeaveAsCreator()
        {
        }
        protected sealed override void onEnterAsWaiter()
        {
        }
        protected sealed override void onLeaveAsWaiter()
        {
            this.onDestroy();
        }
        protected sealed override void onEnterAsPlayer()
        {
        }
        protected sealed override void onLeaveAsPlayer()
        {
            this.onDestroy();
        }
        protected sealed override void onEnterAsWatcher()
        {
        }
        protected sealed override void onLeaveAsWatcher()
        {
            this.onDestroy();
        }
        protected sealed override void onDestroy()
        {
            base.onDestroy();
        }

        protected sealed override void onGameEnd()
        {
            this.m_hand.clean();
        }
        protected sealed override void onRoundEnd()
        {
        }
    }
}
