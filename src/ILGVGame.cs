/*
 * Central contract a game view implements, holding an LGAGame adapter helper and a VELDETOGame
 * model. Its members fall into groups: entering and leaving as creator, waiter, player or watcher;
 * other users arriving and departing; offer, vote and result steps for game begin, round begin,
 * surrender and draw; turn offers and moves; turn and game timeouts; voting on a named subject;
 * recovery from LGData; and gating and opening menus. Places are reached by id through place, and
 * the own one through placeMy.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Models;

public interface ILGVGame {
    LGAGame m_adapterHelper { get; set; }
    VELDETOGame m_model { get; set; }
    void destroy();
    void showGame();
    void hideGame();
    void clear();
    void optionChange();
    void context(VELDETOGameContext context);
    void enterAsCreator();
    void leaveAsCreator();
    void enterAsWaiter();
    void leaveAsWaiter();
    void enterAsPlayer();
    void leaveAsPlayer();
    void enterAsWatcher();
    void leaveAsWatcher();
    void waiterEnter(VELDETOGameUser user);
    void waiterLeave(VELDETOGameUser user);
    void playerEnter(VELDETOGameUser user, VELDETOGamePlace place);
    void playerLeave(VELDETOGameUser user, VELDETOGamePlace place);
    void watcherEnter(VELDETOGameUser user);
    void watcherLeave(VELDETOGameUser user);
    ILGVGamePlace place(int pid);
    ILGVGamePlaceMy placeMy();
    void placeOrder(Dictionary<int, int> order);
    /// <summary>
    /// delay defaults to 0f, so callers may pass only the message and the title.
    /// </summary>
    void gameMessage(string message, string title, float delay = 0f);
    void gameBeginOffer();
    void gameBeginVote(VELDETOGamePlace place, bool vote);
    void gameBegin(bool begin);
    void gameEnd(VELDETOGameResult result);
    void gameEndIntermediate(VELDETOGameResult result);
    void roundBeginOffer();
    void roundBeginVote(VELDETOGamePlace place, bool vote);
    void roundBegin(bool begin);
    void roundEnd(VELDETOGameRoundResult result);
    void surrenderOffer();
    void surrenderVote(VELDETOGamePlace place, bool vote);
    void surrender(bool surrender);
    void drawOffer(bool offer);
    void drawVote(VELDETOGamePlace place, bool vote);
    void draw(bool draw);
    /// <summary>
    /// turnOffers takes an untyped ArrayList of places, while turnOffer below takes a single
    /// VELDETOGamePlace.
    /// </summary>
    void turnOffers(ArrayList places);
    void turnOffer(VELDETOGamePlace place);
    void turnMake(bool make);
    /// <summary>
    /// Overload of turnMake that also names the VELDETOGamePlace the move belongs to.
    /// </summary>
    void turnMake(bool make, VELDETOGamePlace place);
    void receive(LGData data);
    void turnTimeIsUpForPlace(VELDETOGamePlace place);
    void gameTimeIsUpForPlace(VELDETOGamePlace place);
    void votingStarted(string subject);
    void votingAccept(string subject, VELDETOGamePlace place);
    void votingSuccessful(string subject);
    void votingFailed(string subject);
    void loadRecoverData(LGData data, bool immediate);
    void exit();
    void gameDrop();
    /// <summary>
    /// Each canOpen query here has a matching open method further down; canPerformActions has no
    /// such counterpart.
    /// </summary>
    bool canPerformActions();
    bool canOpenBankMenu();
    bool canOpenChatMenu();
    bool canOpenTopMenu();
    bool canOpenProfileMenu();
    bool canOpenBetterTableMenu();
    /// <summary>
    /// Each colored button handler, and the empty one, receives an ILGVGamePlaceMy argument.
    /// </summary>
    void onButtonEmptyTouch(ILGVGamePlaceMy user);
    void onButtonWhiteTouch(ILGVGamePlaceMy user);
    void onButtonRedTouch(ILGVGamePlaceMy user);
    void onButtonGreenTouch(ILGVGamePlaceMy user);
    void onButtonYellowTouch(ILGVGamePlaceMy user);
    void playerAdd(VELDETOGamePlace place);
    void playerDel(int id);
    void gamePlayerEnterToPlace(int pid);
    void onAdd(VELDETOGameUser user);
    void openGameMenu();
    void openBankMenu();
    void openChatMenu();
    void openTopMenu();
    void openProfileMenu();
    /// <summary>
    /// Overload that opens the profile for a given VELDETOUser instead of taking no argument.
    /// </summary>
    void openProfileMenu(VELDETOUser user);
    void openBetterTableMenu();
}
