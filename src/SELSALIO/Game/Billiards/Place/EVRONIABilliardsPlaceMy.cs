/*
 * Provides a seat view that meets ILGVBilliardsPlace with empty update and message methods, so
 * calls made through that interface change nothing here. Its only state is m_billiards, the model
 * cast taken in onStart. Leaving as waiter, player or watcher calls onDestroy, which only runs the
 * base version, and the game-end hook does nothing.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Billiards.Place {
    public class EVRONIABilliardsPlaceMy : EVRONIAGamePlace, ILGVBilliardsPlace {
        public VELDETOBilliardsPlace m_billiards;

        protected override void onCreate() {
            base.onCreate();
        }

        protected override void onSetModel(VELDETOGamePlace model) {
            base.onSetModel(model);
        }

        /// <summary>
        /// Left empty: the seat shows no score, ball or nick of its own.
        /// </summary>
        public void updateBilliardsPlace() {
        }

        public void showMessage(string txt) {
        }

        public void hideMessage() {
        }

        protected override void onStart() {
            // Taken before base.onStart runs. It is null if the model is not an VELDETOBilliardsPlace.
            m_billiards = m_model as VELDETOBilliardsPlace;
            base.onStart();
        }

        // Template methods
        protected sealed override void onEnterAsCreator() { }
        protected sealed override void onLeaveAsCreator() { }
        protected sealed override void onEnterAsWaiter() { }     
        protected sealed override void onLeaveAsWaiter() {
            onDestroy();
        }
        protected sealed override void onEnterAsPlayer() { }  
        protected sealed override void onLeaveAsPlayer() {
            onDestroy();
        }
        protected sealed override void onEnterAsWatcher() { }      
        protected sealed override void onLeaveAsWatcher() {
            onDestroy();
        }

        protected sealed override void onDestroy() {
            base.onDestroy();
        }

        protected sealed override void onGameEnd() {
        }
    }
}
