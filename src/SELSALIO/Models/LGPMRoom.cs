/*
 * Holds the table-list state for one game room: the filters built for that room, the presentation
 * that places tables on screen, and the table the user selected. Assigning m_room rebuilds the
 * filter list for the room's handle and then restores each filter's state from per-user files, and
 * saveFilter writes the states back under the same names. The presentation calls back into
 * isSatisfyFilteringCriteriaWithTable when it filters, so the filter states kept here decide which
 * tables it keeps. Most public methods only forward to the presentation and return null, -1 or
 * false when none was created.
 */
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.File;

namespace SELSALIO.Models
{
    public class LGPMRoom : LGObject
    {
        /// <summary>
        /// Chooses the presentation class. oneColumn keeps tables in one sorted sequence, while
        /// threeColumns interleaves small, medium and large bet tables at positions 0, 1 and 2
        /// modulo 3.
        /// </summary>
        public enum LGPMRoomType
        {
            oneColumn     = 0,
            threeColumns  = 1
        };

        /// <summary>
        /// Owns the on-screen positions of the tables and holds a back reference to this room,
        /// which it uses for filtering.
        /// </summary>
        public LGPMTablesQuick      m_presentationTables;
        public string               m_sortColumn;
        public bool                 m_sortAscendingOrder;
        /// <summary>
        /// Order matters: a filter's index in this list is part of the file name its state is saved
        /// under.
        /// </summary>
        public List<LGPMFilter>     m_filters;
        /// <summary>
        /// Id of the selected table, where 0 stands for no selection.
        /// </summary>
        private int                 m_idSelectedTableForRoom;

        /// <summary>
        /// For any type value other than the two enum members, no presentation is created. The
        /// forwarding methods below then fall back to their null, -1 or false results.
        /// </summary>
        public LGPMRoom(LGPMRoomType type)
        {
            if (type == LGPMRoomType.oneColumn)
            {
                m_presentationTables = new LGPMTablesQuick(this);
            }
            else if (type == LGPMRoomType.threeColumns)
            {
                m_presentationTables = new LGPMTablesQuick3(this);
            }

            // Способ сортировки.
            m_sortColumn              = "";    // Пока не используется, ключи при алфавитной сортировке.
            m_sortAscendingOrder      = true;  // Пока не используется.
      
            // Фильтры.
            m_filters                 = new List<LGPMFilter>();

            // Выделенный пользователям страол.
            m_idSelectedTableForRoom  = 0;
        }

        // Room description
        protected VELDETORoom _m_room = null;

        /// <summary>
        /// Assigning this property is what builds the filters, so it must be set before
        /// changeFilter or saveFilter, which read m_room.m_handle.
        /// </summary>
        public VELDETORoom m_room {
            get { return _m_room; }
            set { setRoom(value); }
        }

