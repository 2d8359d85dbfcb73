/*
 * Builds and tears down the shashki game screen around the VELDETOShashki model that onStart takes
 * from m_model. Entering as player or watcher creates the board and panel views from prefabs and
 * binds them to the model's board and panel. Leaving as waiter, player or watcher destroys those
 * views, and the creator hooks do nothing. setColor copies the seat colors into the model's board
 * and panel: on enter, at each round begin, and after each round end. For game id 39, the
 * convention's layout value 1, 2 or 3 turns on the matching corner overlay; onRoundEnd hides all
 * three again.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Shashki;
using SELSALIO.Game.Shashki.Convention;
using SELSALIO.Game.Shashki.Place;

namespace SELSALIO.Game.Shashki
{
    // Класс EVRONIAShashki
    // ----------------------------
    public class EVRONIAShashki : EVRONIAGame, ILGVShashki
    {
        // Видимые переменные
        // ------------------------

        /// <summary>
        /// Префаб доски.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject boardPrefab;

        /// <summary>
        /// Префаб панели.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject panelPrefab;

        // Скрытые переменные
        // ------------------------
        [NonSerialized]
        public VELDETOShashki m_shashki;

        /// <summary>
        /// Board view created in onEnter and set back to null in onDestroy, so it is null outside a
        /// player or watcher session.
        /// </summary>
        [NonSerialized]
        public EVRONIAShashkiBoard m_board;

        /// <summary>
        /// Panel view with the same lifetime as m_board.
        /// </summary>
        [NonSerialized]
        public EVRONIAShashkiPanel m_panel;

        // Скрытые методы
        //---------------------------------------------

        /// <summary>
        /// Создание в момент перехода в состояние.
        /// </summary>
        void onEnter()
        {
            // создаём доску
            m_board = EVRONIABoard.board(boardPrefab, this, find<RectTransform>("Board")) as EVRONIAShashkiBoard;
            // Copy the anchors, position and size of the "BoardGroup" rect onto the new board so
            // it fills that layout slot.
            RectTransform bg = find<RectTransform>("BoardGroup");
            RectTransform bt = m_board.transform as RectTransform;
            bt.anchorMin = bg.anchorMin;
            bt.anchorMax = bg.anchorMax;
            bt.anchoredPosition = bg.anchoredPosition;
            bt.sizeDelta = bg.sizeDelta;
            // The view is bound to the model board and the colors are written before
            // m_board.update() runs, so that update sees the current colors.
            m_board.m_model = m_shashki.m_board;
            setColor();
            // строим панель
            RectTransform rt = find<RectTransform>("NPanel");
            // The panel takes its position and rotation from the "NPanel" rect; assigning m_model
            // then makes the panel create itself and registers it as the model's view.
            m_panel = EVRONIAShashkiPanel.panel(panelPrefab, this, rt);
            m_panel.m_model = m_shashki.m_panel;
            m_board.update();

            // показываем уголки доски по раскладке
            if (m_shashki.isRoundRun() && m_model.m_adapterHelper.gameId() == 39)
            {
                // Each layout value turns on only its own overlay, and any other value shows none;
                // nothing here hides overlays left on from before.
                if ( (m_model.m_convention as VELDETOShashkiConvention).m_layout == 1 ) 
                    m_board.m_corners1.SetActive( true );
                if ( (m_model.m_convention as VELDETOShashkiConvention).m_layout == 2 ) 
                    m_board.m_corners2.SetActive( true );
                if ( (m_model.m_convention as VELDETOShashkiConvention).m_layout == 3 ) 
                    m_board.m_corners3.SetActive( true );
            }

            // отображаем грани
            if (m_grid != null)
            {
                // Moves the grid's grandparent under the board's parent so both sit in the same
                // container.
                m_grid.transform.parent.parent = m_board.transform.parent;
            }
        }

        // Защищённые методы
        // ---------------------------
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
            // onDestroy checks each view for null, so leaving without having entered does nothing.
            onDestroy();
        }

        protected sealed override void onEnterAsPlayer()
        {
            onEnter();
        }

        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
            onEnter();
        }

        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        /// <summary>
        /// Each view is destroyed and its reference cleared, so a repeated call does nothing and
        /// the next onEnter builds fresh views.
        /// </summary>
        protected sealed override void onDestroy()
        {
            // если есть доска, то уничтожает его и избавляется от ссылки
            if (m_board != null)
            {
                m_board.destroy();
                m_board = null;
            }

            // если есть панель, то уничтожает её и избавляется от ссылки
            if (m_panel != null)
            {
                m_panel.destroy();
                m_panel = null;
            }
        }

        // Получает рабочее место слева.
        private EVRONIAGamePlace placeLeft()
        {
            // Only seats 1 and 2 are checked, in that order; the first one aligned "DL" or "MY" is
            // the left seat, otherwise null.
            EVRONIAGamePlace gp1 = m_places[1];
            if (gp1.m_align.Equals("DL") || gp1.m_align.Equals("MY"))
                return gp1;

            EVRONIAGamePlace gp2 = m_places[2];
            if (gp2.m_align.Equals("DL") || gp2.m_align.Equals("MY"))
                return gp2;

            return null;
        }

        // Получает рабочее место справа.
        private EVRONIAGamePlace placeRight()
        {
            // "DR", "UL" and "UR" count as the right side; a seat whose alignment is none of these
            // is never returned.
            EVRONIAGamePlace gp1 = m_places[1];
            if (gp1.m_align.Equals("DR") || gp1.m_align.Equals("UL") || gp1.m_align.Equals("UR"))
                return gp1;

            EVRONIAGamePlace gp2 = m_places[2];
            if (gp2.m_align.Equals("DR") || gp2.m_align.Equals("UL") || gp2.m_align.Equals("UR"))
                return gp2;

            return null;
        }

        // Устанавливает цвет.
        private void setColor()
        {
            EVRONIAGamePlace leftPlace = placeLeft();
            if (leftPlace != null)
            {
                // цвет доски
                VELDETOGamePlace leftModel = leftPlace.m_model;
                // The exact runtime type is compared, so any model that is not exactly
                // VELDETOShashkiPlace goes to the VELDETOShashkiPlaceMy cast.
                if (leftModel.GetType() == typeof(VELDETOShashkiPlace))
                    m_shashki.m_board.m_color = (leftModel as VELDETOShashkiPlace).m_color;
                else
                    m_shashki.m_board.m_color = (leftModel as VELDETOShashkiPlaceMy).m_color;

                // цвет левой панели
                m_shashki.m_panel.m_colorLeft = m_shashki.m_board.m_color;
            }

            // If no seat is on the right, m_colorRight keeps whatever value it had; the same holds
            // for the left colors when placeLeft returns null.
            EVRONIAGamePlace rightPlace = placeRight();
            if (rightPlace != null)
            {
                VELDETOGamePlace rightModel = rightPlace.m_model;
                // The right place is always read as VELDETOShashkiPlace.
                m_shashki.m_panel.m_colorRight = (rightModel as VELDETOShashkiPlace).m_color;
            }
        }

        // ---------------------------------------------------------------------
        // получает управление при запуске
        protected sealed override void onStart()
        {
            base.onStart();

            // получаем модель
            m_shashki = m_model as VELDETOShashki;
            // The model must be taken here before onEnter or setColor can read m_shashki.
            m_doesShowToolbar = false;

            // показываем уголки доски по раскладке
            if (m_board != null && m_shashki.isRoundRun() && m_model.m_adapterHelper.gameId() == 39)
            {
                // Unlike onEnter, this only shows the overlays if a board view already exists.
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 1)
                    m_board.m_corners1.SetActive(true);
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 2)
                    m_board.m_corners2.SetActive(true);
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 3)
                    m_board.m_corners3.SetActive(true);
            }
        }

        // получает управление при начале и завершении раунда
        protected sealed override void onRoundBegin(bool begin)
        {
            // The hook also fires with false when a round finishes; only the begin call does any
            // work.
            if (begin == false)
                return;

            // Seats can change between rounds, so the colors are read again from the current
            // places.
            setColor();

            // показываем уголки доски по раскладке
            if (m_model.m_adapterHelper.gameId() == 39)
            {
                // Unlike onEnter and onStart, there is no round-running or null-board check here,
                // so m_board must exist when a round begins.
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 1)
                    m_board.m_corners1.SetActive(true);
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 2)
                    m_board.m_corners2.SetActive(true);
                if ((m_model.m_convention as VELDETOShashkiConvention).m_layout == 3)
                    m_board.m_corners3.SetActive(true);
            }
        }

        // получает управление при передаче хода игроку
        protected sealed override void onTurnOffer(VELDETOGamePlace place)
        {
            // ничего не делает
        }

        // получает управление при отказе от хода (сообщается после завершения хода)
        protected sealed override void onTurnMake(bool make, VELDETOGamePlace place)
        {
        }

        // получает управление при завершении раунда (перед показом модального окна)
        protected sealed override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // очищаем панель и скрываем уголки доски
            m_shashki.m_panel.clean();
            // All three overlays are hidden so that the next round shows only the one for its own
            // layout.
            m_board.m_corners1.SetActive(false);
            m_board.m_corners2.SetActive(false);
            m_board.m_corners3.SetActive(false);
            // The colors are written again after the panel is cleaned, taken from the seats as
            // they stand now.
            setColor();
        }

        // получает управление при завершении игры (перед показом модального окна)
        protected sealed override void onGameEnd(VELDETOGameResult result)
        {
        }

        // получает управление при окончании раунда
        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            // No round-end modal is built for this game; the override returns null.
            return null;
        }
    }
}
