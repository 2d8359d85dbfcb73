using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Modal
{
// <summary>
// <para>Class EVRONIAGameMenu : EVRONIAGameModal</para>
// <para>Responsible for the game's table menu</para>
// </summary>
public class EVRONIAGameMenu : EVRONIAGameModal
{
	// <summary>
	// Reference to title label
	// </summary>
	[SerializeField] protected Text TitleLabel;
	// <summary>
	// Reference to the table info button label
	// </summary>
	[SerializeField] protected Text TableInfoButtonLabel;
	// <summary>
	// Reference to the profile button label
	// </summary>
	[SerializeField] protected Text ProfileButtonLabel;
	// <summary>
	// Reference to the options button label
	// </summary>
	[SerializeField] protected Text OptionsButtonLabel;
	// <summary>
	// Reference to the help button label
	// </summary>
	[SerializeField] protected Text HelpButtonLabel;
	// <summary>
	// Reference to the surrender button label
	// </summary>
	[SerializeField] protected Text SurrenderButtonLabel;
	// <summary>
	// Reference to the draw button label
	// </summary>
	[SerializeField] protected Text DrawButtonLabel;
	// <summary>
	// Reference to the watch button label
	// </summary>
	[SerializeField] protected Text WatchButtonLabel;
	// <summary>
	// Reference to the exit button label
	// </summary>
	[SerializeField] protected Text ExitButtonLabel;
	// <summary>
	// Reference to the table info button
	// </summary>
	[SerializeField] protected Button TableInfoButton;
	// <summary>
	// Reference to the profile button
	// </summary>
	[SerializeField] protected Button ProfileButton;
	//<summary>
	// Reference to the options button
	//</summary>
	[SerializeField] protected Button OptionsButton;
	// <summary>
	// Reference to the help button
	// </summary>
	[SerializeField] protected Button HelpButton;
	// <summary>
	// Reference to the suurender button
	// </summary>
	[SerializeField] protected Button SurrenderButton;
	// <summary>
	// Reference to the draw button
	// </summary>
	[SerializeField] protected Button DrawButton;
	// <summary>
	// Reference to the watch button
	// </summary>
	[SerializeField] protected Button WatchButton;
	// <summary>
	// Reference to the exit button
	// </summary>
	[SerializeField] protected Button ExitButton;

	// <summary>
	// Start to work
	// </summary>
	protected override void onCreate ()
	{
	 base.onCreate ();
	}
	// <summary>
	// Initialize all of the components (buttons, panels, labels, etc)
	// </summary>
	protected override void onAwake ()
	{
	 base.onAwake ();
	 if (TitleLabel != null) {
	  TitleLabel.text = "";
	 }
	 // An empty fallback leaves a label blank when a key is missing; these labels are not
	 // null-checked, unlike the title.
	 TableInfoButtonLabel.text = localizable ("game.game_table", "");
	 ProfileButtonLabel.text = localizable ("game.game_profile", "");
	 OptionsButtonLabel.text = localizable ("game.game_better_table", "");
	 HelpButtonLabel.text = localizable ("game.game_help", "");
	 SurrenderButtonLabel.text = localizable ("game.game_surrender", "");
	 DrawButtonLabel.text = localizable ("game.game_draw", "");
	 WatchButtonLabel.text = localizable ("game.game_watch", "");
	 ExitButtonLabel.text = localizable ("game.game_exit", "");
	}
	// <summary>
	// Setting up the name of the game table and label (name and table)
	// </summary>
	protected override void onStart ()
	{
	 base.onStart ();
	 if (TitleLabel != null) {
	  // The title key is built from the game handle, for example "games." followed by that handle.
	  TitleLabel.text = localizable ("games." + m_owner.m_adapterHelper.gameHandle (), "");
	 }
	 // The table number is appended after the label text set in onAwake.
	 TableInfoButtonLabel.text = localizable ("game.game_table", "") + " " + m_owner.m_adapterHelper.gameTable ().ToString ();

	}
	//<summary>
	// Setting up (enable or discount) the table info button
	//</summary>
	public void setInteractableTableInfoButton (bool act)
	{
	 TableInfoButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the profile button
	//</summary>
	public void setInteractableProfileButton (bool act)
	{
	 ProfileButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the options button
	//</summary>
	public void setInteractableOptionsButton (bool act)
	{
	 OptionsButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the Help button
	//</summary>
	public void setInteractableHelpButton (bool act)
	{
	 HelpButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the surrender button
	//</summary>
	public void setInteractableSurrenderButton (bool act)
	{
	 SurrenderButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the draw button
	//</summary>
	public void setInteractableDrawButton (bool act)
	{
	 DrawButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the watch button
	//</summary>
	public void setInteractableWatchButton (bool act)
	{
	 WatchButton.interactable = act;
	}
	//<summary>
	// Setting up (enable or discount) the exit button
	//</summary>
	public void setInteractableExitButton (bool act)
	{
	 ExitButton.interactable = act;
	}
	//
	// <summary>
	//  Events that acts when the close button is pressed
	// </summary>
	public void onCloseTouch ()
	{
	 hideModal ();
	}
	//
	// <summary>
	// Events that act when the table info button is pressed 
	// </summary>
	public void onButtonTableInfoTouch ()
	{
	 // Each button hides the menu first, then hands the action to the owning game or its window.
	 hideModal ();
	 m_owner.m_adapterHelper.window.goToTableInfo ();
	}
	//
	// <summary>
	// Events that acts when the profile button is pressed
	// </summary>
	public void onButtonProfileTouch ()
	{
	 hideModal ();
	 m_owner.m_adapterHelper.window.goToProfile ();
	}
	//
	// <summary>
	// Events that acts when the surrender button is pressed
	// </summary>
	public void onButtonSurrenderTouch ()
	{
	 hideModal ();
	 m_owner.modalVotingSurrender ();
	}
	//
	// <summary>
	//  Events that acts when the draw button is pressed
	// </summary>
	public void onButtonDrawTouch ()
	{
	 hideModal ();
	 m_owner.modalVotingDraw ();
	}
	//
	// <summary>
	//  Events that acts when the watch button is pressed
	// </summary>
	public void onButtonWatchTouch ()
	{
	 hideModal ();
	 m_owner.gameWatcherEnter ();
	}
	//
	// <summary>
	//  Events that acts when the options button is pressed	
	// </summary>
	public void onButtonOptionsTouch ()
	{
	 hideModal ();
	 m_owner.m_adapterHelper.goToBetterTable ();
	}
	//
	// <summary>
	//  Events that acts when the help button is pressed
	// </summary>
	public void onButtonHelpTouch ()
	{
	 hideModal ();
	 m_owner.m_adapterHelper.window.goToInfo ();
	}
	//
	// <summary>
	//  Events that acts when the exit button is pressed
	// </summary>
	public void onButtonExitTouch ()
	{
	 hideModal ();
	 m_owner.exit ();
	}
}
}
