/*
 * Shows a hand of bones (called cards in the code's own comments) and, in two subclasses, lets the
 * user play them by touch. EVRONIABoneHand mirrors its model's bone list into m_bones. When the
 * hand is empty, restore creates a view for each bone from a prefab; otherwise it reuses the views
 * it already has. displayBones then runs Animate, either at once or through a named scheduled
 * event, and Animate reparents the views and calls placeBones. EVRONIABoneHandActive splits the
 * bones into two rows and runs a touch state machine that swipes, drags a bone onto an available
 * place, or snaps it back. EVRONIABoneHandActiveClick replaces dragging with tap-to-select, then
 * tap a target. Both subclasses report results to the owner through onSwipe, onClick and onDrag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Bone
{
	/// <summary>
	/// Slots in m_bones follow the model's bone order, and a slot is null for a gap or for a model
	/// bone without a view, so code reading m_bones must skip nulls.
	/// </summary>
	public class EVRONIABoneHand: EVRONIABoneCollection {

		public EVRONIAGameObject m_player;
		/// <summary>
		/// m_allowsUserInteraction decides whether Animate sets each bone's disclosed flag to false
		/// or true; m_wasBoneTemporaryRemoved makes restore rebuild from existing views even when
		/// m_bones is empty, and placeBone and removeBone reset it.
		/// </summary>
		public bool m_allowsUserInteraction = false,
		m_wasBoneTemporaryRemoved=false;

		/// <summary>
		/// Static, so it is shared by every hand; it is pre-incremented, which makes the first
		/// scheduled name placeBonesHand_1 and keeps each name unique.
		/// </summary>
		static int g_handCtr = 0;

		/*
		 * Timer-driven bone placement: placeBonesHand_<g_handCtr>
		 */
		public virtual List<EVRONIABone> placeBones(List<EVRONIABone> pieceArray)
		{
			// The base version does no layout and returns the list it was given unchanged.
			return pieceArray;
		}
		public override void displayBones (float delay)
		{
			// Only non-null slots are copied, so gaps are never animated or laid out.
			List<EVRONIABone> arr = new List<EVRONIABone>();
			for (int i = 0; i < m_bones.Count; i++) {
				if ( m_bones [i] != null ) {
					EVRONIABone bone = m_bones [i] as EVRONIABone;
					arr.Add (bone);
				}
			}

			// An exact zero runs Animate synchronously with an event whose name is empty, and that
			// empty name is how Animate knows there is nothing to unsign.
			if (delay == 0f) {
				LGEvent e = LGEvent.lgEvent ("", 0L, this, arr);
				Animate (e);
			} else {
				String name = "placeBonesHand_" + (++g_handCtr);
				eventSign (name, Animate);
				// The delay is given in seconds and converted to milliseconds, truncating: 0.25
				// gives 250 and 0.0015 gives 1.
				eventSchedule (name, 1L, 0L, (long)(delay * 1000f), arr);
			}
		}


		/// <summary>
		/// Unsigning first means each scheduled name fires this handler only once. placeBones is
		/// handed the whole list on every pass of the loop, so layout runs once per bone, and only
		/// the final call sees every bone reparented.
		/// </summary>
		public void Animate (LGEvent e)
		{

            if(e.m_name != "") eventUnsign (e.m_name, Animate);

			// If m_data is not a List of EVRONIABone, arr is null and reading Count throws.
			List<EVRONIABone> arr = e.m_data as List<EVRONIABone>;
			for (int i = 0; i < arr.Count; i++) {
				EVRONIABone bone = arr[i];

				bone.transform.SetParent (this.transform);
				m_owner.bringSubviewToFront (bone);
				if (m_allowsUserInteraction) {
					bone.disclosed = false;
					placeBones( arr );
				} else {
					bone.disclosed = true;
					placeBones( arr );
				}
			}
		}
		/// <summary>
		/// Removes each view from the owner and breaks the two-way link between model and view
		/// before clearing, so the model no longer points at a removed view.
		/// </summary>
		override public void destroy ()
		{
			foreach (EVRONIABone bone in m_bones) {
				if (bone != null) {
					m_owner.removeChild(bone);
					bone.m_model.m_view = null;
					bone.m_model = null;
				}
			}
			m_bones.Clear();
		}

		/// <summary>
		/// The bone and pos arguments are not read; the whole list is rebuilt from the model,
		/// reusing existing views and never creating new ones, and gaps or viewless bones become
		/// null slots after logging an error.
		/// </summary>
		override public void placeBone (ILGVBone bone, int pos)
		{
			m_wasBoneTemporaryRemoved = false;
			m_bones.Clear();//I did immediately now!
			for (int i = 0; i < m_model.bones().Count; i++) {

				VELDETOBone modelBone = m_model.bones()[i];
				if (modelBone.m_gap) {
					// MARK: Cards gapping
					// insert null cards into the middle of cards
					m_bones.Add( null );
					UnityEngine.Debug.LogError(
						"!!!!!!!!!!!!!!!!!!!!!!! Gap in card hand - IMPOSSIBLE !!!!!!!!!!!!!!!" );
				}
				else if ( modelBone.m_view == null ) {
					m_bones.Add( null );
					UnityEngine.Debug.LogError(
						"!!!!!!!!!!!!!!!!!!!!!!! CARD WITHOUT VIEW in card hand - IMPOSSIBLE !!!!!!!!!!!!!!!" );
				}
				else {//view exists
					m_bones.Add( modelBone.m_view );
				}
			}
		}

		override public void removeBone (ILGVBone bone)
		{
			// Removes only the first matching reference.
			m_bones.Remove( bone );
			m_wasBoneTemporaryRemoved=false;
		}

		/// <summary>
		/// Follows one of three paths: with no model it does nothing. With bones present or the
		/// removal flag set, it rebuilds from existing views. Otherwise it creates fresh views, and
		/// both rebuilding paths display with no delay.
		/// </summary>
		override public void restore ()
		{
			// MARK: Cards will not appear in user's hand
			// delete cards from user's hand, before restore
			if ( m_model == null ) {
				return;
			}

			if ( m_bones.Count != 0 || m_wasBoneTemporaryRemoved ) {
				m_bones.Clear();
				for (int i = 0; i < m_model.bones().Count; i++) {
					VELDETOBone bone = m_model.bones()[i];
					if (bone.m_gap) {
						m_bones.Add(null);
					} else if ( bone.m_view == null ) {
						m_bones.Add(null);
					} else {
						m_bones.Add( bone.m_view );
					}
				}
				// To make display all bones immediately - we pass 0
				displayBones( 0f );
				return;
			}

			for (int i = 0; i < m_model.bones().Count; i++) {

				VELDETOBone modelBone = m_model.bones()[i];

				if (modelBone.m_gap) {
					m_bones.Add(null);
					continue;
				}

				
				// This branch runs only when m_bones was empty and the flag unset, so each non-gap
				// model bone gets a brand-new view here.
				EVRONIABone bone = EVRONIABone.bone (m_bonePrefab, m_owner);
				bone.m_model = modelBone;

				// The link goes both ways so that later rebuilds in placeBone and restore find and
				// reuse this view.
				modelBone.m_view = bone;

				m_owner.bringSubviewToFront( bone );

				// Scale is template size over prefab size per axis: a template 80 wide and a bone
				// 160 wide gives 0.5.
				bone.scaleTo( m_boneTemplate.rect.width/bone.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height/bone.GetComponent<RectTransform>().rect.height );
				bone.transform.SetParent( this.transform );

				// Every new bone starts at the template's position; placeBones is left to spread
				// them out.
				bone.transform.position = m_boneTemplate.transform.position;
				m_bones.Add( bone );
			}

			// To make display all bones immediately - we pass 0
			displayBones( 0f );
		}
	}

	/// <summary>
	/// Adds touch play on top of the line layout: bones sit in two rows, a gesture recognizer turns
	/// moves into swipe callbacks, and touches run through m_interfaceState, where 0 is idle, 1 is
	/// touched and 2 is lifted upward.
	/// </summary>
	public class EVRONIABoneHandActive : EVRONIABoneHandLine {

		public bool m_swiping, m_dragging;
		/// <summary>
		/// Its target is this hand, so the swipe and click methods below are invoked through it.
		/// </summary>
		EVRONIASvipeGestureRecognizer m_recognizer;
		/// <summary>
		/// Candidate drop targets checked while dragging in state 2; every touch end or cancel
		/// clears the list.
		/// </summary>
		public List<EVRONIABone> m_availBones;

		/// <summary>
		/// The bone under the current touch. m_currentOld holds that bone's position at touch
		/// start, and m_targetOld holds the touch point in owner-local coordinates.
		/// </summary>
		protected EVRONIABone m_currentBone;
		protected Vector2 m_currentOld;
		protected Vector2 m_targetOld;
		/// <summary>
		/// m_correct is true while the dragged bone sits over an available place, and
		/// m_correctPlace holds that place's m_index.
		/// </summary>
		protected bool m_correct;
		protected int m_correctPlace;
		protected bool m_currentIsSelected;
		protected bool m_willSwipe;
		protected int m_interfaceState;
		/// <summary>
		/// m_scale is set while a touch is re-begun in state 2, so touchesBegan does not enlarge
		/// the bone again.
		/// </summary>
		protected bool m_scale;
		protected List<EVRONIABone> m_row1;
		protected List<EVRONIABone> m_row2;

		/// <summary>
		/// Builds the hand from a prefab, attaches it to the template rect named templateName, and
		/// links it both ways with model f. Props then override the defaults, the hand is
		/// registered with the owner, views are created only if the model already has bones, and
		/// the recognizer is set up last.
		/// </summary>
		public static EVRONIABoneHandActive handActive( VELDETOBoneHand f, EVRONIAGame parent, EVRONIAGamePlace place, String templateName, Dictionary<String, int> props ) {
			GameObject prefab = EVRONIABoneSpriteStorage.current.HandActivePrefab.instantiate();

			EVRONIABoneHandActive hand = prefab.GetComponent<EVRONIABoneHandActive>();

			hand.m_owner = parent;
			hand.m_player = place;

			RectTransform templateRect = parent.find<RectTransform>( templateName );

			prefab.transform.SetParent( templateRect, false );
			// A child named "card" under the template supplies the bone size and start position
			// used for scaling and snapping back.
			hand.m_boneTemplate = templateRect.transform.Find("card").GetComponent<RectTransform>();

			hand.m_bonePrefab = EVRONIABoneSpriteStorage.current.BonePrefab;
			hand.m_model = f;
			f.m_view = hand;
			hand.m_view = templateRect.GetComponent<RectTransform>();
			hand.m_swiping = true;
			hand.m_dragging = false;
			hand.m_straight = true;
			hand.m_nextBoneInRowPosition = EVRONIABoneHandLine.NEXT_CARD_RIGHT | EVRONIABoneHandLine.NEXT_CARD_ABOVE;

			hand.m_centerOffset = 0;

			// Keys match field names; for the flag fields any value above zero means true; unknown
			// keys are ignored, and a null dictionary keeps the defaults.
			if ( props != null ) {
				foreach ( String key in props.Keys ) {
					if ( key == "m_swiping" ) {
						hand.m_swiping = props[key] > 0;
					}
					else if ( key == "m_dragging" ) {
						hand.m_dragging = props[key] > 0;
					}
					else if ( key == "m_straight" ) {
						hand.m_straight = props[key] > 0;
					}
					else if ( key == "m_centerOffset" ) {
						hand.m_centerOffset = props[key];
					}
					else if ( key == "m_minOffset" ) {
						hand.m_minOffset = props[key];
					}
					else if ( key == "m_maxOffset" ) {
						hand.m_maxOffset = props[key];
					}
					else if ( key == "m_nextBoneInRowPosition" ) {
						hand.m_nextBoneInRowPosition = props[key];
					}
					else if ( key == "m_avatarTopmost" ) {
						hand.m_avatarTopmost = props[key] > 0;
					}
				}

			}

			// The row and candidate lists must exist before restore, because restore reaches
			// placeBones, which clears and fills the rows.
			hand.m_row1 = new List<EVRONIABone>();
			hand.m_row2 = new List<EVRONIABone>();

			hand.m_availBones = new List<EVRONIABone>();

			hand.m_owner.m_activeObjects.Add( hand );

			if (f.bones().Count != 0) {
				hand.restore();
			}

			hand.m_recognizer = new EVRONIASvipeGestureRecognizer();
			hand.m_recognizer.m_isRound = true;
			hand.m_recognizer.m_owner = hand.m_owner;
			hand.m_recognizer.m_target = hand;

			return hand;
		}
		/// <summary>
		/// Drops any current touch and hides every bone's face, then fills the rows. If
		/// HandMaxBonesInRow were 7, ten bones would split into 7 in m_row1 and 3 in m_row2; the
		/// base class does the positioning.
		/// </summary>
		public override List<EVRONIABone> placeBones(List<EVRONIABone> pieceArray)
		{
			if (m_currentBone != null) {
				m_currentBone = null;
			}

			m_row1.Clear();
			m_row2.Clear();
			for ( int i = 0; i < pieceArray.Count; i++ ) {
				EVRONIABone bone = pieceArray[i];
				bone.disclosed = false;
				if ( i < HandMaxBonesInRow )
					m_row1.Add( bone );
				else
					m_row2.Add( bone );
			}

			return base.placeBones( pieceArray );
		}
		/// <summary>
		/// Up is reported to the owner as code 2; down, left and right use 1, 3 and 4.
		/// </summary>
		public override void swipeUp() {
			if ( m_currentBone == null )
				return;
			// The location is captured before onSwipe so a change afterwards shows that the owner
			// moved the bone out of this hand.
			VELDETOBoneCollection location = m_currentBone.m_model.location(  );

			m_owner.onSwipe( m_currentBone, 2 );

			// The owner may have cleared the current bone or unlinked its model during onSwipe.
			if ( m_currentBone == null || m_currentBone.m_model == null )
				return;
			
			if ( m_currentBone == null )
				return;
			
			if ( m_currentBone.m_model.location( ) != location ) {
				// don't rotate and return - it was disclosed
				m_currentBone = null;
				return;
			}
			// Still in the same place, so the bone view is restored.
			m_currentBone.restore();
		}
		public override void swipeDown() {
			if ( m_currentBone == null )
				return;

			VELDETOBoneCollection location = m_currentBone.m_model.location(  );

			m_owner.onSwipe( m_currentBone, 1 );

			if ( m_currentBone == null || m_currentBone.m_model == null )
				return;
			
			if ( m_currentBone.m_model.location( ) != location ) {
				// don't rotate and return - it was disclosed
				m_currentBone = null;
				return;
			}
			m_currentBone.restore();
		}
		public override void swipeLeft() {
			if ( m_currentBone == null ) {
				return;
			}

			VELDETOBoneCollection location = m_currentBone.m_model.location(  );

			m_owner.onSwipe( m_currentBone, 3 );

			if ( m_currentBone == null || m_currentBone.m_model == null )
				return;

			if ( m_currentBone.m_model.location( ) != location ) {
				m_currentBone = null;
				return;
			}
			m_currentBone.restore();
		}
		public override void swipeRight() {
			if ( m_currentBone == null ) {
				return;
			}

			VELDETOBoneCollection location = m_currentBone.m_model.location(  );

			m_owner.onSwipe( m_currentBone, 4 );

			if ( m_currentBone == null || m_currentBone.m_model == null )
				return;

			if ( m_currentBone.m_model.location( ) != location ) {
				m_currentBone = null;
				return;
			}
			m_currentBone.restore();
		}
		/// <summary>
		/// Same pattern as the swipes, with onClick instead of onSwipe.
		/// </summary>
		public override void click() {
			if ( m_currentBone == null )
				return;

			VELDETOBoneCollection location = m_currentBone.m_model.location(  );
			m_owner.onClick( m_currentBone );

			if ( m_currentBone == null || m_currentBone.m_model == null )
				return;

			if ( m_currentBone == null )
				return;

			if ( m_currentBone.m_model.location( ) != location ) {
				m_currentBone = null;
				return;
			}
			m_currentBone.restore();
		}
		/// <summary>
		/// Converts the screen point, times the app scale, into owner-local space. It reacts only
		/// to bones of this hand, enters state 1, and asks the owner which places accept this bone
		/// id. When none do, it ends the recognizer's touch at once so no swipe is recognised. It
		/// also enlarges the bone to 1.46 by 1.47 over 0.35 seconds unless m_scale is set.
		/// </summary>
		public override void touchesBegan(EVRONIAActiveObject obj, Vector2 coords ) {
			Vector3 worldPosition = m_owner.transform.worldToLocalMatrix.MultiplyPoint(new Vector3(coords.x, coords.y) * LGApplication.app().scale());
			Vector2 target = new Vector2( worldPosition.x, worldPosition.y );

			EVRONIABone bone = obj as EVRONIABone;
			if ( m_bones.Contains( bone ) ) {
				m_currentBone = bone;
				m_interfaceState = 1;
				m_willSwipe = m_owner.setAvailablePlaces( m_currentBone.m_model.m_id );
				if ( !m_willSwipe ) {
					m_recognizer.touchesEnded( new Vector3( coords.x, coords.y, -1f ) );
				}
				m_correct = false;

				m_targetOld = target;
				m_currentIsSelected = true;
				if ( !m_scale ) {
					m_currentBone.scaleTo( 1.46f, 1.47f, 0.35f, 0f, EVRONIATweenBase.Method.EaseInOut );
				}
				m_currentOld = new Vector2( m_currentBone.x(), m_currentBone.y() );
			}
		}

		public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords) {
			Vector3 worldPosition = m_owner.transform.worldToLocalMatrix.MultiplyPoint(new Vector3(coords.x, coords.y)* LGApplication.app().scale());
			Vector2 target = new Vector2( worldPosition.x, worldPosition.y );

			EVRONIABone bone = obj as EVRONIABone;

			if ( !m_currentIsSelected ) {
				return;
			}

			if ( m_interfaceState == 0 )
			{
				return;
			}

			if ( m_interfaceState == 1)
			{
				// delta is the sideways move needed before the touch passes to a neighbour, and
				// boneWidth here is half the bone's width. Example: hand 600 and bone 100 give
				// boneWidth 50; with 5 bones, (600 - 50) / 4 = 137, which is capped to 50.
				int boneAmount = m_row1.Count;

				int delta;
				int handWidth = (int)m_view.rect.width;
				int boneWidth = (int)(bone.GetComponent<RectTransform>().rect.width/2f);
				if (boneAmount < 2)
					delta = 0;
				else {//If count is 2 or more - width depends from inner space
					//inner space width is whole width minus bone widths
					delta = (handWidth - boneWidth) / (boneAmount - 1);
					if (delta > boneWidth)//not more than bone
						delta = boneWidth;
				}

				// Moving up by more than a quarter of the bone's height enters state 2: in swipe
				// mode the recognizer is told to start a new swipe, and otherwise the bone follows
				// the finger.
				if ( target.y - m_targetOld.y > bone.GetComponent<RectTransform>().rect.height / 4f ) {
					m_interfaceState = 2;
					if ( !m_dragging || m_willSwipe ) {
						m_recognizer.m_newSwipe = true;
					}
					else
						m_currentBone.moveTo( m_currentOld.x - ( m_targetOld.x - target.x ), m_currentOld.y - ( m_targetOld.y - target.y ) );
				}
				else if ( Mathf.Abs( m_targetOld.x - target.x ) > delta) {
					// The Count > 0 checks stop IndexOf's -1 from matching Count - 1 on an empty
					// row. The last bone of a row keeps the touch while the point is past its
					// right half, and the first bone keeps it while the point is short of its
					// right half.
					if (
						(m_row1.IndexOf(m_currentBone) == m_row1.Count - 1 && m_row1.Count > 0)
						|| (m_row2.IndexOf(m_currentBone) == m_row2.Count - 1 && m_row2.Count > 0) ) {
						if (m_currentBone.x()+ m_currentBone.GetComponent<RectTransform>().rect.width/2 < coords.x) {
							return;
						}
					}
					if ((m_row1.IndexOf(m_currentBone) == 0 && m_row1.Count > 0)
						|| (m_row2.IndexOf(m_currentBone) == 0 && m_row2.Count > 0)) {
						if (m_currentBone.x()+ m_currentBone.GetComponent<RectTransform>().rect.width/2 > coords.x) {
							return;
						}
					}
					// Ending the touch on this bone frees m_currentBone so the Vector2
					// touchesMoved can pass the touch to the neighbour.
					m_currentBone.touchesEnded( coords );
				}
			}
			else if ( m_interfaceState == 2 ) {
				// Moving back down within half a bone width restarts the touch with m_scale set,
				// so the bone is not enlarged again.
				if ( target.y - m_targetOld.y < 0 ) {
					if ( Mathf.Abs( m_targetOld.x - target.x ) < bone.GetComponent<RectTransform>().rect.width / 2f ) {
						m_scale = true;
						bone.touchesEnded( coords );
						bone.touchesBegan( coords );
						m_scale = false;
					}
				}
				if ( !m_dragging || m_willSwipe )
					return;
					// A candidate is hit when the point is within half that candidate's height of
					// its centre on both axes. The first hit is animated only once, rotating,
					// scaling and moving onto the candidate over 0.35 seconds.
					for ( int i = 0; i < m_availBones.Count; i++ ) {
						EVRONIABone b = m_availBones [ i ];
						if ( b == null ) {
							continue;
						}
						Bounds boundMask =
							RectTransformUtility.CalculateRelativeRectTransformBounds(
								m_owner.transform,
								b.transform );
						if ( Mathf.Abs( target.x - boundMask.center.x ) <
							b.GetComponent<RectTransform> ().rect.height * 0.5f ) {
							if ( Mathf.Abs( target.y - boundMask.center.y ) <
								b.GetComponent<RectTransform> ()
										.rect.height *
								0.5f ) {

								m_correctPlace = b.m_index;
								if ( !m_correct ) {
									m_currentBone.rotateTo( b.rotation(),
															0.35f, 0f, EVRONIATweenBase.Method.EaseInOut );
									m_currentBone.scaleTo( m_boneTemplate.rect.width/m_currentBone.GetComponent<RectTransform> ().rect.width,
									                       m_boneTemplate.rect.height/m_currentBone.GetComponent<RectTransform> ().rect.height,
									                       0.35f, 0f, EVRONIATweenBase.Method.EaseInOut );
									Bounds dummy = RectTransformUtility.CalculateRelativeRectTransformBounds( base.transform, b.transform );
									m_currentBone.moveTo( dummy.center.x, dummy.center.y, 0.35f, 0f, EVRONIATweenBase.Method.EaseInOut );
								}
								m_correct = true;
								return;
							}
						}
					}
					// Leaving a target undoes its rotation and re-enlarges the bone before it
					// follows the finger again.
					if ( m_correct ) {
						m_currentBone.rotateTo( 0f, 0.35f, 0f, EVRONIATweenBase.Method.EaseInOut );
						m_currentBone.scaleTo( 1.46f, 1.47f );
					}
					m_correct = false;

					// The bone moves by the finger's displacement: start (100,20), with the touch
					// going from (300,50) to (320,90), gives (120,60).
					m_currentBone.moveTo( m_currentOld.x - ( m_targetOld.x - target.x ), m_currentOld.y - ( m_targetOld.y - target.y ) );
			}
		}

		/// <summary>
		/// Without dragging, or with nothing selected, the bone and field are restored and an
		/// unselected touch stops there. A bone that is not over a target shrinks back and returns
		/// to its start. A drag over a target is sent to onDrag, and anything else is re-stacked.
		/// State is reset at the end.
		/// </summary>
		public override void touchesEnded(EVRONIAActiveObject obj, Vector2 coords) {
			m_availBones.Clear();
            if ( !m_dragging || !m_currentIsSelected )
			{
				if ( m_currentBone != null )
				{
					m_currentBone.restore();
					m_owner.restoreField();
				}
				if ( !m_currentIsSelected ) {
					m_currentBone = null;
					return;
				}
			}
			if ( !m_scale && !m_correct ) {// it is touch in-place -- step back
				m_currentBone.scaleTo( m_boneTemplate.rect.width/m_currentBone.GetComponent<RectTransform> ().rect.width, m_boneTemplate.rect.height/m_currentBone.GetComponent<RectTransform> ().rect.height, 0.5f, 0f, EVRONIATweenBase.Method.EaseInOut);
				if ( !m_correct || !m_dragging )
					m_currentBone.moveTo( m_currentOld.x, m_currentOld.y, 0.5f, 0f, EVRONIATweenBase.Method.EaseInOut  );
			}

			if ( m_correct && m_dragging ) {

				// Order matters: the field is restored before onDrag and not after it.
				m_owner.restoreField();//Before dragging,
				//restore field - for the case when dragging
				//to the same collection in another following place.

                m_owner.onDrag( m_currentBone, m_correctPlace, null );
			}
			else {
				arrange();
				m_owner.restoreField();
			}
			m_currentIsSelected = false;
			m_currentBone = null;
			m_interfaceState = 0;
		}

		/// <summary>
		/// Nothing is committed: the bone is only scaled back to the template size, and it is
		/// neither moved home nor is the field restored.
		/// </summary>
		public override void touchesCancelled(EVRONIAActiveObject obj, Vector2 coords) {
			m_availBones.Clear();
			if ( !m_scale && !m_correct && m_currentBone != null ) {// it is touch in-place -- step back
				m_currentBone.scaleTo( m_boneTemplate.rect.width/m_currentBone.GetComponent<RectTransform> ().rect.width, m_boneTemplate.rect.height/m_currentBone.GetComponent<RectTransform> ().rect.height, 0.5f, 0f, EVRONIATweenBase.Method.EaseInOut);
			}
			m_interfaceState = 0;
			m_currentIsSelected = false;
			m_currentBone = null;
		}
		/// <summary>
		/// The recognizer always sees the touch, but a new bone touch starts only when none is
		/// active and the owner allows touches, and only on a bone that belongs to this hand.
		/// </summary>
		public override void touchesBegan( Vector2 touch ) {

			Vector3 mouseInObject = new Vector3( touch.x, touch.y, 0 );

			m_recognizer.touchesBegan( mouseInObject );

			if ( m_currentBone != null || !m_owner.isTouchesAvailable() )
				return;

			logMsg("EVRONIABoneHandActive Touches began" + touch);

			EVRONIABone view = m_owner.hitTest( touch ) as EVRONIABone;

			if ( view != null && m_bones.Contains( view ) ) {
				view.touchesBegan( touch );
			}
		}

		public override void touchesMoved( Vector2 touch ) {
			Vector3 mouseInObject = new Vector3( touch.x, touch.y, 0 );

			m_recognizer.touchesMoved( mouseInObject );

			// Picks the neighbour in the current bone's row: the left one if the point is left of
			// the bone, else the right one. Example: current index 3 in m_row1 with the point to
			// its left gives m_row1[2].
			int index = -1, card = 1;
			if ( m_currentBone != null ) {
				index = m_row1.IndexOf( m_currentBone );
				if ( index < 0 ) {
					card = 2;
					index = m_row2.IndexOf( m_currentBone );
				}
				if ( m_currentBone.x( ) > mouseInObject.x )
					index--;
				else
					index++;
			m_currentBone.touchesMoved(touch);
			}

			// if m_currentBone is null - select new bone
			if ( m_currentBone == null ) {
				EVRONIABone bone = null;
				if ( card == 1 ) {
					if ( index > -1 && index < m_row1.Count ) {
						bone = m_row1[ index ];
					}
				}
				else {
					if ( index > -1 && index < m_row2.Count ) {
						bone = m_row2[ index ];
					}
				}


				if ( bone != null ) {
					if ( Mathf.Abs( bone.x( ) - mouseInObject.x ) < bone.GetComponent<RectTransform>().rect.width*2 ) {
						logMsg("New bone in sequence began");
						bone.touchesBegan( touch );
					}
				}
			}
		}

		public override void touchesEnded( Vector2 touch ) {
			Vector3 mouseInObject = new Vector3( touch.x, touch.y, 0 );

			m_recognizer.touchesEnded( mouseInObject );

			if ( m_currentBone != null )
				m_currentBone.touchesEnded( touch );
		}

		/// <summary>
		/// A cancel is passed on as an end to both the recognizer and the current bone.
		/// </summary>
		public override void touchesCancelled( Vector2 touch ) {
			Vector3 mouseInObject = new Vector3( touch.x, touch.y, 0 );

			m_recognizer.touchesEnded( mouseInObject );

			if ( m_currentBone != null )
				m_currentBone.touchesEnded( touch );
		}
		/// <summary>
		/// The hand is unregistered from the owner before the base class unlinks and clears the
		/// bones.
		/// </summary>
		override public void destroy() {
			m_owner.m_activeObjects.Remove( this );
			m_recognizer = null;

			base.destroy ();
		}

		/// <summary>
		/// Brings each non-null bone to the front in m_bones order, which re-stacks the hand after
		/// a touch that did not move a bone.
		/// </summary>
		public void arrange(){
			for (int i = 0; i < m_bones.Count; i++ ) {
				EVRONIABone bone = m_bones [i] as EVRONIABone;
				if ( bone != null ) {
					m_owner.bringSubviewToFront( bone );
				}
			}
		}
	}

	/// <summary>
	/// Works by taps instead of drags: the first tap selects and highlights a bone, and tapping an
	/// available place marks the target. Ending a touch away from the hand commits that target
	/// through onDrag; a second tap on the selected bone clicks it when places are available.
	/// </summary>
	public class EVRONIABoneHandActiveClick : EVRONIABoneHandActive {
		protected EVRONIABone m_selectedBone;

		/// <summary>
		/// Unlike the parent factory, it creates no gesture recognizer and sets no swipe, drag or
		/// straight defaults, so only props can set those flags.
		/// </summary>
		public static new EVRONIABoneHandActiveClick handActive( VELDETOBoneHand f, EVRONIAGame parent, EVRONIAGamePlace place, String templateName, Dictionary<String, int> props ) {
			GameObject prefab = EVRONIABoneSpriteStorage.current.HandActiveClickPrefab.instantiate();
			prefab.transform.SetParent( parent.transform, false );

			EVRONIABoneHandActiveClick hand = prefab.GetComponent<EVRONIABoneHandActiveClick>();

			hand.m_owner = parent;
			hand.m_player = place;

			RectTransform templateRect = parent.find<RectTransform>( templateName );

			prefab.transform.SetParent( templateRect, false );
			hand.m_boneTemplate = templateRect.transform.Find("card").GetComponent<RectTransform>();

			hand.m_bonePrefab = EVRONIABoneSpriteStorage.current.BonePrefab;
			hand.m_model = f;
			f.m_view = hand;
			hand.m_view = templateRect.GetComponent<RectTransform>();
			hand.m_nextBoneInRowPosition = EVRONIABoneHandLine.NEXT_CARD_RIGHT | EVRONIABoneHandLine.NEXT_CARD_ABOVE;

			hand.m_centerOffset = 0;

			if ( props != null ) {
				foreach ( String key in props.Keys ) {
					if ( key == "m_swiping" ) {
						hand.m_swiping = props[key] > 0;
					}
					else if ( key == "m_dragging" ) {
						hand.m_dragging = props[key] > 0;
					}
					else if ( key == "m_straight" ) {
						hand.m_straight = props[key] > 0;
					}
					else if ( key == "m_centerOffset" ) {
						hand.m_centerOffset = props[key];
					}
					else if ( key == "m_minOffset" ) {
						hand.m_minOffset = props[key];
					}
					else if ( key == "m_maxOffset" ) {
						hand.m_maxOffset = props[key];
					}
					else if ( key == "m_nextBoneInRowPosition" ) {
						hand.m_nextBoneInRowPosition = props[key];
					}
					else if ( key == "m_avatarTopmost" ) {
						hand.m_avatarTopmost = props[key] > 0;
					}
				}

			}

			hand.m_row1 = new List<EVRONIABone>();
			hand.m_row2 = new List<EVRONIABone>();

			hand.m_availBones = new List<EVRONIABone>();

			hand.m_owner.m_activeObjects.Add( hand );

			if (f.bones().Count != 0) {
				hand.restore();
			}

			return hand;
		}
		/// <summary>
		/// Only records which bone was touched, with no scaling and no state change.
		/// </summary>
		public override void touchesBegan( EVRONIAActiveObject obj, Vector2 coords ) {
			EVRONIABone bone = obj as EVRONIABone;
			if ( m_bones.Contains( bone ) ) {
				m_currentBone = bone;
			}
		}

		public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords) {
		}


		/// <summary>
		/// Ignores an end on any bone other than the one touched. A first tap selects, and a tap on
		/// another bone switches the selection. A repeat tap clicks and deselects when places are
		/// available, and otherwise it leaves the bone selected.
		/// </summary>
		public override void touchesEnded( EVRONIAActiveObject obj, Vector2 coords ) {
			if ( obj != m_currentBone )
				return;
			if ( m_selectedBone == null ) {
				selectBone( m_currentBone );
			}
			else if ( m_selectedBone != m_currentBone ) {
				deselectBone( m_selectedBone );
				selectBone( m_currentBone );
			}
			else if ( m_willSwipe ) {
				click();
				deselectBone( m_selectedBone );
			}
			m_currentBone = null;
		}

		/// <summary>
		/// The available places are looked up from m_currentBone's id, which matches c for both
		/// callers.
		/// </summary>
		protected void selectBone( EVRONIABone c ) {
			m_selectedBone = c;
			m_willSwipe = m_owner.setAvailablePlaces( m_currentBone.m_model.m_id );
			m_correct = false;
			m_currentIsSelected = true;
			if ( !m_scale ) {
				m_selectedBone.highlightedBlue = true;
			}
		}

		/// <summary>
		/// Works on m_selectedBone and not on c. With a target marked it commits through onDrag,
		/// and without one it re-stacks the hand; either way it restores the field and clears the
		/// selection.
		/// </summary>
		protected void deselectBone( EVRONIABone c ) {
			m_availBones.Clear();
			if ( !m_currentIsSelected ) {
				if ( m_selectedBone != null ) {
					m_selectedBone.restore();
					m_owner.restoreField();
				}
				if ( !m_currentIsSelected ) {
					m_selectedBone = null;
					return;
				}
			}
			if ( !m_scale && !m_correct ) {// it is touch in-place -- step back
				m_selectedBone.highlightedBlue = false;
			}

			if ( m_correct ) {
				m_owner.onDrag( m_selectedBone, m_correctPlace, null );
			}
			else {
				arrange();
			}
			m_owner.restoreField();
			m_currentIsSelected = false;
			m_selectedBone = null;

		}
		/// <summary>
		/// A touch on a hand bone is forwarded. A touch on an available place records that place as
		/// the target, and the deselect that follows on touch end commits it.
		/// </summary>
		public override void touchesBegan( Vector2 touch ) {

			if ( m_currentBone != null || !m_owner.isTouchesAvailable() )
				return;

			logMsg("EVRONIABoneHandActiveClick Touches began" + touch);

			EVRONIABone view = m_owner.hitTest( touch ) as EVRONIABone;

			if ( view != null && m_bones.Contains( view ) ) {
				view.touchesBegan( touch );
				return;
			}

			if ( view != null && m_availBones.Contains( view ) ) {
				m_correctPlace = view.m_index;
				m_correct = true;
				return;
			}
		}

		public override void touchesMoved( Vector2 touch ) {
			EVRONIABone moving = m_owner.hitTest( touch ) as EVRONIABone;
			if ( moving != null && m_bones.Contains( moving ) ) {
				moving.touchesMoved( touch );
				return;
			}
		}

		/// <summary>
		/// An end on a hand bone is forwarded to that bone; ending anywhere else deselects, which
		/// sends the bone to the recorded place if one was tapped.
		/// </summary>
		public override void touchesEnded( Vector2 touch ) {
			EVRONIABone view = m_owner.hitTest( touch ) as EVRONIABone;

			if ( view != null && m_bones.Contains( view ) ) {
				view.touchesEnded( touch );
				return;
			}

			if ( m_selectedBone != null ) {
				deselectBone( m_selectedBone );
			}

		}

		/// <summary>
		/// A cancel is handled the same way as an end.
		/// </summary>
		public override void touchesCancelled( Vector2 touch ) {
			EVRONIABone view = m_owner.hitTest( touch ) as EVRONIABone;

			if ( view != null && m_bones.Contains( view ) ) {
				view.touchesEnded( touch );
				return;
			}

			if ( m_selectedBone != null ) {
				deselectBone( m_selectedBone );
			}
		}
	}
}
