using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// On-screen piece (a card, a bone). Its image is the "face" child, else its own Image; it is
    /// drawn again when its model's id changes. Disclosed shows the back, shadowed darkens it, and a
    /// piece set as a place is framed yellow or white; layouts leave freezed pieces where they are.
    /// </summary>
    public abstract class EVRONIAPiece : EVRONIAActiveObject
    {
        protected static readonly Color s_shadow = new Color(0.55f, 0.55f, 0.55f, 1f);
        private static readonly Color s_yellow = new Color(1f, 0.92f, 0.016f, 1f);

        public float m_animationDuration = 0.35f;
        public bool freezed;

        protected int m_shownId = -1;
        protected bool m_disclosed;
        protected bool m_shadowed;
        protected bool m_place;
        protected Color m_placeColor = Color.white;
        private Image m_face;

        public bool disclosed
        {
            get { return m_disclosed; }
            set { m_disclosed = value; updateImage(); }
        }

        public bool shadowed
        {
            get { return m_shadowed; }
            set { m_shadowed = value; updateImage(); }
        }

        protected override void onAwake()
        {
            base.onAwake();
            updateImage();
        }

        private void LateUpdate()
        {
            int? id = modelId();
            if (id != null && id != m_shownId)
            {
                updateImage();
            }
        }

        public void setYellow()
        {
            setPlace(s_yellow);
        }

        public void setWhite()
        {
            setPlace(Color.white);
        }

        protected void setPlace(Color color)
        {
            m_place = true;
            m_placeColor = color;
            updateImage();
        }

        protected Image faceImage()
        {
            if (m_face == null)
            {
                m_face = find<Image>("face");
                if (m_face == null)
                {
                    m_face = GetComponent<Image>();
                }
            }
            return m_face;
        }

        // The id of the model shown, or null without a model.
        protected abstract int? modelId();

        protected abstract void updateImage();
    }
}
