/*
 * Keeps seat state for the board game: VELDETOShashkiPlace holds a seat's player color and scores,
 * and VELDETOShashkiPlaceMy is the local player's seat, which also sends moves. Both reset through
 * the base clear, whose onClear hook zeroes the round score only when no round runs, and the game
 * score and color only when no game runs. Both copy their place's running flag into a left or
 * right highlight on the game panel on each timer update.
 */
namespace SELSALIO.Game.Shashki.Place
{
    using System.Collections.Generic;
    using SELSALIO.Common;
    using SELSALIO.Models;
    using SELSALIO.Game.Common.Place;

    public class VELDETOShashkiPlace : VELDETOGamePlace
    {
        /// <summary>
        /// Set from server data in parseData, and reset to 0 whenever clear runs while no game is
        /// running.
        /// </summary>
        public int m_color;

        public VELDETOShashkiPlace() 
        {
            m_color = 0;
        }

        public VELDETOShashkiPlace(int id, VELDETOPlace place, VELDETOUser user) : 
            base(id, place, user)
        {
            m_color = 0;
        }

        override protected sealed void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);
        }

        override protected sealed bool onCreate()
        {
            m_color = 0;
            clear();
            return true;
        }

        override protected sealed void onDestroy()
        {
            clear();
        }

        override protected sealed void onClear()
        {
            // Scores survive a clear while their round or game is still running.
            if (!m_game.isRoundRun())
            {
                m_scoreRound = 0;
            }
            if (!m_game.isGameRun())
            {
                m_scoreGame = 0;
                m_color = 0;
            }
        }

        override protected sealed void onPlayerEnter(VELDETOGameUser user) 
        {
            clear();
        }

        override protected sealed void onPlayerLeave(VELDETOGameUser user) 
        {
            // Leaving calls clear with 0.1f and round end with 1.5f, while entering calls it with
            // no argument.
            clear(0.1f);
        }

        override protected sealed void onGameEnd() 
        {
        }

        override protected sealed void onRoundEnd() 
        {
            clear(1.5f);
        }

        override protected sealed void onTimerUpdate() 
        {
            base.onTimerUpdate();

            ILGVGamePlace view = m_view;
            // The view alignment picks the panel highlight: DL drives the left one, DR and UL the
            // right one, and any other alignment changes nothing; m_game must be a VELDETOShashki.
            if (view.m_align.Equals("DL"))
            {
                (m_game as VELDETOShashki).m_panel.m_selectLeft = (m_place.m_running);
            }
            else if (view.m_align.Equals("DR"))
            {
                (m_game as VELDETOShashki).m_panel.m_selectRight = (m_place.m_running);
            }
            else if (view.m_align.Equals("UL"))
            {
                (m_game as VELDETOShashki).m_panel.m_selectRight = (m_place.m_running);
            }
        }

        public void parseData(LGData data)
        {
            // Color is always read from the game node, but each score is replaced only when its
            // attribute (scoreraund or score) is present; otherwise the old value stays.
            LGData json = data.node("game");
            m_color = json.attrInt("color");
            if (json.isAttr("scoreraund"))
            {
                m_scoreRound = json.attrInt("scoreraund");
            }
            if (json.isAttr("score"))
            {
                m_scoreGame = json.attrInt("score");
            }
        }
    }

    public class VELDETOShashkiPlaceMy : VELDETOGamePlaceMy
    {
        public VELDETOShashki m_gameShashki;
        public bool m_auto;
        public int m_color;
        public List<string> m_changes;

        public VELDETOShashkiPlaceMy()
        {
            m_auto = true;
            m_color = 0;
        }

        public VELDETOShashkiPlaceMy(int id, VELDETOPlace place, VELDETOUser user) :
            base(id, place, user)
        {
            m_auto = true;
            m_color = 0;
        }

        override protected sealed void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);
        }

        override protected sealed bool onCreate()
        {
            // The local seat starts occupied and caches the game cast to VELDETOShashki.
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
            m_auto = true;
            m_color = 0;
            m_changes = null;
            m_gameShashki = m_game as VELDETOShashki;
            clear();
            return true;
        }

        override protected sealed void onDestroy()
        {
            clear();
        }

        override protected sealed void onClear()
        {
            if (!m_game.isRoundRun())
            {
                m_scoreRound = 0;
            }
            if (!m_game.isGameRun())
            {
                m_scoreGame = 0;
                m_color = 0;
            }
        }

        override protected sealed void onPlayerEnter(VELDETOGameUser user)
        {
            clear();
        }

        override protected sealed void onPlayerLeave(VELDETOGameUser user)
        {
            clear(0.1f);
        }

        override protected sealed void onGameEnd()
        {
        }

        override protected sealed void onRoundEnd()
        {
            clear(1.5f);
        }

        override protected sealed void onTimerUpdate()
        {
            // The local seat always drives the left highlight, whatever its view alignment.
            base.onTimerUpdate();
            (m_game as VELDETOShashki).m_panel.m_selectLeft = (m_place.m_running);
        }

        /// <summary>
        /// path is a comma-separated list of cells; for game id 39 only its first and last entries
        /// are sent, as begin and end, e.g. "12,19,26" gives begin 12 and end 26. For any other id
        /// the whole string goes in set, and m_adapterHelper must be an LGAShashki.
        /// </summary>
        public void move(string path)
        {
            LGData data = new LGData("turn");
            var adapter = (m_game.m_adapterHelper as LGAShashki);
            if (adapter.gameId() == 39) 
            {
                data.attrAddStr("begin", path.Split(',')[0]);
                data.attrAddStr("end", path.Split(',')[path.Split(',').Length - 1]);
            }
            else {
                data.attrAddStr("set", path);
            }
            adapter.gameTurnMake(data);
        }
    }
}
