using System.Collections;
using System.Collections.Generic;

#if UNITY_5_4_OR_NEWER
using UnityEngine;
using UnityEngine.EventSystems;
#else
#endif

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common;
using SELSALIO.Game.Shashki;

namespace SELSALIO.Game.Shashki
{
    // Класс EVRONIAShashkiCell
    // ------------------------
    public class EVRONIAShashkiCell : EVRONIABoardCell
    {
        // Общедоступные поля
        // -------------------------
        /// <summary>
        /// Список целевых клеток пути.
        /// </summary>
        static public List<EVRONIAShashkiCell> pathEnd = new List<EVRONIAShashkiCell>();


        // Видимые переменные
        // ----------------------       
        /// <summary>
        /// Префаб шашки
        /// </summary>
        [SerializeField]
        protected EVRONIAObject shashkaPrefab;

        static public EVRONIAShashkiCell pathBegin;

        protected override void onAwake()
        {
            base.onAwake();
            m_name = "shashka_cell";
            stateAdd("none");
            stateAdd("none_select");
            stateAdd("path");
            stateAdd("path_select");
            skinFind("skin_select", "skin_select");
            skinFind("skin_path", "skin_path");
            skinFind("skin_path_select", "skin_path_select");
            skinAdd("skin", "none_select");
            skinAdd("skin_select", "none_select");
            skinAdd("skin_path", "path");
            skinAdd("skin_path", "path_select");
            skinAdd("skin_select", "path_select");   
            stateChange("none");
        }
        
        // обвешиваем обработчиками и создаём нужные сущности
        protected override void onStart()
        {
            base.onStart();
            eventSign("/event/application/screen", onScreen);
        }

        // Вызывается при обновлении
        protected override void onFrame()
        {
            // если в клетке нет шашек, то удаляем шашки изображения из клетки
            if (m_shashkas == null)
            {
                m_shashkas = new ArrayList();
            }
            
            if (m_model.m_shashkas == null || m_model.m_shashkas.Count == 0)
            {
                foreach (EVRONIAShashkiShashka shashka in m_shashkas)
                {
                    shashka.destroy();
                }
                m_shashkas.Clear();
                return;
            }
            // если модельный массив не равен по размеру массиву View, изменяет массив View
            if (m_model.m_shashkas.Count != m_shashkas.Count || equalsTwoShashkasArray() == false)
            {
                foreach (EVRONIAShashkiShashka shashka in m_shashkas)
                {
                    shashka.destroy();
                }
                m_shashkas.Clear();
                for (int j = 0; j < m_model.m_shashkas.Count; j++)
                {
                    VELDETOShashkiShashka mShashka = m_model.m_shashkas[j] as VELDETOShashkiShashka;
                    EVRONIAShashkiShashka vShashka = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIAShashkiShashka;
                    vShashka.m_model = mShashka;
                    m_shashkas.Add(vShashka);
                    RectTransform rt = vShashka.transform as RectTransform;
                    rt.SetParent(this.transform as RectTransform);
                    rt.sizeDelta = Vector2.zero;
                    rt.localRotation = Quaternion.Euler(0, 0, 0);
                    vShashka.moveTo(shashkaRect().x, y() + shashkaRect().y);
                }
            }
        }

        // Обработчик screen
        protected void onScreen(LGEvent e)
        {
            if (m_model == null || m_model.m_shashkas == null)
            {
                return;
            }
            if (m_shashkas == null)
            {
                m_shashkas = new ArrayList();
            }
            foreach (EVRONIAShashkiShashka shashka in m_shashkas)
            {
                shashka.destroy();
            }
            m_shashkas.Clear();
            for (int i = 0; i < m_model.m_shashkas.Count; i++)
            {
                VELDETOShashkiShashka mShashka = m_model.m_shashkas[i] as VELDETOShashkiShashka;
                EVRONIAShashkiShashka vShashka = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIAShashkiShashka;
                vShashka.m_model = mShashka;
                m_shashkas.Add(vShashka);
                RectTransform rt = vShashka.transform as RectTransform;
                rt.SetParent(this.transform as RectTransform);
                rt.sizeDelta = Vector2.zero;
                vShashka.moveTo(shashkaRect().x, y() + shashkaRect().y);
            }
        }
        
        // Скрытые методы
        // ----------------------

        /// <summary>
        /// Сравнивает ID шашек изображения с ID шашек в модельном массиве.
        /// </summary>
        private bool equalsTwoShashkasArray()
        {
            for (int i = 0; i < m_shashkas.Count; i++)
            {
                EVRONIAShashka vShash = m_shashkas[i] as EVRONIAShashka;
                VELDETOShashka mShash = m_model.m_shashkas[i];
                if (vShash.m_model.m_id != mShash.m_id)
                {
                    return false;
                }
            }
            return true;
        }
            

        public override void stateChange(string name)
        {
            base.stateChange(name);
            // Перемещаем шашечный кружок наверх
            if (m_shashkas != null && m_shashkas.Count > 0)
            {
                foreach (EVRONIAShashkiShashka shashki in m_shashkas)
                {
                    shashki.bringToFront();
                }
            }
        }

