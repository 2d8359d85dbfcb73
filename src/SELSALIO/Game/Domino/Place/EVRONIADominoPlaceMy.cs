/*
 * Unity view for the local player's domino seat. It builds the interactive bone hand, marks which
 * bones can be played, and shows the lock state through yellow and red buttons, the nick label and
 * lock images on the bones. The model's locks() call runs at start and on each user update while a
 * game is running. setLock and setLockShow apply a lock state to the display, and locksAnimate
 * starts a scheduled blinking of the buttons that ends by itself.
 */
namespace SELSALIO.Game.Domino.Place
{
    using SELSALIO.Common;
    using SELSALIO.Common.Events;
    using SELSALIO.Game.Common;
    using SELSALIO.Game.Common.Place;
    using SELSALIO.Game.Common.Bone;
    using UnityEngine;

    public class EVRONIADominoPlaceMy : EVRONIAGamePlaceMy, ILGVDominoPlaceMy
    {
        public int m_animCount;
        public Transform m_nick;
        [System.NonSerialized] public EVRONIABoneHandActive m_hand;
        [System.NonSerialized] public VELDETODominoPlaceMy m_domino;
        
        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }
        protected override void onCreate()
        {
            base.onCreate();
        }
        protected override void onStart()
        {
            base.onStart();
            // Subscribes onLocksAnimate to the event that locksAnimate schedules.
            this.eventSign("event/domino/animate_locks", new System.Action<LGEvent>(this.onLocksAnimate));
            this.m_domino = this.m_model as VELDETODominoPlaceMy;
            // Transform.Find returns null for a missing name, so a renamed child anywhere on this
            // path makes the chain throw.
            this.m_nick = this.transform.Find("BasePlace").Find("GameBasePlaceMY2(Clone)").Find("Label - Nick");
            
            // Web, Windows and Mac builds get the click-based hand; other platforms get the plain
            // active hand.
            if(LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
            {
                this.m_hand = EVRONIABoneHandActiveClick.handActive(this.m_domino.m_hand, this.m_game as EVRONIAGame, this, "Player 0 Field", null);
            }
            else
            {
                this.m_hand = EVRONIABoneHandActive.handActive(this.m_domino.m_hand, this.m_game as EVRONIAGame, this, "Player 0 Field", null);
            }
            this.m_hand.m_swiping = true;
            this.m_hand.m_dragging = true;
            this.m_hand.m_straight = true;
            // Bones with no possible move are made inactive and shadowed, and the rest are made
            // active and unshadowed.
            foreach(EVRONIABone bone in this.m_hand.bones())
            {
                bone.m_active = bone.m_model.m_possibleMoves != VELDETOBone.PosibleType.none;
                bone.shadowed = bone.m_model.m_possibleMoves == VELDETOBone.PosibleType.none;
            }

            //----------------------------------------
            // read localizations
            //----------------------------------------
            this.buttonTitleEmpty(localizable("game.game_exit"));
            // Only the domino_osel game titles the yellow and red buttons as unlock and lock.
            if(this.m_domino.m_game.m_adapterHelper.gameHandle() == "domino_osel")
            {
                this.buttonTitleYellow(localizable("domino.game.unlock", "unlock"));
                this.buttonTitleRed(localizable("domino.game.lock", "lock"));
                this.buttonTitleGreen("???");
            }

            // All four buttons start hidden. Within this class, only setLock, setLockShow and the
            // animation show them again.
            this.m_buttonWhite.gameObject.SetActive(false);
            this.m_buttonRed.gameObject.SetActive(false);
            this.m_buttonYellow.gameObject.SetActive(false);
            this.m_buttonGreen.gameObject.SetActive(false);

            if(this.m_game.m_model.isGameRun())
            {
                (this.m_model as VELDETODominoPlaceMy).locks();
            }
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
        }
        protected sealed override void onGameEnd()
        {
            this.m_hand.clean();
        }
        protected sealed override void onRoundEnd()
        {
        }
        /// <summary>
        /// Re-applies the model's lock state whenever the user is updated, but only while a game is
        /// running.
        /// </summary>
        protected override void onUserUpdate()
        {
            if(this.m_game.m_model.isGameRun())
            {
                (this.m_model as VELDETODominoPlaceMy).locks();
            }
        }

        /// <summary>
        /// Stops any running animation, then shows yellow when unlocked and red when locked, so the
        /// nick is always hidden here. The lock images are highlighted only while red is shown.
        /// </summary>
        public void setLock(bool lck, bool lckShow)
        {
            this.locksStop();
            this.m_buttonYellow.gameObject.SetActive(!lck);
            this.m_buttonRed.gameObject.SetActive(lck);
            this.m_buttonGreen.gameObject.SetActive(false);
            if(this.m_nick != null)
            {
                this.m_nick.gameObject.SetActive(!this.m_buttonYellow.gameObject.activeSelf && !this.m_buttonRed.gameObject.activeSelf);
            }
            if(this.m_buttonRed.gameObject.activeSelf)
            {
                this.highlightLocks();
                return;
            }
            this.unhighlightLocks();
        }
        /// <summary>
        /// Works like setLock but does not stop the animation, and a button appears only when
        /// lckShow is true. With lckShow false both buttons are hidden, the nick shows, and the
        /// lock images fall back to the models' lock flags.
        /// </summary>
        public void setLockShow(bool lck, bool lckShow)
        {
            this.m_buttonYellow.gameObject.SetActive(lckShow && !lck);
            this.m_buttonRed.gameObject.SetActive(lckShow && lck);
            this.m_buttonGreen.gameObject.SetActive(false);
            if(this.m_nick != null)
            {
                this.m_nick.gameObject.SetActive(!this.m_buttonYellow.gameObject.activeSelf && !this.m_buttonRed.gameObject.activeSelf);
            }
            if(this.m_buttonRed.gameObject.activeSelf)
            {
                this.highlightLocks();
                return;
            }
            this.unhighlightLocks();
        }

        /// <summary>
        /// Resets the counter and schedules the animate_locks event on this object; onLocksAnimate
        /// ends the schedule.
        /// </summary>
        public void locksAnimate()
        {
            this.m_animCount = 0;
            this.eventSchedule("event/domino/animate_locks", 12L, 210L, 210L, this);
        }
        public void locksStop()
        {
            this.eventUnschedule("event/domino/animate_locks");
            this.m_animCount = 0;
        }
        /// <summary>
        /// Each tick raises the counter, and only even counts change the display. Counts 2 and 8
        /// show red with highlights, 4 and 10 show green, and 6 and 12 show yellow. Count 12 also
        /// stops the schedule, so one run passes red, green and yellow twice.
        /// </summary>
        protected void onLocksAnimate(LGEvent e)
        {
            this.m_animCount++;
            if(this.m_animCount == 2 || this.m_animCount == 8)
            {
                this.m_buttonYellow.gameObject.SetActive(false);
                this.m_buttonRed.gameObject.SetActive(true);
                this.m_buttonGreen.gameObject.SetActive(false);
                this.m_nick.gameObject.SetActive(false);
                this.highlightLocks();
            }
            else if(this.m_animCount == 4 || this.m_animCount == 10)
            {
                this.m_buttonYellow.gameObject.SetActive(false);
                this.m_buttonRed.gameObject.SetActive(false);
                this.m_buttonGreen.gameObject.SetActive(true);
                this.m_nick.gameObject.SetActive(false);
                this.unhighlightLocks();
            }
            else if(this.m_animCount == 6 || this.m_animCount == 12)
            {
                this.m_buttonYellow.gameObject.SetActive(true);
                this.m_buttonRed.gameObject.SetActive(false);
                this.m_buttonGreen.gameObject.SetActive(false);
                this.m_nick.gameObject.SetActive(false);
                this.unhighlightLocks();
            }
            if(this.m_animCount == 12)
            {
                this.locksStop();
            }
        }
        /// <summary>
        /// Shows the lock image on each active double, that is, a bone whose two values match.
        /// </summary>
        protected void highlightLocks()
        {
            foreach(EVRONIABone bone in this.m_hand.bones())
            {
                if(bone.m_model.m_value1 == bone.m_model.m_value2 && bone.m_active)
                {
                    bone.lockImage.gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Without a hand there is nothing to reset. Otherwise each lock image again follows the
        /// bone model's own m_lock flag.
        /// </summary>
        protected void unhighlightLocks()
        {
            if(this.m_hand == null)
            {
                return;
            }
            foreach(EVRONIABone bone in this.m_hand.bones())
            {
                bone.lockImage.gameObject.SetActive(bone.m_model.m_lock);
            }
        }
    }
}
