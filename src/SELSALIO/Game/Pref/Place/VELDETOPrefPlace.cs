/*
 * Models one seat at a three-seat card table. It holds the seat's hand and trick piles, its
 * bidding and whist flags, and its score counters, and it reacts to lifecycle callbacks from the
 * base game place. Server updates arrive through updatePlaceModelByXmlData, which copies scores
 * while a game runs and, during a round, replays this seat's bid, whist or pass choice for the
 * game's current state. Card actions (taking the prikup, discarding, playing, collecting a trick)
 * check the game state first and then move cards between this hand, the shared fields, the deck
 * and the trash. Several actions also change the two neighbouring seats, found through placeById
 * with seat ids 1 to 3 arranged in a ring.
 */
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Pref.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Common;
using SELSALIO.Models;
namespace SELSALIO.Game.Pref.Place
{
  //-------------------------------------------------------------------------------------------------
  public class VELDETOPrefPlace : VELDETOGamePlace, ILGMPrefPlace
  {
    /// <summary>
    /// Set in onCreate by casting m_game, so onCreate must run before any method here that reads
    /// game state; nearly all of them dereference it.
    /// </summary>
    public VELDETOPref     m_gamePref     = null;
    /// <summary>
    /// Null when no view is attached or the view is of another type; every use below is guarded.
    /// </summary>
    public EVRONIAPrefPlace m_placePref    = null;
    private VELDETOCardHand m_hand = null;
    private VELDETOCardTrick m_trick = null;

  public VELDETOCardHand hand()
  {
    return m_hand;
  }
  public VELDETOCardTrick trick()
  {
    return m_trick;
  }

