/*
 * A Unity view for one Bura seat. On start it binds to the VELDETOBuraPlace model and creates a
 * fanned hand view and a trick view. Recovery restores the hand. At round and game end the round
 * score label is updated; during dynamic-facedown rounds it shows "?" until the model reports a
 * bura claim.
 */
using SELSALIO.Common;
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Bura.Place
{
	public class EVRONIABuraPlace: EVRONIAGamePlace
	{
		public EVRONIACardHandFan m_hand;
		public EVRONIACardTrick m_trick;
		[NonSerialized]
		public VELDETOBuraPlace m_bura;
		
		protected override void onSetModel(VELDETOGamePlace model)
		{
			base.onSetModel(model);
		}
		
		/// <summary>
		/// The hand is made the first sibling, so Unity UI draws it beneath the seat's other
		/// children.
		/// </summary>
		protected override void onStart()
		{
			m_bura = m_model as VELDETOBuraPlace;
			base.onStart();
			m_hand = EVRONIACardHandFan.handFan(m_bura.m_hand, m_game as EVRONIAGame, this, "");
			m_hand.transform.SetAsFirstSibling();
			m_trick = EVRONIACardTrick.trick(m_bura.m_trick, m_game as EVRONIAGame, this, "Trash");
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
			onDestroy();
		}
	
		protected sealed override void onEnterAsPlayer()
		{
		}
	
		protected sealed override void onLeaveAsPlayer()
		{
			onDestroy();
		}
	
		protected sealed override void onEnterAsWatcher()
		{
		}
	
		protected sealed override void onLeaveAsWatcher()
		{
			onDestroy();
		}
	
		protected sealed override void onDestroy()
		{
			base.onDestroy();
		}
	
		/// <summary>
		/// A seat that receives data is drawn above the other seats.
		/// </summary>
		protected sealed override void onReceive(LGData data)
		{
			bringToFront();
		}
	
		/// <summary>
		/// The immediate flag is set only for this restore, then reset to false.
		/// </summary>
		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
		{
			if (m_hand != null) {
				m_hand.m_immediate = immediate;
				m_hand.restore();
				m_hand.m_immediate = false;
			}
		}
	
		protected sealed override void onGameEnd()
		{
			m_hand.clean();
			m_trick.clean();
			setScoreRound(m_bura.m_scoreRound);
		}
	
		protected sealed override void onRoundEnd()
		{
			setScoreRound(m_bura.m_scoreRound);
		}
		
		/// <summary>
		/// The label shows m_bura.m_scoreRound. It reads "?" while the round runs under dynamic
		/// facedown with buraClaim() at -1. When a "?" is replaced, the score is green above 30 and
		/// red otherwise (31 is green, 30 is red); later updates are white.
		/// </summary>
		public override void setScoreRound(int score)
		{
			if ((m_bura.m_game.m_convention as Convention.VELDETOBuraConvention).m_facedown == (int)Convention.VELDETOBuraConvention.VELDETOBuraFacedown.FacedownDynamic && m_bura.m_game.isRoundRun() && (m_bura.m_game as VELDETOBura).buraClaim() == -1) {
				m_scoreRoundLabel.text = "?";
				m_scoreRoundLabel.color = Color.white;
				return;
			}
			if (m_scoreRoundLabel.text == "?") {
				m_scoreRoundLabel.text = m_bura.m_scoreRound.ToString();
				m_scoreRoundLabel.color = (m_bura.m_scoreRound > 30) ? Color.green : Color.red;
			} else {
				m_scoreRoundLabel.text = m_bura.m_scoreRound.ToString();
				m_scoreRoundLabel.color = Color.white;
			}
		}
	}
}
