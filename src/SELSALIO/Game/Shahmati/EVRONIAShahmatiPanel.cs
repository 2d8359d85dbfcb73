/*
 * Side panel view for this game: it binds to a VELDETOShahmatiPanel model and turns the model's
 * left colour and its left and right selection flags into one of seven states, each showing a
 * fixed set of piece and highlight skins. The static panel factory instantiates the prefab under
 * the game view at a given place. Setting m_model links the model back to this view and creates
 * it. update runs once at start and can be called again to redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Shahmati
{
	public class EVRONIAShahmatiPanel : EVRONIAGameObject, ILGVShahmatiPanel
	{
		[NonSerialized] private VELDETOShahmatiPanel _m_model;
		[NonSerialized] private EVRONIAGame m_owner;

		//------------------------------------

		public VELDETOShahmatiPanel m_model
		{
			set
			{
				// Setting the same model again does nothing; null destroys the view, and a new model
				// is created again on the same view.
				if (_m_model == value)
					return;

				VELDETOShahmatiPanel old = _m_model;
				_m_model = value;

				if (old != null && _m_model == null)
					destroy();

				if (_m_model != null)
				{
					_m_model.m_view = this;
					create();
				}
			}

			get
			{
				return _m_model;
			}
		}

		//------------------------------------

		static public EVRONIAShahmatiPanel panel(EVRONIAObject prefab, EVRONIAGame parent, RectTransform place)
		{
			// The panel is parented to the game view with its local values kept, then moved to the
			// place's world position and local rotation; the owner is stored for destroy.
			GameObject bo = prefab.instantiate();
			bo.transform.SetParent(parent.transform, false);
			EVRONIAShahmatiPanel p = bo.GetComponent<EVRONIAShahmatiPanel>();
			p.transform.position = place.position;
			p.transform.localRotation = place.localRotation;
			p.m_owner = parent;

			return p;
		}

		//------------------------------------

		protected override void onAwake()
		{
			base.onAwake();

			m_name = "nardi_panel";

			stateAdd("none");
			stateAdd("left_white");
			stateAdd("left_white_select_left");
			stateAdd("left_white_select_right");
            stateAdd("left_black");
			stateAdd("left_black_select_left");
			stateAdd("left_black_select_right");

            // Each skin name is bound to a child object; the names ending in 1 are a second set,
            // added alongside the first in every state below.
            skinFind("skin_shashka_white_left", "FishkaWhiteLeft");
            skinFind("skin_shashka_white_right", "FishkaWhiteRight");
            skinFind("skin_shashka_black_left", "FishkaBlackLeft");
            skinFind("skin_shashka_black_right", "FishkaBlackRight");

            skinFind("skin_shashka_white_left1", "FishkaWhiteLeft1");
            skinFind("skin_shashka_white_right1", "FishkaWhiteRight1");
            skinFind("skin_shashka_black_left1", "FishkaBlackLeft1");
            skinFind("skin_shashka_black_right1", "FishkaBlackRight1");

            skinFind("skin_shashka_white_select_left", "SvetWhiteLeft");
            skinFind("skin_shashka_white_select_right", "SvetWhiteRight");
            skinFind("skin_shashka_black_select_left", "SvetBlackLeft");
            skinFind("skin_shashka_black_select_right", "SvetBlackRight");

			// Each left_white state shows white pieces on the left and black on the right in both
			// sets. The select variants add one highlight: white on the left for select_left, or
			// black on the right for select_right. The left_black states mirror this with the
			// colours swapped.
			skinAdd("skin_shashka_white_left", "left_white");
			skinAdd("skin_shashka_black_right", "left_white");

            skinAdd("skin_shashka_white_left1", "left_white");
            skinAdd("skin_shashka_black_right1", "left_white");

            skinAdd("skin_shashka_white_left", "left_white_select_left");
            skinAdd("skin_shashka_black_right", "left_white_select_left");

            skinAdd("skin_shashka_white_left1", "left_white_select_left");
            skinAdd("skin_shashka_black_right1", "left_white_select_left");

			skinAdd("skin_shashka_white_select_left", "left_white_select_left");

			skinAdd("skin_shashka_white_left", "left_white_select_right");
			skinAdd("skin_shashka_black_right", "left_white_select_right");

            skinAdd("skin_shashka_white_left1", "left_white_select_right");
            skinAdd("skin_shashka_black_right1", "left_white_select_right");

            skinAdd("skin_shashka_black_select_right", "left_white_select_right");

			skinAdd("skin_shashka_black_left", "left_black");
			skinAdd("skin_shashka_white_right", "left_black");

            skinAdd("skin_shashka_black_left1", "left_black");
            skinAdd("skin_shashka_white_right1", "left_black");
						
			skinAdd("skin_shashka_black_left", "left_black_select_left");
			skinAdd("skin_shashka_white_right", "left_black_select_left");

            skinAdd("skin_shashka_black_left1", "left_black_select_left");
            skinAdd("skin_shashka_white_right1", "left_black_select_left");

            skinAdd("skin_shashka_black_select_left", "left_black_select_left");

			skinAdd("skin_shashka_black_left", "left_black_select_right");
			skinAdd("skin_shashka_white_right", "left_black_select_right");

            skinAdd("skin_shashka_black_left1", "left_black_select_right");
            skinAdd("skin_shashka_white_right1", "left_black_select_right");

            skinAdd("skin_shashka_white_select_right", "left_black_select_right");

		}

		//------------------------------------

		protected override void onStart()
		{
			base.onStart();
			// update reads m_model, so the model must be bound before Start runs; the game view's
			// onEnter sets it right after panel returns.
			update();
		}

		public void destroy()
		{
			// Removes the panel from its owner and drops the owner reference.
			m_owner.removeChild(this);
			m_owner = null;
		}

		//------------------------------------

		public void update()
		{
			// m_colorLeft 1 picks the left_white states and 2 the left_black ones, and any other
			// value shows none; m_selectLeft wins over m_selectRight when both are set.
			if (m_model.m_colorLeft == 1)
			{
				if (m_model.m_selectLeft)
					stateChange("left_white_select_left");
				else if (m_model.m_selectRight)
					stateChange("left_white_select_right");
				else
				    stateChange("left_white");
			}
			else if (m_model.m_colorLeft == 2)
			{
				if (m_model.m_selectLeft)
					stateChange("left_black_select_left");
				else if (m_model.m_selectRight)
					stateChange("left_black_select_right");
				else
					stateChange("left_black");
			}
            else
                stateChange("none");
		}
	}
}
