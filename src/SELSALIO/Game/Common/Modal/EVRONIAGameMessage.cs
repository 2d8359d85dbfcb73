 using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal
{
// <summary>
// <para>class EVRONIAGameMessage : EVRONIAGameModal</para>
// <para>Respnsible for the message panel in the game</para>
// </summary>
public class EVRONIAGameMessage : EVRONIAGameModal
{
	// <summary>
	// Reference to the message label
	// </summary>
	[SerializeField] protected Text messageLabel;
	// <summary>
	// Reference to the title label
	// </summary>
	[SerializeField] protected Text titleLabel;
	// <summary>
	// Title message
	// </summary>
	protected string m_titleCaption;
	// <summary>
	// Message text
	// </summary>
	protected string m_messageCaption;
	// <summary>
	// Timer text
	// </summary>
	protected string m_timerCaption;

	/// <summary>
	/// Override to react to the close button; the base does nothing.
	/// </summary>
	public virtual void onCloseTouch ()
	{
	}
	// <summary>
	// Set the title text
	// </summary>
	public void setTitle (string title)
	{
	 m_titleCaption = title;
	 if (titleLabel) {
	  titleLabel.text = title;
	 }
	}

	/// <summary>
	/// The caption is kept so onStart can reapply it when the label was set before the view
	/// started.
	/// </summary>
	public void setMessage (string message)
	{
	 m_messageCaption = message;
	 if (messageLabel) {
	  messageLabel.text = message;
	 }
	}

	protected override void onStart ()
	{
	 base.onStart ();
	 // Reapplies captions that were set before the labels existed.
	 setMessage (m_messageCaption);
	 setTitle (m_titleCaption);
	}

	/// <summary>
	/// Override to handle cancel; it also runs when a timed message expires.
	/// </summary>
	public virtual void onButtonCancel ()
	{
	}

	/// <summary>
	/// Expiry of the hide time is treated as pressing cancel.
	/// </summary>
	protected override void onTimer ()
	{
	 onButtonCancel ();
	}
}
}
