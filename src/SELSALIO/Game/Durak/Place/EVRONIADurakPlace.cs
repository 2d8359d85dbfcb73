/*
 * Shows one seat at the Durak table, with a fanned hand built from the seat's VELDETODurakPlace
 * model in onStart. Recovery restores that hand. With showstart, the table can lift a chosen card
 * once its current move ends and then put it back, clearing disclosed for the trip and setting it
 * again at the end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using TMPro;

namespace SELSALIO.Game.Durak.Place
{
	public class	EVRONIADurakPlace: EVRONIAGamePlace
	{
		[NonSerialized]	public		EVRONIACardHandFan		m_hand;
		[NonSerialized]	public		VELDETODurakPlace		m_durak;


		protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }

		protected override void		onStart							()						
		{
			base.onStart();
			m_durak	= m_model as VELDETODurakPlace;
			// With more than four seats in landscape, the nickname is centred at the top with
			// wider line spacing.
			if ((m_durak!=null) && (m_durak.m_game.placeCount()>4))
			{
				if (LGApplication.app().isLandscape())
				{
					GetComponentInChildren<EVRONIAUser>().nick.alignment = TextAnchor.UpperCenter;
					GetComponentInChildren<EVRONIAUser>().nick.lineSpacing = 30;
				}
			}

			// Create and set hand.
			m_hand	= EVRONIACardHandFan.handFan(m_durak.m_hand, m_game as EVRONIAGame, this);
			// As the first sibling, the hand is drawn beneath the seat's other UI elements.
			m_hand.transform.SetAsFirstSibling();
		}

		protected override sealed void		onEnterAsCreator		()						{}
		protected override sealed void		onLeaveAsCreator		()						{}

		protected override sealed void		onEnterAsWaiter			()						{}
		protected override sealed void		onLeaveAsWaiter			()						{onDestroy();}
		
		protected override sealed void		onEnterAsPlayer			()						{}
		protected override sealed void		onLeaveAsPlayer			()						{onDestroy();}

		protected override sealed void		onEnterAsWatcher		()						{}
		protected override sealed void		onLeaveAsWatcher		()						{onDestroy();}

		protected override sealed void		onDestroy				()						{base.onDestroy();}
		protected override sealed void		onReceive				(LGData data)			
		{
			bringToFront();
		}


		protected override sealed void		onLoadRecoverData		(LGData data, bool immediate)
		{
			if (m_hand!=null)
			{
				m_hand.m_immediate	= immediate;
				m_hand.restore();
				m_hand.m_immediate	= false;
			}
		}

		public	void	showstart			(int card)				
		{
			// Values below 1 mean no card, as with the -1 that updateDurak passes.
			if (card<1)
			{
				return;
			}

			if (m_hand!=null)
			{
				VELDETOCard	c	= m_hand.m_model.cardFind(card);
				if (c==null)
				{
					return;
				}
				(c.m_view as EVRONIACard).onMoveEnd	= showCard1;
			}
		}
		private void showCard1(MonoBehaviour oo)
		{
			EVRONIACard	c	= oo as EVRONIACard;

			if (c==null)
			{
				return;
			}

			c.onMoveEnd	= showCard2;
			c.disclosed	= false;
			float	f	= 40;
			// The offset runs 40 units along the card's own upright direction: at rotation 0 it is
			// (0, 40), and at 90 degrees it is (-40, 0).
			c.move(-f*Mathf.Sin(c.rotation()*Mathf.Deg2Rad),f*Mathf.Cos(c.rotation()* Mathf.Deg2Rad),0.5f,0);
		}
		private void showCard2(MonoBehaviour oo)
		{
			EVRONIACard	c	= oo as EVRONIACard;

			if (c==null)
			{
				return;
			}

			c.onMoveEnd	= showCard3;
			float	f	= -40;
			// The opposite offset, after a 0.5 delay, returns the card to where it started if its
			// rotation has not changed.
			c.move(-f*Mathf.Sin(c.rotation()*Mathf.Deg2Rad),f*Mathf.Cos(c.rotation()* Mathf.Deg2Rad),0.5f,0.5f);
		}
		private void showCard3(MonoBehaviour oo)
		{
			EVRONIACard	c	= oo as EVRONIACard;

			if (c==null)
			{
				return;
			}
			
			c.onMoveEnd	= null;
			c.disclosed	= true;
		}
	}
}
