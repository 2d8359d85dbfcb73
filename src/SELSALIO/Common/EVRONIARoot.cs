/*
 * Boots and drives the application from a single Unity component. When no instance is running,
 * each Update calls start(), which does these steps in order: it classifies the device as phone or
 * pad and the screen as long, wide or ordinary, locks the orientation, sets up the CanvasScaler
 * from LGConfig, picks a scale factor, then creates, starts, wakes and opens LGApplication.app()
 * and gives it a sound player. Later Updates pass control to the application and handle Escape and
 * a four-key log-upload chord. rotate() repeats the layout steps for a new orientation and
 * restarts the application, and stop() tears it down. The static m_current holds the running
 * instance and controls whether start and stop run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sound;
using SELSALIO.Config;
using System;

namespace SELSALIO.Common {
  /// <summary>
  /// The attribute makes sure a CanvasScaler is present, because start() reads it with GetComponent
  /// and never checks for null.
  /// </summary>
  [RequireComponent(typeof(CanvasScaler))]
  public class EVRONIARoot : MonoBehaviour {
    /// <summary>
    /// These three are set by start() and rotate(), reset to Unknown by stop(), and read through
    /// the is*() accessors further down.
    /// </summary>
    protected LGTType m_type;
    protected LGTScreen m_screen;
    protected LGTOrientation m_orientation;

    /// <summary>
    /// Neither start() nor rotate() ever assigns LGTTypePc, and in the editor start() leaves the
    /// type as LGTTypeUnknown.
    /// </summary>
    public enum LGTType {
      LGTTypeUnknown = 0,
      LGTTypePhone,
      LGTTypePad,
      LGTTypePc,
    }

    /// <summary>
    /// LGTScreenLong means height/width &gt; 1.5 and LGTScreenWide means width/height &gt; 1.5. For
    /// example, 1080x2340 is Long (about 2.17), while 1024x768 stays Ordinary (about 1.33).
    /// </summary>
    public enum LGTScreen {
      LGTScreenUnknown = 0,
      LGTScreenOrdinary,
      LGTScreenWide,
      LGTScreenLong,
    }

    /// <summary>
    /// start() always replaces Universal with Landscape or Portrait, and a square screen counts as
    /// Landscape.
    /// </summary>
    public enum LGTOrientation {
      LGTOrientationUnknown = 0,
      LGTOrientationUniversal,
      LGTOrientationLandscape,
      LGTOrientationPortrait,
    }

    public enum LGTLanguage {
      LGTLanguageUnknown = 0,
      LGTLanguageRu,
      LGTLanguageEn,
      LGTLanguageEs,
    }

    /// <summary>
    /// Key passed to every LGConfig lookup, to LGApplication.appCreate and to the sound player's
    /// create().
    /// </summary>
    public string m_targetName        = "";
    /// <summary>
    /// stop() uses this to reset m_scale.
    /// </summary>
    public const float LGTScaleUnknown   = 1.0f;
    public const float LGTWidthUnknown   = 0f;
    public const float LGTHeightUnknown  = 0f;

    protected CanvasScaler m_scaler;
    /// <summary>
    /// Copied from the scaler's reference resolution after each layout pass, and used by
    /// onDetectSafeArea to turn pixel insets into reference units.
    /// </summary>
    protected float        m_widthReferenceDefault;
    protected float        m_heightReferenceDefault;
    [SerializeField]
    protected float        m_scale = 1;
    /// <summary>
    /// Drag threshold in unscaled pixels. Scaling multiplies it by m_scale, and rotate() first
    /// divides the live value back down so factors don't stack. For example, 10 at scale 2 gives
    /// 20, and rotating to scale 3 goes 20/2=10, then 30.
    /// </summary>
    protected int          startPixelDragThreshold = 10;
    public    bool         m_rotation = false;
    /// <summary>
    /// 0 lets rotate() choose the next orientation itself, and 1, 2 and 3 force fixed
    /// type/orientation pairs. Any other value leaves both unchanged.
    /// </summary>
    protected int          m_rotationLayout = 0;
    public    bool         m_disableThemes = false;
    public    bool         m_testCutout = false;

    [SerializeField]
    protected GameObject Sounds;
    protected ISounds m_sounds;
    public RectTransform NavigatorPlace;
    public RectTransform ModalPlace;
    public RectTransform MainWindow;
    public GameObject BlockInterface;
    public GameObject Cutouts;
    public RawImage m_photo;
    public float verticalCutout;
    public float horizontalCutout;
    public Canvas CameraRenderer;
    protected Vector3 cameralastposition;

    public CanvasScaler scaler() { return m_scaler; }
    public float widthReferenceDefault() { return m_widthReferenceDefault; }
    public float heightReferenceDefault() { return m_heightReferenceDefault; }

    [SerializeField]
    protected Text DebugTextField;

    public Camera m_camera;
    public bool m_randomSkin = false;

    /*! \brief Нужно для компиляции под Web. 
     * Для того, чтобы загрузить приложение нужно нажать кнопку
     */
    public static bool m_touchToStart = false;

    /// <summary>
    /// Set only after start() passes its screen-size check and cleared by stop(). Update
    /// auto-starts while it is null, and the static cutout helpers read it through current.
    /// </summary>
    private static EVRONIARoot m_current;
    static public EVRONIARoot current {
      get { return m_current; }
    }

    /*! \brief Запуск игрового приложения
     */

    private void start() {
      // start() is private and lowercase, so Unity does not call it; Update and onCreateTouch call
      // it instead. It writes to DebugTextField first, so that field must be assigned.
      WriteDebug("!!!!!!!!!!!!!!!");
      // A second call while an instance is registered does nothing, so the layout and the
      // application are not set up twice.
      if(m_current != null) {
        return; 
      }

      LGCommon.log("EVRONIARoot", "starting...");

      // It gives up only when both dimensions are below 1. m_current stays null, so the next
      // Update tries again.
      if(Screen.width < 1 && Screen.height < 1) {
        LGCommon.log("EVRONIARoot", "start failed - bad conditions to launch");
        return;
      }

      m_current = this;


      m_scaler = GetComponent<CanvasScaler>();
      m_screen      = LGTScreen.LGTScreenOrdinary;
      m_orientation = LGTOrientation.LGTOrientationUniversal;
      m_type        = LGTType.LGTTypeUnknown;

      Input.multiTouchEnabled = false;

      if(Camera.current != null && Camera.current.enabled == false) {
        Camera.current.enabled = true;
      }

      // EventSystem.current must already exist, because its threshold is read here before any
      // scaling.
      startPixelDragThreshold = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;

      int width  = Screen.width;
      int height = Screen.height;

      // The 320x480 minimums survive only for a Wide screen of known type. Every other branch
      // below replaces them.
      int[] scales  = new int[] { 1, 2, 3, 4, 6, 8 };
      int xsmin = 320;
      int ysmin = 480;

      // Diagonal in inches = pixel diagonal / dpi. For example, 2048x1536 at 264 dpi gives
      // 2560/264 ≈ 9.7, so it is a pad, while 1080x1920 at 440 dpi gives about 5.0, a phone. A
      // non-mobile player counts as a pad, and the editor keeps Unknown.
      if(Application.isMobilePlatform) {
        if(Screen.dpi > 0.0f) {
          if(Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi >= 6.9) {
            m_type = LGTType.LGTTypePad;
          } else {
            m_type = LGTType.LGTTypePhone;
          }
        } else {
          m_type = LGTType.LGTTypePhone;
        }
      } else if(! Application.isEditor) { 
        m_type = LGTType.LGTTypePad;
	  }

      if((float)height / width > 1.5f) {
        m_screen  = LGTScreen.LGTScreenLong;
      } else if((float)width / height > 1.5f) {
        m_screen  = LGTScreen.LGTScreenWide;
      }

      // h/w <= w/h holds exactly when height <= width.
      if((float)height / width <= (float)width / height) {
        m_orientation = LGTOrientation.LGTOrientationLandscape;
      } else {
        m_orientation = LGTOrientation.LGTOrientationPortrait;
      }


      // Autorotation is limited to the two rotations of the detected orientation.
      Screen.autorotateToLandscapeLeft     = (m_orientation == LGTOrientation.LGTOrientationLandscape);
      Screen.autorotateToLandscapeRight    = (m_orientation == LGTOrientation.LGTOrientationLandscape);
      Screen.autorotateToPortrait          = (m_orientation == LGTOrientation.LGTOrientationPortrait);
      Screen.autorotateToPortraitUpsideDown= (m_orientation == LGTOrientation.LGTOrientationPortrait);



    // LGConfig returns a Vector3 per target: x and y become the reference resolution and z becomes
    // matchWidthOrHeight. The pixel minimums are 1024x576 in landscape and 576x1024 in portrait.
    if(m_type == LGTType.LGTTypePad) {
        if(m_orientation == LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.padLandByTarget(m_targetName).x, LGConfig.padLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.padLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.padPortByTarget(m_targetName).x, LGConfig.padPortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.padPortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      } else if(m_type == LGTType.LGTTypePhone) {
        if(m_orientation == LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.phoneLandByTarget(m_targetName).x, LGConfig.phoneLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.phoneLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.phonePortByTarget(m_targetName).x, LGConfig.phonePortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.phonePortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      }
      else if(m_type == LGTType.LGTTypePc) {
        if(m_orientation == LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.pcLandByTarget(m_targetName).x, LGConfig.pcLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.pcLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.pcPortByTarget(m_targetName).x, LGConfig.pcPortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.pcPortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      }
      else {
          // Unknown type (the editor) always uses portrait minimums, whatever the orientation.
          ysmin = 1024;
          xsmin = 576;
      }




      int scale = 1;

      // The loop keeps the largest factor at which both width/factor and height/factor still meet
      // the minimums, and stops at the first one that fails. For example, 2560x1440 with 1024x576
      // passes at 2 (1280x720) and fails at 3 (853x480), so scale = 2. A screen below the minimums
      // keeps 1.
      for (int i = 0; i < scales.Length; i++) {
        int power = scales[i];

        int xs = width  / power;
        int ys = height / power;

        if(xs < xsmin || ys < ysmin) {
          break;
        }

        scale = power;
      }

      m_scale = scale;

      if(scale < 2 && scale > 1) {
        float ds = Mathf.Max(xsmin / (float)width, ysmin / (float)height);
        m_scale  = 1/ds;
      }
      

      scaler().scaleFactor = m_scale;

      // Touch drag distance grows with the UI scale, for example 10 becomes 20 at scale 2.
      UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Mathf.CeilToInt(startPixelDragThreshold * m_scale);

      m_widthReferenceDefault  = scaler().referenceResolution.x;
      m_heightReferenceDefault = scaler().referenceResolution.y;

      LGCommon.log("EVRONIARoot", "start ok");

      // The application is created, started with 1, woken and opened in that order. Any failure
      // returns with m_current already set, and the sound player is then not assigned.
      if(LGApplication.appCreate(m_targetName) == null) {
        return;
      }

      if(LGApplication.app().create() == false) {
        return;
      }

      if(LGApplication.app().start(1) == false) {
        return; 
      }

      LGApplication.app().wake();
      LGApplication.app().open();

     

      // The sound player is created with the same target name and then handed to the application.
      if(Sounds != null) {
        m_sounds = Sounds.GetComponent<EVRONIASoundPlayer>();
        (m_sounds as EVRONIAObject).create(m_targetName);
      } else {
        m_sounds = new LGAbstractSoundPlayer();
      }
      LGApplication.app().setSounds(m_sounds);
    }

    /// <summary>
    /// Destroys the application and resets the detected layout and drag threshold. Clearing
    /// m_current means Update runs start() again on the next frame unless m_touchToStart is true.
    /// </summary>
    private void stop() {
      if(m_current == null) {
        return;
      }
 
      if(LGApplication.app() == null) { 
        return; 
      }

      LGCommon.log("EVRONIARoot", "stoping...");
        
      LGApplication.appDestroy();

      m_type           = LGTType.LGTTypeUnknown;
      m_screen         = LGTScreen.LGTScreenUnknown;
      m_orientation    = LGTOrientation.LGTOrientationUnknown;
      m_scale          = LGTScaleUnknown;
      cameralastposition = Vector3.zero;

      startPixelDragThreshold = 10;

      m_scaler                 = null;

      // Reverses start(), which enables Camera.current if it was disabled.
      if(Camera.current != null && Camera.current.enabled == true) {
        Camera.current.enabled = false;
      }

      m_current = null;

      LGCommon.log("EVRONIARoot", "stoped ok");
    }

    /// <summary>
    /// A coroutine started by onRotateTouch. It picks the next type and orientation, applies
    /// Screen.orientation, waits for the end of the frame, then reruns start()'s layout and scale
    /// steps on the new Screen size and restarts the application.
    /// </summary>
    private IEnumerator rotate() {
      LGCommon.log("EVRONIARoot", "rotate...");
      // Turns the live, already scaled threshold back into base pixels before it is scaled again
      // below.
      startPixelDragThreshold = Mathf.FloorToInt(UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold / m_scale);

      // In layout 0, portrait turns landscape and keeps its type, and a landscape pad becomes a
      // portrait phone. Other landscape cases detect the device again, and in the editor a
      // landscape non-pad stays as it is.
      if(m_rotationLayout == 0) {
        if(m_orientation == LGTOrientation.LGTOrientationPortrait) {
          m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationLandscape;
        } else if(m_type == LGTType.LGTTypePad) {
          m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationPortrait;
          m_type        = EVRONIARoot.LGTType.LGTTypePhone;
        } else if(Application.isMobilePlatform) {
          if(Screen.dpi > 0.0f) {
            if(Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi >= 6.9) {
              m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationLandscape;
              m_type        = EVRONIARoot.LGTType.LGTTypePad;
            } else {
              m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationPortrait;
              m_type        = EVRONIARoot.LGTType.LGTTypePhone;
            }
          } else {
            m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationPortrait;
            m_type        = EVRONIARoot.LGTType.LGTTypePhone;
          }
        } else if(! Application.isEditor) {
          m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationLandscape;
          m_type        = EVRONIARoot.LGTType.LGTTypePad;
		    }
      } else if(m_rotationLayout == 1) {
        m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationLandscape;
        m_type        = EVRONIARoot.LGTType.LGTTypePad;
      } else if(m_rotationLayout == 2) {
        m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationLandscape;
        m_type        = EVRONIARoot.LGTType.LGTTypePhone;
      } else if(m_rotationLayout == 3) {
        m_orientation = EVRONIARoot.LGTOrientation.LGTOrientationPortrait;
        m_type        = EVRONIARoot.LGTType.LGTTypePhone;
      }

      // Only LandscapeLeft and Portrait are requested. The end-of-frame wait lets Screen.width and
      // height be read after the change is asked for.
      Screen.orientation = (m_orientation == EVRONIARoot.LGTOrientation.LGTOrientationLandscape) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
      yield return new WaitForEndOfFrame();

      int width  = Screen.width;
      int height = Screen.height;

      int[] scales  = new int[] { 1, 2, 3, 4, 6, 8 };
      int xsmin = 320;
      int ysmin = 480;

      if((float)height / width > 1.5f) {
        m_screen  = LGTScreen.LGTScreenLong;
      } else if((float)width / height > 1.5f) {
        m_screen  = LGTScreen.LGTScreenWide;
      }

      if(m_type == LGTType.LGTTypePad) {
        if(m_orientation == EVRONIARoot.LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.padLandByTarget(m_targetName).x, LGConfig.padLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.padLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.padPortByTarget(m_targetName).x, LGConfig.padPortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.padPortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      } else if(m_type == LGTType.LGTTypePhone) {
        if(m_orientation == LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.phoneLandByTarget(m_targetName).x, LGConfig.phoneLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.phoneLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.phonePortByTarget(m_targetName).x, LGConfig.phonePortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.phonePortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      }
      else if(m_type == LGTType.LGTTypePc) {
        if(m_orientation == LGTOrientation.LGTOrientationLandscape) {
          scaler().referenceResolution = new Vector2(LGConfig.pcLandByTarget(m_targetName).x, LGConfig.pcLandByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.pcLandByTarget(m_targetName).z;
        } else {
          scaler().referenceResolution = new Vector2(LGConfig.pcPortByTarget(m_targetName).x, LGConfig.pcPortByTarget(m_targetName).y);
          scaler().matchWidthOrHeight  = LGConfig.pcPortByTarget(m_targetName).z;
        }

        if(m_screen == LGTScreen.LGTScreenLong) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        } else if(m_screen == LGTScreen.LGTScreenOrdinary) {
          xsmin = isLandscape() ? 1024 : 576;
          ysmin = isLandscape() ? 576 : 1024;
        }
      }
      else {
          ysmin = 1024;
          xsmin = 576;
      }
      
      int scale = 1;

      for (int i = 0; i < scales.Length; i++) {
        int power = scales[i];

        int xs = width  / power;
        int ys = height / power;

        if(xs < xsmin || ys < ysmin) {
          break;
        }

        scale = power;
      }

      m_scale = scale;

      if(scale < 2 && scale > 1) {
        float ds = Mathf.Max(xsmin / (float)width, ysmin / (float)height);
        m_scale  = 1/ds;
      }

      scaler().scaleFactor = m_scale;

      UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Mathf.CeilToInt(startPixelDragThreshold * m_scale);

      m_widthReferenceDefault  = scaler().referenceResolution.x;
      m_heightReferenceDefault = scaler().referenceResolution.y;

      LGCommon.log("EVRONIARoot", "rotate ok");
      Debug.Log("m_type="+m_type.ToString());
      // Stops and starts the application again so it rebuilds under the new type, orientation and
      // scale.
      LGApplication.app().stop();
      LGApplication.app().start(1);
    }

    /// <summary>
    /// targetFrameRate -1 requests the platform's default frame rate.
    /// </summary>
    void Awake() {
      Application.runInBackground = true;
      Application.targetFrameRate = -1;
    }

    void Update() {
      // Until a start succeeds this branch runs every frame, and it skips the rest of that frame.
      if( EVRONIARoot.m_touchToStart == false && m_current == null ) {
          LGCommon.log( "EVRONIARoot", "root try to start" );
          start();
          LGCommon.log( "EVRONIARoot", "root started" );

          return;
      }

      // The application only updates when it exists, is active and is created.
      if(LGApplication.app() == null) {
        return;
      }

      if(LGApplication.app().isActive() == false) {
        return;
      }

      if(LGApplication.app().isCreate() == false) {
        return;
      }

      LGApplication.app().update();

      InputField ifield = null;
      if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null) {
        ifield = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
      }

      // Escape first leaves a focused InputField. Only when no field has focus does it send the
      // "escape" event.
      if(Input.GetKeyDown(KeyCode.Escape)) {
        if(ifield != null && ifield.isFocused == true) {
          ifield.DeactivateInputField();
        } else {
          LGEventManager.manager().eventSend(this, "escape", null, 0);
        }
      }

      // The upload fires on the frame when the last of the four keys goes down while the other
      // three are still held.
      if ( Input.GetKeyDown( KeyCode.Delete ) || Input.GetKeyDown( KeyCode.LeftShift ) || Input.GetKeyDown( KeyCode.Home ) || Input.GetKeyDown( KeyCode.PageDown ) ) {
        if(Input.GetKey(KeyCode.Delete) && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Home) && Input.GetKey(KeyCode.PageDown)) {
          Debug.LogWarning("system_log");
          LGApplication.app().tracker().sendLogToSupport("all", onSentLog);
        }
      }
    }

    /// <summary>
    /// Callback for sendLogToSupport: it shows a yes/no modal whose last label reports success or
    /// fail.
    /// </summary>
    protected void onSentLog(LGEvent e) {
      if(e.isOk() == true) {
        (LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo), null, true) as EVRONIAModalYesNo).setLabes("Log sent to suport", "ok", "ok", "success");
      } else {
        (LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo), null, true) as EVRONIAModalYesNo).setLabes("Log sent to suport", "ok", "ok", "fail");
      }
    }

    /// <summary>
    /// Sends the application to sleep when the app is paused and wakes it when resumed; nothing
    /// happens before it exists.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
      if(LGApplication.app() == null) {
        return;
      }

      if(pauseStatus == true) {
        LGApplication.app().sleep();
      } else {
        LGApplication.app().wake();
      }
    }

    /// <summary>
    /// Appends a line to the on-screen debug text. Once the text passes 2000 characters it keeps
    /// only the last 1000, so 2005 characters shrink to 1000.
    /// </summary>
    public void WriteDebug(string logm) {
      string Text = DebugTextField.text;
      Text += logm+"\n";
      if (Text.Length > 2000)
        Text = Text.Substring(Text.Length - 1000);
      DebugTextField.text = Text;
    }


    /// <summary>
    /// Draws the shared log over almost the whole screen while LGCommon.m_logScreen is set.
    /// </summary>
    void OnGUI() {
      if(LGCommon.m_logScreen == true) {
        GUI.Label(new Rect(10, 10, Screen.width - 20, Screen.height - 20), LGCommon.m_log);
      }
    }

    public LGTType type() {
      return m_type; 
    }

    public bool isPhone() {
      return m_type == LGTType.LGTTypePhone;
    }

    public bool isPad() {
      return m_type == LGTType.LGTTypePad;
    }

    public bool isPc() {
      return m_type == LGTType.LGTTypePc;
    }

    public LGTScreen screen() {
      return m_screen; 
    }

    public bool isOrdinary() {
      return m_screen == LGTScreen.LGTScreenOrdinary;
    }

    public bool isLong() {
      return m_screen == LGTScreen.LGTScreenLong;
    }

    public bool isWide() {
      return m_screen == LGTScreen.LGTScreenWide;
    }

    public LGTOrientation orientation() {
      return m_orientation; 
    }

    public bool isUniversal() {
      return m_orientation == LGTOrientation.LGTOrientationUniversal;
    }

    public bool isLandscape() {
      return m_orientation == LGTOrientation.LGTOrientationLandscape;
    }

    public bool isPortrait() {
      return m_orientation == LGTOrientation.LGTOrientationPortrait;
    }

    public float scale() {
      return m_scale; 
    }

    /// <summary>
    /// Scale tiers: 1 or less is LD, above 1 up to 2 is SD, above 2 is HD, so factors 3 through 8
    /// are HD.
    /// </summary>
    public bool isLD() {
      return m_scale <= 1.0f;
    }

    public bool isSD() {
      return m_scale > 1.0f && m_scale <= 2.0f;
    }

    public bool isHD() {
      return m_scale > 2.0f;
    }

    public float dpi() {
      return Screen.dpi;
    }

    public int width() {
      return Screen.width;
    }

    public int height() {
      return Screen.height;
    }

    /// <summary>
    /// Logical size is pixels divided by the UI scale, for example 2560 / 2 = 1280.
    /// </summary>
    public float widthLogical() {
      return Screen.width / m_scale;
    }

    public float heightLogical() {
      return Screen.height / m_scale;
    }

    /// <summary>
    /// Toggles the BlockInterface object, which must be assigned.
    /// </summary>
    public void blockSceneTouch(bool block) {
      BlockInterface.SetActive(block);
    }

    /// <summary>
    /// Runs start() only while no application exists, and start() still returns at once if
    /// m_current is set.
    /// </summary>
    public void onCreateTouch() {
      WriteDebug("!");
      if(LGApplication.app() != null) {
        return;
      }
      WriteDebug("!!!!");

      start(); 
    }
    /// <summary>
    /// Stops only while an application exists. Afterwards Update may start it again by itself, as
    /// noted on stop().
    /// </summary>
    public void onDestroyTouch() {
      if(LGApplication.app() == null) {
        return;
      }

      stop(); 
    }

    /// <summary>
    /// Uses whatever m_rotationLayout was last set, 0 if never set.
    /// </summary>
    public void onRotateTouch() {
 
      
      if(LGApplication.app() == null) {
        return;
      }

      StartCoroutine(rotate()); 
    }

    /// <summary>
    /// The layout stays stored, so later parameterless rotations reuse it.
    /// </summary>
    public void onRotateTouch(int layout) {
      if(LGApplication.app() == null) {
        return;
      }

      m_rotationLayout = layout;
      StartCoroutine(rotate()); 
    }

    public void onDetectSafeArea() {

      float safearea = 0;

      // Each cutout overwrites the value, so only the last cutout's smaller side is kept.
      if(Screen.cutouts != null){
          foreach (var displayArea in Screen.cutouts)
          {
              safearea = Mathf.Min(displayArea.width,displayArea.height);

          }
      }
        

      // Below 10, the inset comes from the safe area instead: max(safeArea.x, safeArea.y) *
      // min(ref size) / min(safe size). For example, y=100 on a 1080x2240 safe area with a
      // 576x1024 reference gives 100*576/1080 ≈ 53.3.
      if(safearea < 10.0f){safearea=Mathf.Max(Screen.safeArea.x, Screen.safeArea.y)*(Mathf.Min(m_widthReferenceDefault, m_heightReferenceDefault)/Mathf.Min(Screen.safeArea.width, Screen.safeArea.height));}
      
      // m_testCutout forces a 100-unit inset for testing.
      if(m_testCutout == true) {
        safearea = 100;
      }

      // In landscape the main and modal panels are inset left and right, and in portrait top and
      // bottom. The matching cutout field records the inset. With 0 nothing here changes.
      if (safearea > 0) {
        if(isLandscape()) {
          MainWindow.offsetMin = new Vector2(safearea, 0);
          MainWindow.offsetMax = new Vector2(-safearea, 0);

          ModalPlace.offsetMin = new Vector2(safearea, 0);
          ModalPlace.offsetMax = new Vector2(-safearea, 0);
          horizontalCutout=safearea;
          verticalCutout=0;
        } else {
          MainWindow.offsetMin = new Vector2(0, safearea);
          MainWindow.offsetMax = new Vector2(0, -safearea);

          ModalPlace.offsetMin = new Vector2(0, safearea);
          ModalPlace.offsetMax = new Vector2(0, -safearea);
          horizontalCutout=0;
          verticalCutout=safearea;
        }
      }      
    }

      /// <summary>
      /// Clones obj under the renderer canvas's first child, copying its transform with z set to 0.
      /// It renders the world camera once into a new sizeX by sizeY RenderTexture, copies the
      /// pixels into a Texture2D, restores the camera target and destroys the clone. After the end
      /// of the frame it assigns a sprite pivoted at bottom-left and the RenderTexture itself.
      /// </summary>
      public IEnumerator texturizeObject(GameObject obj, int sizeX, int sizeY, Image destination, RawImage destination2) {
          GameObject gameObject = UnityEngine.Object.Instantiate(obj);
          gameObject.transform.SetParent(CameraRenderer.transform.GetChild(0));
          gameObject.transform.localScale = obj.transform.localScale;
          gameObject.transform.localRotation = obj.transform.localRotation;
          (gameObject.transform as RectTransform).anchoredPosition = (obj.transform as RectTransform).anchoredPosition;
          (gameObject.transform as RectTransform).sizeDelta = (obj.transform as RectTransform).sizeDelta;
          gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
          
          RenderTexture tempRT = new RenderTexture(sizeX, sizeY, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
          RenderTexture previousTarget = CameraRenderer.worldCamera.targetTexture;
          // ReadPixels reads from RenderTexture.active, so making tempRT active here is what lets
          // the capture read the rendered image.
          CameraRenderer.worldCamera.targetTexture = tempRT; RenderTexture.active = tempRT;
          CameraRenderer.worldCamera.Render();
          Texture2D virtualPhoto = new Texture2D(sizeX, sizeY, TextureFormat.ARGB32, false); virtualPhoto.ReadPixels(new Rect(0, 0, sizeX, sizeY), 0, 0);
          virtualPhoto.Apply();
          CameraRenderer.worldCamera.targetTexture = previousTarget;
          UnityEngine.Object.Destroy(gameObject);
          yield return new WaitForEndOfFrame();
          
          destination.sprite = Sprite.Create(virtualPhoto, new Rect(0, 0, sizeX, sizeY), new Vector2(0, 0));
          destination2.texture = tempRT;
      }

      /// <summary>
      /// Both helpers go through current, so they need a started instance with Cutouts assigned.
      /// </summary>
      public static void showCutouts() {
          current.Cutouts.SetActive(true);
      }

      public static void hideCutouts() {
          current.Cutouts.SetActive(false);
      }
  }
}
