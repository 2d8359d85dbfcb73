/*
 * Shows a live camera preview and lets the user capture a centred square photo, turned upright
 * using the camera's reported rotation angle. OnEnable opens the first device, ChangeCamera cycles
 * through the devices, and Update keeps the preview rotated and its aspect ratio current.
 * SaveScreenshot copies the square into a new texture, shows it as a sprite and switches the
 * buttons from capture to retry and accept. Accept hands the sprite to LGMedia and hides the
 * dialog. cameraTakeEvent is the event key the gallery dialog uses to send its picked image.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common.Media;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;
using System.Collections;
using SELSALIO.Common.File;

public class EVRONIAModalCamera: EVRONIAModal
{
    /// <summary>
    /// -1 when no device is open; otherwise the index into WebCamTexture.devices of the running
    /// camera.
    /// </summary>
    protected int                   currentCameraNumber = -1;
    [SerializeField] protected RawImage cameraImage;
    [SerializeField] protected AspectRatioFitter cameraFitter;
    [SerializeField] protected Image capturedImage;
    [SerializeField] protected Button takePhotoButton;
    [SerializeField] protected Button againButton;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Button acceptButton;
    [SerializeField] protected Button changeCameraButton;
    public const string             cameraTakeEvent = "/event/user/camera/take";
    protected WebCamTexture         webcamTexture = null;
    
    protected Sprite                capturedSprite = null;

    private void  OnEnable()
    {
        ButtonAgain();
        WebCamDevice[] devices = WebCamTexture.devices;
        // The switch button appears only when there are two or more devices; with none, capture is
        // disabled and no texture is created.
        if (devices.Length > 1)
        {
            changeCameraButton.gameObject.SetActive(true);
        }
        else if (devices.Length > 0)
        {
            changeCameraButton.gameObject.SetActive(false);
        }
        else
        {
            currentCameraNumber = -1;
            takePhotoButton.interactable = false;
            changeCameraButton.gameObject.SetActive(false);
            return;
        }
        currentCameraNumber = 0;
        // Requests 256 by 256 at 12 frames per second; the device may deliver another size, which
        // is why the aspect ratio is read back from the texture.
        webcamTexture = new WebCamTexture(devices[currentCameraNumber].name, 256, 256, 12);
        cameraImage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
        cameraFitter.aspectRatio = webcamTexture.width / (float)webcamTexture.height;
    }
    private void  OnDisable()
    {
        // Stops the camera but keeps the texture; the next OnEnable with a device present creates
        // a new one.
        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }
    }
    public void ButtonAgain()
    {
        capturedImage.gameObject.SetActive(false);
        takePhotoButton.gameObject.SetActive(true);
        againButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(false);
        if (WebCamTexture.devices.Length > 1)
        {
            changeCameraButton.gameObject.SetActive(true);
        }
        else
        {
            changeCameraButton.gameObject.SetActive(false);
        }
    }
    public void onChangeCameraPress()
    {
        StartCoroutine(ChangeCamera());
    }
    private IEnumerator ChangeCamera()
    {
        // Assumes webcamTexture exists; the switch button is shown only when more than one device
        // is present.
        webcamTexture.Stop();
        yield return new WaitForEndOfFrame();
        // The index wraps to 0 past the last device: with two devices, index 1 becomes 2 and then
        // 0.
        currentCameraNumber++;
        WebCamDevice[] devices = WebCamTexture.devices;
        if (currentCameraNumber >= devices.Length)
        {
            currentCameraNumber = 0;  
            
        }
        webcamTexture.deviceName = devices[currentCameraNumber].name;
        webcamTexture.Play();
        yield return new WaitForEndOfFrame();
        cameraFitter.aspectRatio = webcamTexture.width / (float)webcamTexture.height;
    }
    public void onTakePhotoPress()
    {
        StartCoroutine(SaveScreenshot());
    }
    public void onCloseButtonPress()
    {
        // Calls LGMedia.Close, whereas accept calls LGMedia.imageUploaded; both then hide this
        // dialog.
        LGMedia.Close();
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalCamera), true);
    }
    
    public void onAcceptButtonPress()
    {
        LGMedia.imageUploaded(capturedSprite);
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalCamera), true);
    }
    
    private IEnumerator SaveScreenshot()
    {
        yield return new WaitForEndOfFrame();
        // Centred square crop: a 640x480 frame gives size 480, dx 80 and dy 0.
        int size = Mathf.Min(webcamTexture.width, webcamTexture.height);
        int dx = (webcamTexture.width - size) / 2;
        int dy = (webcamTexture.height - size) / 2;

        Texture2D thumb = new Texture2D(size, size, TextureFormat.RGB24, false);
        // The negated angle is brought into 0..360. A reported 90 becomes -90 and then 270. An
        // angle of 0 or 360 takes the plain copy branch.
        int rotate = -webcamTexture.videoRotationAngle;
        while (rotate < 0) rotate += 360;
        while (rotate > 360) rotate -= 360;
        // For 180 rows are copied flipped top to bottom and reversed; angles 90 and 270 move each
        // row or column into a single column or row instead.
        if (rotate == 180)
        {
            for (int y = 0; y < size; y++)
            {
                Color[] content = webcamTexture.GetPixels(dx, dy + y, size, 1);
                System.Array.Reverse(content);
                thumb.SetPixels(0, size - 1 - y, size, 1, content);
            }
        }
        else if (rotate == 270)
        {
            for (int x = 0; x < size; x++)
            {
                Color[] content = webcamTexture.GetPixels(dx + x, dy, 1, size);
                // Source column x becomes row size-1-x of the thumb.
                thumb.SetPixels(0, size - 1 - x, size, 1, content);
            }
        }
        else if (rotate == 90)
        {
            for (int y = 0; y < size; y++)
            {
                Color[] content = webcamTexture.GetPixels(dx, dy + y, size, 1);
                // Source row y becomes column size-1-y of the thumb.
                thumb.SetPixels(size - 1 - y, 0, 1, size, content);
            }
        }
        else
        {
            Color[] content = webcamTexture.GetPixels(dx, dy, size, size);
            thumb.SetPixels(content);
        }
        thumb.Apply();
        
        // thumb is square, so the rect starts at x 0 and covers the whole texture; the pivot is
        // the bottom-left corner.
        int newSize = thumb.height;
        capturedSprite = Sprite.Create(
            thumb,
            new Rect((thumb.width - thumb.height) / 2, 0, newSize, newSize),
            Vector2.zero);
        capturedImage.overrideSprite = capturedSprite;
        capturedImage.gameObject.SetActive(true);

        // Switches to the review state, which ButtonAgain reverses.
        takePhotoButton.gameObject.SetActive(false);
        againButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        changeCameraButton.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (webcamTexture != null)
        {
            // Rotates the preview by the same normalized angle the capture uses, and refreshes the
            // aspect ratio only on frames that brought new camera data.
            int rotate = -webcamTexture.videoRotationAngle;
            while (rotate < 0) rotate += 360;
            while (rotate > 360) rotate -= 360;
            Quaternion rotation = Quaternion.Euler(0, 0, rotate);
            cameraImage.rectTransform.rotation = rotation;
            if (webcamTexture.didUpdateThisFrame)
            {
                cameraFitter.aspectRatio = webcamTexture.width / (float)webcamTexture.height;
            }
        }
    }
}
