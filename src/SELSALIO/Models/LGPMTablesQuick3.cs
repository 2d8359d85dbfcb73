using System;
using SELSALIO.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELSALIO.Models
{
    /// <summary>
    /// Подкласс LGPMTablesQuick для случая разделения всех комнат на три категории. В ячейках с индексами 0, 3, 6, 9, ... постепенно заполняются столики с наименьшими ставками.  
    /// В ячейках с индексами 1, 4, 7, 10, ... постепенно заполняются столики со средними ставками.  
    /// В ячейках с индексами 2, 5, 8, 11, ... постепенно заполняются столики с наибольшими ставками.
    /// </summary>
    public class LGPMTablesQuick3 : LGPMTablesQuick
    {
        // Максимальное кол-во столиков данного типа
        public const int m_capacity = 50;

        // инициализация
        public LGPMTablesQuick3(LGPMRoom proom) : base(proom)
        {
        }

        // наполнение данными из модели
        public override void fill(List<VELDETOTable> tables)
        {
            // The dictionary must be empty because every cell is inserted with Add.
            clean();

            List<VELDETOTable> smallBet  = new List<VELDETOTable>();
            List<VELDETOTable> mediumBet = new List<VELDETOTable>();
            List<VELDETOTable> largeBet  = new List<VELDETOTable>();

            for (int i = 0; i < tables.Count; ++i)
            {
                VELDETOTable table = tables[i];
                // Bet bands: below 50000 is small, 50000 to 200000 inclusive is medium, above is
                // large. The same limits are repeated in addToPresentationModel and must be kept
                // in step.
                if (table.m_bet < 50000)
                {
                    smallBet.Add(table);
                }
                else if (table.m_bet <= 200000)
                {
                    mediumBet.Add(table);
                }
                else
                {
                    largeBet.Add(table);
                }
            }

            // Each band is sorted with the same order as the base fill: status, then the derived
            // free-place value, occupied seats and bet, all descending.
            smallBet.Sort(
                (VELDETOTable x, VELDETOTable y) => {
                    int xStatus = LGCommon.stringToInt(x.m_status.Split(':')[0]);
                    int yStatus = LGCommon.stringToInt(y.m_status.Split(':')[0]);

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
                }
            );

            mediumBet.Sort(
                (VELDETOTable x, VELDETOTable y) => {
                    int xStatus = LGCommon.stringToInt(x.m_status.Split(':')[0]);
                    int yStatus = LGCommon.stringToInt(y.m_status.Split(':')[0]);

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
                }
            );

            largeBet.Sort(
                (VELDETOTable x, VELDETOTable y) => {
                    int xStatus = LGCommon.stringToInt(x.m_status.Split(':')[0]);
                    int yStatus = LGCommon.stringToInt(y.m_status.Split(':')[0]);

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
                }
            );

            // Количество элементов в очередном подмножестве комнат одной категории
            int count = Math.Max(smallBet.Count(), mediumBet.Count());
            count = Math.Max(count, largeBet.Count());
            count = Math.Min(count, m_capacity);
            // Перая позиция с комнатой категории small
            int indexSmallBet = 0;
            // Перая позиция с комнатой категории medium
            int indexMediumBet = 0;
            // Перая позиция с комнатой категории large
            int indexLargeBet = 0;

            // Cell i takes band i % 3, so shorter bands leave null cells that keep each column
            // aligned; e.g. with bands of 4, 10 and 2, cell 12 (small, row 4) is null while cell
            // 13 holds the fifth medium table.
            for (int i = 0; i < 3 * count; ++i)
            {
                VELDETOTable table = null;
                if (i % 3 == 0)
                {
                    if (indexSmallBet < smallBet.Count)
                    {
                        table = smallBet[indexSmallBet];
                    }
                    ++indexSmallBet;
                }
                else if (i % 3 == 1)
                {
                    if (indexMediumBet < mediumBet.Count)
                    {
                        table = mediumBet[indexMediumBet];
                    }
                    ++indexMediumBet;
                }
                else if (i % 3 == 2)
                {
                    if (indexLargeBet < largeBet.Count)
                    {
                        table = largeBet[indexLargeBet];
                    }
                    ++indexLargeBet;
                }
                insertTableToPosition(table, i);
            }
        }

        /// <summary>
        /// Добавляет к представлению экрана, таблицу расположенную на свободном месте с попыткой сохранить вертикальную тройку. Возвращает новый индекс добавленной таблицы.
        /// </summary>
        public override int addToPresentationModel(VELDETOTable table)
        {
            // Проверяет, наличие table в представлении экрана.
            if (containsTableInPresentationModel(table))
            {
                Debug.LogError("LGPMTablesQuick - Attempt to add an existing table!");
                return -1;
            }

            // Определяем категорию
            int betCategory = 0;
            if (table.m_bet < 50000)
            {
                betCategory = 0;
            }
            else if (table.m_bet <= 200000)
            {
                betCategory = 1;
            }
            else
            {
                betCategory = 2;
            }

            // Заполняем существующие свободные места соответствующей категорией
            for (int i = betCategory; i < m_presentedTables.Count; i += 3)
            {
                if (m_presentedTables[i] == null)
                {
                    m_presentedTables[i] = table;
                    return i;
                }
            }

            // Добавляем ячейки или всю строку пустых ячеек (смещенную под соответствующий сегмент)
            // либо ячейки до категории betCategory, либо строка ячеек под все категории (если i % 3 == 0)
            int index = m_presentedTables.Count;

            // Pads with null cells until the next index falls in the table's column; e.g. with
            // Count 6 and a large table, cells 6 and 7 become null and the table goes to cell 8.
            while (index % 3 != betCategory)
            {
                m_presentedTables.Add(index, null);
                ++index;
            }

            // Добавляем категорию betCategory туда, где ей положенно быть
            m_presentedTables.Add(index, table);
            return index;
        }
    }
}
