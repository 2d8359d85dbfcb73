using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// On-screen bone. Its image (the "face" child, else its own Image) shows the face of its
    /// model's id from EVRONIABoneSpriteStorage, or the back while disclosed (laid face down) or
    /// while the id is unknown; the face follows the model's id as it changes. A bone without a
    /// model is a free place on the field, framed yellow or white; a templated one is a place
    /// offered for a move. Highlights tint it, shadowed darkens it; layouts leave freezed bones
    /// where they are.
    /// </summary>
    public class EVRONIABone : EVRONIAPiece, ILGVBone
    {
        private static readonly Color s_blue = new Color(0.6f, 0.8f, 1f, 1f);
        private static readonly Color s_green = new Color(0.65f, 1f, 0.65f, 1f);
        private static readonly Color s_red = new Color(1f, 0.6f, 0.6f, 1f);

        public Image lockImage;

        private VELDETOBone m_boneModel;
        private bool m_templated;
        private bool m_blue;
        private bool m_green;
        private bool m_red;

        public static EVRONIABone bone(EVRONIAObject prefab, EVRONIAGame owner)
        {
            if (prefab == null && EVRONIABoneSpriteStorage.current != null)
            {
                prefab = EVRONIABoneSpriteStorage.current.BonePrefab;
            }
            GameObject go = prefab != null ? prefab.instantiate() : new GameObject("bone", typeof(RectTransform));
            EVRONIABone bone = go.GetComponent<EVRONIABone>();
            if (bone == null)
            {
                bone = go.AddComponent<EVRONIABone>();
            }
            bone.m_owner = owner;
            if (owner != null)
            {
                go.transform.SetParent(owner.transform, false);
            }
            bone.updateImage();
            return bone;
        }

        public static EVRONIABone bone(EVRONIAObject prefab, EVRONIAGame owner, VELDETOBone model)
        {
            EVRONIABone view = bone(prefab, owner);
            view.m_model = model;
            model.m_view = view;
            return view;
        }

        public VELDETOBone m_model
        {
            get { return m_boneModel; }
            set { m_boneModel = value; updateImage(); }
        }

        // The game that gets the bone's touches; any other owner leaves it null.
        public new EVRONIAObject m_owner
        {
            get { return base.m_owner; }
            set { base.m_owner = value as EVRONIAGame; }
        }

        public bool templated
        {
            get { return m_templated; }
            set { m_templated = value; updateImage(); }
        }

        public bool highlightedBlue
        {
            get { return m_blue; }
            set { m_blue = value; updateImage(); }
        }

        public bool highlightedGreen
        {
            get { return m_green; }
            set { m_green = value; updateImage(); }
        }

        public bool highlightedRed
        {
            get { return m_red; }
            set { m_red = value; updateImage(); }
        }

        protected override int? modelId()
        {
            return m_boneModel != null ? m_boneModel.m_id : null;
        }

        public void move(ILGVBoneCollection fromCollection, ILGVBoneCollection toCollection, int position)
        {
            move(fromCollection, toCollection, position, 0);
        }

        public void move(ILGVBoneCollection fromCollection, ILGVBoneCollection toCollection, int position, float delay)
        {
            if (fromCollection != null)
            {
                fromCollection.setDelay(delay);
                fromCollection.removeBone(this);
            }
            if (toCollection != null)
            {
                toCollection.setDelay(delay);
                toCollection.placeBone(this, position);
            }
            if (fromCollection != null)
            {
                fromCollection.displayBones(delay);
            }
            if (toCollection != null)
            {
                toCollection.displayBones(delay);
            }
        }

        public override void clear()
        {
            base.clear();
            m_blue = m_green = m_red = false;
            m_shadowed = false;
            m_disclosed = false;
            m_templated = false;
            m_place = false;
            freezed = false;
            updateImage();
        }

        public void destroy()
        {
            if (m_boneModel != null && m_boneModel.m_view == (ILGVBone)this)
            {
                m_boneModel.m_view = null;
            }
            m_boneModel = null;
            Destroy(gameObject);
        }

        // Back in the layout of the collection that holds the bone, after a touch moved or raised it.
        public override void restore()
        {
            freezed = false;
            VELDETOBoneCollection location = m_boneModel != null ? m_boneModel.location() : null;
            if (location != null && location.m_view != null)
            {
                location.m_view.displayBones(0);
            }
        }

        protected override void updateImage()
        {
            int id = m_boneModel != null ? m_boneModel.m_id : 0;
            m_shownId = id;
            Image face = faceImage();
            if (face == null)
            {
                return;
            }
            EVRONIABoneSpriteStorage storage = EVRONIABoneSpriteStorage.current;
            if ((m_boneModel == null || m_templated) && m_place)
            {
                face.color = m_placeColor;
                return;
            }
            if (storage != null)
            {
                face.sprite = (m_disclosed || id <= 10) ? storage.BoneBack : storage.face(id);
            }
            face.color = m_shadowed ? s_shadow : m_red ? s_red : m_green ? s_green : m_blue ? s_blue : Color.white;
        }
    }
}
