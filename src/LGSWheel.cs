/*
 * Runs a wheel mini-game scene against three server endpoints taken from the VELDETOBuy context.
 * Create clears the labels and sends the info request; an ok reply enables the rotate button,
 * keeps the mini game id and fills the sector labels. Pressing rotate with the wheel at rest sends
 * the turn request, whose ok reply sets the winning sector on EVRONIAWheel and starts its spin.
 * When the spin finishes, the wheel calls rotateWheelEnd, which shows the win text and exit button
 * and sends the end request. Every request carries the session key and bonus id, and turn and end
 * also carry the id from info.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;

public class LGSWheel : EVRONIASceneBase {

    // BET request values
    protected VELDETOBuy m_buy;
    public string m_gameId;
    // URLs
    protected string m_pathInfo;
    protected string m_pathTurn;
    protected string m_pathEnd;

    // Buttons
    public Text m_buttonLabel;
    public Text m_exitLabel;
    public Text m_winLabel;
    // Elements
    public List<TMP_Text> labels;
    // Links
    public EVRONIAWheel m_wheel;
    public Button m_rotate;
    public Button m_exit;

    public void onTopUpButtonPress() {
        removeFromNavigator();
        m_navigator.gotoScene("LGSBank");
    }

    // Initialize scene
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        m_gameId = "";

        // The scene context must be an VELDETOBuy whose m_api holds path_info, path_turn and path_end,
        // or these lookups fail before any request is sent.
        m_buy = (m_context as VELDETOBuy);
        m_pathInfo = m_buy.m_api["path_info"];
        m_pathTurn = m_buy.m_api["path_turn"];
        m_pathEnd = m_buy.m_api["path_end"];

        setCaption(localizable("letters.titleWheel", "Колесо Фортуны"));
        m_buttonLabel.text = localizable("letters.spinButton", "");
        m_exitLabel.text = localizable("letters.exitButton", "");
        m_winLabel.text = "";

        foreach (TMP_Text label in labels)
        {
            label.text = "";
        }

        m_wheel.m_window = this;
        // Rotate stays disabled and exit stays hidden until an info reply succeeds.
        m_rotate.interactable = false;
        m_exit.gameObject.SetActive(false);

        infoSend();
    }

    // Info Request
    public void infoSend() {
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        string path = m_pathInfo;
        // Builds the JSON body by concatenation, an object with key set to the session key and
        // activity_id set to the bonus id.
        string fields = "{" +
            "\"key\":\"" + LGApplication.app().session().key() + "\"," +
            "\"activity_id\":\"" + m_buy.m_bonusId.ToString() + "\"" +
        "}";

        LGApplication.app().session().httpSend(path, fields, onInfoSend, true);
    }
    private void onInfoSend(LGEvent e) {
        LGApplication.app().modalmanager().modalWaitHide();

        string resp = (e.m_data as LGHttpString).responseString();
        // An empty or non-object response leaves rotate disabled, so the game cannot start.
        if (resp.Length < 1) {
            logMsg("Info Failed");
            return;
        }

        Dictionary<string, object> root = MiniJson.JsonDecode(resp) as Dictionary<string, object>;
        if (root == null) {
            logMsg("Info Failed");
            return;
        }

        string result = root["result"] as string;
        if (result.Equals("ok")) {
            // Rotate is enabled as soon as the result is ok, before the data is read, so a reply
            // without data still allows a spin with empty labels.
            m_rotate.interactable = true;
            logMsg("Info Successful");

            m_gameId = LGCommon.urlDecode(root["mini_game_id"] as string);

            Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
            if (data == null) return;

            // sectors sets how many labels are filled from the wheel array, in order; labels and
            // the array must each hold at least that many entries.
            int sectors = Convert.ToInt32(data["sectors"]);
            List<object> wheelValues = data["wheel"] as List<object>;

            for (int i = 0; i < sectors; i++)
            {
                labels[i].text = wheelValues[i] as string;
            }

        } else {
            logMsg("Info Failed");
        }
    }

    // Rotate Wheel
    public void rotateWheel() {
        // A z angle of 0 means the wheel is at rest, so a turn is requested. Otherwise spin resets
        // the wheel's rotation to zero.
        if (m_wheel.m_wheel.transform.eulerAngles.z == 0f) {
            m_rotate.interactable = false;
            turnSend();            
        } else {
            m_wheel.spin();
        }
    }

    /// <summary>
    /// Called by EVRONIAWheel when its spin coroutine ends.
    /// </summary>
    public void rotateWheelEnd() {
        m_rotate.gameObject.SetActive(false);
        m_exit.gameObject.SetActive(true);

        // The win text wraps the label of the winning sector in two localized pieces.
        m_winLabel.text = localizable("letters.winWheel1", "") + labels[m_wheel.m_win].text + localizable("letters.winWheel2", "");

        endSend();
    }


    // Turn Request
    public void turnSend() {
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        string path = m_pathTurn;
        string fields = "{" +
            "\"key\":\"" + LGApplication.app().session().key() + "\"," +
            "\"activity_id\":\"" + m_buy.m_bonusId.ToString() + "\"," +
            "\"mini_game_id\":\"" + m_gameId + "\"," +
        "\"data\":{}}";

        LGApplication.app().session().httpSend(path, fields, onTurnSend, true);
    }
    private void onTurnSend(LGEvent e) {
        LGApplication.app().modalmanager().modalWaitHide();

        string resp = (e.m_data as LGHttpString).responseString();
        if (resp.Length < 1) {
            // Empty or unreadable replies also re-enable rotate, so the turn can be sent again.
            m_rotate.interactable = true;
            logMsg("Turn Failed");
            return;
        }

        Dictionary<string, object> root = MiniJson.JsonDecode(resp) as Dictionary<string, object>;
        if (root == null) {
            m_rotate.interactable = true;
            logMsg("Turn Failed");
            return;
        }

        string result = root["result"] as string;
        if (result.Equals("ok")) {
            logMsg("Turn Successful");

            Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
            // win_position becomes the wheel's target index. With 8 sectors, 5 spins and win 2,
            // the wheel turns 5*360 + 45*(8-2) = 2070 degrees.
            int win = Convert.ToInt32(data["win_position"]);
            m_wheel.m_win = win;

            m_wheel.spin();

        } else {
            // When the result is not "ok" the button is enabled again so the spin can be retried.
            m_rotate.interactable = true;
            logMsg("Turn Failed");
        }
    }

    // End Request
    public void endSend() {
        // No wait modal is shown for the end request, and its reply is only logged.
        string path = m_pathEnd;
        string fields = "{" +
            "\"key\":\"" + LGApplication.app().session().key() + "\"," +
            "\"activity_id\":\"" + m_buy.m_bonusId.ToString() + "\"," +
            "\"mini_game_id\":\"" + m_gameId + "\"," +
        "\"data\":{}}";

        LGApplication.app().session().httpSend(path, fields, onEndSend, true);
    }
    private void onEndSend(LGEvent e) {

        string resp = (e.m_data as LGHttpString).responseString();
        if (resp.Length < 1) {
            logMsg("End Failed");
            return;
        }

        Dictionary<string, object> root = MiniJson.JsonDecode(resp) as Dictionary<string, object>;
        if (root == null) {
            logMsg("End Failed");
            return;
        }

        string result = root["result"] as string;
        if (result.Equals("ok")) {
            logMsg("End Successful");
        }
    }
}
