using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// On-screen card. Its image (the "face" child, else its own Image) shows the face of its
    /// model's id from EVRONIACardSpriteStorage, or the back while disclosed (laid face down) or
    /// while the id is unknown (0); the face follows the model's id as it changes. A card without a
    /// model is a free place on the table, framed yellow or white. Highlighted (selected) cards are
    /// tinted, shadowed ones darkened; layouts leave freezed cards where they are and mark the ones
    /// they put in position as placed.
    /// </summary>
    public class EVRONIACard : EVRONIAPiece, ILGVCard
    {
        private static readonly Color s_highlight = new Color(1f, 0.92f, 0.55f, 1f);

        public bool placed;

        private VELDETOCard m_cardModel;
        private int m_cardId;
        private bool m_highlighted;

        public static EVRONIACard card(EVRONIAObject prefab, EVRONIAGame owner)
        {
            GameObject go = prefab != null ? prefab.instantiate() : new GameObject("card", typeof(RectTransform));
            EVRONIACard card = go.GetComponent<EVRONIACard>();
            if (card == null)
            {
                card = go.AddComponent<EVRONIACard>();
            }
            card.m_owner = owner;
            if (owner != null)
            {
                go.transform.SetParent(owner.transform, false);
            }
            card.updateImage();
            return card;
        }

        public static EVRONIACard card(EVRONIAObject prefab, EVRONIAGame owner, VELDETOCard model)
        {
            EVRONIACard view = card(prefab, owner);
            view.m_model = model;
            model.m_view = view;
            return view;
        }

        public VELDETOCard m_model
        {
            get { return m_cardModel; }
            set { m_cardModel = value; updateImage(); }
        }

        // The game that gets the card's touches; any other owner leaves it null.
        public new EVRONIAObject m_owner
        {
            get { return base.m_owner; }
            set { base.m_owner = value as EVRONIAGame; }
        }

        public bool highlighted
        {
            get { return m_highlighted; }
            set { m_highlighted = value; updateImage(); }
        }

        protected override int? modelId()
        {
            return m_cardModel != null ? m_cardModel.m_id : null;
        }

        /// <summary>
        /// Shows the card of an id on a view that has no model (0: the back).
        /// </summary>
        public void setCard(int id)
        {
            m_cardId = id;
            m_place = false;
            updateImage();
        }

        // Upside down, as in the lower half of a column.
        public void setInverted(bool inverted)
        {
            Image face = faceImage();
            if (face != null && face.transform != transform)
            {
                face.transform.localEulerAngles = new Vector3(0, 0, inverted ? 180f : 0f);
            }
        }

        // Fades the whole card; T names the component the layout fades (the RectTransform).
        public void alphaTo<T>(float alpha, float time, float delay) where T : Component
        {
            alphaTo(alpha, time, delay);
        }

        public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position)
        {
            move(fromCollection, toCollection, position, 0);
        }

        public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay)
        {
            if (fromCollection != null)
            {
                fromCollection.setDelay(delay);
                fromCollection.removeCard(this);
            }
            if (toCollection != null)
            {
                toCollection.setDelay(delay);
                toCollection.placeCard(this, position);
            }
            if (fromCollection != null)
            {
                fromCollection.displayCards(delay);
            }
            if (toCollection != null)
            {
                toCollection.displayCards(delay);
            }
        }

        // Turns the card over: it narrows to an edge, changes side and widens again.
        public void flipHorizontal(float delay)
        {
            float sx = transform.localScale.x;
            float sy = transform.localScale.y;
            float half = m_animationDuration / 2;
            onScaleEnd = o => {
                onScaleEnd = null;
                disclosed = !m_disclosed;
                scaleTo(sx, sy, half);
            };
            scaleTo(0, sy, half, delay);
        }

        public override void clear()
        {
            base.clear();
            m_highlighted = false;
            m_shadowed = false;
            m_disclosed = false;
            m_place = false;
            placed = false;
            freezed = false;
            setInverted(false);
            updateImage();
        }

        public void destroy()
        {
            if (m_cardModel != null && m_cardModel.m_view == (ILGVCard)this)
            {
                m_cardModel.m_view = null;
            }
            m_cardModel = null;
            Destroy(gameObject);
        }

        // Back in the layout of the collection that holds the card, after a touch moved or raised it.
        public override void restore()
        {
            freezed = false;
            VELDETOCardCollection location = m_cardModel != null ? m_cardModel.location() : null;
            if (location != null && location.m_view != null)
            {
                location.m_view.displayCards(0);
            }
        }

        protected override void updateImage()
        {
            int id = m_cardModel != null ? m_cardModel.m_id : m_cardId;
            m_shownId = id;
            Image face = faceImage();
            EVRONIACardSpriteStorage storage = EVRONIACardSpriteStorage.current;
            if (face == null)
            {
                return;
            }
            if (m_cardModel == null && m_place)
            {
                if (storage != null)
                {
                    face.sprite = storage.CardPlace;
                }
                face.color = m_placeColor;
                return;
            }
            if (storage != null)
            {
                face.sprite = (m_disclosed || id <= 0) ? storage.CardBack : storage.face(id);
            }
            face.color = m_shadowed ? s_shadow : (m_highlighted ? s_highlight : Color.white);
        }
    }
}
