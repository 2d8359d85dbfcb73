/*
 * Wires the roulette game into the casino game flow by rebuilding its model and view, turning
 * server settings and context data into roulette objects, and sending turns. A
 * "/event/roulette/turn/send" event carries an LGData turn that goes to gameTurnMake. Server
 * replies come back in two ways. Turn offers go to place models by node position, and turn results
 * go to place models by place id. Each place model is refreshed from its "place" node before the
 * roulette model gets the offer or the turn result for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Roulette.Convention;

namespace SELSALIO.Game.Roulette
{
	public class LGARoulette : LGGameCentralizedCasino
	{
		//// actions
		protected override bool onCreate()
		{
			if (m_view != null) {
				window.destroyGameView();
				m_view = null;
			}

			if (m_model != null) {
				m_model.destroy();
				m_model = null;
			}
			m_model = new VELDETORoulette();

			m_view = (window as EVRONIAGameWindow).LoadGameView();
			eventSign("/event/roulette/turn/send", onTurnSend);
			if (!base.onCreate()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Typed accessor; returns null if m_model holds anything other than a VELDETORoulette.
		/// </summary>
		protected VELDETORoulette model()
		{
			return m_model as VELDETORoulette;
		}

		protected override void onDestroy()
		{
			base.onDestroy();
		}

		protected override sealed void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
		{
			base.onEnterAsCreator(error, table, data);

		}

		// empty game delegates
		protected override sealed VELDETOGameConvention onConventionReceive(LGData data)
		{

			VELDETORouletteConvention c = new VELDETORouletteConvention(gameHandle());
			c.loadConvention(data);
			return c;
		}

		protected override sealed VELDETOGameContext onContextReceive(LGData data)
		{
			return new VELDETORouletteContext(null, data);
		}

		/// <summary>
		/// Forwards the event's LGData payload as-is as the turn to send; if m_data is not LGData,
		/// null is passed on.
		/// </summary>
		protected void onTurnSend(LGEvent e)
		{
			LGData d = e.m_data as LGData;

			gameTurnMake(d);
		}

		/// <summary>
		/// Walks the "users" children in order and pairs the i-th child with places[i], so the two
		/// must line up by position. Children that are not "user", have no "place" node or match no
		/// roulette place model are skipped.
		/// </summary>
		protected override sealed void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
		{

			LGData loc_users = data.node("users");

			for (int i = 0; i < loc_users.nodeCount(); i++) {
				LGData loc_user = loc_users.node(i);

				// check if user
				if (!loc_user.isName("user")) {
					continue;
				}

				// find place data
				loc_user = loc_user.node("place");
				if (loc_user == null) {
					continue;
				}

				// find coresponding place model
				VELDETOPlace loc_place = places[i];

				VELDETORoulettePlace loc_place_model = m_model.placeById(loc_place.m_id) as VELDETORoulettePlace;
				if (loc_place_model == null) {
					continue;
				}

				// update place model by game data
				loc_place_model.updatePlaceModelByXmlData(loc_user);

				// do logic if place is my
				if (loc_place_model.isMyPlace()) {
					// turn offer received
					if (loc_user.node("turn") != null && loc_user.isAttr("turn.actions")) {
						model().onTurnOfferForActions(loc_user);
					}
				}
			}
		}

		/// <summary>
		/// Place-less turn results matter here only when their "path" attribute contains
		/// "change_state"; others are ignored.
		/// </summary>
		protected override sealed void onTurnMake(LGError error, LGData data)
		{
			// change state
			if (data.attrStr("path").IndexOf("change_state") >= 0) {
				model().onChangeState(data);
			}
		}

		/// <summary>
		/// Runs two passes over the reply. The first refreshes every listed place model, so state
		/// is current before any turn is dispatched. The second passes the turn node only to the
		/// place whose id equals the given place, choosing the local or the other-player handler.
		/// </summary>
		protected override sealed void onTurnMake(LGError error, LGData data, VELDETOPlace place)
		{
			if (error != null) {
				return;
			}

			if (data == null) {
				logMsg("onTurnMake data = null", "red");
				return;
			}



			LGData loc_user = null;
			 int loc_place_id = 0;
			for (int i=0; i< data.nodeCount();i++) {
				loc_user = data.node(i);
				if (!loc_user.isName("user")) continue;
				loc_user = loc_user.node("place");

				if (loc_user == null) continue;

				loc_place_id = loc_user.attrInt("id");
				// Place ids in the data are 1-based, and placeAt takes a 0-based index: id 1 maps
				// to placeAt(0).
				VELDETORoulettePlace pp = m_model.placeAt(loc_place_id - 1) as VELDETORoulettePlace;

				if(pp != null) {
					pp.updatePlaceModelByXmlData(loc_user);
				}
			}

			// defined at turn target node
			for (int i=0; i< data.nodeCount();i++) {
				loc_user = data.node(i);
				if (!loc_user.isName("user")) continue;
				loc_user = loc_user.node("place");

				if (loc_user == null) continue;
				if (loc_user.node("turn") == null) continue;

				loc_place_id = loc_user.attrInt("id");
				VELDETOGamePlace pp = m_model.placeAt(loc_place_id - 1);

				if(pp != null && pp.m_id == place.m_id) {
					if (pp.isMyPlace()) {
						
						model().onTurnMakeMy(loc_user);
					} else {
						
						model().onTurnMakeOther(loc_user);
					}     
				}
			}
		}
	}
}
