/*
 * Asks for a table password before joining. The table comes from the scene context, and every edit
 * stores the URL-encoded text on it. Pressing join or finishing the edit opens the game scene with
 * that table. zombie switches the screen to a state where the table is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
public class LGSTablePassword : EVRONIASceneBase
{
    [SerializeField]
    protected InputField PasswordInputField;
    [SerializeField]
    protected Text PasswordPlaceHolder;
    [SerializeField]
    protected Button JoinButton;
    [SerializeField]
    protected Text TextLabel;
    [SerializeField]
    protected Image ZombiePicture;
    [SerializeField]
    protected Text ZombieLabel;

	 protected VELDETOTable m_table;


    //================== creation ==================

	protected override void OnLGSceneCreate() {
		base.OnLGSceneCreate();
		setCaption(localizable("enter.titlePassword", "Error"));
		this.PasswordInputField.text = "";
		ZombiePicture.gameObject.SetActive(false);
		ZombieLabel.gameObject.SetActive(false);
		this.TextLabel.text = localizable("tablepassword.enterpassword", "");
		this.PasswordPlaceHolder.text = localizable("tablepassword.enterpassword", "");
		// Null when the context is not an VELDETOTable; the handlers below then dereference it and
		// throw.
		m_table = this.m_context as VELDETOTable;
	}

	public void onEnterTouch() {
	// The password is stored URL-encoded, so the game scene receives the encoded form rather than
	// the raw text.
	m_table.m_password = LGCommon.urlEncode(PasswordInputField.text);
	m_navigator.gotoScene("LGSGame", m_table);
	}

	public void onPasswordEditChange(string pass) {
	// Keeps m_table.m_password current on every keystroke, so a press of join sends whatever was
	// typed last.
	m_table.m_password = LGCommon.urlEncode(pass);
	}

	public void onPasswordEditEnd(string pass) {
	m_table.m_password = LGCommon.urlEncode(pass);
	m_navigator.gotoScene("LGSGame", m_table);
	}

	public void onTopUpTouch() {
	m_navigator.gotoScene("LGSBank");
	}

	public void zombie()
	{
	// Drops the table, hides the input, join button and prompt, and shows only the picture with
	// the removed-table message.
	m_table = null;
	PasswordInputField.gameObject.SetActive(false);
	JoinButton.gameObject.SetActive(false);
	TextLabel.gameObject.SetActive(false);
	ZombiePicture.gameObject.SetActive(true);
	ZombieLabel.gameObject.SetActive(true);
	this.ZombieLabel.text = localizable("tablepassword.textDestroy", "");
	this.PasswordInputField.interactable = false;
	}
}