        private void setRoom(VELDETORoom room)
        {
            // Stored first so that the final else branch and readFilter can reach the room through
            // m_room.
            _m_room = room;

            // Обновляем фильтры.
            m_filters.Clear();

            // Each known handle gets a game-specific first filter, followed by a free-place filter
            // and a bet-range filter. The bet ranges are the same in every branch.
            if (room.m_handle == "nardid")
            {
                m_filters.Add(new LGPMFilterNardidMars(new int[] { 1, 2 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "nardik")
            {
                m_filters.Add(new LGPMFilterNardikType(new int[] { 1, 2 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "preference")
            {
                m_filters.Add(new LGPMFilterPrefGameType(new int[] { 1, 2, 3 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "thousand")
            {
                m_filters.Add(new LGPMFilterThousandGameType(new int[] { 1, 2 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "shashki")
            {
                // These ints become the content of the first filter. The same filter class is
                // reused for several handles, each with its own list.
                m_filters.Add(new LGPMFilterShashkiTimes(new int[] { 180, 600, 1800 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "shahmati")
            {
                m_filters.Add(new LGPMFilterShashkiTimes(new int[] { 180, 600, 1800 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "poddavki")
            {
                m_filters.Add(new LGPMFilterShashkiTimes(new int[] { 60 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "ugolki")
            {
                m_filters.Add(new LGPMFilterUgolkiGameType(new int[] { 1, 2, 3 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "snooker")
            {
                m_filters.Add(new LGPMFilterShashkiTimes(new int[] { 20, 60, 180 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else if (room.m_handle == "pool_8")
            {
                m_filters.Add(new LGPMFilterShashkiTimes(new int[] { 20, 60, 180 }));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }
            else
            {
                // Any handle not listed above filters by seat count and uses the room's own
                // m_places as the choices.
                m_filters.Add(new LGPMFilterPlaces(m_room.m_places));
                m_filters.Add(new LGPMFilterSuitable());
                m_filters.Add(new LGPMFilterRangeBets(new string[] { "0-200", "200-5000", "5000+" }));
            }

            // Обновление фильтров сохраненными пользователем настройками того, что выводить в соответсвующих фильтрах.
            readFilter();
        }
    
        /// <summary>
        /// Заполняет представление экрана данными из модели.
        /// </summary>
        public void fill(List<VELDETOTable> tables)
        {
            // Without a presentation, nothing is filled.
            if (m_presentationTables == null)
            {
                return;
            }
            m_presentationTables.fill(tables);
        }
        
        public void readSort()
        {

        }
        
        public void saveSort()
        {

        }

        /// <summary>
        /// Пересортировывает представление экрана.
        /// </summary>
        public void sortPresentationModel(List<VELDETOTable> tables)
        {
            if (m_presentationTables == null)
            {
                return;
            }
            // Forwards the stored sort column and direction, which the constructor sets to "" and
            // true.
            m_presentationTables.sortPresentationModelWithParameterAndAscendingOrder(m_sortColumn, m_sortAscendingOrder);
        }
        
        /// <summary>
        /// Подгружает параметры фильтрации для данной комнаты.
        /// </summary>
        private void readFilter()
        {
            // States are restored by list index, so index i here must refer to the same filter as
            // index i when saveFilter ran for this room.
            for (int i = 0; i < m_filters.Count; ++i)
            {
                LGPMFilter filter = m_filters[i];

                // For session id 42 and handle "ugolki", filter 2 is read from
                // "userData/user42/ugolkifilter2".
                string nameForMemoryResident = "userData/user" + LGApplication.app().session().id() + "/" + m_room.m_handle + "filter" + i;
                LGFileString filterFile = new LGFileString();
                filterFile.load(nameForMemoryResident);
                string content = filterFile.contentString();
                // The state is reset first, so a missing or empty file leaves the filter on state
                // 0, which shows all tables.
                filter.m_currentStateOfTheContent = 0;
                if (content != null && content.Length > 0)
                {
                    filter.m_currentStateOfTheContent = LGCommon.stringToInt(content);
                }
            }

            // Only the "nardid" room links filters, by pushing the state of its
            // LGPMFilterNardidMars into an LGPMFilterNardidBets.
            if (m_room.m_handle != "nardid")
            {
                return;
            }

            // Stays 0 if the list holds no LGPMFilterNardidMars. Matching uses exact GetType
            // equality, so subclasses are not matched.
            int indexOfContentForBet = 0;
            foreach (LGPMFilter filter in m_filters)
            {
                if (filter.GetType() == typeof(LGPMFilterNardidMars))
                {
                    indexOfContentForBet = filter.m_currentStateOfTheContent;
                    break;
                }
            }

            // Only the first LGPMFilterNardidBets is updated, and only if the list holds one.
            foreach (LGPMFilter filter in m_filters)
            {
                if (filter.GetType() == typeof(LGPMFilterNardidBets))
                {
                    (filter as LGPMFilterNardidBets).changeBetContent(indexOfContentForBet);
                    return;
                }
            }
        }

        /// <summary>
        /// Сохраняет параметры фильтрации для данной комнаты.
        /// </summary>
        public void saveFilter()
        {
            for (int i = 0; i < m_filters.Count; ++i)
            {
                LGPMFilter filter = m_filters[i];

                // Each state is written as decimal text under the same name readFilter builds, so
                // both methods must build the path in the same way.
                string nameForMemoryResident = "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + i;

                LGFileString filterFile = new LGFileString();
                filterFile.contentStringSet(filter.m_currentStateOfTheContent.ToString());
                filterFile.save(nameForMemoryResident);
            }
        }
    
        /// <summary>
        /// Существует ли хотя бы один неосновной фильтр.
        /// </summary>
        public bool isFilter()
        {
            // Returns true as soon as any filter is off state 0, and false for an empty list.
            foreach (LGPMFilter filter in m_filters)
            {
                if (filter.isFilter())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Удовлетворяет ли таблица условиям по текущей фильтрации.
        /// </summary>
        public bool isSatisfyFilteringCriteriaWithTable(VELDETOTable table)
        {
            // Starts as true, so a room with no filters accepts every table.
            bool satisfyFilteringCriteria = true;
            foreach (LGPMFilter filter in m_filters)
            {
                // The && short-circuits: once one filter rejects the table, the later filters'
                // isSatisfy is not called.
                satisfyFilteringCriteria = satisfyFilteringCriteria && filter.isSatisfy(table);
            }
            return satisfyFilteringCriteria;
        }

        /// <summary>
        /// Сменяет фильтр.
        /// </summary>
        public void changeFilter(LGPMFilter filter)
        {
            // Kept so that the nardid link below can tell LGPMFilterNardidBets which state was
            // left.
            int previousState = filter.m_currentStateOfTheContent;

            // Cycles through the content indexes and wraps back to 0. A bet-range filter has 4
            // entries (0 plus three ranges), so state 3 goes to 0 and shows all tables again.
            filter.m_currentStateOfTheContent = filter.m_currentStateOfTheContent + 1;
            filter.m_currentStateOfTheContent = filter.m_currentStateOfTheContent % filter.m_content.Count;

            // The remaining steps run only when an LGPMFilterNardidMars in the "nardid" room
            // changed.
            if (m_room.m_handle != "nardid")
            {
                return;
            }

            if (filter.GetType() != typeof(LGPMFilterNardidMars))
            {
                return;
            }

            // The bet filter first gets the transition from previousState to the new state, and
            // then its content is rebuilt for the new state.
            foreach (LGPMFilter iteratorFilter in m_filters)
            {
                if (iteratorFilter.GetType() == typeof(LGPMFilterNardidBets))
                {
                    (iteratorFilter as LGPMFilterNardidBets).changeBetStateWhenMoveFromPreviousStateToCurrentState(previousState, filter.m_currentStateOfTheContent);
                    (iteratorFilter as LGPMFilterNardidBets).changeBetContent(filter.m_currentStateOfTheContent);
                    return;
                }
            }
        }
    
        /// <summary>
        /// Сбрасывает фильтр.
        /// </summary>
        public void dropFilter(LGPMFilter filter)
        {
            // State 0 is the "all" entry that every filter's content starts with.
            filter.m_currentStateOfTheContent = 0;
        }

        /// <summary>
        /// Фильтрует данные из модели, удовлетворяющие условиям фильтров. Возвращает срез модели.
        /// </summary>
        public List<VELDETOTable> filter(Dictionary<int, VELDETOTable> tables)
        {
            if (m_presentationTables == null)
            {
                return null;
            }
            // Only the dictionary values are passed on, and the keys are dropped.
            return m_presentationTables.filter(tables.Values.ToList());
        }

        /// <summary>
        /// Фильтрует данные из модели, удовлетворяющие условиям фильтров. Возвращает срез модели.
        /// </summary>
        public List<VELDETOTable> filter(List<VELDETOTable> tables)
        {
            if (m_presentationTables == null)
            {
                return null;
            }
            return m_presentationTables.filter(tables);
        }

        /// <summary>
        /// Добавляет таблицу в представление экрана. В противном случае, если представление вырезает сегмент то новая таблица заменяет существующую с минимальной ставкой. Возвращает индекс добавленного элемнта.
        /// </summary>
        public int addToPresentationModel(VELDETOTable table)
        {
            // The presentation also returns -1 when a table with the same id is already shown.
            if (m_presentationTables == null)
            {
                return -1;
            }
            return m_presentationTables.addToPresentationModel(table);
        }
        
        /// <summary>
        /// Удаляет из представления экрана, таблицу. В случае успеха, возвращает индекс. В случае неудачи возвращает -1.
        /// </summary>
        public int removeFromPresentationModel(VELDETOTable table)
        {
            if (m_presentationTables == null)
            {
                return -1;
            }
            // The presentation sets the slot to null rather than removing it, so a later add can
            // reuse that index.
            return m_presentationTables.removeFromPresentationModel(table);
        }

        /// <summary>
        /// Обновляет представление экрана (переносит таблицу в новое положенние согласно текущей сортировке), для наглядного отображения изменений модели.
        /// </summary>
        public int updateInPresentationModel(VELDETOTable table)
        {
            if (m_presentationTables == null)
            {
                return -1;
            }
            // Returns the table's current index, and the presentation classes do not move the
            // table.
            return m_presentationTables.updateInPresentationModel(table);
        }

        /// <summary>
        /// Ищет таблицу в представлении по id. Если найден возвращает его, в противном случае возвращает null.
        /// </summary>
        public VELDETOTable findTableInPresentationModelWithId(int tableId)
        {
            if (m_presentationTables == null)
            {
                return null;
            }
            return m_presentationTables.findTableInPresentationModelWithId(tableId);
        }
    
        /// <summary>
        /// Ищет таблицу в представлении по id. Если найден возвращает его индекс, в противном случае возвращает -1.
        /// </summary>
        public int indexOfTableInPresentationModelWithId(int tableId)
        {
            if (m_presentationTables == null)
            {
                return -1;
            }
            return m_presentationTables.indexOfTableInPresentationModelWithId(tableId);
        }
    
        /// <summary>
        /// Проверяет наличие table в представлении экрана.
        /// </summary>
        public bool containsTableInPresentationModel(VELDETOTable table)
        {
            if (m_presentationTables == null)
            {
                return false;
            }
            return m_presentationTables.containsTableInPresentationModel(table);
        }
        
        /// <summary>
        /// Сохраняем стол пользователя
        /// </summary>
        public bool rememberSelection(VELDETOTable table)
        {
            // A null table leaves the previous selection unchanged.
            if (table == null)
            {
                return false;
            }

            // Only the id is stored, so the selection still matches after a refill that brings a
            // new object with the same id. A table whose m_id is 0 cannot be told apart from no
            // selection.
            m_idSelectedTableForRoom = table.m_id;
            return true;
        }
        
        /// <summary>
        /// Сбрасывает стол пользователя
        /// </summary>
        public void dropSelection()
        {
            m_idSelectedTableForRoom = 0;
        }
        
        /// <summary>
        /// Является ли выбранным таблица
        /// </summary>
        public bool isSelect(VELDETOTable table)
        {
            if (table == null)
            {
                return false;
            }
            // Compares by id, so a different object with the same m_id counts as selected.
            return (m_idSelectedTableForRoom == table.m_id);
        }
        
        /// <summary>
        /// Выбрана ли хотя бы одна таблица
        /// </summary>
        public bool isAnySelect()
        {
            return (m_idSelectedTableForRoom != 0);
        }

        /// <summary>
        /// Возвращает выбранный пользователем стол.
        /// </summary>
        public VELDETOTable tableSelect()
        {
            // Returns null when the table with that id has been removed from the presentation or
            // when there is no presentation.
            return findTableInPresentationModelWithId(m_idSelectedTableForRoom);
        }

        /// <summary>
        /// Очищаем список
        /// </summary>
        public void clean()
        {
            if (m_presentationTables == null)
            {
                return;
            }
            // Clears the positions only, and keeps the filters and the selected id.
            m_presentationTables.clean();
        }  
    }
}
