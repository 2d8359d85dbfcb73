using System.Collections;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Base filter. Item 0 of m_content is always the "all" entry, and m_currentStateOfTheContent
    /// indexes into m_content.
    /// </summary>
    public class LGPMFilter : LGObject
    {
        protected string m_name;

        public ArrayList m_content;
        public int       m_currentStateOfTheContent;

        /// <summary>
        /// Определяет строку, содержащую актуальное имя фильтра для отображения его пользователю. 
        /// </summary>
        virtual public string getName()
        {
            return m_name;
        }

        /// <summary>
        /// Конструктор. Cодержимое - числовой массив, то есть тогда, когда надо делать выборку по полям базы данных, содержащим число.
        /// </summary>
        public LGPMFilter(int[] content)
        {
            // Название фильтра.
            m_name = "";
      
            // Содержимое фильтра.
            m_content = new ArrayList();
            // The leading 0 makes state 0 mean "no filtering", so the given values start at index
            // 1; e.g. {1, 2} becomes {0, 1, 2}.
            m_content.Add(0);

            for (int i = 0; i < content.Length; ++i)
            {
                m_content.Add(content[i]);
            }

            // По умолчанию установлено состояние фильтра, которое определяет, выборку по всем значениям из множества (часто это множество целых чисел).
            m_currentStateOfTheContent = 0;
        }

        /// <summary>
        /// Конструктор. Cодержимое - строковый массив, то есть тогда, когда надо делать выборку по полям базы данных, содержащим строку.
        /// </summary>
        public LGPMFilter(string[] content)
        {
            // Название фильтра.
            m_name = "";
      
            // Содержимое фильтра.
            m_content = new ArrayList();
            m_content.Add(0);

            for (int i = 0; i < content.Length; ++i)
            {
                m_content.Add(content[i]);
            }

            // По умолчанию установлено состояние фильтра, которое определяет, выборку по всем значениям из множества (часто это множество целых чисел).
            m_currentStateOfTheContent = 0;
        }

        /// <summary>
        /// A two-state toggle: 0 is "all" and 1 is "on".
        /// </summary>
        public LGPMFilter()
        {
            // Название фильтра.
            m_name = "";
      
            // Содержимое фильтра.
            m_content = new ArrayList();
            m_content.Add(0);
            m_content.Add(1);
      
            // По умолчанию установлено состояние фильтра, которое определяет, выборку по всем значениям из множества (часто это множество целых чисел).
            m_currentStateOfTheContent = 0;
        }

        /// <summary>
        /// Удовлетворяет ли стол условиям по данному фильтру.
        /// </summary>
        virtual public bool isSatisfy(VELDETOTable table)
        {
            // The base filter accepts every table.
            return true;
        }
        
        /// <summary>
        /// Есть данные поля.
        /// </summary>
        virtual public bool isFilter()
        {
            // State 0 is the "all" entry, so only a state above 0 counts as active.
            return (m_currentStateOfTheContent > 0);
        }
    }
}
