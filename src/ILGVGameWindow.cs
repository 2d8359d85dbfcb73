/*
 * Window contract bound to an LGSGame scene; it hosts a game view and a convention view as
 * EVRONIAObjects and toggles them, the lobby bars and a front Texture2D image. It also declares
 * navigation targets and lifecycle hooks, where wake, sleep, disconnect and reconnect each come as
 * a Try method paired with a plain one.
 */
using SELSALIO.Common;
using UnityEngine;

public interface ILGVGameWindow {
    void setScene(LGSGame scene);
    void setGameView(EVRONIAObject game);
    void setConventionView(EVRONIAObject conv);
    void destroyGameView();
    void SetActiveBackload(bool active);
    void SetActiveFrontImage(bool active);
    void SetFrontImage(Texture2D image);
    void prevwindow();
    void goBack();
    void goToBank();
    void goToMessages();
    void goToProfile();
    void goToTop();
    void goToInfo();
    void goToTableInfo();
    /// <summary>
    /// goToBetterTable is the only navigation method taking an argument, an LGData of conditions.
    /// </summary>
    void goToBetterTable(LGData conditions);
    void SetActiveNavbarLobby(bool active);
    void SetActiveToolbarLobby(bool active);
    void setNavBarCaption(string caption);
    void SetActiveConvention(bool active);
    void SetActiveGame(bool active);
    void onWakeTry();
    void onWake();
    void onSleepTry();
    void onSleep();
    void onDisconnectTry();
    void onDisconnect();
    void onReconnectTry();
    void onReconnect();
    void OnSceneDestroy();
    void OnSceneHideBegin();
    void OnSceneShowBegin();
    void OnSceneCreate();
    void onHardBackButtonPress();
    void openGameMenu();
}
