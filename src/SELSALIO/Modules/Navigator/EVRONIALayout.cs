/*
 * Base layout component for one navigator scene. It holds a link to its owning scene and supplies
 * the canvas reference resolution. It also offers empty virtual hooks for the wait indicator, the
 * caption and the navbar buttons, which subclasses may fill in. construct stores the scene and
 * then fires onConstruct. onAwake replaces zero reference sizes with the EVRONIARoot defaults and
 * forwards to the scene if one is already attached. OnEnable writes widthReference() by
 * heightReference() into the root scaler each time the layout is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SELSALIO.Common;

namespace SELSALIO.Modules.Navigator
{
    public  class EVRONIALayout : EVRONIAObject
    {   
        public RectTransform mainContentPlace;
        public RectTransform BG;

        /// <summary>
        /// Set by construct. onAwake forwards to this scene only if it is already non-null at that
        /// point.
        /// </summary>
        [HideInInspector]
        public EVRONIASceneBase m_scene = null;

        /// <summary>
        /// Zero means take the default from EVRONIARoot on awake.
        /// </summary>
        public float m_widthReferenceDefault;
        /// <summary>
        /// Follows the same zero rule as the width: onAwake replaces zero with
        /// EVRONIARoot.current.heightReferenceDefault().
        /// </summary>
        public float m_heightReferenceDefault;

        /// <summary>
        /// OnEnable reads these virtuals rather than the fields, so an override changes the
        /// resolution pushed to the scaler while the stored defaults stay as they are.
        /// </summary>
        public virtual float widthReference()
        {
            return m_widthReferenceDefault;
        }
        public virtual float heightReference()
        {
            return m_heightReferenceDefault;
        }

        protected override void onAwake()
        {
            base.onAwake();

            // Only an exact 0.0f triggers the fallback. Any other value, including a negative one,
            // is kept as set.
            if (m_widthReferenceDefault == 0.0f)
            {
                m_widthReferenceDefault = EVRONIARoot.current.widthReferenceDefault();
            }

            if (m_heightReferenceDefault == 0.0f)
            {
                m_heightReferenceDefault = EVRONIARoot.current.heightReferenceDefault();
            }

			if (m_scene != null)
            {
                m_scene.onAwake(this);
            }
        }

        private void OnEnable()
        {
            // Runs on every enable, so the layout enabled last decides the shared scaler's
            // resolution. For example, if this layout returns 1080 and 1920, referenceResolution
            // becomes (1080, 1920).
            EVRONIARoot.current.scaler().referenceResolution = new Vector2(widthReference(), heightReference());
        }

        // PUBLIC
        public void construct(EVRONIASceneBase scene)
        {
            // scene must be non-null, because its name is read for the log line before onConstruct
            // runs.
            m_scene = scene;

            logMsg("construct '" + m_scene.name + "' " + m_uniqueId);
            onConstruct();
        }

        /// <summary>
        /// Runs at the end of construct, after m_scene is assigned, so overrides can use it.
        /// </summary>
        protected virtual void onConstruct()
        {
		}

        // PUBLIC
        public virtual void sceneOpen ()
        {
        }

        // PUBLIC
        public virtual void sceneClose ()
        {
        }

        // PUBLIC
        public virtual void waitShow(string label)
        {
        }

        // PUBLIC
        public virtual void waitHide()
        {
        }

        /// <summary>
        /// The base layout has no wait indicator, so this stays false while waitShow and waitHide
        /// do nothing.
        /// </summary>
        public virtual bool isWait()
        {
            return false;
        }
            
        // PUBLIC
        public virtual void setCaption(string text)
        {
        }

        // PUBLIC
        public virtual void hideBackButton()
        {
        }

        // PUBLIC
        public virtual void enableBackButton()
        {
        }

        // PUBLIC
        public virtual void disableBackButton()
        {
        }

        // PUBLIC
        public virtual void enableRotateButton()
        {
        }

        // PUBLIC
        public virtual void disableRotateButton()
        {
        }

        // PUBLIC
        public virtual void hideRotateButton ()
        {
        }

        // PUBLIC
        public virtual void hideAwardButton()
        {
        }

        // PUBLIC
        public virtual void hideGiftButton()
        {
        }

        // PUBLIC
        public virtual void hideMessageButton()
        {
        }

        // PUBLIC
        public virtual void hideOptionButton()
        {
        }


        // PUBLIC
        public virtual void showBackButton()
        {
        }

        // PUBLIC
        public virtual void showRotateButton()
        {
        }

        // PUBLIC
        public virtual void showAwardButton()
        {
        }

        // PUBLIC
        public virtual void showGiftButton()
        {
        }

        // PUBLIC
        public virtual void showMessageButton()
        {
        }

        // PUBLIC
        public virtual void showOptionButton()
        {
        }


        // PUBLIC
        public virtual void disableBankButton()
        {
        }

        // PUBLIC
        public virtual void disableInfoButton()
        {
        }

        // PUBLIC
        public virtual void disableProfileButton()
        {
        }

        // PUBLIC
        public virtual void disableContactsButton()
        {
        }


        // PUBLIC
        public virtual void enableBankButton()
        {
        }

        // PUBLIC
        public virtual void enableInfoButton()
        {
        }

        // PUBLIC
        public virtual void enableProfileButton()
        {
        }

        // PUBLIC
        public virtual void enableContactsButton()
        {
        }
    }
}
