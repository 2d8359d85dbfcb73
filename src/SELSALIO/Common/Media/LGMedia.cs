/*
 * Lets the user supply a photo in one of two ways and broadcasts it as a texture on the
 * camera-take event through LGEventManager. In the first, a standalone file browser picks an image
 * file and UnityWebRequestTexture loads it in a coroutine; if loading fails, the camera-close
 * event is sent instead. In the second, a webcam MonoBehaviour shows a live preview, copies a
 * centred square of the current frame (rotated by the camera's rotation angle) into a sprite, and
 * lets the user retake, switch device, accept or close. Sending the take or close event through
 * LGMedia also re-enables sleep through LGApplication. A third component only resolves its Image
 * in Start.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;

namespace SELSALIO.Common.Media
{
    public class LGMedia : LGObject
    {
        /// <summary>
        /// Event path strings used with LGEventManager; the take event carries a Texture2D payload,
        /// and the close event is sent with a null payload and 0.
        /// </summary>
        public const string eventCameraOpen = "/event/user/camera/open";
        public const string eventCameraTake = "/event/user/camera/take";
        public const string eventCameraClose = "/event/user/camera/close";

        public static void takePhoto()
        {
        }
        
        /// <summary>
        /// Opening the panel is asynchronous, so this returns before a file is chosen; the chosen
        /// paths arrive later in WriteResult through the panel's callback.
        /// </summary>
        public static void uploadPhoto(string evnt, int dimension)
        {
            PickImage(1024);
        }

        private static void PickImage(int maxSize) 
        {
            // The filter limits the panel to png, jpg and jpeg files, and the false argument below
            // turns off multiple selection, so only paths[0] matters in WriteResult.
            var extensions = new[] {
                new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg" ),
            };

            SFB.StandaloneFileBrowser.OpenFilePanelAsync("Open File", "", extensions, false, (string[] paths) => { WriteResult(paths); });
        }
        public static void WriteResult(string[] paths)
        {
            // An empty result returns without sending any event, so neither the take nor the close
            // event follows.
            if (paths.Length < 1) return;
            // The file path is turned into a file URI so UnityWebRequestTexture can load it; the
            // coroutine needs a live MonoBehaviour, here EVRONIARoot.current.
            EVRONIARoot.current.StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }

        private static IEnumerator OutputRoutine(string url)
        {
            var www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(url);
            yield return www.SendWebRequest();

            // The texture is read only after a request without an error; a failed request or a null
            // texture sends the close event instead.
            Texture2D texture = string.IsNullOrEmpty(www.error) ? ((UnityEngine.Networking.DownloadHandlerTexture)www.downloadHandler).texture : null;
            if (texture == null)
            {
                Debug.Log("Couldn't load texture from " + url);
                Close();
            }
            else imageUploaded(texture);
        }

        /// <summary>
        /// Sends the loaded texture on the take event, then re-enables sleep; OutputRoutine and the
        /// Sprite overload below both end here or in the same two calls.
        /// </summary>
        public static void imageUploaded(Texture2D capturedSprite)
        {
            LGEventManager.manager().eventSend(LGMedia.eventCameraTake, capturedSprite);
            LGApplication.app().sleepEnable();
        }
        /// <summary>
        /// Forwards the sprite's whole texture, not just its rect; for sprites built by
        /// SaveScreenshot the rect already covers the full square texture.
        /// </summary>
        public static void imageUploaded(Sprite capturedSprite)
        {
            LGEventManager.manager().eventSend(LGMedia.eventCameraTake, capturedSprite.texture);
            LGApplication.app().sleepEnable();
        }

        /// <summary>
        /// Reached from a failed load in OutputRoutine and from the camera's close and accept
        /// buttons, so accept sends the take event and then this close event.
        /// </summary>
        public static void Close()
        {
            LGEventManager.manager().eventSend(eventCameraClose, null, 0);
            LGApplication.app().sleepEnable();
        }
    }
    
    /// <summary>
    /// Webcam capture panel whose buttons call the public on...Press methods; it switches between a
    /// preview mode (take and change-camera buttons) and a review mode (captured image, again and
    /// accept buttons).
    /// </summary>
    public class EVRONIACameraPhone : MonoBehaviour
    {
        /// <summary>
        /// Holds the same path string as LGMedia.eventCameraTake.
        /// </summary>
        public const string cameraTakeEvent = "/event/user/camera/take";
    
        [SerializeField] protected RawImage cameraImage;
        [SerializeField] protected AspectRatioFitter cameraFitter;
        [SerializeField] protected Image capturedImage;
        [SerializeField] protected Button takePhotoButton;
        [SerializeField] protected Button againButton;
        [SerializeField] protected Button closeButton;
        [SerializeField] protected Button acceptButton;
        [SerializeField] protected Button changeCameraButton;
        protected WebCamTexture webcamTexture;
        protected Sprite capturedSprite;
    
        /// <summary>
        /// Index into WebCamTexture.devices for the active camera: -1 when no device exists, 0
        /// after OnEnable, and wrapped back to 0 by ChangeCamera.
        /// </summary>
        protected int currentCameraNumber = -1;

        /// <summary>
        /// Resets the UI to preview mode first, then picks the camera. For example, two devices
        /// show the change button and one hides it; with none, the take button is disabled and the
        /// method returns before any texture is built, so webcamTexture stays as it was (null on
        /// the first enable).
        /// </summary>
        private void OnEnable()
        {            
            onAgainButtonPress();

            var cameraDevices = WebCamTexture.devices;
            if (cameraDevices.Length > 1)
            {
                changeCameraButton.gameObject.SetActive(true);
            } else if (cameraDevices.Length > 0)
            {
                changeCameraButton.gameObject.SetActive(false);
            } else
            {
                currentCameraNumber = -1;
                takePhotoButton.interactable = false;
                changeCameraButton.gameObject.SetActive(false);
                return;
            }

            // Each enable starts again from the first device and builds a new WebCamTexture,
            // whatever device was chosen before.
            currentCameraNumber = 0;
            // Asks for 256x256 at 12 fps; the device may choose another size, so Update sets the
            // aspect ratio again once real frames arrive.
            webcamTexture = new WebCamTexture(cameraDevices[currentCameraNumber].name, 256, 256, 12);
            cameraImage.material.mainTexture = webcamTexture;

            webcamTexture.Play();

            cameraFitter.aspectRatio = webcamTexture.width / (float)webcamTexture.height;
        }
        /// <summary>
        /// Only stops the device; the texture object is replaced by a new one on the next OnEnable.
        /// </summary>
        private void OnDisable()
        {
            if (webcamTexture != null)
            {
                webcamTexture.Stop();
            }
        }
    
        /// <summary>
        /// Also called by OnEnable, so it sets the preview-mode button layout for both the again
        /// button and the panel opening.
        /// </summary>
        public void onAgainButtonPress()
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

        /// <summary>
        /// The texture is stopped before its deviceName changes and played again afterwards. The
        /// index wraps: with 3 devices, index 2 becomes 3, which is not below 3, so it resets to 0.
        /// The aspect ratio is read after one more end of frame.
        /// </summary>
        private IEnumerator ChangeCamera()
        {
            webcamTexture.Stop();
            yield return new WaitForEndOfFrame();

            currentCameraNumber++;
            var cameraDevices = WebCamTexture.devices;
            if (currentCameraNumber >= cameraDevices.Length) currentCameraNumber = 0;

            webcamTexture.deviceName = cameraDevices[currentCameraNumber].name;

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
            LGMedia.Close();
        }
        /// <summary>
        /// Sends the captured sprite's texture, then closes; each of the two LGMedia calls
        /// re-enables sleep.
        /// </summary>
        public void onAcceptButtonPress()
        {
            LGMedia.imageUploaded(capturedSprite);

            onCloseButtonPress();
        }
    
        private IEnumerator SaveScreenshot()
        {
            // Waiting for the end of the frame makes the pixels read below come from the frame
            // being shown.
            var texture = webcamTexture;

            yield return new WaitForEndOfFrame();

            // Crops the largest centred square: for a 640x480 frame, cropSize is 480, cropX is 80
            // and cropY is 0.
            int cropSize = Mathf.Min(texture.width, texture.height);
            int cropX = (texture.width - cropSize) / 2;
            int cropY = (texture.height - cropSize) / 2;

            Texture2D tmp = new Texture2D(cropSize, cropSize, TextureFormat.RGB24, false);

            // Negating and wrapping turns the reported angle into the rotation to apply: a
            // reported 90 gives -90, then 270; a reported 270 gives 90. A value of exactly 360 is
            // kept and falls through to the unrotated copy, like 0.
            int angle = -webcamTexture.videoRotationAngle;
        
            while (angle < 0)
            {
                angle += 360;
            }
            while (angle > 360)
            {
                angle -= 360;
            }

            // Row i is reversed and written to row cropSize-1-i, which flips both axes, a
            // 180-degree turn.
            if (angle == 180)
            {
                for (int i = 0; i < cropSize; i++)
                {
                    var tmpArr = texture.GetPixels(cropX, cropY + i, cropSize, 1);
                    System.Array.Reverse(tmpArr);
                    tmp.SetPixels(0, cropSize - 1 - i, cropSize, 1, tmpArr);
                }

            } else if (angle == 270)
            {
                // For 270, column i, read bottom to top, becomes row cropSize-1-i, read left to
                // right, so column 0 ends up as the top row.
                for (int i = 0; i < cropSize; i++)
                {
                    var tmpArr = texture.GetPixels(cropX + i, cropY, 1, cropSize);
                    tmp.SetPixels(0, cropSize - 1 - i, cropSize, 1, tmpArr);
                }
            } else if (angle == 90)
            {
                // For 90, row i, read left to right, becomes column cropSize-1-i, read bottom to
                // top, so row 0 ends up as the rightmost column.
                for (int i = 0; i < cropSize; i++)
                {
                    var tmpArr = texture.GetPixels(cropX, cropY + i, cropSize, 1);
                    tmp.SetPixels(cropSize - 1 - i, 0, 1, cropSize, tmpArr);
                }
            } else
            {
                // Any other angle, 0 or 360 included, copies the square unchanged.
                tmp.SetPixels(0, 0, cropSize, cropSize, texture.GetPixels(cropX, cropY, cropSize, cropSize));
            }

            // Apply commits the SetPixels changes to the texture so the sprite shows them.
            tmp.Apply();
        
            int capturedImageSize = tmp.height;
        
            // tmp is square, so (width - height) / 2 is 0 and the rect is the whole texture; the
            // pivot (0,0) is the bottom-left corner.
            capturedSprite = Sprite.Create(tmp, new Rect((tmp.width - tmp.height) / 2, 0, capturedImageSize, capturedImageSize), new Vector2(0, 0));
            capturedImage.overrideSprite = capturedSprite;
        
            // Switches to review mode; the change-camera button stays hidden until
            // onAgainButtonPress brings preview mode back.
            capturedImage.gameObject.SetActive(true);
            takePhotoButton.gameObject.SetActive(false);
            againButton.gameObject.SetActive(true);
            acceptButton.gameObject.SetActive(true);
            changeCameraButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Every frame the preview is rotated by the negated camera angle so it appears upright; on a
        /// frame with new camera data the aspect ratio is refit to the texture size.
        /// </summary>
        private void Update()
        {
            if (webcamTexture != null)
            {
                // Rotate the image to compensate for device's rotation and camera's rotation
                int angle = -webcamTexture.videoRotationAngle;
        
                while (angle < 0)
                {
                    angle += 360;
                }
                while (angle > 360)
                {
                    angle -= 360;
                }

                // The rotation is about Z only, by the same wrapped angle that SaveScreenshot uses
                // for the captured pixels.
                Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, angle);

                cameraImage.transform.rotation = rotation;
                if (webcamTexture.didUpdateThisFrame)
                {
                    cameraFitter.aspectRatio = webcamTexture.width / (float)webcamTexture.height;
                }
            }
        }
    }

    /// <summary>
    /// Holds two movie materials and a target Image; of its members, only Start changes any state.
    /// </summary>
    public class LGVideo : MonoBehaviour
    {
        public Material m_standaloneMovieMaterial;
        public Material m_mobileMovieMaterial;
        public Image m_movieView;

        /// <summary>
        /// An unassigned m_movieView is filled from the Image component on the same GameObject.
        /// </summary>
        private void Start()
        {
            if (m_movieView == null)
            {
                m_movieView = this.GetComponent<Image>();
            }
        }

        public void Play()
        {
        }
        public void Pause()
        {
        }
        public void Stop()
        {
        }

        public bool isPlaying()
        {                    
            return false;
        }

        public double playPosition()
        {
            return 0;
        }
        public double duration()
        {
            return 0;
        }

        public void playPositionSet(double f)
        { 
        }
    }
}
