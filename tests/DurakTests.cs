using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Models;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class DurakTests
{
	// Records what the Durak rules tell the table; Durak's seats, hands and game view stand in for the prefabs.
	public class Recorder : DispatchProxy
	{
		public List<string> m_calls = new List<string>();

		protected override object Invoke(MethodInfo method, object[] args)
		{
			m_calls.Add(method.Name);
			return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
		}
	}

	// The game view without a layout prefab: EVRONIAGame itself, plus what ILGVDurak adds.
	public class DurakView : EVRONIAGame, ILGVDurak
	{
		public static DurakView s_last;

		protected override void onAwake()
		{
			placeWPrefabs = new EVRONIAObject[0];
			placePPrefabs = new EVRONIAObject[0];
			placeViewPrefabs = new EVRONIAObject[0];
			s_last = this;
			base.onAwake();
		}

		public void takeStart() { }
		public void updateDurak(int value) { }
		public void takeFinish() { }
		public void takeAdd(ILGVCard card) { }
	}

	// One client at the table: its window, adapter and model, seated at place my of two.
	class Seat
	{
		public LGADurak m_adapter = new LGADurak();
		public VELDETODurak m_model;

		public Seat(int my)
		{
			VELDETOTable table = new VELDETOTable("durak2_podkidnoy", 1, 1);
			for (int pid = 1; pid <= 2; pid++)
				table.m_places.Add(new VELDETOPlace(pid, pid == my ? VELDETOUser.lgMe() : VELDETOUser.lgUser(7000 + pid)));

			GameObject prefab = new GameObject("Durak");
			StandInPlayer.MarkAsset(prefab);
			prefab.AddComponent<RectTransform>();
			EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
			typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
			window.setGameView(prefab.AddComponent<DurakView>());

			LGData data = new LGData("table_data");
			LGData convention = new LGData("convention");
			convention.attrAddInt("places", 2);
			convention.attrAddInt("gametype", 1);
			convention.attrAddInt("deck", 1);
			convention.attrAddInt("rules", 0);
			data.nodeAdd(convention);

			m_adapter.rootView(window);
			m_adapter.rootCreate(null);
			m_adapter.rootPlayerEnter(null, table, table.m_places[my - 1], data);
			m_model = DurakView.s_last.m_model as VELDETODurak;
			foreach (VELDETODurakPlace place in m_model.m_places)
			{
				place.m_view = DispatchProxy.Create<ILGVDurakPlaceMy, Recorder>();
				place.m_hand.m_view = DispatchProxy.Create<ILGVCardCollection, Recorder>();
			}
			m_adapter.rootGameBegin(null, null);
		}

		public List<int> hand(int pid) => (m_model.placeById(pid) as VELDETODurakPlace).m_hand.cards().Select(c => c.m_id).ToList();
		public List<int> field() => m_model.m_field.cards().Select(c => c == null ? 0 : c.m_id).ToList();
		public List<string> handCalls(int pid) => ((Recorder)(object)(m_model.placeById(pid) as VELDETODurakPlace).m_hand.m_view).m_calls;
	}

	// The server relays a seat's game packet to every seat, the sender too.
	static void relay(LGData packet, params Seat[] seats)
	{
		foreach (Seat seat in seats)
			seat.m_adapter.rootReceive(null, packet);
	}

	static LGData turn(int card, int place, int player)
	{
		LGData data = LGData.lgData("Turn");
		data.attrAddInt("card", card);
		data.attrAddInt("place", place);
		data.attrAddInt("player", player - 1);
		if (place < 11 && place % 2 == 0)
			data.attrAdd("adding", "yes");
		return data;
	}

	static int card(LGCardSuit suit, LGCardValue value) => ((int)suit - 1) * VELDETOCard.piecesInSuit + (int)value - 1;

	// Two seats play podkidnoy: the deck place 1 shuffles is dealt alike at both, place 2 (lowest
	// trump) attacks with the six of hearts, place 1 beats it with the nine, and a throw-in of a
	// value not on the table is refused at both seats, the card going back to the hand.
	[Fact]
	public void TwoSeatsDealAttackBeatAndRefuse()
	{
		StandInPlayer.Reset();
		PlayerScene.build("durak");
		try
		{
			Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");
			Seat one = new Seat(1), two = new Seat(2);

			// The server's permutation for place 1's 36-card deck, in order: place 1 gets the six top
			// hearts, place 2 the low hearts and the diamond queen to ace, and the jack of diamonds is trump.
			LGData deal = VELDETOCardDeck.deck(36).shuffleTry(string.Join(",", Enumerable.Range(0, 36)));
			relay(deal, one, two);
			foreach (Seat seat in new[] { one, two })
			{
				Assert.Equal(LGADurak.LGADurakState.LGADurakStatePlay, seat.m_adapter.m_state);
				Assert.Equal(2, seat.m_model.current());
				Assert.Equal(1, seat.m_model.next());
				Assert.Equal(6, seat.hand(1).Count);
			}
			Assert.Equal(one.hand(2), two.hand(2));

			int six = card(LGCardSuit.LGCardSuitHearts, LGCardValue.LGCardValue6);
			int nine = card(LGCardSuit.LGCardSuitHearts, LGCardValue.LGCardValue9);
			int seven = card(LGCardSuit.LGCardSuitHearts, LGCardValue.LGCardValue7);
			relay(turn(six, 0, 2), one, two);
			relay(turn(nine, 1, 1), one, two);
			int restored = one.handCalls(2).Count(c => c == "restore") + two.handCalls(2).Count(c => c == "restore");
			relay(turn(seven, 2, 2), one, two);

			foreach (Seat seat in new[] { one, two })
			{
				Assert.Equal(new List<int> { six, nine }, seat.field());
				Assert.Contains(seven, seat.hand(2));
				Assert.Equal(5, seat.hand(1).Count);
			}
			Assert.Equal(restored + 2, one.handCalls(2).Count(c => c == "restore") + two.handCalls(2).Count(c => c == "restore"));
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}
}
