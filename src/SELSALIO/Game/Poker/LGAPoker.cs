/*
 * Runs the client side of a poker table. It takes parsed server data as LGData trees, copies it
 * into the VELDETOPoker model and its places, and queues view animations on the poker view's
 * animation handler. A state change arrives through onTurnMake(error, data). That handler updates
 * the model first: state, round, bank, pot, table cards, per-place data and user stats. It then
 * updates the view, with extra sequences for the shop and finish states. Offered turns go through
 * onTurnOffers, which builds an action bit mask for the local player's buttons, and single moves
 * go through the place-specific onTurnMake overload. The local hand's win probability is requested
 * over HTTP and passed on as an event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Http;
using SELSALIO.Common.Events;
using UnityEngine.Purchasing;

using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Card;

using SELSALIO.Game.Poker.Convention;
using SELSALIO.Game.Poker.Place;

namespace SELSALIO.Game.Poker {
/// <summary>
/// Poker variant of the centralized casino game. The model is always a VELDETOPoker and the view is
/// expected to be an EVRONIAPoker, so most methods cast m_model directly.
/// </summary>
public class LGAPoker : LGGameCentralizedCasino {

    /// <summary>
    /// Event keys used with eventSend. Of these, only the two probability keys are sent in this
    /// class: eventProbabilityChange carries the calculator response and eventProbabilityClear
    /// carries null.
    /// </summary>
    static public string eventAnimFinish = "/event/poker/anim/finish";
    static public string eventContinueOffer = "/event/poker/continue/offer";
    static public string eventActiveOffer = "/event/poker/active/offer";
    static public string eventPlaceDrawFinish = "/event/poker/place/draw/finish";

    static public string eventProbabilityChange = "/event/poker/prob/change";
    static public string eventProbabilityClear = "/event/poker/prob/clear";

    // model
    public int          m_state;

    /// <summary>
    /// Returns null when the loaded view is not an EVRONIAPoker, because it uses an as-cast.
    /// </summary>
    public EVRONIAPoker              pokerView {get{return m_view as EVRONIAPoker;} }
    /// <summary>
    /// Returns null instead of throwing when there is no poker view, but the animation-building
    /// methods below call it without checking.
    /// </summary>
    public EVRONIAAnimHandler        animHandler {get{ if(pokerView == null) {return null;} return pokerView.m_animHandler; } }

    // called at create
    protected override bool onCreate() {
        // Clears any view or model left from an earlier create before new ones are made, so a
        // repeated create never keeps two sets alive.
        if(m_view != null) {
            logErr("onCreate% view is not null", "red");
            window.destroyGameView();
            m_view = null;
        }
        if(m_model != null) {
            logErr("onCreate% model is not null", "red");
            m_model.destroy();
            m_model = null;
        }

        // The model and the view are both assigned before base.onCreate runs. A false result from
        // the base is passed on unchanged.
        m_model = new VELDETOPoker();
        m_view = (window as EVRONIAGameWindow).LoadGameView();

        // common
        if(!base.onCreate()) { 
            return false; 
        }

        return true;
    }

    // called in destroy manager
    // clear events
    protected override void onDestroy() {
        base.onDestroy();
    }


    //
    // Set Create as Creator Events
    // called with server creates game with this table
    protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData     data) {
        base.onEnterAsCreator(error,table,data);
    }
    
    // called with server cancels creating this table
    // called in destroy manager
    protected sealed override void onLeaveAsCreator(LGError error) {
        // When leaving fails, the convention panel is shown again so the user can retry. On
        // success it is hidden, destroyed and the reference cleared, in that order.
        if (error != null) {
            m_conventionView.showConvention();
            return;
        }
        m_conventionView.hide();
        m_conventionView.destroy();
        m_conventionView = null;
    }
    
    // For Events "hand" in API
    protected sealed override VELDETOGameConvention onConventionReceive(LGData data) {
        // Builds a poker-specific convention bound to this game's handle and fills it from the
        // server data.
        VELDETOPokerConvention convention = new VELDETOPokerConvention(gameHandle());
        convention.loadConvention(data);
        return convention;
    }

    // Context
    protected sealed override VELDETOGameContext onContextReceive(LGData data) {
        return new VELDETOPokerContext(null, data);
    }

    // SET View Offers As Waiter at enter
    // API     Set   Data As Waiter
    protected sealed override void onAnalyseTableData(LGData data) {
        base.onAnalyseTableData(data);
    }

    //
    // Set Model and View Events
    //

    // Waiter Enter/Leave at Table

    // called with server enter this table as spectator
    protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData     data) {
    }
    
    // called with server leave table / timeout by server
    protected sealed override void onLeaveAsWaiter(LGError error) {
    }
    
    // Player Enter/Leave at Game
    // 
    // called with server enter this table as player
    protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData     data) {

    }

    // called with server leave game / timeout by server
    // has my place
    protected sealed override void onLeaveAsPlayer(LGError error) {

    }
    
    // called with server enter to spectators as return from game
    protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData     data) {

    }

    // called with server leave from spectators to waiters
    protected sealed override void onLeaveAsWatcher(LGError error) {

    }
    
    //
    // Other User Enter/Leave
    //

    // API type = "waiter"
    // called after waiter_arrived turn
    protected sealed override void onWaiterEnter(LGError error, VELDETOUser user) {

    }
    
    // API type = "waiter"
    // called after waiter_left turn
    protected sealed override void onWaiterLeave(LGError error, VELDETOUser user) {

    }

    // API   type = "player"
    // called after 
    // turn=place_arrived 
    // turn=place_game_arrived
    // turn=place_game_wait_arrived
    protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place) {

    }
    
    // API    type = "player"
    // called after
    // turn=place_left 
    // turn=place_game_left 
    // turn=place_game_wait_left
    protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place) {
        foreach(ILGMPokerPlace mp in (m_model as VELDETOPoker).m_places) {
            if(mp.id() == place.m_id) {
                mp.placePoker();
            }
        }
    }
    
    // API type = "watcher"
    // called after watcher_arrived turn
    protected sealed override void onWatcherEnter(LGError error, VELDETOUser user) {

    }
    
    // API type = "watcher"
    // called after watcher_left turn
    protected sealed override void onWatcherLeave(LGError error, VELDETOUser user) {

    }

    /// <summary>
    /// Maps a server action keyword to its enum value. onTurnOffers ORs these values into a mask
    /// and tests them with &amp;, so each one is treated as a separate flag. Any unknown keyword,
    /// including an empty string, yields LGPokerActionNone.
    /// </summary>
    private VELDETOPoker.LGPokerActions binaryAction(string action){
        if(action =="fold")          return VELDETOPoker.LGPokerActions.LGPokerActionFold;
        if(action =="check")         return VELDETOPoker.LGPokerActions.LGPokerActionCheck;
        if(action =="bet")           return VELDETOPoker.LGPokerActions.LGPokerActionBet;
        if(action =="call")          return VELDETOPoker.LGPokerActions.LGPokerActionCall;
        if(action =="raise")         return VELDETOPoker.LGPokerActions.LGPokerActionRaise;
        if(action =="all_in")        return VELDETOPoker.LGPokerActions.LGPokerActionAllIn;
        if(action =="replace_card")  return VELDETOPoker.LGPokerActions.LGPokerActionReplace;
        if(action =="noreplace_card")return VELDETOPoker.LGPokerActions.LGPokerActionNoReplace;
        if(action =="add_coins")     return VELDETOPoker.LGPokerActions.LGPokerActionSetCoins;
        if(action =="reset_coins")   return VELDETOPoker.LGPokerActions.LGPokerActionResetCoins;
        if(action =="game_new")      return VELDETOPoker.LGPokerActions.LGPokerActionActive;
        if(action =="continue")      return VELDETOPoker.LGPokerActions.LGPokerActionContinue;
        if(action =="in_wait")       return VELDETOPoker.LGPokerActions.LGPokerActionInWait;
        if(action =="out_wait")      return VELDETOPoker.LGPokerActions.LGPokerActionOutWait;
        if(action =="error")         return VELDETOPoker.LGPokerActions.LGPokerActionError;
        
        return VELDETOPoker.LGPokerActions.LGPokerActionNone;
    }

    /// <summary>
    /// True only while the game is in the shop state and this place's model is in the Game place
    /// state. A place not found in m_places gives false.
    /// </summary>
    public bool isTimerStartForPlace(VELDETOPlace place) {
        VELDETOPoker model = m_model as VELDETOPoker;

        // state is not shop
        if(model.m_state != VELDETOPoker.LGPokerState.LGPokerStateShop) {
            return false;
        }

        foreach(ILGMPokerPlace _mplace in model.m_places) {
            if(_mplace.id() == place.m_id) {
                return _mplace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame;
            }
        }
        return false;
    }

    // called after 
    //  SET Model: Start/Continue Game Button Active/Send Data As Player
    protected sealed override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places) {
        // Makes three separate passes over the user nodes. The first updates every place model, so
        // that the offer and echo passes read fully updated states. The second sends offers to
        // places whose node has a turn child. The third sends echoes to places without one. The
        // node index i also indexes the places list, so both must be in the same order.
        LGData nusers = data.node("users");
        for(int i=0; i < nusers.nodeCount(); i++) {
            LGData nuser = nusers.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            nuser = nuser.node("place");
            if(nuser == null) {
                continue;
            }
            VELDETOPlace mplace = places[i];
            VELDETOGamePlace _place = m_model.placeById(mplace.m_id);
            // The pattern match skips places that are missing or that are not poker places.
            if(_place is ILGMPokerPlace place) {
                place.updatePlaceModelByXmlData(nuser);
            }
        }
        for(int i=0; i < nusers.nodeCount(); i++) {
            LGData nuser = nusers.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            nuser = nuser.node("place");
            if(nuser == null) {
                continue;
            }
            VELDETOPlace mplace = places[i];
            VELDETOGamePlace _place = m_model.placeById(mplace.m_id);
            if(_place is ILGMPokerPlace place && nuser.node("turn") != null) {

                // offers
                if(place.isMy()) {
                    turnOfferPlaceMy(nuser,  place as VELDETOPokerPlaceMy);
                }
                else {
                    turnOfferPlaceOther(nuser, place as VELDETOPokerPlaceOther);
                }
            }
        }
        for(int i=0; i < nusers.nodeCount(); i++) {
            LGData nuser = nusers.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            nuser = nuser.node("place");
            if(nuser == null) {
                continue;
            }
            if(nuser.node("turn") != null) {
                continue;
            }
            VELDETOPlace mplace = places[i];
            VELDETOGamePlace _place = m_model.placeById(mplace.m_id);
            if(_place != null) {
                // echo
                if(_place.isMyPlace()) {
                    turnOfferEchoPlaceMy(nuser, _place as VELDETOPokerPlaceMy);
                }
                else {
                    turnOfferEchoOther(nuser, _place as VELDETOPokerPlaceOther);
                }
            }
        }
        // Runs after all three passes, once per offer message.
        pokerView.potSet(false);
    }

    private void turnOfferEchoOther(LGData data, VELDETOPokerPlaceOther place) {

    }

    /// <summary>
    /// Another player's offer only shows its offer indicator during the shop state while that place
    /// is still in the game.
    /// </summary>
    private void turnOfferPlaceOther(LGData data, VELDETOPokerPlaceOther place) {
        if((m_model as VELDETOPoker).m_state == VELDETOPoker.LGPokerState.LGPokerStateShop 
            && place.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame) {
            place.m_placePoker.turnOfferShow(true);
        }
    }

    private void turnOfferPlaceMy(LGData data, VELDETOPokerPlaceMy place) {
        VELDETOPoker model =  m_model as VELDETOPoker;
        LGData turn = data.node("turn");
        VELDETOPokerConvention convention = (model.m_convention as VELDETOPokerConvention);
        // All buttons are disabled first, so that only the offer chosen below turns on the actions
        // the server allows.
        if((place.m_view as EVRONIAPokerPlaceMy) != null) {
            (place.m_view as EVRONIAPokerPlaceMy).disableAllButtons();
        }


        // Example: "fold,call,raise" gives the Fold, Call and Raise flags ORed together.
        string [] actionsArr = turn.attrStr("actions").Split(new char[] {','});
        int actions = 0;
        foreach(string actionItem in actionsArr) {
            actions |= (int)binaryAction(actionItem);
        }

        // Optional attributes default to an empty list or to 0 when the server leaves them out.
        string [] betsArr = new string[]{};
        if(turn.isAttr("bet")) {
            betsArr = turn.attrStr("bet").Split(new char[] {','});
        }
        List<int> bets = LGCommon.arrayToListInt(betsArr);
        int minBet = 0;
        if(turn.isAttr("min_bet")) {
            minBet = turn.attrInt("min_bet");
        }
        int maxBet = 0;
        if(turn.isAttr("max_bet")) {
            maxBet = turn.attrInt("max_bet");
        }

        string [] raisesArr = new string[]{};
        if(turn.isAttr("raise")) {
            raisesArr = turn.attrStr("raise").Split(new char[] {','});
        }
        List<int> raises = LGCommon.arrayToListInt(raisesArr);
        int maxRaise = 0;
        if(turn.isAttr("max_raise")) {
            maxRaise = turn.attrInt("max_raise");
        }
        int call = 0;
        if(turn.isAttr("call")) {
            call = turn.attrInt("call");
        }

        // Call takes priority over Bet. With Call and Raise both set, convention type 1 offers the
        // fixed raise list plus the maximum raise, and any other type offers only the maximum.
        // With Bet and Check, type 1 offers the bet list plus its min and max, and any other type
        // offers only the min and max. Every remaining mix offers just the flags.
        if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCall) > 0) {

            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0) {
                if(convention.m_typeBet == 1) {
                    place.offerActionsWithCallWithRaisesWithMaxRaise(
                        actions, call, raises, maxRaise
                    );
                }
                else {
                    place.offerActionsWithCallWithMaxRaise(
                        actions, call, maxRaise
                    );
                }
            }
            else {
                place.offerActionsWithCall(actions, call);
            }

        }
        else if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionBet) > 0) {
            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) > 0) {
                if(convention.m_typeBet == 1) {
                    place.offerActionsWithBetsWithMinBetWithMaxBet(
                        actions, bets, minBet, maxBet
                    );
                }
                else {
                    place.offerActionsWithMinBetWithMaxBet(
                        actions, minBet, maxBet
                    );
                }
            }
            else {
                place.offerActions(actions);
            }
        }
        else {
            place.offerActions(actions);
        }
        // During the shop state the turn indicator is shown and the toggles are hidden while the
        // local player is asked to act.
        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop 
            && place.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame) {
            place.m_placePoker.turnOfferShow(true);
            place.m_placePoker.togglesHide();
        }

    }

    private void turnOfferEchoOther(LGData data, VELDETOPokerPlaceMy place) {

    }
    private void turnOfferEchoPlaceMy(LGData data, VELDETOPokerPlaceMy place) {

    }

    // called after SET Model datas
    protected sealed override void onTurnMake(LGError error, LGData data) {
        // The model must be updated before the view, because onChangeStateView and its helpers
        // read m_state and m_round set by onChangeStateModel.
        onChangeStateModel(error,data);
        onChangeStateView(error,data);
    }
    
    private void onChangeStateModel(LGError error, LGData data) {
        logMsg("onChangeStateModel data="+data.toString(), "maroon");
        VELDETOPoker model =  m_model as VELDETOPoker;
        // Assumes a game.pokers node is present. Its state attribute picks the model state.
        LGData ngame = data.node("game.pokers");
        string state = ngame.attrStr("state");

        // Reset first, so any state string not listed below leaves the model in None.
        model.m_state = VELDETOPoker.LGPokerState.LGPokerStateNone;
        if(state == "nogame"){
            model.m_state = VELDETOPoker.LGPokerState.LGPokerStateNoGame;
        }
        else if(state == "begin"){
            model.m_state = VELDETOPoker.LGPokerState.LGPokerStateBegin;
        }
        else if(state == "shop"){
            model.m_state = VELDETOPoker.LGPokerState.LGPokerStateShop;
        }
        else if(state == "replace"){
            model.m_state = VELDETOPoker.LGPokerState.LGPokerStateReplace;
        }
        else if(state == "finish"){
            model.m_state = VELDETOPoker.LGPokerState.LGPokerStateFinish;
        }


        // The timers are only overwritten when the attributes are present, so otherwise the
        // earlier values stay.
        if(ngame.isAttr("timerbegin")) {
            model.m_timerBegin = ngame.attrInt("timerbegin");
        }

        if(ngame.isAttr("timerfinish")) {
            model.m_timerFinish = ngame.attrInt("timerfinish");
        }



        // Round, bank and pot are read only for shop, replace and finish. Finish keeps the round
        // from the last shop or replace message, and onChangeStateFinishView relies on that to
        // tell how far the board got.
        if (model.m_state != VELDETOPoker.LGPokerState.LGPokerStateNoGame && model.m_state != VELDETOPoker.LGPokerState.LGPokerStateBegin) {

            if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop){
                model.m_round = ngame.attrInt("round");
                model.m_bank = ngame.attrInt("bank");
                model.m_pot = ngame.attrInt("pot");
            }
            else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateReplace){
                model.m_round = ngame.attrInt("round");
                model.m_bank = ngame.attrInt("bank");
                model.m_pot = ngame.attrInt("pot");
            }
            else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish){
                model.m_bank = ngame.attrInt("bank");
                model.m_pot = ngame.attrInt("pot");
            }


        }

        // A missing table_cards attribute clears the stored board to an empty string rather than
        // keeping the old one.
        if(ngame.isAttr("table_cards")) {
            model.m_tableCards = ngame.attrStr("table_cards");
        }
        else {
            model.m_tableCards = "";
        }

        

        // The model and then every place get the matching state hook. The replace and None states
        // trigger no hook here.
        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame) {

            model.onPokerGameNoGame();

            // places
            foreach(ILGMPokerPlace place in model.m_places) {
                place.onPokerGameNoGame();
            }

        } 

        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateBegin) {

            model.onPokerGameBegin();

            // places
            foreach(ILGMPokerPlace place in model.m_places) {
                place.onPokerGameBegin();
            }

        } 
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop) {
            
            model.onPokerGameShop();

            // places
            foreach(ILGMPokerPlace place in model.m_places) {
                place.onPokerGameShop();
            }

        } 
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {

            model.onPokerGameFinish();

            // places
            foreach(ILGMPokerPlace place in model.m_places) {
                place.onPokerGameFinish();
            }

        }


        LGData nusers = data.node("users");
        for(int i=0; i < nusers.nodeCount(); i++) {
            LGData nuser = nusers.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            LGData nplace = nuser.node("place");
            if(nplace == null) {
                continue;
            }
            // Place ids from the server are 1-based, while placeAt takes a 0-based index.
            int pid = nplace.attrInt("id");
            if(model.placeAt(pid - 1) is ILGMPokerPlace place) {

                place.updatePlaceModelByXmlData(nplace);

                // Stats are only updated for places with a user object that carries user data.
                if(place.user() == null) {
                    continue;
                }
                if(place.user().m_user == null) {
                    continue;
                }

                // Result sign: +1 when the place won more than it bet in total, -1 when less, 0
                // when equal. For example, win 300 against betAll 200 gives +1. The rating change
                // comes from the rating_game attribute of the user node.
                VELDETOUserStat mstat = place.user().m_user.stat(model.gameId());
                int win = 0;
                if(place.win() > place.betAll()) {
                    win = 1;
                }
                if(place.win() < place.betAll()) {
                    win = -1;
                }
                double delta = nuser.attrDouble("rating_game");
                mstat.update(win, delta, 0);
            }
        }

    }

    private void onChangeStateView(LGError error, LGData data) {
        VELDETOPoker model =  m_model as VELDETOPoker;
        // Passes the current state to each place view. Null places and places without a view are
        // skipped.
        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame) {
            foreach(ILGMPokerPlace place in model.m_places) {
                if(place != null && place.placePoker() != null) {
                    place.placePoker().onPokerGameNoGame();
                }
            }
        }
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateBegin) {
            foreach(ILGMPokerPlace place in model.m_places) {
                if(place != null && place.placePoker() != null) {
                    place.placePoker().onPokerGameBegin();
                }
            }
        }
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop) {
            foreach(ILGMPokerPlace place in model.m_places) {
                if(place != null && place.placePoker() != null) {
                    place.placePoker().onPokerGameShop();
                }
            }
        }
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {
            foreach(ILGMPokerPlace place in model.m_places) {
                if(place != null && place.placePoker() != null) {
                    place.placePoker().onPokerGameFinish();
                }
            }
        }
        
        // Only shop and finish have extra table animations. Other states stop after the place
        // hooks.
        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop) {
            onChangeStateShopView(error, data);
        }
        else if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {
            onChangeStateFinishView(error, data);
        }
    }

    /// <summary>
    /// Queues the shop-state animation for the current round. New board cards are the ids in
    /// table_cards that the field does not hold yet.
    /// </summary>
    private void onChangeStateShopView(LGError error, LGData data) {

        VELDETOPoker model =  m_model as VELDETOPoker;
        LGData ngame = data.node("game.pokers");



        List<string> ts = new List<string>();
        string [] card_arr = new string[]{};
        // Round 1 deals a new hand: it refills the deck to 52 cards, sets chips and the pot,
        // clears any queued animations, then moves the button, deals to the places and to the
        // field with 500 ms pauses between steps.
        if(model.m_round == 1) {
            model.m_deck.fill(52);
            pokerView.placeChipsOnField();
            pokerView.potSet(true);
            animHandler.clear();
            animHandler.add(pokerView.buttonMove);
            animHandler.pause(500);
            animHandler.add(pokerView.getCardsFromDeckToPlaces);
            animHandler.pause(500);
            animHandler.add(pokerView.getCardsFromDeckToField);
            animHandler.pause(500);

            // blinds
            int blind_id_first = model.getIndexButtonPlace();
            // Builds the list of active places in seat order, starting at the button index and
            // wrapping around. Example: six seats, button at index 4, occupied and not out of game
            // at 0, 2, 4 and 5 gives 4, 5, 0, 2.
            if(blind_id_first != -1) {

                List<ILGMPokerPlace>placesgame = new List<ILGMPokerPlace>();
                for(int i = blind_id_first; i < model.placeCount(); i++) {
                    ILGMPokerPlace place = model.m_places[i] as ILGMPokerPlace;
                    if(place.isOccupy() && place.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                        placesgame.Add(place);
                    }
                }
                for(int i = 0; i < blind_id_first; i++) {
                    ILGMPokerPlace place = model.m_places[i] as ILGMPokerPlace;
                    if(place.isOccupy() && place.placeState() != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                        placesgame.Add(place);
                    }
                }

                // With two players, the button place posts the small blind and the next place the
                // big blind. With more players, the two places after the button post them. In the
                // example above, index 5 posts small and index 0 posts big. With fewer than two
                // players no blinds are queued.
                if(placesgame.Count == 2) {
                    placesgame[0].actionSet(VELDETOPoker.LGPokerActions.LGPokerActionSmallBlind);
                    animHandler.add(placesgame[0].placePoker().smallBlind);
                    animHandler.pause(1000);

                    placesgame[1].actionSet(VELDETOPoker.LGPokerActions.LGPokerActionBigBlind);
                    animHandler.add(placesgame[1].placePoker().bigBlind);
                    animHandler.pause(500);
                }
                else if(placesgame.Count > 2) {
                    placesgame[1].actionSet(VELDETOPoker.LGPokerActions.LGPokerActionSmallBlind);
                    animHandler.add(placesgame[1].placePoker().smallBlind);
                    animHandler.pause(1000);

                    placesgame[2].actionSet(VELDETOPoker.LGPokerActions.LGPokerActionBigBlind);
                    animHandler.add(placesgame[2].placePoker().bigBlind);
                    animHandler.pause(500);
                }
            }

        }
        else if(model.m_round == 2) {
            if(ngame.isAttr("table_cards")) {
                card_arr = ngame.attr("table_cards").Split(new char[] {','});
                foreach(string card_item in card_arr) {
                    // new cards from server
                    if(model.m_field.cardFind(LGCommon.stringToInt(card_item)) == null) {
                        ts.Add(card_item);
                    }
                }
            }

            // When no new cards arrived, no chip or card animation is queued for this round.
            if(ts.Count > 0) {

                animHandler.add(pokerView.moveChipsToField);
                animHandler.pause(600);
                
                for(int i = 0; i < ts.Count; i++) {
                    animHandler.add(cardShowOnField, LGCommon.stringToInt(ts[i]));
                    animHandler.pause(200);
                }
                animHandler.pause(200);
                animHandler.add(pokerView.setCardsProperties);
            }

        }
        else {
            // Later rounds move each new card from the deck with cardMoveToField, with no pause
            // between the cards.
            if(ngame.isAttr("table_cards")) {
                card_arr = ngame.attrStr("table_cards").Split(new char[] {','});
                foreach(string card_item in card_arr) {
                    // new cards from server
                    if(model.m_field.cardFind(LGCommon.stringToInt(card_item)) == null) {
                        ts.Add(card_item);
                    }
                }
            }

            if(ts.Count > 0) {
                animHandler.pause(400);

                animHandler.add(pokerView.moveChipsToField);
                for(int i = 0; i < ts.Count; i++) {
                    animHandler.add(cardMoveToField, LGCommon.stringToInt(ts[i]));
                }
                animHandler.add(pokerView.setCardsProperties);
            }
        }
        // Runs for every shop round, after the animations are queued, and refreshes the
        // probability for the new board.
        VELDETOPokerAutoturner.gTurnNewRound();
        calculateProb();
    }

    /// <summary>
    /// Requests the local hand's win probability. It does nothing without a local place, without a
    /// place view that supports it, with the probability display turned off, or before round 1. Any
    /// later round qualifies, since the check is round &gt;= 1.
    /// </summary>
    private void calculateProb() {

        VELDETOPoker model =  m_model as VELDETOPoker;
        VELDETOPokerPlaceMy place_my = model.placeMy() as VELDETOPokerPlaceMy;
        if(place_my == null) {
            return;
        }
        if((place_my.m_view is ILGVPokerPlaceMy) == false) {
            return;
        }
        if((place_my.m_view as ILGVPokerPlaceMy).isProb() == false) {
            return;
        }
        // prob
        if(model.m_round >= 1) {

            // The count includes occupied places still in the game and every all-in place. It also
            // includes the local place when it has folded, so a folded local player still gets a
            // figure.
            string table_cards = model.m_tableCards;
            string hand_cards = place_my.cardsDeal();
            int enemies = 0;
            for(int i = 0; i < model.placeCount(); i++) {
                ILGMPokerPlace place = model.m_places[i] as ILGMPokerPlace;
                if(
                    (place.isOccupy() && place.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
                    ||
                    place.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn
                    ||
                        (place.isMy() 
                        && place.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold
                        )
                ) {
                    enemies ++;

                }
            }

            // The request body is a JSON object with board, hand and players. The reply comes back
            // asynchronously to onCalculatorQuery.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("board", table_cards);
            data.Add("hand", hand_cards);
            data.Add("players", enemies);
            string jsonString = MiniJson.JsonEncode(data);
            string url = "https://probability.example:9443/data";
            LGApplication.app().session().httpSend(url, jsonString, onCalculatorQuery, true);
        }
    }

    /// <summary>
    /// Decodes the reply and, when it is a JSON object, passes the whole dictionary on with
    /// eventProbabilityChange. A reply that is not an object is dropped.
    /// </summary>
    private void onCalculatorQuery(LGEvent e) {
        string responseString = (e.m_data as LGHttpString).responseString();

        Debug.LogWarning("onCalculatorQuery"+ responseString);

        Dictionary<string, object> jsonDict = MiniJson.JsonDecode(responseString) as Dictionary<string, object>;
        if(jsonDict == null) {
            return;
        }

        
        Debug.LogWarning("prob=" + jsonDict["prob"]);

        eventSend(eventProbabilityChange, jsonDict);
    }
    /// <summary>
    /// Queued at the end of the finish animation so the shown probability is cleared after the
    /// hand.
    /// </summary>
    private void probabilityClear() {
        eventSend(eventProbabilityClear, null);
    }

    /// <summary>
    /// Moves one card from the deck to the field and plays the card sound. It does nothing when the
    /// model is missing or the card is already on the field, so queueing the same id twice moves it
    /// once.
    /// </summary>
    private void cardMoveToField(int cid) {
        logWrn("!!! cardMoveToField cid="+cid.ToString());
        VELDETOPoker model =  m_model as VELDETOPoker;
        if(model == null) {
            return;
        }

        if(model.m_field.cardFind(cid) != null) {
            return;
        }
        
        VELDETOCard.card(cid).move(model.m_deck, model.m_field);
        LGApplication.app().sounds().playPokerCard();
    }

    /// <summary>
    /// Marks the card as used on the field directly, without a deck move or sound. This is used
    /// where the cards appear in place rather than slide in.
    /// </summary>
    private void cardShowOnField(int cid) {
        VELDETOPoker model =  m_model as VELDETOPoker;
        model.m_field.cardUse(cid);
    }

    /// <summary>
    /// Queues the showdown sequence. Chips go to the field, the places' cards open and the tips are
    /// hidden. Any board cards still missing are added, the winners are shown in turn, and the next
    /// hand may be offered.
    /// </summary>
    private void onChangeStateFinishView(LGError error, LGData data) {

        VELDETOPoker model =  m_model as VELDETOPoker;
        VELDETOPokerPlaceMy place_my = model.placeMy() as VELDETOPokerPlaceMy;
        LGData ngame = data.node("game.pokers");



        List<int> ts_ids = new List<int>();
        string [] card_arr = new string[]{};

        const float fz = 1.0f;
        float delay_win_start = 0f;

        if(model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish) {

            animHandler.add(pokerView.moveChipsToField);
            animHandler.pause(600);
            animHandler.add(pokerView.openCardsOnPlaces);
            animHandler.pause(400);
            animHandler.add(pokerView.tipsHide);
            animHandler.pause(400);


            // Round 4 or later means the board was already complete, so only earlier rounds fill
            // in the missing cards.
            if(model.m_round < 4) {

                if(ngame.isAttr("table_cards")) {
                    card_arr = ngame.attrStr("table_cards").Split(new char[] {','});
                    foreach(string card_item in card_arr) {
                        // new cards from server
                        if(model.m_field.cardFind(LGCommon.stringToInt(card_item)) == null) {
                            ts_ids.Add(LGCommon.stringToInt(card_item));
                        }
                    }
                }

                // Cards with id 0 or below are not counted.
                int cards_on_table = 0;
                foreach(VELDETOCard card in model.m_field.cards()) {
                    if(card.m_id > 0) {
                        cards_on_table++;
                    }
                }


                delay_win_start += fz;
                if(ts_ids.Count > 0) {

                    // With 4 cards on the board, only the first new card is moved. With 3, every
                    // new card is moved 1600 ms apart. With an empty board and 5 new cards, the
                    // first three appear 400 ms apart and the last two move in 1500 ms apart. Any
                    // other mix queues no card animation.
                    if(cards_on_table == 4) {

                        // move one card
                        animHandler.pause(800);
                        animHandler.add(cardMoveToField, ts_ids[0]);

                    }
                    else if(cards_on_table == 3) {

                        // move the remaining cards
                        for(int i = 0; i < ts_ids.Count; i++) {
                            animHandler.pause(1600);
                            animHandler.add(cardMoveToField, ts_ids[i]);
                        }
                    }
                    else if(cards_on_table == 0 && ts_ids.Count == 5) {

                        // move five cards, no previous cards
                        for(int i = 0; i < 3; i++) {
                            animHandler.pause(400);
                            animHandler.add(cardShowOnField, ts_ids[i]);
                        }

                        for(int i = 3; i < ts_ids.Count; i++) {
                            animHandler.pause(1500);
                            animHandler.add(cardMoveToField, ts_ids[i]);
                        }

                        animHandler.pause(1500);
                    }

                }
            }


            animHandler.add(pokerView.drawPlacesBeforeWin);
            animHandler.add(pokerView.cardsPropertyShadowedOnFinish);

            // Only places that won more than they bet in total get their own win animation. The
            // order follows winnersByPriority.
            List<ILGMPokerPlace> winners = model.winnersByPriority();
            // find real Money winners
            
            List<ILGMPokerPlace> walletWinners = new List<ILGMPokerPlace>();
            for(int i = 0; i < winners.Count; i++) {
                ILGMPokerPlace p = winners[i];
                if (p.win() > p.betAll()) {
                    walletWinners.Add(p);
                }
            }

            // Runs one step past the last winner so each winner's after-win animation plays after
            // the next winner is drawn. With two winners: step 0 draws A, step 1 draws B and ends
            // A, step 2 ends B.
            for(int i = 0; i < walletWinners.Count + 1; i++) {

                if(i < walletWinners.Count) {
                
                    ILGMPokerPlace placW = walletWinners[i];

                    // Draw Winner Combination
                    animHandler.add(pokerView.drawWinPlace, placW);

                    // w is at least 4. For the local place with cards "0,0" and one winner, the
                    // pause is 4200 - 4*200 - 1500 = 1900 ms. For another place with its cards
                    // shown, it is 4200 - 4*500 = 2200 ms.
                    int w = Mathf.Max(walletWinners.Count, 4);
                    int ms = 0;
                    if(placW.cards() == "0,0") {
                        ms = 1500;
                    }
                    animHandler.pause(placW.isMy() ? 4200 - w * 200 - ms : 4200 - w * 500 - ms);
                }
                if(i > 0) {
                    ILGMPokerPlace placPrev = walletWinners[i - 1];
                    //win animation
                    animHandler.add(placPrev.placePoker().drawAfterWin);
                }
            }
            // The end animation gets the full winner list, not just the places that gained money.
            animHandler.add(pokerView.drawWinEnd, winners);

            // Probability clear
            animHandler.add(probabilityClear);

            animHandler.addFromEnd();
            animHandler.pause(700);

            ////////
            //// 	Next Game
            ////////
            if(place_my != null) {
                // The continue action is queued only when the local balance still covers the
                // minimum bet to start a game.
                if(place_my.gameBalance() >= model.minimumBetForGameStarting()) {
                    animHandler.add(place_my.turnContinue);
                }
            }
        }
    }

    // called at user turn
    protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place) {
        // Returns on an error or on missing data. Unlike onTurnOffers, the user nodes are read
        // directly from data, not from a users child.
        if(error != null) {
            return;
        }
        if(data == null) {
            logMsg("onTurnMake data = null", "red");
            return;
        }

        LGData nuser = null;
        int    pid = 0;
        // First pass: every place model is updated before any move is played. Ids are 1-based, as
        // in onChangeStateModel.
        for(int i=0; i < data.nodeCount(); i++) {
            nuser = data.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            nuser = nuser.node("place");
            if(nuser == null) {
                continue;
            }
            pid = nuser.attrInt("id");
            if(m_model.placeAt(pid - 1) is ILGMPokerPlace place_poker) {
                place_poker.updatePlaceModelByXmlData(nuser);
            }
        }
        for(int i=0; i < data.nodeCount(); i++) {
            nuser = data.node(i);
            if(!nuser.isName("user")) {
                continue;
            }
            nuser = nuser.node("place");
            if(nuser == null) {
                continue;
            }
            if(nuser.node("turn") == null) {
                continue;
            }
            pid = nuser.attrInt("id");
            VELDETOGamePlace mplace = m_model.placeAt(pid - 1);
            if(mplace != null) {
                // Only the node for the place that made the turn, and only when it carries a turn
                // child, is played. It is sent to the local or the other-player handler.
                if(mplace.m_id == place.m_id) {

                    if(mplace.isMyPlace()) {
                        VELDETOPokerPlaceMy mpmy = mplace as VELDETOPokerPlaceMy;
                        turnMakeUserPlaceMy(nuser, mpmy.placePoker(), mpmy);
                    }
                    else {
                        VELDETOPokerPlaceOther mpot = mplace as VELDETOPokerPlaceOther;
                        turnMakeUserPlaceOther(nuser, mpot.placePoker(), mpot);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays another player's move on its place view. The coin amount defaults to 0 when absent.
    /// </summary>
    private void turnMakeUserPlaceOther(LGData data, ILGVPokerPlace place, VELDETOPokerPlaceOther mplace) {
        LGData turn = data.node("turn");
        string continue_action = turn.attrStr("action");

        VELDETOPoker.LGPokerActions action = binaryAction(continue_action);
        int coins = 0;
        if(turn.isAttr("coins")) {
            coins = turn.attrInt("coins");
        }
        // A fold or a move into waiting changes the number of players counted by calculateProb, so
        // the probability is requested again.
        if(action == VELDETOPoker.LGPokerActions.LGPokerActionFold) {
            place.fold();
            calculateProb();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCheck) {
            place.check();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionBet) {
            place.bet(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCall) {
            place.call(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionRaise) {
            place.raise(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionAllIn) {
            place.allin(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionInWait) {
            place.inWait();
            calculateProb();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionOutWait) {
            // A place that was out of the game is set back to the no-game state before its view
            // leaves waiting.
            if(mplace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                mplace.placeStateSet(VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame);
            }
            place.outWait();
        }




        // Toggles to default
        EVRONIAPokerPlaceMy place_my = pokerView.placeMy() as EVRONIAPokerPlaceMy;
        // Without a local place view, no toggles are reset.
        if(place_my == null) {
            return;
        }

        // After any betting move by another player, the local toggles are shown again unchecked
        // after 0.5 seconds.
        if(action == VELDETOPoker.LGPokerActions.LGPokerActionFold) {
            place_my.togglesShowWithDelay(0.5f, false);
        }

        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCheck) {
            place_my.togglesShowWithDelay(0.5f, false);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionBet) {
            place_my.togglesShowWithDelay(0.5f, false);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCall) {
            place_my.togglesShowWithDelay(0.5f, false);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionRaise) {
            place_my.togglesShowWithDelay(0.5f, false);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionAllIn) {
            place_my.togglesShowWithDelay(0.5f, false);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionOutWait) {
            if(mplace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                mplace.placeStateSet(VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame);
            }
        }

    }

    /// <summary>
    /// Plays the local player's own confirmed move. It also handles adding and resetting coins, and
    /// does not request a new probability.
    /// </summary>
    private void turnMakeUserPlaceMy(LGData data, ILGVPokerPlace place, VELDETOPokerPlaceMy mplace) {
        LGData turn = data.node("turn");
        string continue_action = turn.attrStr("action");
        logMsg("turnMakeUserPlaceMy action="+continue_action);
        VELDETOPoker.LGPokerActions action = binaryAction(continue_action);
        int coins = 0;
        if(turn.isAttr("coins")) {
            coins = turn.attrInt("coins");
        }
        if(action == VELDETOPoker.LGPokerActions.LGPokerActionFold) {
            place.fold();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCheck) {
            place.check();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionBet) {
            place.bet(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionCall) {
            place.call(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionRaise) {
            place.raise(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionAllIn) {
            place.allin(coins);
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionSetCoins) {
            place.setCoins();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionResetCoins) {
            place.resetCoins();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionInWait) {
            place.inWait();
        }
        else if(action == VELDETOPoker.LGPokerActions.LGPokerActionOutWait) {
            // Same out-of-game to no-game reset as for other players, done before the view leaves
            // waiting.
            if(mplace.placeState() == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame) {
                mplace.placeStateSet(VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame);
            }
            place.outWait();
        }

    }

    public void turnMakeEchoPlaceOther(LGData data, VELDETOPokerPlaceOther place) {
        
    }
    
    public void turnMakeEchoPlaceMy(LGData data, VELDETOPokerPlaceMy place) {
        
    }


}

}
