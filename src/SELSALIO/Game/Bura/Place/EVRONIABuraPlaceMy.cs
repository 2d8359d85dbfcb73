/*
 * Drives the local player's Bura seat. On first use it binds the place model, creates the hand
 * view and trick view, and hides the four coloured buttons. The hand is click-based on web,
 * Windows and Mac, and the plain active hand elsewhere. updateBura runs on user updates while the
 * game runs: it marks which cards are playable and highlighted and picks at most one action button
 * ("all", "bura" or "max"). updateBura2 can also submit a turn automatically. Whenever an action
 * button appears, the back button is shown and the nick label hidden, and the reverse when no
 * action is offered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Convention;

namespace SELSALIO.Game.Bura.Place
{
  public class EVRONIABuraPlaceMy : EVRONIAGamePlaceMy, ILGVBuraPlaceMy
  {
    public EVRONIACardHandActive m_hand;
    public EVRONIACardTrick m_trick;

    public Transform m_nick;

    /// <summary>
    /// Null until onStart or updateBura binds it; both use that null as their first-time setup
    /// flag.
    /// </summary>
    [NonSerialized]
    public VELDETOBuraPlace m_bura;

    protected override void onSetModel(VELDETOGamePlace model)
    {
      base.onSetModel(model);
    }

    /// <summary>
    /// On first run it binds the model before base.onStart and builds the hand and trick
    /// afterwards. If updateBura has already bound the model, only the nick label is looked up
    /// again before the base start.
    /// </summary>
    protected override void onStart()
    {
      if (m_bura == null)
      {
        m_bura = m_model as VELDETOBuraPlace;
        // Each Find in the chain needs the previous level to exist; a missing level makes the next
        // call throw a NullReferenceException.
        m_nick = transform.Find("BasePlace").Find("GameBasePlaceMY2(Clone)").Find("Label - Nick");

        base.onStart();
        
        if(LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
        {
          m_hand = EVRONIACardHandActiveClick.handActive(m_bura.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
        }
        else
        {
          m_hand = EVRONIACardHandActive.handActive(m_bura.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
        }

        m_hand.m_swiping = true;
        m_hand.m_dragging = true;

        m_trick = EVRONIACardTrick.trick(m_bura.m_trick, m_game as EVRONIAGame, this, "Trash");

        buttonTitleEmpty(localizable("game.game_exit"));

        m_buttonWhite.gameObject.SetActive(false);
        m_buttonRed.gameObject.SetActive(false);
        m_buttonYellow.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(false);

        this.setScoreGame(m_bura.m_scoreGame);
        this.setScoreRound(m_bura.m_scoreRound);
      }
      else
      {
        m_nick = transform.Find("BasePlace").Find("GameBasePlaceMY2(Clone)").Find("Label - Nick");

        base.onStart();
      }
    }

    protected sealed override void onEnterAsCreator()
    {
    }

    protected sealed override void onLeaveAsCreator()
    {
    }

    protected sealed override void onEnterAsWaiter()
    {
    }

    protected sealed override void onLeaveAsWaiter()
    {
      onDestroy();
    }

    protected sealed override void onEnterAsPlayer()
    {
    }

    protected sealed override void onLeaveAsPlayer()
    {
      onDestroy();
    }

    protected sealed override void onEnterAsWatcher()
    {
    }

    protected sealed override void onLeaveAsWatcher()
    {
      onDestroy();
    }

    /// <summary>
    /// Seat controls are refreshed only while the game is running.
    /// </summary>
    protected override void onUserUpdate()
    {
      if (m_game.m_model.isGameRun())
      {
        updateBura();
      }
    }

    /// <summary>
    /// Empty, so the leave hooks above do nothing for this seat.
    /// </summary>
    protected sealed override void onDestroy()
    {
    }

    /// <summary>
    /// The immediate flag applies only to this restore and is reset to false right after.
    /// </summary>
    protected sealed override void onLoadRecoverData(LGData data, bool immediate)
    {
      if (m_hand != null)
      {
        m_hand.m_immediate = immediate;
        m_hand.restore();
        m_hand.m_immediate = false;
      }
    }

    /// <summary>
    /// Repeats the first-time setup from onStart, so an update that arrives before onStart still
    /// has a hand, a trick and hidden buttons to work with.
    /// </summary>
    public void updateBura()
    {
      if (m_bura == null)
      {
        m_bura = m_model as VELDETOBuraPlace;
        m_nick = transform.Find("BasePlace").Find("GameBasePlaceMY2(Clone)").Find("Label - Nick");

        if (LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
        {
          m_hand = EVRONIACardHandActiveClick.handActive(m_bura.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
        }
        else
        {
          m_hand = EVRONIACardHandActive.handActive(m_bura.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
        }

        m_hand.m_swiping = true;
        m_hand.m_dragging = true;

        m_trick = EVRONIACardTrick.trick(m_bura.m_trick, m_game as EVRONIAGame, this, "Trash");

        buttonTitleEmpty(localizable("game.game_exit"));

        m_buttonWhite.gameObject.SetActive(false);
        m_buttonRed.gameObject.SetActive(false);
        m_buttonYellow.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(false);

        this.setScoreGame(m_bura.m_scoreGame);
        this.setScoreRound(m_bura.m_scoreRound);
      }

      // A missed turn or a stopped game leaves only the back button showing, with the nick hidden
      // and no card state changed.
      if (m_model.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss || !m_bura.m_game.isGameRun())
      {
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)
        {
          m_nick.gameObject.SetActive(false);
        }
        return;
      }

      EVRONIABura game = m_bura.m_game.m_view as EVRONIABura;

      if (m_hand != null)
      {
        foreach (EVRONIACard card in m_hand.cards())
        {
          // Cards are playable only when this place is the next to move.
          card.m_active = game.m_bura.next() == m_bura.m_id;

          int card_id = card.m_model.m_id;

          // Combo entries are stored negated: a card with id 5 is highlighted when the combo
          // contains -5.
          if (game.m_comboCards != null && game.m_comboCards.Count > 0 && game.m_comboCards.Contains(-card_id))
          {
            card.highlighted = true;
          }           
          else
          {
            card.highlighted = false;
          }
        }
      }

      m_buttonRed.gameObject.SetActive(false);
      m_buttonGreen.gameObject.SetActive(false);

      if (m_buttonBack != null)
      {
        m_buttonBack.gameObject.SetActive(false);
      }
      if (m_nick != null)
      {
        m_nick.gameObject.SetActive(true);
      }

      // Checked first: being next with exactly one available card offers the red "all" button and
      // ends the update.
      if (game.m_bura.next() == m_bura.m_id && game.m_availCards.Count == 1)
      {
        m_buttonRed.gameObject.SetActive(true);
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)
        {
          m_nick.gameObject.SetActive(false);
        }
        this.buttonTitleRed(localizable("bura.bura_game_all", "all"));
        return;
      }
      else if (game.m_bura.current() == m_bura.m_id)
      {
        // When win by bura is on and the field is empty (counted without gaps), the next player is
        // offered the green "bura" button.
        if (game.m_bura.m_winByBura == 2 && game.m_bura.m_field.cardCountNoGap() == 0)
        {
          if (game.m_bura.next() == m_bura.m_id)
          {
            m_buttonGreen.gameObject.SetActive(true);
            if (m_buttonBack != null)
            {
              m_buttonBack.gameObject.SetActive(true);
            }
            if (m_nick != null)
            {
              m_nick.gameObject.SetActive(false);
            }
            this.buttonTitleGreen(localizable("bura.bura", "bura"));
            return;
          }
        }
        else
        {
          if (game.m_bura.next() == m_bura.m_id)
          {
            // Otherwise the green "max" button appears when a max set exists and no combo cards
            // are marked.
            if (game.m_maxCards != null && game.m_comboCards.Count == 0)
            {
              m_buttonGreen.gameObject.SetActive(true);
              if (m_buttonBack != null)
              {
                m_buttonBack.gameObject.SetActive(true);
              }
              if (m_nick != null)
              {
                m_nick.gameObject.SetActive(false);
              }
              this.buttonTitleGreen(localizable("bura.bura_game_max", "max"));
            }
          }
        }
      }
    }

    /// <summary>
    /// If a strong play is available and the automatic check passes, the turn is sent at once. If a
    /// strong play is available without auto, the green "turn" button is shown with a sound.
    /// Otherwise the bura claim is checked using cardCount rather than cardCountNoGap. Failing
    /// that, the buttons are reset and the "all" and "bura" cases are retried.
    /// </summary>
    public void updateBura2()
    {
      EVRONIABura game = m_bura.m_game.m_view as EVRONIABura;

      if (game.checkStrongAvail())
      {
        if (game.checkAuto())
        {
          // Joins the chosen card ids with commas, for example [3, 17, 22] becomes "3,17,22"; the
          // first index means the list must hold at least one id.
          String cards = game.m_cards[0].ToString();
          for (int i = 1; i < game.m_cards.Count; i++)
          {
            cards = cards + "," + game.m_cards[i].ToString();
          }
          game.m_bura.turn(cards);
          
          m_buttonRed.gameObject.SetActive(false);
          m_buttonGreen.gameObject.SetActive(false);
          if (m_buttonBack != null)
          {
            m_buttonBack.gameObject.SetActive(false);
          }
          if (m_nick != null)
          {
            m_nick.gameObject.SetActive(true);
          }

          return;
        }
        m_buttonRed.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(true);
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)
        {
          m_nick.gameObject.SetActive(false);
        }

        this.buttonTitleGreen(localizable("bura.bura_game_turn", "turn"));

        LGApplication.app().sounds().playCardPut(0.0f);

        return;
      }

      if (game.m_bura.m_winByBura == 2 && game.m_bura.m_field.cardCount() == 0 && game.m_bura.next() == m_bura.m_id)
      {
        m_buttonRed.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(true);
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)
        {
          m_nick.gameObject.SetActive(false);
        }
        this.buttonTitleGreen(localizable("bura.bura", "bura"));
        return;
      }


      m_buttonRed.gameObject.SetActive(false);
      m_buttonGreen.gameObject.SetActive(false);

      if (m_buttonBack != null)
      {
        m_buttonBack.gameObject.SetActive(false);
      }
      if (m_nick != null)
      {
        m_nick.gameObject.SetActive(true);
      }

      LGApplication.app().sounds().playCardPut(0.0f);

      if (game.m_bura.next() == m_bura.m_id && game.m_availCards.Count == 1)
      {
        m_buttonRed.gameObject.SetActive(true);
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)        
        {
          m_nick.gameObject.SetActive(false);
        }
        this.buttonTitleRed(localizable("bura.bura_game_all", "all"));
        return;
      }
      else if (game.m_bura.current() == m_bura.m_id && game.m_bura.m_winByBura == 2 && game.m_bura.m_field.cardCount() == 0 && game.m_bura.next() == m_bura.m_id)
      {
        m_buttonGreen.gameObject.SetActive(true);
        if (m_buttonBack != null)
        {
          m_buttonBack.gameObject.SetActive(true);
        }
        if (m_nick != null)
        {
          m_nick.gameObject.SetActive(false);
        }
        this.buttonTitleGreen(localizable("bura.bura", "bura"));
      }
    }

    /// <summary>
    /// Hides every action button and brings the nick label back, the same reset that follows an
    /// automatic turn.
    /// </summary>
    public void blockButton()
    {
      m_buttonRed.gameObject.SetActive(false);
      m_buttonGreen.gameObject.SetActive(false);
      if (m_buttonBack != null)
      {
        m_buttonBack.gameObject.SetActive(false);
      }
      if (m_nick != null)
      {
        m_nick.gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Clears the hand and trick views and refreshes the round score label.
    /// </summary>
    protected sealed override void onGameEnd()
    {
      m_hand.clean();
      m_trick.clean();

      this.setScoreRound(m_bura.m_scoreRound);
    }

    protected sealed override void onRoundEnd()
    {
      this.setScoreRound(m_bura.m_scoreRound);
    }

    /// <summary>
    /// The score always comes from m_bura.m_scoreRound. During a running round with face-down on
    /// and no bura claim, it shows a white "?". The first update after a "?" reveals the score in
    /// green above 30 and red otherwise, so 45 shows green and 28 red. Later updates show it in
    /// white.
    /// </summary>
    public override void setScoreRound(int score)
    {
      if (((m_bura.m_game.m_convention as VELDETOBuraConvention).m_facedown == 2) && m_bura.m_game.isRoundRun() && ((m_bura.m_game as VELDETOBura).buraClaim() == -1))
      {
        m_scoreRoundLabel.text = "?";
        m_scoreRoundLabel.color = Color.white;
      }
      else
      {
        if (m_scoreRoundLabel.text == "?")
        {
          m_scoreRoundLabel.text = m_bura.m_scoreRound.ToString();
          m_scoreRoundLabel.color = (m_bura.m_scoreRound > 30) ? Color.green : Color.red;
        }
        else
        {
          m_scoreRoundLabel.text = m_bura.m_scoreRound.ToString();
          m_scoreRoundLabel.color = Color.white;
        }
      }
    }


  }
}
