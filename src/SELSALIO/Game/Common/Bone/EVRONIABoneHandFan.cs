/*
 * Lays out an opponent's hand as a fan. handFan builds the view from the shared storage's prefab
 * and links it both ways with the hand model. It takes the bone size from the "card" child of the
 * template named like the place. placeBones then turns each bone to an angle around the place's
 * alignment angle and sets it on a small circle about the fan's origin, which sits at the avatar's
 * position.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Bone
{
    /// <summary>
    /// Hand view of an opponent: the bones, face down, fan out around the player's avatar, turned
    /// towards the table by the place's alignment.
    /// </summary>
    public class EVRONIABoneHandFan : EVRONIABoneHand
    {
        public static EVRONIABoneHandFan handFan(VELDETOBoneHand f, EVRONIAGame parent, EVRONIAGamePlace place, string fanPlace = "")
        {
            GameObject go = EVRONIABoneSpriteStorage.current.HandFanPrefab.instantiate();
            // An empty fanPlace puts the fan under the place itself, else under the named rect.
            if (fanPlace.Length < 1) go.transform.SetParent(place.transform, false);
            else go.transform.SetParent(parent.find<RectTransform>(fanPlace), false);

            EVRONIABoneHandFan h = go.GetComponent<EVRONIABoneHandFan>();
            h.m_owner = parent;
            h.m_player = place;
            // The template is looked up by the place's GameObject name, and its "card" child sets
            // the size each bone is scaled to.
            EVRONIATemplate template = parent.find<EVRONIATemplate>(place.gameObject.name);
            h.transform.localPosition = place.find<RectTransform>("View - avatar").transform.localPosition;
            h.m_boneTemplate = template.transform.Find("card").GetComponent<RectTransform>();
            h.m_bonePrefab = EVRONIABoneSpriteStorage.current.BonePrefab;
            h.m_model = f;
            f.m_view = h;
            h.m_view = place.GetComponent<RectTransform>();
            // restore runs only when the model already holds bones.
            if (f.bones().Count != 0) h.restore();
            return h;
        }

        // The angle the fan is centred on, by the place's alignment.
        private static float alignAngle(string align)
        {
            switch (align)
            {
                case "UC": return 175;
                case "UR": return 135;
                case "UL":
                case "UT": return 215;
                case "DL": return -45;
                case "DC": return -5;
                case "DR":
                case "DT": return 35;
            }
            // An alignment not listed falls back to 31 degrees.
            return 31;
        }

        public override List<EVRONIABone> placeBones(List<EVRONIABone> pieceArray)
        {
            int ctr = pieceArray.Count;
            if (ctr < 1) return pieceArray;

            float w = m_boneTemplate.rect.width;
            float hgt = m_boneTemplate.rect.height;
            float angleEnd = alignAngle((m_player as EVRONIAGamePlace).m_align);
            // Up to 5 bones take 15 degrees each; more share about 100 degrees.
            float angleStep = ctr > 5 ? 180.0f / (1.8f * ctr) : 15.0f;
            float radius = LGApplication.app().isPhone() ? 40 : 20;
            for (int i = 0; i < ctr; i++)
            {
                EVRONIABone b = pieceArray[i];
                if (b == null) continue;
                RectTransform rt = b.find<RectTransform>();
                float time = m_immediate ? 0 : b.m_animationDuration;
                // Integer halving makes the angles run from high to low. With 4 bones and a step
                // of 15 they are angleEnd + 30, 15, 0 and -15; with 10 bones the step is 10 and
                // they run from +50 down to -40.
                float angle = (ctr - i - ctr / 2) * angleStep + angleEnd;
                b.scaleTo(w / rt.rect.width, hgt / rt.rect.height, time, 0, EVRONIATweenBase.Method.EaseInOut);
                b.rotateTo(angle, time, 0, EVRONIATweenBase.Method.EaseInOut);
                // Because x = -radius·sin and y = radius·cos, angle 0 puts a bone straight above
                // the origin at the radius and 90 puts it to the left.
                b.moveTo(-radius * Mathf.Sin(angle * Mathf.PI / 180), radius * Mathf.Cos(angle * Mathf.PI / 180), time, 0, EVRONIATweenBase.Method.EaseInOut);
            }
            // The player's place is raised to the front of the owner's views once all bones are
            // laid.
            m_owner.bringSubviewToFront(m_player);
            return pieceArray;
        }
    }
}
