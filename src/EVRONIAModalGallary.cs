/*
 * Lets the user pick a photo from the Android gallery and passes it on as a square sprite.
 * OnEnable asks a native Java binder class to open the gallery for the current Unity activity.
 * OnPhotoPick takes the chosen file path and loads it as a texture. A successful load is cropped
 * and sent under EVRONIAModalCamera.cameraTakeEvent, and the dialog is then hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;

public class EVRONIAModalGallary: EVRONIAModal
{
    [SerializeField] protected Button closeButton;
    
    protected Sprite capturedSprite;

    private void OnEnable()
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject receiverObject = new AndroidJavaObject("com.company.gallery.UnityBinder");
        receiverObject.CallStatic("OpenGallery", obj_Activity) ;
    }
    public void OnPhotoPick(string path)
    {
        StartCoroutine(LoadImage(path));
    }

    private IEnumerator LoadImage(string url)
    {
        var www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture("file://" + url);
        yield return www.SendWebRequest();
        // A load error, or an image narrower than 16 pixels, ends the coroutine with no sprite and
        // no event, and the dialog stays open.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        Texture2D thumb = ((UnityEngine.Networking.DownloadHandlerTexture)www.downloadHandler).texture;
        if (thumb.width < 16)
        {
            yield break;
        }
        // Square crop of side equal to the shorter edge, centred along the longer one. Example: 1200x800
        // gives x 200 and side 800.
        int newSize = Mathf.Min(thumb.width, thumb.height);
        capturedSprite = Sprite.Create(
            thumb,
            new Rect((thumb.width - newSize) / 2, (thumb.height - newSize) / 2, newSize, newSize),
            Vector2.zero);
        onAcceptButtonPress();
    }
    public void onCloseButtonPress()
    {
        // Hides by the EVRONIAModalCamera type, not by this dialog's own type.
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalCamera), true);
    }
    
    public void onAcceptButtonPress()
    {
        // Uses the camera dialog's event key, so a single listener on that key receives gallery
        // picks too.
        eventSend(EVRONIAModalCamera.cameraTakeEvent, capturedSprite);
        onCloseButtonPress();
    }
}
