/// <summary>
/// A scene that sets its localized caption and three labels when created. Its press handlers pass
/// an orientation choice to the root's onRotateTouch: 1 for pad, 2 for phone landscape and 3 for
/// phone portrait.
/// </summary>
public class LGSRotate : SELSALIO.Modules.Navigator.EVRONIASceneBase
{
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		this.setCaption(this.localizable("enter.titleRotate", "Remind password"));
		this.m_select.text = this.localizable("enter.rotateSelect", "Information");
		this.m_selectPhone.text = this.localizable("enter.rotatePhone", "Information");
		this.m_selectPad.text = this.localizable("enter.rotatePad", "Information");
	}

	/// <summary>
	/// Public so that a button can call it; the root receives the number only, with no other state
	/// from this scene.
	/// </summary>
	public void onRotatePadPress()
	{
		SELSALIO.Common.EVRONIARoot.current.onRotateTouch(1);
	}

	public void onRotatePhoneLandPress()
	{
		SELSALIO.Common.EVRONIARoot.current.onRotateTouch(2);
	}

	public void onRotatePhonePortPress()
	{
		SELSALIO.Common.EVRONIARoot.current.onRotateTouch(3);
	}

	public UnityEngine.UI.Text m_select;

	public UnityEngine.UI.Text m_selectPhone;

	public UnityEngine.UI.Text m_selectPad;

	public UnityEngine.UI.Button m_buttonPad;

	public UnityEngine.UI.Button m_buttonPC;

	public UnityEngine.UI.Button m_buttonPhoneLand;

	public UnityEngine.UI.Button m_buttonPhonePort;
}
