using System;
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Models
{
    /// <summary>
    /// One-column table list: m_presentedTables maps a grid cell index to a table, and a null value
    /// marks a freed cell that can be reused.
    /// </summary>
    public class LGPMTablesQuick : LGObject
    {
        // ключ - позиция в gridView, данное - table
        public Dictionary<int, VELDETOTable> m_presentedTables;
        protected LGPMRoom               m_proom;
        
        // инициализация
        public LGPMTablesQuick(LGPMRoom proom)
        {
            m_presentedTables = new Dictionary<int, VELDETOTable>();
            m_proom = proom;
        }

        // наполнение данными из модели
        public virtual void fill(List<VELDETOTable> tables)
        {
            // The dictionary is cleared first because insertTableToPosition uses Add, which would
            // throw on a key that already exists.
            clean();
            // Sorts the caller's list in place. Order is by the numeric status before ':'
            // descending, then by the derived free-place value, occupied seats and bet, each
            // descending.
            tables.Sort((VELDETOTable x, VELDETOTable y) => {
                int xStatus = LGCommon.stringToInt(x.m_status.Split(':')[0]);
                int yStatus = LGCommon.stringToInt(y.m_status.Split(':')[0]);

                // Zero free places stays 0; otherwise the value is 10 minus free, so e.g. 2 free
                // gives 8 and ranks ahead of 5 free, which gives 5.
                int xFreePlaces = x.m_placeFree == 0 ? 0 : (10 - x.m_placeFree);
                int yFreePlaces = y.m_placeFree == 0 ? 0 : (10 - y.m_placeFree);

                // По статусу (готов к игре, идет игра)
                if (xStatus > yStatus)
                {
                    return -1;
                }
                else if (xStatus < yStatus)
                {
                    return 1;
                }

                // По количеству свободных мест
                if (xFreePlaces > yFreePlaces)
                {
                    return -1;
                }
                else if (xFreePlaces < yFreePlaces)
                {
                    return 1;
                }

                // По количеству занятых мест
                if (x.m_placeOccupied > y.m_placeOccupied)
                {
                    return -1;
                }
                else if (x.m_placeOccupied < y.m_placeOccupied)
                {
                    return 1;
                }

                // По размеру ставки
                if (x.m_bet > y.m_bet)
                {
                    return -1;
                }
                else if (x.m_bet < y.m_bet)
                {
                    return 1;
                }

                return 0;
            });

            for (int i = 0; i < tables.Count; i++)
            {
                VELDETOTable table = tables[i];
                insertTableToPosition(table, i);
            }
        }
        
        public void sortPresentationModelWithParameterAndAscendingOrder(string parameter, bool ascendingOrder)
        {
        }

        /// <summary>
        ///  Пробегает по всем переданным столикам, оставляя только те, которые удовлетворяют условиям фильтрации.
        /// </summary>
        public List<VELDETOTable> filter(List<VELDETOTable> tables)
        {
            List<VELDETOTable> tablesAfterFiltering = new List<VELDETOTable>();

            foreach (VELDETOTable table in tables)
            {
                if (m_proom.isSatisfyFilteringCriteriaWithTable(table))
                {
                    tablesAfterFiltering.Add(table);
                }
            }

            return tablesAfterFiltering;
        }

        /// <summary>
        /// Добавляет к представлению экрана, таблицу расположенную в конце (с попыткой переиспользовать место, на котором был удален предыдущий стол). Возвращает новый индекс добавленной таблицы
        /// </summary>
        public virtual int addToPresentationModel(VELDETOTable table)
        {
            // Проверяет, наличие table в представлении экрана.
            if (containsTableInPresentationModel(table))
            {
                Debug.LogError("LGPMTablesQuick - Attempt to add an existing table!");
                return -1;
            }

            // Поиск места для вставке.
            for (int i = 0; i < m_presentedTables.Count; i++)
            {
                if (m_presentedTables[i] == null)
                {
                    m_presentedTables[i] = table;
                    return i;
                }
            }
            
            // Вставляем в конец
            int index = m_presentedTables.Count;
            m_presentedTables.Add(index, table);
            return index;
        }

        /// <summary>
        /// Удаляет из представления экрана, таблицу. В случае успеха, возвращает индекс. В случае неудачи возвращает -1.
        /// </summary>
        public int removeFromPresentationModel(VELDETOTable table)
        {
            //в первом случае ищем по id
            int index = indexOfTableInPresentationModelWithId(table.m_id);

            if (index == -1)
            {
                Debug.LogError("LGPMTablesQuick - Attempt to delete an non-existing table!");
                return -1;
            }

            m_presentedTables[index] = null;
            return index;
        }

        /// <summary>
        /// Возвращает индекс столика в представлении. В случае неудачи возвращает -1.
        /// </summary>
        public int updateInPresentationModel(VELDETOTable table)
        {
            //во втором, когда обновляем таблицу - столик должен остаться на том же месте - переносить там ничего не нужно, возможно нужно делать там переупорядочивания
            int index = indexOfTableInPresentationModelWithId(table.m_id);

            if (index == -1)
            {
                logMsg("LGPMTablesQuick - Attempt to update an non-existing table!");
                return -1;
            }
            
            return index;
        }
        
        /// <summary>
        /// Ищет столик в представлении по id. Если найден возвращает его, в противном случае возвращает null.
        /// </summary>
        public VELDETOTable findTableInPresentationModelWithId(int tableId)
        {
            foreach (VELDETOTable table in m_presentedTables.Values)
            {
                if (table != null)
                {
                    if (table.m_id == tableId)
                    {
                        return table;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Ищет столик в представлении по id. Если найден возвращает его индекс, в противном случае возвращает -1.
        /// </summary>
        public int indexOfTableInPresentationModelWithId(int tableId)
        {
            foreach (KeyValuePair<int, VELDETOTable> pair in m_presentedTables)
            {
                if (pair.Value != null)
                {
                    if (pair.Value.m_id == tableId)
                    {
                        return pair.Key;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Проверяет наличие table в представлении экрана.
        /// </summary>
        public bool containsTableInPresentationModel(VELDETOTable table)
        {
            foreach (VELDETOTable tableInPresentation in m_presentedTables.Values)
            {
                if (tableInPresentation != null)
                {
                    if (tableInPresentation.m_id == table.m_id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Количество столиков
        public int count()
        {
            int obtainedCount = 0;
            foreach (VELDETOTable table in m_presentedTables.Values)
            {
                if (table != null)
                {
                    obtainedCount++;
                }
            }
            return obtainedCount;
        }
        
        /// <summary>
        /// A position holding null still makes the later Add throw, because the key already exists;
        /// only absent keys can be inserted.
        /// </summary>
        protected bool insertTableToPosition(VELDETOTable table, int pos)
        {
            VELDETOTable tablePresented;
            if (m_presentedTables.TryGetValue(pos, out tablePresented))
            {
                if (tablePresented != null)
                {
                    Debug.LogError("LGPMTablesQuick - Try to insert to occupied position!");
                    return false;
                }
            }

            m_presentedTables.Add(pos, table);

            return true;
        }

        // Очищаем модель
        public void clean()
        {
            m_presentedTables.Clear();
        }  
    }
}
