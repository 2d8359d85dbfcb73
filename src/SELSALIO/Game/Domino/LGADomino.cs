/*
 * Drives the client side of a domino table on top of LGGameCentralizedBase, turning server data
 * into changes to a VELDETODomino model and its views. onRoundBegin refills the stock and deals
 * each hand. onTurnOffer draws extra bones, marks which of the local player's bones can go on
 * which end, and schedules an automatic pass when nothing fits. onTurnMake replays other players'
 * moves, while turnMakeSelf builds and sends the local player's own move, including the
 * multi-double "osel" case. The fields m_add, m_doubles and m_doublesPlaced carry state from
 * onTurnOffer into turnMakeSelf and onPass, so an offer must arrive before the local player moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Domino.Convention;
using SELSALIO.Game.Domino.Context;
using SELSALIO.Game.Domino.Place;

namespace SELSALIO.Game.Domino
{
    public class LGADomino : LGGameCentralizedBase
    {
        /// <summary>
        /// Number of bones given by the "add" attribute of the current turn offer. It is echoed
        /// back as "countadd" by onPass and turnMakeSelf.
        /// </summary>
        protected int m_add;
        /// <summary>
        /// Doubles in the local hand that fit some end in the current offer. Filled only for
        /// "domino_osel" and cleared at each offer.
        /// </summary>
        protected List<VELDETOBone> m_doubles;
        /// <summary>
        /// Doubles the local player has already placed during this turn, stored as boxed ints of
        /// the form cardId + pos * 1000 + (lock ? 100 : 0).
        /// </summary>
        protected List<object> m_doublesPlaced;
        /// <summary>
        /// Reset to false at each offer in onTurnOffer.
        /// </summary>
        protected bool m_cross;

        /// <summary>
        /// Any view or model left over from an earlier creation is torn down first, so each
        /// onCreate starts from a fresh VELDETODomino and game view. Both must exist before
        /// base.onCreate runs. The double lists are created only after the base call succeeds, so a
        /// failed creation leaves them unset.
        /// </summary>
        protected override bool onCreate()
        {
            if(m_view != null)
            {
                logErr("onCreate% view is not null", "red");
                window.destroyGameView();
                m_view = null;
            }
            if(m_model != null)
            {
                logErr("onCreate% model is not null", "red");
                m_model.destroy();
                m_model = null;
            }
            m_model = new VELDETODomino();
            m_view = (window as EVRONIAGameWindow).LoadGameView();
            if(!base.onCreate())
                return false;
            m_doubles = new List<VELDETOBone>();
            m_doublesPlaced = new List<object>();
            return true;
        }

        protected override void onDestroy()
        {
            // The lists are released before the base teardown.
            m_doubles = null;
            m_doublesPlaced = null;
            base.onDestroy();
        }

        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }

        /// <summary>
        /// On error the convention view stays and is shown again so the creator can retry. On
        /// success it is hidden, destroyed and dropped.
        /// </summary>
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            if(error != null)
            {
                m_conventionView.showConvention();
                return;
            }
            m_conventionView.hide();
            m_conventionView.destroy();
            m_conventionView = null;
        }

        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The game handle is passed in so the convention can load variant-specific settings
            // from the data.
            VELDETODominoConvention convention = new VELDETODominoConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            // The context is built from the received data alone. The null first argument is passed
            // as it stands.
            return new VELDETODominoContext(null, data);
        }
        
        protected sealed override void onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
        }

        /// <summary>
        /// The waiter, player and watcher transitions and the game begin and end notifications are
        /// sealed with empty bodies, so this class ignores them and subclasses cannot hook them.
        /// </summary>
        protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
        {}
        
        protected sealed override void onLeaveAsWaiter(LGError error)
        {}
        
        protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
        {}
        
        protected sealed override void onLeaveAsPlayer(LGError error)
        {}
        
        protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
        {
        }

        protected sealed override void onLeaveAsWatcher(LGError error)
        {}

        protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
        {}
        
        protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
        {}
        
        protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
        {}
        
        protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
        {}
        
        protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
        {}
        
        protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
        {}
        protected sealed override void onGameBeginOffer(LGError error)
        {}

        protected sealed override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
        {}

        protected sealed override void onGameBegin(LGError error, LGData data)
        {}

        protected sealed override void onGameEnd(LGError error, LGData data)
        {}
        
        /// <summary>
        /// A failed round start changes nothing. Otherwise the stock is reset to 28 bones, the
        /// field is emptied, and each hand receives the bones named in its "cards.deal" attribute.
        /// </summary>
        protected override void onRoundBegin(LGError error, LGData data)
        {
            if(error != null)
                return;
            VELDETODomino model = m_model as VELDETODomino;
            model.m_stock.clean();
            model.m_stock.fill(28);
            model.m_field.clean();
            LGData users = data.node("users");
            // Node index i is matched to placeAt(i). Nodes not named "user" still advance i, so
            // the server's node order must match the place order.
            for(int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if(!user.isName("user"))
                    continue;
                VELDETOGamePlace place = m_model.placeAt(i);
                // A mismatch between the place's user and the node's id is only logged. The deal
                // still goes to placeAt(i).
                if(place.m_user.m_id != user.attrInt("id"))
                {
                    logMsg("<color=red><b>onRoundBegin</b></color> invalid place order in context");
                }
                // An exact type check separates other players' places from the local player's
                // place, which is cast to VELDETODominoPlaceMy.
                if(place.GetType() == typeof(VELDETODominoPlace))
                {
                    (place as VELDETODominoPlace).m_hand.clean();
                    // bonesUse takes the bones listed in the deal string out of the stock set, and
                    // move transfers them into this place's hand with a 0.1 argument.
                    model.m_stock.bonesUse(user.attrStr("cards.deal")).move(model.m_stock, (place as VELDETODominoPlace).m_hand, 0.1f);
                    continue;
                }
                (place as VELDETODominoPlaceMy).m_hand.clean();
                model.m_stock.bonesUse(user.attrStr("cards.deal")).move(model.m_stock, (place as VELDETODominoPlaceMy).m_hand, 0.1f);
            }
            // m_scoreRound counts (value1 - 1) + (value2 - 1) over every bone in the local hand.
            // For example, bones with values 1/4 and 2/2 give 0 + 3 + 1 + 1 = 5.
            VELDETODominoPlaceMy placeMy = model.placeMy() as VELDETODominoPlaceMy;
            if(placeMy != null)
            {
                placeMy.m_scoreRound = 0;
                for(int i = 0; i < placeMy.m_hand.boneCount(); i++)
                {
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value1 - 1;
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value2 - 1;
                }
            }
            LGApplication.app().sounds().playDominoShuffle(0, 1);
        }
        
        /// <summary>
        /// Builds the round-result table. Each place's old m_scoreGame is the begin score and
        /// "game.score" from the server is the end score, so the round gain is end minus begin and
        /// m_scoreGame is overwritten here.
        /// </summary>
        protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
        {
            VELDETOGameRoundResult result = new VELDETOGameRoundResult();
            LGData users = data.node("users");
            // The arrays are indexed by place.m_id, and only ids 1 to 4 are examined below, so
            // there are five slots.
            int[] userScoreRound = new int[5];
            int[] userScoreBegin = new int[5];
            int[] userScoreEnd = new int[5];
            bool[] roundWin = new bool[5];
            bool[] gameWin = new bool[5];
            int maxScore = 0;
            int maxWinScore = 0;
            for(int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if(user.isName("user"))
                {
                    VELDETOGamePlace place = m_model.placeAt(i);
                    userScoreBegin[place.m_id] = place.m_scoreGame;
                    userScoreRound[place.m_id] = place.m_scoreRound;
                    place.m_scoreGame = user.attrInt("game.score");
                    userScoreEnd[place.m_id] = place.m_scoreGame;
                    if(maxScore < userScoreEnd[place.m_id])
                        maxScore = userScoreEnd[place.m_id];
                    if(maxWinScore < userScoreEnd[place.m_id] - userScoreBegin[place.m_id])
                        maxWinScore = userScoreEnd[place.m_id] - userScoreBegin[place.m_id];
                }
            }
            for(int i = 1; i <= 4; i++)
            {
                // A place is marked as a round winner when its own gain is positive. A place is
                // marked as a game winner when its total equals the highest positive total. For
                // example, if scores go from 10 and 20 to 25 and 20, the gains are 15 and 0 and
                // the highest total is 25, so the first place both wins the round and leads the
                // game.
                if(maxWinScore > 0 && userScoreEnd[i] - userScoreBegin[i] > 0)
                    roundWin[i] = true;
                if(maxScore > 0 && userScoreEnd[i] >= maxScore)
                    gameWin[i] = true;
            }
            // The classical variant uses localization keys with a "1" suffix. The second argument
            // of localizable is the fallback text.
            bool classical = gameHandle() == "domino_classical";
            for(int i = 0; i < m_model.placeCount(); i++)
            {
                VELDETOGamePlace place = m_model.placeAt(i);
                result.add(place.m_user.m_user, 
                    userScoreEnd[place.m_id] - userScoreBegin[place.m_id],
                    roundWin[place.m_id] ? localizable("domino.game.round_vyigral" + (classical ? "1" : ""), "won") : "", 
                    userScoreEnd[place.m_id],
                    gameWin[place.m_id] ? localizable("domino.game.vyigryvaet" + (classical ? "1" : ""), "wins") : "");
            }
            // The local running round score is reset once the result is built.
            VELDETODominoPlaceMy placeMy = m_model.placeMy() as VELDETODominoPlaceMy;
            if(placeMy != null)
                placeMy.m_scoreRound = 0;
            return result;
        }
        
        /// <summary>
        /// An offer without a "user" node is ignored. One without a "turn" child means it is not
        /// the local player's move, so the hand's active and shadowed marks are cleared and
        /// m_wasReplace is reset.
        /// </summary>
        protected sealed override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            LGData user = data.node("user");
            if(user == null)
                return;
            VELDETODomino model = m_model as VELDETODomino;
            VELDETODominoPlaceMy placeMy = model.placeMy() as VELDETODominoPlaceMy;
            user = user.node("turn");
            if(user == null)
            {
                if(placeMy != null && placeMy.m_hand.m_view != null)
                {
                    placeMy.m_hand.m_view.bonesPropertyActive(null, false, true);
                    placeMy.m_hand.m_view.bonesPropertyShadowed(null, false, true);
                }
                model.m_wasReplace = false;
                return;
            }
            // "countadd" draws that many bones from the stock into the offered place's hand. The
            // third move argument is 0 when m_wasReplace is set, otherwise 0.7 + 0.1 * i, and the
            // sound call receives the matching 0 or 0.7.
            int countadd = user.attrInt("countadd");
            if(countadd != 0)
            {
                VELDETOBoneSet boneset = model.m_stock.bonesUseCount(countadd);
                VELDETODominoPlace pplace = model.placeById(place.m_id) as VELDETODominoPlace;
                for(int i = 0; i < boneset.boneCount(); i++)
                    boneset.boneAt(i).move(model.m_stock, pplace.m_hand, model.m_wasReplace ? 0 : 0.7f + 0.1f * i);
                LGApplication.app().sounds().playDominoDobor(model.m_wasReplace ? 0 : 0.7f, 1);
            }
            m_add = 0;
            // "add" names the exact bones drawn. Their count is kept in m_add for the reply. The
            // exact type check picks the right hand type for the cast.
            if(user.isAttr("add"))
            {
                string dealadd = user.attrStr("add");
                VELDETOBoneSet add = model.m_stock.bonesUse(dealadd);
                m_add = add.boneCount();
                VELDETOGamePlace pplace = model.placeById(place.m_id);
                if(pplace.GetType() == typeof(VELDETODominoPlace))
                {
                    for(int i = 0; i < m_add; i++)
                        add.boneAt(i).move(model.m_stock, (pplace as VELDETODominoPlace).m_hand, model.m_wasReplace ? 0 : 0.7f + 0.1f * i);
                }
                else
                {
                    for(int i = 0; i < m_add; i++)
                        add.boneAt(i).move(model.m_stock, (pplace as VELDETODominoPlaceMy).m_hand, model.m_wasReplace ? 0 : 0.7f + 0.1f * i);
                }
                LGApplication.app().sounds().playDominoDobor(model.m_wasReplace ? 0 : 0.7f, 1);
            }
            if(placeMy != null)
            {
                // Playable ends are rebuilt from zero for each offer.
                for(int i = 0; i < placeMy.m_hand.boneCount(); i++)
                    placeMy.m_hand.boneAt(i).m_possibleMoves = 0;
                if(m_add != 0)
                {
                    // With the game option on, the whole hand is shadowed first, and playable sets
                    // are unshadowed below. When bones were added, the extra argument grows with
                    // their number, for example 1 + 3 * 0.1 = 1.3 for three bones.
                    if(model.isGameOption() && placeMy.m_hand.m_view != null)
                        placeMy.m_hand.m_view.bonesPropertyShadowed(null, true, true, 1 + m_add * 0.1f);
                }
                else if(model.isGameOption() && placeMy.m_hand.m_view != null)
                    placeMy.m_hand.m_view.bonesPropertyShadowed(null, true, true);
                m_doubles.Clear();
                m_doublesPlaced.Clear();
                m_cross = false;
                bool pass = true;
                // Attributes set1 to set4 each list playable bones for one end. Only the last
                // ';'-separated entry is looked up in the hand. Each bone found gets bit k set, so
                // a bone playable on ends 1 and 3 ends up with m_possibleMoves 2 + 8 = 10.
                for(int k = 1; k < 5; k++)
                {
                    string setname = "set" + k.ToString();
                    if(!user.isAttr(setname))
                        continue;
                    // Any set attribute means the player has a move, so no automatic pass is
                    // needed.
                    pass = false;
                    string[] setarray = user.attrStr(setname).Split(';');
                    string setlast = setarray[setarray.Length - 1];
                    VELDETOBoneSet set = placeMy.m_hand.bonesFind(setlast);
                    for(int i = 0; i < set.boneCount(); i++)
                    {
                        VELDETOBone bone = set.boneAt(i);
                        bone.m_possibleMoves += 1 << k;
                        // In "domino_osel" each playable double is collected once, even when it
                        // fits several ends.
                        if(gameHandle() == "domino_osel" && bone.m_value1 == bone.m_value2 && !m_doubles.Contains(bone))
                            m_doubles.Add(bone);
                    }
                    if(m_add != 0)
                    {
                        if(model.isGameOption() && placeMy.m_hand.m_view != null)
                            placeMy.m_hand.m_view.bonesPropertyShadowed(set, false, false, 1 + m_add * 0.1f);
                        if(placeMy.m_hand.m_view != null)
                            placeMy.m_hand.m_view.bonesPropertyActive(set, true, false, 1 + m_add * 0.1f);
                    }
                    else
                    {
                        if(model.isGameOption() && placeMy.m_hand.m_view != null)
                            placeMy.m_hand.m_view.bonesPropertyShadowed(set, false, false);
                        if(placeMy.m_hand.m_view != null)
                            placeMy.m_hand.m_view.bonesPropertyActive(set, true, false);
                    }
                }
                // Lock choices are offered only when there are playable doubles on a non-empty
                // field and there are either at least two of them or the model already has a
                // cross.
                if(m_doubles.Count > 0 && model.m_field.boneCount() > 0)
                    if(m_doubles.Count >= 2 || model.m_cross)
                        model.locksOffer();
                // With no playable set after bones were added, a pass is sent automatically after
                // 500 ms, or after 1500 ms when m_wasReplace is set.
                if(pass && user.isAttr("add"))
                {
                    eventSign("domino_pass", onPass);
                    eventSchedule("domino_pass", 1, model.m_wasReplace ? 500 : 1500, model.m_wasReplace ? 500 : 1500, null);   
                }
                model.m_wasReplace = false;
                // The round score is recomputed because the hand may have grown during this offer.
                placeMy.m_scoreRound = 0;
                for(int i = 0; i < placeMy.m_hand.boneCount(); i++)
                {
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value1 - 1;
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value2 - 1;
                }
            }
        }
        
        /// <summary>
        /// The handler unsubscribes itself first so the scheduled event sends only one pass. The
        /// pass is an empty turn except for "countadd" when bones were added. The hand's marks are
        /// then cleared.
        /// </summary>
        private void onPass(LGEvent e)
        {
            eventUnsign("domino_pass", this.onPass);
            LGData dataTurn = LGData.lgData("turn");
            if(m_add != 0)
                dataTurn.attrAddInt("countadd", m_add);
            gameTurnMake(dataTurn);
            VELDETODomino model = m_model as VELDETODomino;
            VELDETODominoPlaceMy placeMy = model.placeMy() as VELDETODominoPlaceMy;
            placeMy.m_hand.m_view.bonesPropertyActive(null, false, true);
            placeMy.m_hand.m_view.bonesPropertyShadowed(null, false, true);
        }
        
        /// <summary>
        /// Replays moves received from the server. Only the node whose place matches the acting
        /// place is applied. A wrong user id stops the scan after logging. The local player's own
        /// move is skipped because turnMakeSelf has already applied it through turnMakeUserMy.
        /// </summary>
        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            if(data == null)
                return;
            for(int i = 0; i < data.nodeCount(); i++)
            {
                LGData user = data.node(i);
                if(!user.isName("user") || user.node("turn") == null)
                    continue;
                VELDETODominoPlace pplace = m_model.placeAt(i) as VELDETODominoPlace;
                if(pplace != null && pplace.m_id == place.m_id)
                {
                    if(pplace.m_user.m_id != user.attrInt("id"))
                    {
                        logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn");
                        break;
                    }
                    if (!pplace.isMyPlace())
                        turnMakeUser(user, pplace);
                }
            }
        }
        
        /// <summary>
        /// Applies each "turn.endN" attribute as a bone taken from the hand and placed on the
        /// field, and blue-highlights the placed bones. The wire value is offset by 11 to get the
        /// bone id, so "turn.end1" = 05 becomes bone 16.
        /// </summary>
        protected void turnMakeUser(LGData data, VELDETODominoPlace place)
        {
            VELDETODomino model = m_model as VELDETODomino;
            bool cross = false;
            if(data.isAttr("turn.cross"))
                cross = true;
            VELDETOBoneSet set = new VELDETOBoneSet();
            if(data.isAttr("turn.end1"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock1"))
                    lck = true;
                int cardId = data.attrInt("turn.end1") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                model.turnWithBone(bone, 1, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end2"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock2"))
                    lck = true;
                int cardId = data.attrInt("turn.end2") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                // "end2" maps to field position 3 and "end3" to position 2. Ends 1 and 4 map
                // directly.
                model.turnWithBone(bone, 3, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end3"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock3"))
                    lck = true;
                int cardId = data.attrInt("turn.end3") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId); 
                model.turnWithBone(bone, 2, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end4"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock4"))
                    lck = true;
               int cardId = data.attrInt("turn.end4") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId); 
                model.turnWithBone(bone, 4, cross, lck);
                set.boneAdd(bone);
            }
            model.m_field.m_view.bonesPropertyHighlightedBlue(set, true, true);
        }

        /// <summary>
        /// Has the same mapping and id offset as turnMakeUser, but for the local player's hand
        /// type. turnMakeSelf feeds it a one-turn "data" node built locally.
        /// </summary>
        protected void turnMakeUserMy(LGData data, VELDETODominoPlaceMy place)
        {
            VELDETODomino model = m_model as VELDETODomino;
            bool cross = false;
            if(data.isAttr("turn.cross"))
                cross = true;
            VELDETOBoneSet set = new VELDETOBoneSet();
            if(data.isAttr("turn.end1"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock1"))
                    lck = true;
                int cardId = data.attrInt("turn.end1") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                model.turnWithBone(bone, 1, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end2"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock2"))
                    lck = true;
                int cardId = data.attrInt("turn.end2") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                model.turnWithBone(bone, 3, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end3"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock3"))
                    lck = true;
                int cardId = data.attrInt("turn.end3") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                model.turnWithBone(bone, 2, cross, lck);
                set.boneAdd(bone);
            }
            if(data.isAttr("turn.end4"))
            {
                bool lck = false;
                if(data.isAttr("turn.lock4"))
                    lck = true;
                int cardId = data.attrInt("turn.end4") + 11;
                VELDETOBone bone = place.m_hand.boneUse(cardId);
                model.turnWithBone(bone, 4, cross, lck);
                set.boneAdd(bone);
            }
            model.m_field.m_view.bonesPropertyHighlightedBlue(set, true, true);
        }
        
        /// <summary>
        /// cardId is two decimal digits, so cardId / 10 == cardId % 10 detects a double. For
        /// example, 33 gives 3 == 3. The special path runs only when more than one double was
        /// offered and the field already has bones.
        /// </summary>
        public void turnMakeSelf(int cardId, int pos, bool lck)
        {
            VELDETODomino model = m_model as VELDETODomino;
            if(m_doubles.Count > 1 && (cardId / 10) == (cardId % 10) && model.m_field.boneCount() > 0)
            {
                // With a cross already on the field, each double is applied locally at once but
                // sent to the server only in one combined turn. A double 33 placed on end 2 with a
                // lock is stored as 33 + 2000 + 100 = 2133.
                if(model.m_cross)
                {
                    LGData dataTurn = LGData.lgData("turn");
                    dataTurn.attrAddStr("end" + pos.ToString(), cardId.ToString("D2"));
                    if(lck)
                        dataTurn.attrAddInt("lock" + pos.ToString(), 1);
                    if(m_add != 0)
                        dataTurn.attrAddInt("countadd", m_add);
                    m_doublesPlaced.Add(cardId + pos * 1000 + (lck ? 100 : 0));
                    LGData data = LGData.lgData("data");
                    data.nodeAdd(dataTurn);
                    VELDETODominoPlaceMy place = model.placeMy() as VELDETODominoPlaceMy;
                    turnMakeUserMy(data, place);
                    // Once every offered double is placed, the stored entries are decoded. 2133 /
                    // 1000 = 2 gives the end, 2133 % 100 = 33 gives the card, and 2133 % 1000 =
                    // 133 > 99 gives the lock. They are rebuilt into one turn.
                    if(m_doubles.Count == m_doublesPlaced.Count)
                    {
                        LGData dataTurnMy = LGData.lgData("turn");
                        if(m_add != 0)
                            dataTurnMy.attrAddInt("countadd", m_add);
                        for(int i = 0; i < m_doublesPlaced.Count; i++)
                        {
                            int ipos = (int)m_doublesPlaced[i] / 1000; 
                            int icardId = (int)m_doublesPlaced[i] % 100;
                            bool ilock = ((int)m_doublesPlaced[i] % 1000) > 99;
                            dataTurnMy.attrAdd("end" + ipos.ToString(), icardId.ToString("D2"));
                            if(ilock)
                                dataTurnMy.attrAddInt("lock" + ipos.ToString(), 1);
                        }
                        // The place light turns white only while the hand still has bones.
                        if (place.m_hand.boneCount() > 0)
                            place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                        gameTurnMake(dataTurnMy);
                        model.locksHide();
                        place.m_hand.m_view.bonesPropertyActive(null, false, true);
                        place.m_hand.m_view.bonesPropertyShadowed(null, false, true);
                    }
                    else
                    {
                        // Not all doubles are placed yet, so only the remaining doubles are left
                        // active for the next pick. In "domino_osel" the lock choices are offered
                        // again.
                        if (model.isGameOption())
                            place.m_hand.m_view.bonesPropertyShadowed(null, true, true);
                        VELDETOBoneSet set = new VELDETOBoneSet();
                        for(int i = 0; i < m_doubles.Count; i++)
                            set.boneAdd(m_doubles[i]);
                        if (model.isGameOption())
                            place.m_hand.m_view.bonesPropertyShadowed(set, false, false);
                        place.m_hand.m_view.bonesPropertyActive(set, true, true);
                        if(gameHandle() == "domino_osel")
                            model.locksOffer();
                    }
                }
                else if(lck)
                {
                    // Choosing a lock with no cross places every offered double at once. Each goes
                    // on the lowest end whose bit is set in its m_possibleMoves, and its wire id
                    // is the bone id minus 11.
                    VELDETODominoPlaceMy place = model.placeMy() as VELDETODominoPlaceMy;
                    for(int i = 0; i < m_doubles.Count; i++)
                    {
                        VELDETOBone bone = m_doubles[i];
                        int doubleId = bone.m_id - 11;

                        int p;
                        for(p = 1; p < 5; p++)
                        {
                            if((bone.m_possibleMoves & (1 << p)) != 0)
                                break;
                        }
                        LGData dataTurn = LGData.lgData("turn");
                        dataTurn.attrAddStr("end" + p.ToString(), doubleId.ToString("D2"));
                        dataTurn.attrAddInt("lock" + p.ToString(), 1);
                        m_doublesPlaced.Add(doubleId + p * 1000 + 100);
                        LGData data = LGData.lgData("data");
                        data.nodeAdd(dataTurn);
                        turnMakeUserMy(data, place);
                    }
                    // The combined turn is rebuilt from m_doublesPlaced with the same decoding as
                    // above, then sent.
                    LGData dataTurnMy = LGData.lgData("turn");
                    if(m_add != 0)
                        dataTurnMy.attrAddInt("countadd", m_add);
                    for(int i = 0; i < m_doublesPlaced.Count; i++)
                    {
                        int ipos = (int)m_doublesPlaced[i] / 1000; 
                        int icardId = (int)m_doublesPlaced[i] % 100;
                        bool ilock = ((int)m_doublesPlaced[i] % 1000) > 99;
                        dataTurnMy.attrAdd("end" + ipos.ToString(), icardId.ToString("D2"));
                        if(ilock)
                            dataTurnMy.attrAddInt("lock" + ipos.ToString(), 1);
                    }
                    if (place.m_hand.boneCount() > 0)
                        place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                    gameTurnMake(dataTurnMy);
                    model.locksHide();
                    place.m_hand.m_view.bonesPropertyActive(null, false, true);
                    place.m_hand.m_view.bonesPropertyShadowed(null, false, true);
                }
                else
                {
                    // Without a lock, the chosen double is sent as a single move marked "cross".
                    // Here the turn is sent before it is applied locally.
                    LGData dataTurn = LGData.lgData("turn");
                    dataTurn.attrAddStr("end" + pos.ToString(), cardId.ToString("D2"));
                    dataTurn.attrAddStr("cross", cardId.ToString());
                    if(m_add != 0)
                        dataTurn.attrAddInt("countadd", m_add);
                    gameTurnMake(dataTurn);
                    model.locksHide();
                    LGData data = LGData.lgData("data");
                    data.nodeAdd(dataTurn);
                    VELDETODominoPlaceMy place = model.placeMy() as VELDETODominoPlaceMy;
                    turnMakeUserMy(data, place);
                    if (place.m_hand.boneCount() > 0)
                        place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                    place.m_hand.m_view.bonesPropertyActive(null, false, true);
                    place.m_hand.m_view.bonesPropertyShadowed(null, false, true);
                }
            }
            else
            {
                // In an ordinary move, a double played in "domino_osel" onto a non-empty field
                // with no cross yet is marked "cross".
                LGData dataTurn = LGData.lgData("turn");
                dataTurn.attrAddStr("end" + pos.ToString(), cardId.ToString("D2"));
                if(lck)
                    dataTurn.attrAddInt("lock" + pos.ToString(), 1);
                if(gameHandle() == "domino_osel" && model.m_field.boneCount() != 0 && !model.m_cross && (cardId / 10) == (cardId % 10))
                    dataTurn.attrAddStr("cross", cardId.ToString("D2"));
                if(m_add != 0)
                    dataTurn.attrAddInt("countadd", m_add);
                gameTurnMake(dataTurn);
                model.locksHide();
                LGData data = LGData.lgData("data");
                data.nodeAdd(dataTurn);
                VELDETODominoPlaceMy place = model.placeMy() as VELDETODominoPlaceMy;
                turnMakeUserMy(data, place);
                if (place.m_hand.boneCount() > 0)
                    place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                place.m_hand.m_view.bonesPropertyActive(null, false, true);
                place.m_hand.m_view.bonesPropertyShadowed(null, false, true);
            }
            // The local round score is recomputed from the hand that remains after the move, with
            // the same formula as in onRoundBegin.
            VELDETODominoPlaceMy placeMy = model.placeMy() as VELDETODominoPlaceMy;
            if(placeMy != null)
            {
                placeMy.m_scoreRound = 0;
                for(int i = 0; i < placeMy.m_hand.boneCount(); i++)
                {
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value1 - 1;
                    placeMy.m_scoreRound += placeMy.m_hand.boneAt(i).m_value2 - 1;
                }
            }
        }
    }
}