        protected override void onTouch()
        {
            if (m_model.m_active == false)
            {
                m_model.m_board.dropPath();
                return;
            }
            
            if (stateCurrent() == "path_select" || stateCurrent() == "none_select")
            {
                if (m_model.m_board.m_path.Count == 1)
                {
                    if (pathBegin != null)
                    {
                        pathBegin.stateChange("none");
                        pathBegin = null;
                    }
                    if (pathEnd.Count > 0)
                    {
                        foreach (EVRONIAShashkiCell vCell in pathEnd)
                        {
                            vCell.stateChange("none");
                        }
                        pathEnd.Clear();
                    }
                }
                m_model.m_board.stepNextCell(m_model.m_id);                                
                m_model.m_board.stepEnd(); 
            }
        }

        public override Vector3 shashkaRect()
        {
            Vector3 v = new Vector3();
            float heightShashka = find<RectTransform>().rect.height,
                widthShashka = find<RectTransform>().rect.width,
                heightD = 0,
                widthD = 0, 
                heightBoard;

            // Необходимо для того, чтобы даже если были какие-либо смещения на доске, мы знали каким размерами пользоваться.

            heightBoard = heightShashka - widthShashka;
            heightD = (heightBoard - widthShashka) / 14f;
            widthD = v.x = 0;
            v.y = 0;
            if (row() != 0)
            {
                v.y = -heightBoard / 2;
                if (m_shashkas.Count > 1)
                {
                    v.y += (m_shashkas.Count - 1) * heightD;
                }
            }
            else
            {
                v.y = heightBoard / 2;
                if (m_shashkas.Count > 1)
                {
                    v.y -= (m_shashkas.Count - 1) * heightD;
                }
            }
            return new Vector3(v.x, v.y, 0);
        }

        public int row()
        {
            int widthShashka = m_model.m_board.m_length - 2, //      удаляем 2 места- это БАР               
                id = m_model.m_id,
                row = 0;

            widthShashka -= 2; //           удаляем 1 ячейку с двух сторон доски

            if (id <= widthShashka / 2)
            {
                row = 1;
            }

            if ((m_model as VELDETOShashkiCell).isWhiteBar())
                row = 0;
            if ((m_model as VELDETOShashkiCell).isBlackBar())
                row = 1;

            return row;
        }

        // Общедоступные методы
        // -------------------------------
        /// <summary>
        /// Определяет по касанию необходимость обработки приёмка нажатия
        /// </summary>
        public override bool hitTest(Vector3 pos)
        {
            if (m_active == false)
            {
                return false;
            }            
            // проверяем, что есть компонент rect transform
            if (GetComponent<RectTransform>() == null)
            {
                return false;
            }
              
            Vector3 point = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
            
            Rect rect = touchRect();
            float width = rect.width,
                height = rect.height;
            
            point.x += rect.xMin;
            point.y += rect.yMin;

            if (point.x >= -width && point.x <= width && point.y >= -height && point.y <= height)
            {
                return true;
            }
            return false;
        }

        public override bool hitTestAux(Vector3 pos)
        {
            return false;
        }

        private Rect touchRect()
        {
            RectTransform rTransform = GetComponent<RectTransform>();
            Rect toBoard = new Rect(0, 0, rTransform.rect.width / 2, rTransform.rect.height / 2);// расширение
            Rect view = new Rect(0, 0, rTransform.rect.width / 2, rTransform.rect.height / 2);// родная view

            //расширяем ячейки по высоте
            toBoard.height = view.height * 1.06f;

            //расширяем одноцветную ячейку
            if (m_model.m_id == 1 || m_model.m_id == 24)
            {
                toBoard.width = view.width * 1.5f;
                toBoard.xMin += (toBoard.width - view.width) / 2;
            }
            else if (m_model.m_id == 12 || m_model.m_id == 13)
            {
                toBoard.width = view.width * 1.5f;
                toBoard.xMin -= (toBoard.width - view.width) / 2;
            }
            return toBoard;
        }

        // состояние прохождения пути
        public void pointerEnter()
        {
            if (m_model.m_active)
            {
                if (stateCurrent() == "none")
                {
                    stateChange("none_select");
                }
                else if (stateCurrent() == "path")
                {
                    stateChange("path_select");
                }
            }
        }

        public void pointerExit()
        {
            if (stateCurrent() == "none_select")
            {
                stateChange("none");
            }
            else if (stateCurrent() == "path_select")
            {
                stateChange("path");
            }
        }

        /// <summary>
        /// Назначает ячейку начальной для короткого пути.
        /// </summary>
        public void setPathBegin()
        {
            if (pathBegin == null)
            {
                pathBegin = this;
                this.stateChange("path");
            }
        }

        /// <summary>
        /// Полученная ячейка будет являться целевой для пути. На ходу назначается состояние.
        /// </summary>
        public void setPathEnd()
        {
            pathEnd.Add(this);
            this.stateChange("path");
        }

        public void onPointerUp(BaseEventData bed)
        {
            m_owner.onPointerUp(bed);
        }
        public void onPointerDown(BaseEventData bed)
        {
            m_owner.onPointerDown(bed);
        }
        public void onPointerCancel(BaseEventData bed)
        {
            m_owner.onPointerCancel(bed);
        }
        public void onPointerMove(BaseEventData bed)
        {
            m_owner.onPointerMove(bed);
        }
    }
}
