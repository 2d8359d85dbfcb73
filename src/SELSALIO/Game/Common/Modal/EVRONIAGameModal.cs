 using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Game.Common.Modal
{
// <summary>
// Class EVRONIAGameModal : EVRONIAModal.
// </summary>
public class EVRONIAGameModal : EVRONIAModal
{
	// <summary>
	// Reference to the timer text from Unity GUI
	// </summary>
	[SerializeField] protected Text timerLabel;
	// <summary>
	// Reference to the 2nd timer text from unity GUI
	// </summary>
	[SerializeField] protected Text timerLabel2;
	//
	// M_shows.
	protected bool m_shows;
	// M_time.
	protected long m_time;
	// M_time show.
	protected long m_timeShow;
	// M_time hide.
	protected long m_timeHide;
	// m_owner = game controller
	[HideInInspector()] public EVRONIAGame m_owner;
	// <summary>
	// The m_data with the set onSetData
	// </summary>
	protected virtual void onSetData ()
	{
	}

	/// <summary>
	/// Assigning m_data always calls onSetData, even when the value is unchanged.
	/// </summary>
	private object _m_data;

	public object m_data {
	 get {
	  return _m_data;
	 }
	 set {
	  _m_data = value;
	  onSetData ();
	 }
	}


	// <summary>
	// Raises the create event.
	// </summary>
	protected override void onCreate ()
	{
	 base.onCreate ();
	 // The owner is null when the context is not an EVRONIAGame.
	 m_owner = m_context as EVRONIAGame;
	 eventSign (uniqueEvent ("timer"), new Action<LGEvent> (onTimer));
	 // The timer fires every 100 ms, so show, hide and the countdown move in 0.1 s steps.
	 eventSchedule (uniqueEvent ("timer"), 0L, 100L, 100L, this);
	 m_shows = false;
	}
	//
	//Raises the awake event.
	// Sets the timer text = "" (empty)
	protected override void onAwake ()
	{
	 base.onAwake ();
	 if (timerLabel != null) {
	  timerLabel.text = "";
	 }
	 if (timerLabel2 != null) {
	  timerLabel2.text = "";
	 }
	}
	// <summary>
	// Raises the start event.
	// </summary>
	protected override void onStart ()
	{
	 base.onStart ();
	}
	// <summary>
	// Raises the retire event.
	// </summary>
	protected override void onRetire ()
	{
	 base.onRetire ();
	}
	// <summary>
	// Shows the modal screen, method that actually performs the showing of the modal dialogue screen
	protected void doShowModal ()
	{
	 create ();
	 // Showing twice is ignored, and a refusal from the modal manager leaves the modal marked
	 // hidden.
	 if (m_shows) {
	  return;
	 }
	 if (!LGApplication.app ().modalmanager ().modalShow (this)) {
	  return;
	 }
	 long now = LGCommon.now ();
	 if (m_timeShow != 0 && m_timeShow != now) {
	  m_timeShow = now;
	 }
	 // A hide time already passed is cleared so the modal is not hidden on the next tick.
	 if (m_timeHide != 0 && m_timeHide <= now) {
	  m_timeHide = 0L;
	 }
	 m_shows = true;
	 // m_time marks when showing began and feeds the elapsed time passed to onTimer.
	 m_time = now;
	 onShowModal ();
	}
	// <summary>
	// Raises the show modal event.
	// </summary>
	protected virtual void onShowModal ()
	{
	}
	// <summary>
	// Shows the modal.
	// </summary>
	public void showModal ()
	{
	 // Clears any pending hide and then shows at once, without waiting for the timer.
	 showModal (0.0f);
	 doShowModal ();
	}
	// <summary>
	// Shows the modal.
	// </summary>
	// <param name="delay">Delay.</param>
	public void showModal (float delay)
	{
	 create ();
	 long now = LGCommon.now ();
	 // The delay is in seconds and times are in ms: a delay of 1.5 at now=10000 gives 11500.
	 m_timeShow = now + (long)(delay * 1000.0f);
	 m_timeHide = 0L;
	 if (m_shows && m_timeShow != 0 && now >= m_timeShow) {
	  if (now < m_timeHide || m_timeHide == 0) {
	   m_time = now;
	  }
	 }
	}
	// <summary>
	// Shows the modal.
	// </summary>
	// <param name="delay">Delay.</param>
	// <param name="period">Period.</param>
	public void showModal (float delay, float period)
	{
	 create ();
	 long now = LGCommon.now ();
	 m_timeShow = now + (long)(delay * 1000.0f);
	 // A hide time of 0 means no automatic hide; delay 2 and period 5 at now=0 give show 2000 and
	 // hide 7000.
	 m_timeHide = m_timeShow + (long)(period * 1000.0f);
	 if (m_shows && m_timeShow != 0 && now >= m_timeShow) {
	  if (now < m_timeHide || m_timeHide == 0) {
	   m_time = now;
	  }
	 }
	}
	// <summary>
	// Hide the screen, method that actually performs the hiding of the modal dialogue screen
	protected void doHideModal ()
	{
	 if (!m_shows) {
	  LGApplication.app ().modalmanager ().modalHide (this);
	  return;
	 }
	 long now = LGCommon.now ();
	 // The hide time is set to now so isWillShow stops reporting a future show.
	 if (m_timeHide != now) {
	  m_timeHide = now;
	 }
	 m_shows = false;
	 onHideModal ();
	 LGApplication.app ().modalmanager ().modalHide (this);
	}
	// <summary>
	// Hides the modal.
	// </summary>
	public void hideModal ()
	{
	 // Cancels any delayed hide time and hides at once.
	 hideModal (0.0f);
	 doHideModal ();
	}
	// <summary>
	// Hides the modal.
	// </summary>
	// <param name="delay">Delay.</param>
	public void hideModal (float delay)
	{
	 long now = LGCommon.now ();
	 // Only schedules the hide; onTimer carries it out on a later tick while the modal is shown.
	 m_timeHide = now + (long)(delay * 1000.0f);
	}
	// <summary>
	// Raises the hide modal event.
	// </summary>
	protected virtual void onHideModal ()
	{
	}
	// <summary>
	// <para>Check if the screen is shown</para>
	// <para>True - shown</para>
	// <para>False - hidden</para>
	// </summary>
	public bool isShowModal ()
	{
	 return m_shows;
	}

	/// <summary>
	/// Check if the screen will be shown soon
	/// </summary>
	/// <returns><c>true</c>, if show is will happen, <c>false</c> otherwise.</returns>
	public bool isWillShow ()
	{
	 long now = LGCommon.now ();
	 // m1 holds when no hide is set or the hide is still ahead.
	 bool m1 = (m_timeHide != 0 && m_timeHide >= now) || (m_timeHide == 0);
	 // m2 is always true, so the result rests on m_shows and m1.
	 bool m2 = (m_timeShow != 0 && m_timeShow >= now) || (m_timeShow != 0 && m_timeShow <= now) || (m_timeShow == 0);
	 return m_shows || (m1 & m2);
	}

	// <summary>
	// Raises the timer event.
	// </summary>
	// <param name="e">E.</param>
	private void onTimer (LGEvent e)
	{
	 long now = LGCommon.now ();
	 // Shows once the show time is reached and before the hide time, or at any time when no hide
	 // is set.
	 if (m_timeShow != 0 && now >= m_timeShow) {
	  if (now < m_timeHide || m_timeHide == 0) {
	   if (!m_shows) {
	    doShowModal ();
	   }
	  }
	 }
	 if (m_timeHide != 0) {
	  // Hides only after the show time has passed, then calls onTimer() so subclasses react to
	  // expiry.
	  if (now > m_timeShow || m_timeShow == 0) {
	   if (now >= m_timeHide && m_shows) {
	    doHideModal ();
	    onTimer ();
	   }
	  }
	 }
	 if (m_shows && m_timeHide >= now) {
	  if (timerLabel != null) {
	   // Whole seconds left in "0:ss" form: 7400 ms left gives "0:07"; past 99 s three digits
	   // appear.
	   timerLabel.text = "0:" + ((m_timeHide - now) / 1000).ToString ("00");
	  }
	  if (timerLabel2 != null) {
	   timerLabel2.text = "0:" + ((m_timeHide - now) / 1000).ToString ("00");
	  }
	  // Passes ms since showing and the planned visible period: show 2000 and hide 7000 give 5000.
	  onTimer (now - m_time, m_timeHide - m_timeShow);
	 }
	}
	// <summary>
	// Raises the timer event.
	// </summary>
	protected virtual void onTimer ()
	{
	}
	// <summary>
	// Raises the timer event.
	// </summary>
	// <param name="period">Period.</param>
	protected virtual void onTimer (float period)
	{
	}
	// <summary>
	// Raises the timer event.
	// </summary>
	// <param name="time">Time.</param>
	// <param name="period">Period.</param>
	protected virtual void onTimer (long time, long period)
	{
	}
}
}
