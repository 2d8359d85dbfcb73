using System;

#if UNITY_5_4_OR_NEWER
using UnityEngine;
#else
#endif

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Shashki;

namespace SELSALIO.Game.Shashki
{
    // Класс EVRONIAShashkiPanel
    // -----------------------
    public class EVRONIAShashkiPanel : EVRONIAGameObject, ILGVShashkiPanel
    {
        // Скрытые переменные
        // --------------------------
        [NonSerialized]
        private VELDETOShashkiPanel _m_model;

        [NonSerialized]
        private EVRONIAGame m_owner;

        /// <summary>
        /// Свойство указывающее на модель.
        /// </summary>
        public VELDETOShashkiPanel m_model
        {
            get
            {
                return _m_model;
            }

            set
            {
                if (_m_model == value)
                {
                    return;
                }
                VELDETOShashkiPanel old = _m_model;
                _m_model = value;
                if (old != null && _m_model == null)
                {
                    destroy();
                }
                if (_m_model != null)
                {
                    _m_model.m_view = this;
                    create();
                }
            }
        }

        // Общедоступные методы
        // ---------------------------------
        /// <summary>
        /// Создаёт рабочее место nardi_panel из префаба.
        /// </summary>
        /// <param name="prefab">Указать префаб nardi_panel.</param>
        /// <param name="parent">Указать контейнер nardi_panel'а.</param>
        /// <param name="place">Указать позицию для nardi_panel'а.</param>
        /// <returns>Место для гл. меню</returns>
        static public EVRONIAShashkiPanel panel(EVRONIAObject prefab, EVRONIAGame parent, RectTransform place)
        {
            GameObject go = prefab.instantiate();
            go.transform.SetParent(parent.transform, false);
            EVRONIAShashkiPanel nPanel = go.GetComponent<EVRONIAShashkiPanel>();
            nPanel.transform.position = place.position;
            nPanel.transform.localRotation = place.localRotation;
            nPanel.m_owner = parent;
            return nPanel;
        }

        // Скрытые методы
        // -----------------------------

        // прототипируем
        protected override void onAwake()
        {
            base.onAwake();
            m_name = "nardi_panel";
            stateAdd("none");
            stateAdd("left_white");
            stateAdd("left_white_select_left");
            stateAdd("left_white_select_right");
            stateAdd("left_black");
            stateAdd("left_black_select_left");
            stateAdd("left_black_select_right");
            skinFind("skin_shashka_white_left", "FishkaWhiteLeft");
            skinFind("skin_shashka_white_right", "FishkaWhiteRight");
            skinFind("skin_shashka_black_left", "FishkaBlackLeft");
            skinFind("skin_shashka_black_right", "FishkaBlackRight");
            skinFind("skin_shashka_white_left1", "FishkaWhiteLeft1");
            skinFind("skin_shashka_white_right1", "FishkaWhiteRight1");
            skinFind("skin_shashka_black_left1", "FishkaBlackLeft1");
            skinFind("skin_shashka_black_right1", "FishkaBlackRight1");
            skinFind("skin_shashka_white_select_left", "SvetWhiteLeft");
            skinFind("skin_shashka_white_select_right", "SvetWhiteRight");
            skinFind("skin_shashka_black_select_left", "SvetBlackLeft");
            skinFind("skin_shashka_black_select_right", "SvetBlackRight");

            skinAdd("skin_shashka_white_left", "left_white");
            skinAdd("skin_shashka_black_right", "left_white");
            skinAdd("skin_shashka_white_left1", "left_white");
            skinAdd("skin_shashka_black_right1", "left_white");

            skinAdd("skin_shashka_white_left", "left_white_select_left");
            skinAdd("skin_shashka_black_right", "left_white_select_left");
            skinAdd("skin_shashka_white_left1", "left_white_select_left");
            skinAdd("skin_shashka_black_right1", "left_white_select_left");
            skinAdd("skin_shashka_white_select_left", "left_white_select_left");

            skinAdd("skin_shashka_white_left", "left_white_select_right");
            skinAdd("skin_shashka_black_right", "left_white_select_right");
            skinAdd("skin_shashka_white_left1", "left_white_select_right");
            skinAdd("skin_shashka_black_right1", "left_white_select_right");
            skinAdd("skin_shashka_black_select_right", "left_white_select_right");

            skinAdd("skin_shashka_black_left", "left_black");
            skinAdd("skin_shashka_white_right", "left_black");
            skinAdd("skin_shashka_black_left1", "left_black");
            skinAdd("skin_shashka_white_right1", "left_black");

            skinAdd("skin_shashka_black_left", "left_black_select_left");
            skinAdd("skin_shashka_white_right", "left_black_select_left");
            skinAdd("skin_shashka_black_left1", "left_black_select_left");
            skinAdd("skin_shashka_white_right1", "left_black_select_left");
            skinAdd("skin_shashka_black_select_left", "left_black_select_left");

            skinAdd("skin_shashka_black_left", "left_black_select_right");
            skinAdd("skin_shashka_white_right", "left_black_select_right");
            skinAdd("skin_shashka_black_left1", "left_black_select_right");
            skinAdd("skin_shashka_white_right1", "left_black_select_right");
            skinAdd("skin_shashka_white_select_right", "left_black_select_right");
        }

        // запускаемся
        protected override void onStart()
        {
            base.onStart();
            update();
        }

        // Общедоступные методы
        // -------------------------------

        /// <summary>
        /// Удаляет панель у владельца.
        /// </summary>
        public void destroy()
        {
            m_owner.removeChild(this);
            m_owner = null;
        }

        /// <summary>
        /// Изменяет своё состояние.
        /// </summary>
        public void update()
        {
            if (m_model.m_colorLeft == LGCShashkiColor.White)
            {
                if (m_model.m_selectLeft)
                {
                    stateChange("left_white_select_left");
                }
                else if (m_model.m_selectRight)
                {
                    stateChange("left_white_select_right");
                }
                else
                    stateChange("left_white");
            }
            else
            {
                if (m_model.m_colorLeft == LGCShashkiColor.Black)
                {
                    if (m_model.m_selectLeft)
                    {
                        stateChange("left_black_select_left");
                    }
                    else if (m_model.m_selectRight)
                    {
                        stateChange("left_black_select_right");
                    }
                    else
                        stateChange("left_black");
                }
                else stateChange("none");
            }
        }
    }
}
