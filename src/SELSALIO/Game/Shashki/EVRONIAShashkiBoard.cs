using System;

#if UNITY_5_4_OR_NEWER
using UnityEngine;
#else
#endif

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shashki
{
    // Класс EVRONIAShashkiBoard
    // ------------------------
    public class EVRONIAShashkiBoard : EVRONIABoard
    {
        // Видимые переменные
        // ---------------------------
        [SerializeField]
        protected GameObject shashkiCellPrefab;

        // Общедоступные поля.
        // ------------------------
        public GameObject m_corners1;

        public GameObject m_corners2;

        public GameObject m_corners3;

        // Скрытые поля
        // -------------------------
        [NonSerialized]
        protected VELDETOShashkiBoard m_shashkiModel;

        // Скрытые методы
        // -------------------------

        // Создание
        protected override void onAwake()
        {
            base.onAwake();
            if (m_corners1 != null) m_corners1.SetActive(false);
            if (m_corners2 != null) m_corners2.SetActive(false);
            if (m_corners3 != null) m_corners3.SetActive(false);
        }

        // обвешиваем обработчиками и создаём нужные сущности
        protected override void onStart()
        {
            base.onStart();
            m_model.m_delBeforeMove = false;
            
            onRotateEnd = doOnRotateEnd; // перестраиваем ориентацию клеток

            m_shashkiModel = m_model as VELDETOShashkiBoard;
            eventSign("shashkiBoardLateUpdate", doLateUpdate);

            for (int i = 0; i < m_shashkiModel.m_cells.Count; i++)
            {
                VELDETOShashkiCell mCell = m_shashkiModel.m_cells[i] as VELDETOShashkiCell;
                EVRONIAShashkiCell vCell = EVRONIABoardCell.cell(shashkiCellPrefab, this, m_game) as EVRONIAShashkiCell;
                if (vCell == null)
                {
                    return;
                }
                m_cells.Add(vCell);
                // выбираем нужный rect
                int y = i / m_shashkiModel.m_width,
                    x = i % m_shashkiModel.m_width;
                RectTransform rt = find<RectTransform>(y.ToString() + "-" + x.ToString());
                vCell.transform.SetParent(rt, false);
                (vCell.transform as RectTransform).anchorMin = Vector2.zero;
                (vCell.transform as RectTransform).anchorMax = Vector2.one;
                (vCell.transform as RectTransform).sizeDelta = Vector2.zero;
                (vCell.transform as RectTransform).anchoredPosition = Vector2.zero;
                vCell.m_model = mCell;
                vCell.update();
            }

            doOnRotateEnd(this);
        }

        // удаляем
        protected override void onDestroy()
        {
            eventUnsignAll();
        }

        // Отложенное обновление клеток
        private void doLateUpdate(LGEvent e)
        {
            eventUnsign("shashkiBoardLateUpdate", doLateUpdate);
            eventUnschedule("shashkiBoardLateUpdate");
            foreach (VELDETOBoardCell cell in m_model.m_cells)
            {
                (((VELDETOShashkiCell)cell).m_view as EVRONIAShashkiCell).update();
            }
        }
        
        protected override void onFrame()
        {
            if ((m_rotate && m_model.isBlack()) || (!m_rotate && m_model.isWhite()))
                return;

            // Пора развернуть доску в сторону белых
            if (m_rotate)
            {
                if ((m_model.m_model as VELDETOShashki).m_partiya != 0)
                    rotateTo(0, 1, 3, EVRONIATweenBase.Method.EaseInOut);
                else
                    rotateTo(0);
                m_rotate = false;
            }
            // Сигнал перевернуться
            if (m_model.isBlack() && m_rotate == false)
            {
                if ((m_model.m_model as VELDETOShashki).m_partiya != 0)
                    rotateTo(180, 1, 3, EVRONIATweenBase.Method.EaseInOut);
                else
                    rotateTo(180);             
                m_rotate = true;
            }
        }

        // Общедоступные методы
        // ----------------------------------
        // Получает клетку белой стойки
        public EVRONIAShashkiCell whiteBarCell()
        {
            return m_cells[26] as EVRONIAShashkiCell;
        }
        public EVRONIAShashkiCell blackBarCell()
        {
            return m_cells[27] as EVRONIAShashkiCell;

        }
        // Неявно вызывается после применения вращения к доске.
        // Применяет вращение к дочерним клеткам.
        private void doOnRotateEnd(EVRONIAObject v)
        {
            Transform tr = find<Transform>("Desk");
            for (int i = 0; i < m_cells.Count; i++)
            {
                (m_cells[i] as EVRONIAShashkiCell).transform.localRotation = tr.parent.localRotation;
            }                                                            
        }
    }
}
