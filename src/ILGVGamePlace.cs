/*
 * Contract for a single place, holding an alignment string, its VELDETOGamePlace model and the
 * owning ILGVGame. It mirrors most ILGVGame events, mostly without the place argument that
 * ILGVGame passes: role entry and exit, offer, vote and result for game, round, surrender and
 * draw, turns, timeouts, voting and recovery from LGData.
 */
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

public interface ILGVGamePlace {
    string m_align { get; set; }
    VELDETOGamePlace m_model { get; set; }
    ILGVGame m_game { get; set; }
    void create();
    void destroy();
    void enterAsCreator();
    void leaveAsCreator();
    void enterAsWaiter();
    void leaveAsWaiter();
    void enterAsPlayer();
    void leaveAsPlayer();
    void enterAsWatcher();
    void leaveAsWatcher();
    void playerEnter();
    /// <summary>
    /// playerLeaveBefore is declared as a step separate from playerLeave.
    /// </summary>
    void playerLeaveBefore();
    void playerLeave();
    void gameBeginOffer();
    void gameBeginVote(bool vote);
    void update();
    void gameBegin(bool begin);
    void gameEnd();
    void roundBeginOffer();
    void roundBeginVote(bool vote);
    void roundBegin(bool begin);
    void roundEnd();
    void surrenderOffer();
    void surrenderVote(bool vote);
    void surrender(bool surrender);
    void drawOffer();
    void drawVote(bool vote);
    void draw(bool draw);
    void turnOffer();
    /// <summary>
    /// turnOffer comes in two forms, with no argument or with one VELDETOGamePlace, and turnOffers
    /// takes an ArrayList of places.
    /// </summary>
    void turnOffer(VELDETOGamePlace place);
    void turnOffers(ArrayList places);
    void turnMake(bool make);
    void turnMake(bool make, VELDETOGamePlace place);
    /// <summary>
    /// Game and round scores are set through separate int setters.
    /// </summary>
    void setScoreGame(int score);
    void setScoreRound(int score);
    void receive(LGData data);
    void turnTimeIsUpForPlace();
    void gameTimeIsUpForPlace();
    void votingStarted(string subject);
    void votingSuccessful(string subject);
    void votingFailed(string subject);
    void loadRecoverData(LGData data, bool immediate);
    void votingAccept(string subject);
}
