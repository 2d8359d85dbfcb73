using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The stand-in player is process-wide: tests that run frames share this collection.
[Collection("StandIn")]
public class EVRONIAObjectTests
{
	class Probe : EVRONIAObject
	{
		internal List<string> m_calls = new List<string>();

		protected override void onAwake()	{ m_calls.Add("awake"); }
		/// <summary>
		/// m_context holds the value given to create, so "create table" shows the context arrived
		/// before start.
		/// </summary>
		protected override void onCreate()	{ m_calls.Add("create " + m_context); }
		protected override void onStart()	{ m_calls.Add("start"); }
		protected override void onRetire()	{ m_calls.Add("retire"); }
	}

	// As a screen builds a view: instantiate<T>(parent) from a prefab, create(context), frames, retire(true).
	[Fact]
	public void LifecycleRunsInOrderAndRetiresOnce()
	{
		StandInPlayer.Reset();
		GameObject prefab = new GameObject("probe", typeof(RectTransform), typeof(Probe));
		StandInPlayer.MarkAsset(prefab);
		Transform parent = new GameObject("place", typeof(RectTransform)).transform;

		Probe view = prefab.GetComponent<Probe>().instantiate<Probe>(parent);
		Assert.Same(parent, view.transform.parent);
		view.create("table");
		StandInPlayer.Frame();
		Assert.True(view.isCreate() && view.isStarted());

		view.retire(true);
		StandInPlayer.Frame();

		// After retire and a frame, Unity's equality reports the destroyed object as null, yet its
		// m_calls list stays readable below.
		Assert.True(view == null);
		Assert.Equal(new[] { "awake", "create table", "start", "retire" }, view.m_calls);
	}

	[Fact]
	public void MoveReachesTargetThenCallsOnMoveEnd()
	{
		StandInPlayer.Reset();
		Probe card = new GameObject("card", typeof(RectTransform), typeof(Probe)).GetComponent<Probe>();
		Vector2 endAt = Vector2.zero;
		card.onMoveEnd = o => endAt = new Vector2(o.x(), o.y());

		card.moveTo(120f, -40f, 0.1f, 0f, SELSALIO.EVRONIATweenBase.Method.EaseInOut);
		// Right after moveTo the position is unchanged; the move advances only as frames run.
		Assert.Equal(0f, card.x());

		// endAt starts at zero and the target is not zero, so any change means onMoveEnd fired.
		Assert.True(StandInPlayer.Run(3, () => endAt != Vector2.zero));
		Assert.Equal(new Vector2(120f, -40f), endAt);
	}
}
