/// <summary>
/// A scene that fills its caption, header and body text from localization keys; the header and body
/// fall back to empty strings.
/// </summary>
public class LGSRules : SELSALIO.Modules.Navigator.EVRONIASceneBase
{
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		this.setCaption(this.localizable("help.titleRules", "Rules"));
		this.HeaderLabel.text = this.localizable("help.titleRules", "");
		this.WebViewLabel.text = this.localizable("help.textRules", "");
	}

	public UnityEngine.UI.Text HeaderLabel;

	public UnityEngine.UI.Text WebViewLabel;
}