    /// <summary>
    /// The six bidding-related properties (first hand, order, declarer, whist, half whist, pass)
    /// call updatePref after every assignment, even when the value does not change. A reset that
    /// assigns all six therefore refreshes the view six times. The remaining properties only store
    /// their value.
    /// </summary>
    public bool m_firstHand { get { return _m_firstHand; } set { _m_firstHand = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public VELDETOPref.LGPrefOrder m_order { get { return _m_order; } set { _m_order = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public bool m_declarer { get { return _m_declarer; } set { _m_declarer = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public bool m_whist { get { return _m_whist; } set { _m_whist = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public bool m_halfWhist { get { return _m_halfWhist; } set { _m_halfWhist = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public bool m_pass { get { return _m_pass; } set { _m_pass = value; if (m_placePref != null) m_placePref.updatePref(); } }
    public bool m_vzyatkaChallenger { get { return _m_vzyatkaChallenger; } set { _m_vzyatkaChallenger = value; } }
    public bool m_vzyatkaWinner { get { return _m_vzyatkaWinner; } set { _m_vzyatkaWinner = value; } }
    public int m_pulya { get { return _m_pulya; } set { _m_pulya = value; } }
    public int m_mountain { get { return _m_mountain; } set { _m_mountain = value; } }
    public int m_whistLeft { get { return _m_whistLeft; } set { _m_whistLeft = value; } }
    public int m_whistRight { get { return _m_whistRight; } set { _m_whistRight = value; } }
    public string m_cards { get { return _m_cards; } set { _m_cards = value; } }
    public bool m_myTurn { get { return _m_myTurn; } set { _m_myTurn = value; } }
    public bool m_myTurnPassCard { get { return _m_myTurnPassCard; } set { _m_myTurnPassCard = value; } }
    public bool m_selfGame { get { return _m_selfGame; } set { _m_selfGame = value; } }

    private bool _m_firstHand = false;
    private VELDETOPref.LGPrefOrder _m_order;
    private bool _m_declarer = false;
    private bool _m_whist = false;
    private bool _m_halfWhist = false;
    private bool _m_pass = false;
    private bool _m_vzyatkaChallenger = false;
    private bool _m_vzyatkaWinner = false;
    private int  _m_pulya = 0;
    private int  _m_mountain = 0;
    private int  _m_whistLeft = 0;
    private int  _m_whistRight = 0;
    private string _m_cards;
    private bool _m_myTurn = false;
    private bool _m_myTurnPassCard = false;
    private bool _m_selfGame = false;

    //-----------
    public VELDETOPrefPlace(int id, VELDETOPlace place, VELDETOUser user)
      : base(id, place, user)
    {
    }

    //--------------------
    protected sealed override void onSetView(ILGVGamePlace view)
    {
      // The cast reads m_view, so it must come after the base call.
      base.onSetView(view);
      m_placePref = m_view as EVRONIAPrefPlace;
      // Refreshes once so the new view shows flags that were set before it was attached.
      if (m_placePref != null) m_placePref.updatePref();
    }


    //------------
    protected sealed override bool onCreate()
    {
      m_gamePref = m_game as VELDETOPref;
      m_hand = VELDETOCardHand.hand();
      // m_nullify starts set here and is cleared only for open or misere play
      // (updatePlaceModelByXmlData, openCards); each time it is cleared, a view refresh follows.
      m_hand.m_nullify = true;
      // Ids are derived from the seat id so that each seat's piles stay distinct, e.g. seat 2 gets
      // hand 2001 and trick 2002.
      m_hand.m_id = m_id * 1000 + 1;
      // These are calls on the card class, not on this seat, so every seat's onCreate repeats them
      // with the same orders.
      VELDETOCard.setSuitsOrder("1,2,3,4");
      VELDETOCard.setValuesOrder("7,8,9,10,J,Q,K,A");
      m_trick = VELDETOCardTrick.trick();
      m_trick.m_id = m_id * 1000 + 2;
      m_scoreRound = 0;
      // Unlike onClear, this reset runs without checking whether a round or game is running.
      m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
      m_declarer = false;
      m_whist = false;
      m_halfWhist = false;
      m_pass = false;
      m_vzyatkaChallenger = false;
      m_vzyatkaWinner = false;
      m_cards = "";
      m_myTurn = false;
      m_myTurnPassCard = false;
      m_selfGame = false;
      m_firstHand = false;
      m_scoreGame = 0;
      m_pulya = 0;
      m_mountain = 0;
      m_whistLeft = 0;
      m_whistRight = 0;
      clear();
      return true;
    }

    //--------
    protected override void onDestroy()
    {
      clear();
    }

    //--------
    protected override void onClear()
    {
      // Resets in two levels. While a round runs, nothing is cleared. Between rounds of a running
      // game, only per-round state is reset. Once no game runs, the game totals are reset as well.
      if (m_game.isRoundRun()) return;
      m_hand.m_nullify = true;
      m_hand.clean();
      m_trick.clean();
      setScoreRound(0);
      m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
      m_declarer = false;
      m_whist = false;
      m_halfWhist = false;
      m_pass = false;
      m_vzyatkaChallenger = false;
      m_vzyatkaWinner = false;
      m_cards = "";
      m_myTurn = false;
      m_myTurnPassCard = false;
      m_selfGame = false;
      // First hand, game score, pulya, mountain and both whist counters survive between rounds and
      // are reset only after this return is passed.
      if (m_game.isGameRun()) return;
      m_firstHand = false;
      setScoreGame(0);
      m_pulya = 0;
      m_mountain = 0;
      m_whistLeft = 0;
      m_whistRight = 0;
    }

    //--------
    protected override void onEnterAsCreator()
    {
    }

    //--------
    protected override void onLeaveAsCreator()
    {
    }

    //--------
    protected override void onEnterAsWaiter()
    {
    }

    //--------
    protected override void onLeaveAsWaiter()
    {
    }

    //--------
    protected override void onEnterAsPlayer()
    {
    }

    //--------
    protected override void onLeaveAsPlayer()
    {
    }

    //--------
    protected override void onEnterAsWatcher()
    {
    }

    //--------
    protected override void onLeaveAsWatcher()
    {
    }

    //--------
    protected override void onPlayerEnter(VELDETOGameUser user)
    {
      // Each membership or end event clears with its own argument: 0 on entry, 0.1 on leave, and
      // 1.5 after a round or game ends.
      clear(0.0f);
    }
    //--------
    protected override void onPlayerLeave(VELDETOGameUser user)
    {
      clear(0.1f);
    }

    //--------
    protected override void onGameBeginOffer()
    {
    }

    //--------
    protected override void onGameBeginVote(bool vote)
    {
    }

    //--------
    protected override void onGameBegin(bool begin)
    {
    }

    //--------
    protected override void onGameEnd()
    {
      clear(1.5f);
    }

    //--------
    protected override void onRoundBeginOffer()
    {
    }

    //--------
    protected override void onRoundBeginVote(bool vote)
    {
    }

    //--------
    protected override void onRoundBegin(bool begin)
    {
      // Only an actual begin refreshes the hand view; begin false does nothing.
      if (begin)
      {
        if (m_placePref != null) m_placePref.updateHandView();
      }

    }

    //--------
    protected override void onRoundEnd()
    {
      clear(1.5f);
    }
    //--------
    protected override void onSurrenderOffer()
    {
    }

    //--------
    protected override void onSurrenderVote(bool vote)
    {
    }

    //--------
    protected override void onSurrender(bool surrender)
    {
    }

    //--------
    protected override void onDrawOffer()
    {
    }

    //--------
    protected override void onDrawVote(bool vote)
    {
    }

    //--------
    protected override void onDraw(bool draw)
    {
    }

    //-------------------
    protected override void onTimerUpdate()
    {
      base.onTimerUpdate();
      // This runs on every timer tick, so it overrides lights set elsewhere. During play, blue
      // marks the seat holding the trick flag; in the other states, blue marks the declarer. Any
      // other seat gets green if its place is running, else none. For example, the white light
      // doSetBid gives a losing bidder becomes green or none on the next tick.
      if (m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateGame ||
         m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateSelfGame)
      {
        if (m_vzyatkaChallenger)
          m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
        else
          m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
      }
      else
      {
        if (m_declarer)
          m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
        else
          m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
      }

    }

    //--------
    protected override void onTurnOffer()
    {
    }

    //--------
    protected override void onTurnOffer(VELDETOGamePlace place)
    {
    }

    //--------
    protected override void onTurnMake(bool make)
    {
    }

    //--------
    protected override void onTurnMake(bool make, VELDETOGamePlace place)
    {
    }

    //-----------
    public void updatePlaceModelByXmlData(LGData data)
    {
      // Game totals are read only while a game runs; the per-round fields below are read only
      // while a round also runs.
      if (!m_gamePref.isGameRun()) return;
      LGData gData = data.node("game");
      setScoreGame(gData.attrInt("score"));
      setScoreRound(gData.attrInt("scoreround"));
      // Presence alone decides this flag: any value of the firsthand attribute counts as true.
      m_firstHand = gData.isAttr("firsthand");
      m_pulya = gData.attrInt("bullet");
      m_mountain = gData.attrInt("mount");
      m_whistLeft = gData.attrInt("vistleft");
      m_whistRight = gData.attrInt("vistright");
      if (!m_gamePref.isRoundRun()) return;
      m_vzyatkaChallenger = gData.isAttr("bank");
      m_vzyatkaWinner = gData.isAttr("clear");
      // Read from the outer data node, not from the game child node.
      m_cards = data.attrStr("cards.onhands");
      // Both turn flags are reset on every update so they reflect only this message. "other"
      // counts only together with "turn".
      m_myTurn = false;
      m_myTurnPassCard = false;
      if (gData.isAttr("turn"))
      {
        m_myTurn = true;
        if (gData.isAttr("other"))
          m_myTurnPassCard = true;
      }
      // The default of -1 means no answer is replayed, because the checks below test for values
      // above 0.
      int oldanswer = -1;
      if (gData.isAttr("oldanswer"))
      {
        oldanswer = gData.attrInt("oldanswer");
      }
      // Without a type attribute this stays empty, so none of the "order", "vist" or "pass"
      // branches below match.
      string typePlay = "";
      if(gData.isAttr("type"))
      {
        typePlay = gData.attrStr("type");
      }
      if(gData.isAttr("typeplay"))
      {
        // Writes the game type into the shared game object, and the switch below reads it, so this
        // must come first.
        m_gamePref.m_gameType = (VELDETOPref.LGPrefGameType)gData.attrInt("typeplay");
      }

      switch (m_gamePref.m_state)
      {
        case VELDETOPref.LGPrefState.LGPrefStateTorgovlya:
          // During bidding, a replayed earlier answer becomes this seat's bid; in raspasy every
          // seat is also marked as passing.
          if (oldanswer > 0) setBid((VELDETOPref.LGPrefOrder)oldanswer);

          if(m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
          {
            m_pass = true;
          }          
          break;
        case VELDETOPref.LGPrefState.LGPrefStateSnos:
          {
            // setBid accepts only the bidding and Snos states, so it works here. A seat typed
            // "order" takes the game's order, and any other seat passes.
            if (typePlay.Equals("order"))
            {
              setBid(m_gamePref.m_order);
            }
            else
            {
              setBid(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
            }
          }
          break;
        case VELDETOPref.LGPrefState.LGPrefStateZakaz:
          {
            // setOrder requires the Zakaz state or later, which this case satisfies.
            if (typePlay.Equals("order"))
            {
              setOrder(m_gamePref.m_order);
            }
            else
            {
              setOrder(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
            }
          }
          break;
        case VELDETOPref.LGPrefState.LGPrefStateMisereSelect:
          // The flags are cleared first and then rebuilt from typePlay and then from oldanswer.
          // Both steps can set a flag, so, e.g., type "vist" with an old pass answer leaves both
          // whist and pass true. m_declarer is not cleared, so whist and pass stay ignored for a
          // declarer.
          m_order = 0;
          m_whist = false;
          m_pass = false;
          if (typePlay.Equals("order"))
          {
            setOrder(m_gamePref.m_order);
          }
          else if (typePlay.Equals("vist"))
            {
              whist();
            }
            else if (typePlay.Equals("pass"))
            {
              pass();
            }
          if (oldanswer > 0)
          {
            if (oldanswer == (int)VELDETOPref.LGPrefAnswer.LGPrefAnswerWhist) whist();
            else if (oldanswer == (int)VELDETOPref.LGPrefAnswer.LGPrefAnswerPass) pass();
          }
          break;
        default:
          // Relies on the state enum's ordering: later phases compare greater.
          if (m_gamePref.m_state >= VELDETOPref.LGPrefState.LGPrefStateWhist)
          {
            if (typePlay.Equals("order"))
            {
              setOrder(m_gamePref.m_order);
            }
            else if (typePlay.Equals("vist"))
            {
              whist();
            }
            else if (typePlay.Equals("pass"))
            {
              pass();
            }            
          }

          // From OpenOrClose on, a seat with no order, no whist and no pass defaults to whist,
          // unless it is the declarer, whom whist() ignores.
          if (m_gamePref.m_state >= VELDETOPref.LGPrefState.LGPrefStateOpenOrClose && m_order <= 0 && !m_whist && !m_pass)
          {
            whist();
          }


          if (m_gamePref.m_state >= VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
          {
            // In an open game only the non-declarers' hands are revealed; in misere every hand is
            // revealed, including the declarer's.
            if (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen)
            {
              if (!m_declarer)
              {
                m_hand.m_nullify = false;
                if (m_placePref != null) m_placePref.updateHandView();
              }
            }
            else if (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
            {
              m_hand.m_nullify = false;
              if (m_placePref != null) m_placePref.updateHandView();
            }
          }
          break;
      }
    }

    //-------------------
    public void getCardsFromDeckWithDelay(float delay)
    {
      // A zero delay builds the cards from the string and moves them with no source pile. Any
      // other delay takes those cards from the game deck and animates them. The empty-string early
      // return exists only on the zero-delay path.
      if (delay == 0.0f)
      {
        if (m_cards.Length == 0) return;
        VELDETOCardSet.set(m_cards).move(null, m_hand);
      }
      else
      {
        m_gamePref.m_deck.cardsUse(m_cards).move(m_gamePref.m_deck, m_hand, delay);
      }
    }

    //-------------
    private void doSetBid(VELDETOPref.LGPrefOrder bid)
    {
      // A pass and a zero order both clear the order and the declarer flag.
      if( bid == VELDETOPref.LGPrefOrder.LGPrefOrderPass ||
        bid == 0)
      {
        m_order = 0;
        m_declarer = false;
        m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
      }
      else
      {
        m_order = bid;
        // Neighbours wrap around the ring of ids 1 to 3: seat 3 has right 1 and left 2; seat 1 has
        // right 2 and left 3.
        int rightId = m_id + 1 > 3 ? 1 : m_id + 1;
        ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
        VELDETOPref.LGPrefOrder rightOrder = rightPlace.m_order;
        int leftId = m_id - 1 < 1 ? 3 : m_id - 1;
        ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
        VELDETOPref.LGPrefOrder leftOrder = leftPlace.m_order;
        // Enum values are compared, and the bid must be strictly higher than both neighbours'
        // orders. On a tie with either neighbour, this seat is not declarer and the neighbours'
        // flags are left unchanged.
        if (bid > rightOrder && bid > leftOrder)
        {
          rightPlace.m_declarer = false;
          rightPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
          leftPlace.m_declarer = false;
          leftPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
          m_declarer = true;
          m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
        }
        else
        {
          m_declarer = false;
          m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
        }
        // This bid also zeroes both neighbours' orders, after the declarer has been decided above.
        if( bid == VELDETOPref.LGPrefOrder.LGPrefOrder10NoPrikup)
        {
          rightPlace.m_order = 0;
          leftPlace.m_order = 0;
        }        
      }
    }

    //--------
    public void setBid(VELDETOPref.LGPrefOrder bid)
    {
      // setBid and setOrder share doSetBid. This one works only during bidding and Snos; setOrder
      // works from Zakaz on.
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya &&
         m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos) return;
      doSetBid(bid);
    }



    //--------
    public void getPrikupCardsWithDelay(float delay)
    {
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos) return;
      // Cards move into the hand only while the line field holds fewer than three cards without
      // gaps.
      if (m_gamePref.m_lineField.cardCountNoGap() >= 3) return;
      m_gamePref.m_lineField.cardsUse().move(m_hand, delay);
      LGApplication.app().sounds().playCardPrikup(delay, 1.0f);
    }

    //-------------
    public void snestiTwoCardsWithDelay(VELDETOCardSet cards, float delay)
    {
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos) return;
      // Discards only if the set, matched by its string form, is found in this hand.
      if (m_hand.cardsFind(cards.toString()) == null) return;
      cards.move(m_gamePref.m_trash, delay);
      LGApplication.app().sounds().playCardPut(delay, 1.0f);
    }
    //--------
    public void setOrder(VELDETOPref.LGPrefOrder order)
    {
      if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz) return;
      doSetBid(order);
    }

    //--------
    public void setExitWithout3()
    {
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateZakaz) return;
      if ((m_gamePref.m_convention as VELDETOPrefConvention).m_exitWithout3 == false) return;
      if (m_declarer == false) return;
      m_order = VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3;
    }

    //--------
    public void whist()
    {
      // whist and pass are ignored before Zakaz and for the declarer.
      if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz) return;
      if (m_declarer) return;
      m_whist = true;
    }

    //--------
    public void halfWhist()
    {
      // halfWhist works only in the Whist state. It also clears the pass flag on both neighbours,
      // which refreshes their views through their property setters.
      if(m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)return;
      if (m_declarer) return;
      m_halfWhist = true;
      int rightId = m_id + 1 > 3 ? 1 : m_id + 1;
      ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
      rightPlace.m_pass = false;
      int leftId = m_id - 1 < 1 ? 3 : m_id - 1;
      ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
      leftPlace.m_pass = false;
    }

    //--------
    public void pass()
    {
      if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz) return;
      if (m_declarer) return;
      m_pass = true;
    }

    //--------
    public void openCards(VELDETOCardSet cards)
    {
      // Logged before the guards, so every call is recorded, including rejected ones.
      logMsg("openCards " + m_index + " " + m_id + " " + (m_whist ? "whist" : "-") + " " + (m_pass ? "pass" : "-"));
      if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateMisereSelect) &&
          (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateOpenOrClose) &&
          (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)) return;
      if( m_gamePref.m_gameType != VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen &&
          m_gamePref.m_gameType != VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere ) return;

      // Reveals the hand and refreshes the view before the cards arrive, and only for open or
      // misere play in the three listed states.
      m_hand.m_nullify = false;
      if (m_placePref != null) m_placePref.updateHandView();
      cards.move(m_hand);
      LGApplication.app().sounds().playCardPrikup(0.0f, 1.0f);
    }

    //--------
    public VELDETOCard cardToHit(int cid)
    {
      // Looks the card up by id first. If that fails, the last card in the hand is used only when
      // its id is still 0, and it is relabelled with cid; e.g. asking for 17 turns a last card
      // with id 0 into card 17.
      VELDETOCard card = m_hand.cardFind(cid);
      if (card != null) return card;
      if (m_hand.cardCount() == 0)
      {
        logErr("cardToHit index out of bounds");
        return null;
      }
      card = m_hand.cardAt(m_hand.cardCount() - 1);
      if (card == null) return null;
      if (card.m_id == 0)
      {
        card.m_id = cid;
        return card;
      }
      return null;
    }

    //--------
    public void offerHitCardsWithDelay(VELDETOCardSet cards, float delay)
    {
      // Highlighting applies only during play, with a hand view, and for a seat whose pass flag is
      // set.
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) return;
      if (m_hand.m_view == null) return;
      if (!m_pass) return;

      // If the offered cards are in the hand, they are activated and unshadowed; in open or misere
      // play, the whole hand of the whist seat is also shadowed. Otherwise every card in this hand
      // is deactivated.
      if (m_hand.cardsFind(cards.toString()) != null)
      {
        m_hand.m_view.cardsPropertyActive(cards, true, true);
        m_hand.m_view.cardsPropertyShadowed(cards, false, true);
        if (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen ||
           m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
        {
          ILGMPrefPlace whistPlace = m_gamePref.getWhistPlace();
          if (whistPlace != null && whistPlace.hand().m_view != null)
          {
            whistPlace.hand().m_view.cardsPropertyShadowed(null, true, false);
          }
        }
      }
      else
      {
        m_hand.m_view.cardsPropertyActive(null, false, false);
        m_hand.m_view.cardsPropertyShadowed(null,false, false);
      }
    }

    //-----------
    public void turnHitCardWithDelay(VELDETOCard card, float delay)
    {
      // Repeats hitCardWithDelay's guards and adds the pass-flag check. hitCardWithDelay returns
      // nothing, so the turn message below is sent whether or not the card actually moved.
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) return;
      if (card == null) return;
      if (m_hand.cardFind(card.m_id) == null) return;
      if (m_gamePref.m_roundField.cardCountNoGap() >= 3) return;
      if (!m_pass) return;


      hitCardWithDelay(card, delay);
      // The turn message carries the game state and the played card's id.
      LGData data = LGData.lgData("turn");
      data.attrAddInt("gamestate", (int)m_gamePref.m_state);
      data.attrAddInt("set",card.m_id);
      (m_game.m_adapterHelper as LGAPref).gameTurnMake(data);
      if (m_hand.m_view != null)
      {
        m_hand.m_view.cardsPropertyActive(null, false, true);
        m_hand.m_view.cardsPropertyShadowed(null, false, true);
        if (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen ||
           m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
        {
          ILGMPrefPlace whistPlace = m_gamePref.getWhistPlace();
          if (whistPlace != null && whistPlace.hand().m_view != null)
          {
            whistPlace.hand().m_view.cardsPropertyShadowed(null, false, false);
          }
        }
      }
    }

    //------------
    public void hitCardWithDelay(VELDETOCard card, float delay)
    {
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) return;
      if (card == null) return;
      if (m_hand.cardFind(card.m_id) == null) return;
      if (m_gamePref.m_roundField.cardCountNoGap() >= 3) return;

      int rightId = m_id + 1 > 3 ? 1 : m_id + 1;
      ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
      int leftId = m_id - 1 < 1 ? 3 : m_id - 1;
      ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
      // A seat may play only if its hand is not smaller than both neighbours' hands: 9 cards
      // against 10 and 10 is refused, while 10 against 10 and 9 is allowed.
      if (m_hand.cardCountNoGap() < rightPlace.hand().cardCountNoGap() &&
         m_hand.cardCountNoGap() < leftPlace.hand().cardCountNoGap()) return;

      // The seat id picks the slot in the round field, so seat 1 plays into slot 0.
      card.move(m_gamePref.m_roundField, m_id - 1, delay);
      LGApplication.app().sounds().playCardPut(delay, 1.0f);
    }

    //--------
    public void getVzyatkaWithDelay(VELDETOCardSet cards, float delay)
    {
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) return;
      // A trick is taken only when it has exactly three cards and they are found in the round
      // field.
      if (cards.cardCountNoGap() != 3) return;
      if (m_gamePref.m_roundField.cardsFind(cards.toString()) == null) return;
      // The trick flags are exclusive: this seat sets both of its flags and clears them on both
      // neighbours, with matching lights.
      m_vzyatkaChallenger = true;
      m_vzyatkaWinner = true;
      m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
      int rightId = m_id + 1 > 3 ? 1 : m_id + 1;
      ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
      rightPlace.m_vzyatkaChallenger = false;
      rightPlace.m_vzyatkaWinner = false;
      rightPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
      int leftId = m_id - 1 < 1 ? 3 : m_id - 1;
      ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
      leftPlace.m_vzyatkaChallenger = false;
      leftPlace.m_vzyatkaWinner = false;
      leftPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

      // This local list of card objects hides the m_cards property. The card ids are saved before
      // the cards move to the trick pile.
      System.Collections.Generic.List<VELDETOCard> m_cards = cards.cards();
      System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
      for (int i = 0;i< m_cards.Count;i++)
      {
        list.Add(m_cards[i].m_id);
      }
      m_gamePref.saveLastVzyatka(list);

      cards.move(m_trick, delay);
      LGApplication.app().sounds().playCardTrick(delay, 1.0f);
    }

    //--------
    public void cancelOfferSelfGameDueToReluctancePlace()
    {
      // Works only during play or self game. It clears the self-game flag on whichever seat
      // currently has the turn, which need not be this one.
      if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame &&
         m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame) return;
      (m_game.m_adapterHelper as LGAPref).gameTurnOfferCancel(m_place);
      ILGMPrefPlace turnPlace = m_gamePref.getTurnPlace();
      if(turnPlace!=null)
        turnPlace.m_selfGame = false;
    }

  }
}
