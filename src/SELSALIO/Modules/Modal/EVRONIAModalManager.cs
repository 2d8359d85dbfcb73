/*
 * Runs a modal layer for a Unity UI. It builds modal windows from prefabs held in
 * EVRONIAPrefabStorage, parents them under one RectTransform, and tracks them in two lists:
 * ordinary modals, and a stack of wait overlays. Session events subscribed in onCreate drive the
 * overlays: several "try" events push one, and most result events clear the whole stack. Creating
 * a new modal or pushing the first overlay locks the application's BACK button, and the hide paths
 * unlock it once both lists are empty. modalRetired is the only shown code that removes from
 * m_modals, so the hide loops over that list end only if retire(true) leads there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Common;

using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Modules.Modal
{
    /// <summary>
    /// Класс-управленец объектом EVRONIAModal, инструмент для создания/показа/удаления
    /// </summary>
    public class EVRONIAModalManager : SELSALIO.Common.LGObjectUpdate
    {

        //------------------------------------------------------------------------------
        // values 
        //------------------------------------------------------------------------------
        public RectTransform modalPlace;

        /// <summary>
        /// Stack of wait overlays, newest at the end; only the newest is kept active by the show
        /// methods. It is separate from m_modals, so wait overlays never match modalGet, isModal or
        /// modalShow(EVRONIAModal).
        /// </summary>
        private List<EVRONIAModal> m_modalsWait;

        /// <summary>
        /// Ordinary modals in creation order, index 0 oldest; searches run oldest first except
        /// modalGet(Type), which runs newest first.
        /// </summary>
        private System.Collections.Generic.List<EVRONIAModal> m_modals;
     
        /// <summary>
        /// Both lists start empty and modalPlace must be set here, because every show path parents
        /// into it with SetParent.
        /// </summary>
        public EVRONIAModalManager(RectTransform place) {
            m_modalsWait = new List<EVRONIAModal>();
            m_modals = new List<EVRONIAModal>();
            modalPlace = place;
        }

        /// <summary>
        /// Обработка создания модалов при нормальных статусах отределенных сессий
        /// </summary>
        protected override bool onCreate()
        {
            // The handlers below fall into pairs: a "try" event may push a wait overlay, and the
            // matching result event calls modalWaitHide(true), which clears every overlay rather
            // than just one. Several handlers are empty, so those events change nothing.
            start(1, 10); // default scheduler

            //========== Установка сессионных модалов ==========
            // Создание сессий
            eventSign("/event/session/create/try", onSessionCreateTry);

            eventSign("/event/session/global/try", onGlobalTry);
            eventSign("/event/session/global", onGlobal);

            eventSign("/event/session/secret/try", onSecretTry);
            eventSign("/event/session/secret", onSecret);

            eventSign("/event/session/locator/try", onLocatorTry);
            eventSign("/event/session/locator", onLocator);

            eventSign("/event/session/logon/try", onLogonTry);
            eventSign("/event/session/logon", onLogon);

            eventSign("/event/session/profile/load/try", onProfileLoadTry);
            eventSign("/event/session/profile/load", onProfileLoad);

            eventSign("/event/session/balance/load/try", onBalanceLoadTry);
            eventSign("/event/session/balance/load", onBalanceLoad);

            eventSign("/event/session/open", onSessionOpen);
            eventSign("/event/session/create", onSessionCreate);

            // Сон сессий
            eventSign("/event/session/sleep/try", onSleepTry);
            eventSign("/event/session/sleep", onSleep);

            // Возобновление сессий
            eventSign("/event/session/wake/try", onWakeTry);
            eventSign("/event/session/wake", onWake);

            // Выйти из сессий
            eventSign("/event/session/logout/try", onLogoutTry);
            eventSign("/event/session/logout", onLogout);

            // Дисконнект от гейта
            eventSign("/event/session/disconnect/try", onDisconnectTry);
            eventSign("/event/session/disconnect", onDisconnect);

            // Реконнект к гейту
            eventSign("/event/session/reconnect/try", onReconnectTry);
            eventSign("/event/session/reconnect", onReconnect);

            // Потеря соединения
            eventSign("/event/session/lost", onLost);

            // Закрытие сессий
            eventSign("/event/session/close", onSessionClose);

            //========== Установка вспомогательных модалов ==========
            // приложение спит
            eventSign("/event/application/sleep", onAppSleep);

            // приложение работает
            eventSign("/event/application/wake", onAppWake);

            return true;
        }

        /// <summary>
        /// Отключение модальной системы
        /// </summary>
        protected override void onDestroy()
        {
            // Scheduling is stopped before the event subscriptions are dropped; tracked modals and
            // overlays are left in place and are not retired here.
            stop();

            eventUnscheduleAll();
            eventUnsignAll();

        }


        /// <summary>
        /// Отключение обработки модалов на некоторое время, Но не происходит уничтожения модалов
        /// </summary>
        public void modalEnable()
        {
            // Calls pause() even though the name says enable; modalDisable is the one that calls
            // resume(). While isRun() is false, the wait show and hide methods return the current
            // depth unchanged.
            pause();
        }


        /// <summary>
        /// Возобновление обработки модалов после их отключения @see modalEnable()
        /// </summary>
        public void modalDisable()
        {
            resume();

        }

        //------------------------------------------------------------------------------
        // modal event handlers

        // Создание сессии
        protected void onSessionCreateTry(LGEvent e)
        {

            // Only this handler and onSecretTry check isWaitModal() first; onSleepTry, onWakeTry
            // and onDisconnectTry always push an overlay.
            if (EVRONIANavigator.isWaitModal()) // показать модал
            {
                modalWaitShow("wait.SessionOpen");
            } 

        }


        /// <summary>
        /// Forced hide clears the whole wait stack, so one result event also removes overlays
        /// pushed by other pending "try" events.
        /// </summary>
        protected void onSessionCreate(LGEvent e)
        {

            modalWaitHide(true);
        }

        // Сессия ГЛОБАЛ
        protected void onGlobalTry(LGEvent e)
        {
        }

        protected void onGlobal(LGEvent e)
        {
        }

        // сессия СИКРЕТ
        protected void onSecretTry(LGEvent e)
        {
            if (EVRONIANavigator.isWaitModal()) // показать модал
            {

                // установим ожидание
                modalWaitShow("wait.SessionOpen");
               
            }

        }

        protected void onSecret(LGEvent e)
        {

            modalWaitHide(true);

        }

        // Сессия ЛОКАТОР
        protected void onLocatorTry(LGEvent e)
        {
        }

        protected void onLocator(LGEvent e)
        {
        }

        // Вход в логик
        protected void onLogonTry(LGEvent e)
        {
        }
        protected void onLogon(LGEvent e)
        {
        }

        // профайл игрока
        protected void onProfileLoadTry(LGEvent e)
        {

        }
        protected void onProfileLoad(LGEvent e)
        {
        }

        // баланс
        protected void onBalanceLoadTry(LGEvent e)
        {

        }
        protected void onBalanceLoad(LGEvent e)
        {
        }


        // Сессия окрылась
        protected void onSessionOpen(LGEvent e)
        {

        }

        // закрытие сессии
        protected void onSessionClose(LGEvent e) {

            modalHideAll();
            modalWaitHide(true);
        }


        // Сон сессии
        protected void onSleepTry(LGEvent e)
        {

            // The string is passed as the context object to the overlay's create(); the prefab is
            // always the one looked up as "EVRONIAWait".
            modalWaitShow("wait.SessionOpen");
          
        }

        protected void onSleep(LGEvent e)
        {

            modalWaitHide(true);
          
        }


        // Возобновление работы сессии

        protected void onWakeTry(LGEvent e)
        {


            modalWaitShow("wait.SessionOpen");
         

        }

        protected void onWake(LGEvent e)
        {

            modalWaitHide(true);
          
        }


        // дисконнект сессий
        protected void onDisconnectTry(LGEvent e)
        {


            modalWaitShow("wait.SessionOpen");
          

        }

        protected void onDisconnect(LGEvent e)
        {

            modalWaitHide(true);
           
        }


        // реконнект сессий
        protected void onReconnectTry(LGEvent e)
        {
            // Проверяем, не находимся ли мы на стандартной странице Банка
            if (!LGApplication.app().navigator().LastSceneInStack().m_layout.name.ToLower().Contains("bank")) {
                // The large overlay is used unless the last scene's layout name, lowercased,
                // contains "bank". For example, a layout named "MainBank" gets the ordinary
                // "wait.Waiting" overlay instead.
                modalWaitLargeShow("wait.SessionReconnect");
            } else {
                modalWaitShow("wait.Waiting");
            }

        }

        protected void onReconnect(LGEvent e)
        {

            modalWaitHide(true);
           
        }


        // Выход из сессии
        protected void onLogoutTry(LGEvent e)
        {
          
        }

        protected void onLogout(LGEvent e)
        {

            modalWaitHide(true);
          
        }

        // Потеря соединения
        protected void onLost(LGEvent e)
        {
            modalWaitHide(true);
          
        }

        protected void onAppWake(LGEvent e)
        {
        }

        protected void onAppSleep(LGEvent e)
        {
        }



        //------------------------------------------------------------------------------
        // Методы вспомогательного класса
        //------------------------------------------------------------------------------

        // Шаблон диалогового окна/фрейма
        // Факториал для создания Модалов

        private EVRONIAObject modalPrefabByName(string className)
        {
            // Keys in the prefab storage are matched in lower case, so "EVRONIAWait" looks up
            // "evroniawait". A missing key returns null, and callers treat that as "nothing
            // created".
            string cn = className.ToLower();
            if (EVRONIAPrefabStorage.getInstance().m_modals.ContainsKey(cn)) {
                return EVRONIAPrefabStorage.getInstance().m_modals[cn];
            }
            return null;
        }

        /// <summary>
        /// The parameterless form passes the string "wait.Waiting" as the context.
        /// </summary>
        public int modalWaitShow()
        {
            return modalWaitShow("wait.Waiting");
        }



        /// <summary>
        /// Returns null when the prefab is null or its instance lacks an EVRONIAModal component.
        /// The manager is assigned before create(context) runs, so code inside create already sees
        /// it.
        /// </summary>
        protected EVRONIAModal modalLoad(EVRONIAObject prefab, System.Object context)
        {
            EVRONIAModal entry;
            if (prefab != null)
            {
                entry = prefab.instantiate().GetComponent<EVRONIAModal>();
                if (entry == null)
                {
                    logMsg("modalLoad - cant create not a EVRONIAModal object");
                    return null;
                }
                entry.m_modalManager = this;
                // создаем модал в контексте
                entry.create(context);

                return entry;

            }
            else
                return null;
        }
        /// <summary>
        /// Type-based overloads default to unique=true and show=false, so a created modal is not
        /// parented under modalPlace until it is shown.
        /// </summary>
        public EVRONIAModal modalCreate(Type type)
        {
            return modalCreate(type, null, true);
        }


        public EVRONIAModal modalCreate(Type type, System.Object context)
        {
            return modalCreate(type, context, true);
        }

        public EVRONIAModal modalCreate(Type type, System.Object context, bool unique)
        {
            return modalCreate(type, context, unique, false);
        }

        /// <summary>
        /// The prefab key is the type's full name, namespace included, because modalPrefabByName
        /// lowercases whatever string it receives. For example, SELSALIO.Modules.Modal.X becomes
        /// "selsalio.modules.modal.x".
        /// </summary>
        public EVRONIAModal modalCreate(Type type, System.Object context, bool unique, bool show)
        {
            EVRONIAObject prefab = modalPrefabByName(type.ToString());
            if (prefab == null) return null;

            return modalCreate(prefab, context, unique, show);
        }


        public EVRONIAModal modalCreate(EVRONIAObject prefab)
        {

            return modalCreate(prefab, null, true, false);
        }


        public EVRONIAModal modalCreate(EVRONIAObject prefab, System.Object context)
        {

            return modalCreate(prefab, context, true, false);
        }

        public EVRONIAModal modalCreate(EVRONIAObject prefab, System.Object context, bool unique)
        {

            return modalCreate(prefab, context, unique, false);
        }

        public EVRONIAModal modalCreate(EVRONIAObject prefab, System.Object context, bool unique, bool show)
        {
            // With unique set, an already tracked modal whose class name the prefab carries is
            // returned instead of loading a new one. In that case the context is ignored and BACK
            // is not locked again.
            EVRONIAModal entry = unique ? modalGet(prefab) : null;

            if (entry == null)
            {
                entry = modalLoad(prefab, context);
                if (entry == null)
                    return entry;

                // Добавить модал
                m_modals.Add(entry);
                // блокируем кнопку BACK
                LGApplication.app().lockBackButton();

            }

            // показать по запросу
            if (show)
            {
                // worldPositionStays=false keeps the modal's local position, rotation and scale
                // relative to modalPlace instead of its world placement.
                entry.transform.SetParent(modalPlace, false);
            }

            return entry;
        }

        /// <summary>
        /// Pushes a wait overlay built from the "EVRONIAWait" prefab and returns the new stack depth,
        /// for example 1 for the first overlay and 2 for the next. Only the newest overlay stays
        /// active; the previous top is deactivated before the push. When the manager is paused this
        /// does nothing and returns the current depth.
        /// </summary>
        public int modalWaitShow(System.Object context)
        {
            if (!isRun())
            {
                return m_modalsWait.Count;
            }

            // If the "EVRONIAWait" prefab is missing or has no EVRONIAModal component, modalLoad returns
            // null. A null entry is still added here and then dereferenced on the SetParent line
            // below.
            EVRONIAModal entry = modalLoad(modalPrefabByName("EVRONIAWait"), context);

            // Скрыть предыдущий waiter
            if (m_modalsWait.Count > 0)
            {
                m_modalsWait[m_modalsWait.Count - 1].gameObject.SetActive(false);
            }
            else {
                // блокируем кнопку BACK
                LGApplication.app().lockBackButton();
            }

            // BACK was locked above only when the stack was empty, so a stack of any depth
            // corresponds to a single lock call.
            m_modalsWait.Add(entry);

            entry.transform.SetParent(modalPlace, false);

            return m_modalsWait.Count;
        }

        /// <summary>
        /// Same stacking and BACK-lock rules as modalWaitShow, but built from the "EVRONIAWaitLarge"
        /// prefab.
        /// </summary>
        public int modalWaitLargeShow(System.Object context)
        {
            if (!isRun())
            {
                return m_modalsWait.Count;
            }

            // onReconnectTry passes "wait.SessionReconnect" here as the context.
            EVRONIAModal entry = modalLoad(modalPrefabByName("EVRONIAWaitLarge"), context);

            // Скрыть предыдущий waiter
            if (m_modalsWait.Count > 0)
            {
                m_modalsWait[m_modalsWait.Count - 1].gameObject.SetActive(false);
            }
            else {
                // блокируем кнопку BACK
                LGApplication.app().lockBackButton();
            }

            m_modalsWait.Add(entry);

            entry.transform.SetParent(modalPlace, false);

            return m_modalsWait.Count;
        }

        public int modalWaitHide()
        {
            return modalWaitHide(true);
        }

        /// <summary>
        /// Both branches remove entries from the front of the list. Each entry is taken out of
        /// m_modalsWait before retire(true) runs, so modalRetired finds nothing to remove for it.
        /// </summary>
        public int modalWaitHide(bool force)
        {
            if (!isRun())
            {
                return m_modalsWait.Count;
            }

            if (m_modalsWait.Count > 0)
            {

                if (force)
                {
                    // Drains the whole stack, oldest first. For example, with [A, B, C] this
                    // retires A, B and C and returns 0.
                    while (m_modalsWait.Count > 0)
                    {
                        EVRONIAModal entry = m_modalsWait[0];
                        m_modalsWait.RemoveAt(0);
                        entry.retire(true);
                    }

                    // BACK stays locked while any ordinary modal is still tracked; the modal hide
                    // methods unlock it later.
                    if (m_modals.Count == 0)
                        // разблокируем кнопку навигации BACK
                        LGApplication.app().unlockBackButton();
                }
                else
                {
                    // A non-forced call removes only the oldest overlay. With [A, B, C], it
                    // retires A, sets B active and returns 2.
                    EVRONIAModal entry = m_modalsWait[0];
                    m_modalsWait.RemoveAt(0);
                    entry.retire(true);


                    if (m_modalsWait.Count > 0)
                    {
                        m_modalsWait[0].gameObject.SetActive(true);
                    }

                    else
                    if (m_modals.Count == 0)
                        // разблокируем кнопку навигации BACK
                        LGApplication.app().unlockBackButton();
                }
            }

            return m_modalsWait.Count;
        }



        /// <summary>
		/// Определяет, показано ли модальное окно ожидания
        /// </summary>
        public bool isModalWaitShow()
        {
            // Counts every overlay in the stack, whether or not it is currently active.
            if (m_modalsWait.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
		/// Показать существующий модал
        /// </summary>
        public bool modalShow(EVRONIAModal modal)
        {
            // Only modals tracked in m_modals can be re-shown here; a wait overlay or an untracked
            // modal returns false and is not reparented.
            if (modalGet(modal) == null)
            {
                return false;
            }

            modal.transform.SetParent(modalPlace, false);

            return true;
        }

        /// <summary>
        /// className is a prefab key matched in lower case, unlike modalGet(String), which compares
        /// className() exactly.
        /// </summary>
        public EVRONIAModal modalShow(String className, System.Object context, bool unique)
        {
            EVRONIAModal entry = null;
            EVRONIAObject prefab = modalPrefabByName(className);
            entry = modalShow(prefab, context, unique);

            return entry;
        }

        /// <summary>
		/// Показать модал, если он не находиться в очереди - создает и показывает
        /// </summary>

        public EVRONIAModal modalShow(Type type, System.Object context, bool unique)
        {
            // найти в очереди

            if (unique)
            {
                // modalGet(Type) also matches subclasses and returns the newest match. If nothing
                // is found, modalCreate repeats the lookup through the prefab before loading.
                EVRONIAModal entry = modalGet(type);

                if (entry != null)
                {
                    entry.transform.SetParent(modalPlace, false);

                    return entry;
                }
            }

            // не нашли или требуеться перезаписать, создаем новый
            return modalCreate(type, context, unique, true);
        }

        public EVRONIAModal modalShow(Type type)
        {
            return modalShow(type, null, true);
        }

        /// <summary>
		/// Показать модал, если он не находиться в очереди - создает и показывает
        /// </summary>

        public EVRONIAModal modalShow(EVRONIAObject prefab, System.Object context, bool unique)
        {
            // найти в очереди
            if (unique)
            {
                // A found modal is reparented and returned as is; the context argument is not
                // applied to it.
                EVRONIAModal entry = modalGet(prefab);

                if (entry != null)
                {
                    entry.transform.SetParent(modalPlace, false);

                    return entry;
                }
            }



            // не нашли или требуеться перезаписать, создаем новый
            return modalCreate(prefab, context, unique, true);
        }

        /// <summary>
		/// Определяет, инстанциирован ли данный модал в диспетчере модалов
        /// </summary>
        public bool isModal(EVRONIAModal modal)
        {

            return modalGet(modal) != null;
        }

        public bool isModal(String className)
        {

            return modalGet(className) != null;
        }

        public bool isModal(Type type)
        {

            return modalGet(type) != null;
        }

        /// <summary>
        /// Получить i-й модал из массива модалов
        /// </summary>
        public EVRONIAModal modalGet(int i)
        {
            // Index 0 is the oldest modal; an index at or past Count returns null instead of
            // throwing.
            if (m_modals.Count <= 0 || i >= m_modals.Count)
            {
                return null;
            }

            return m_modals[i];

        }

        /// <summary>
		/// Определяет, сколько модалов созданно и инстазированно
        /// </summary>
        public int modalCount()
        {
            return m_modals.Count;

        }


        /// <summary>
		/// Получить модал по ссылке, если он был заинстанциирован
        /// </summary>
        public EVRONIAModal modalGet(EVRONIAModal modal)
        {

            // Compares against the given modal and returns that same tracked entry, so the result
            // is either null or the modal passed in.
            for (int i = 0; i < m_modals.Count; i++)
            {

                if (m_modals[i] == modal)
                {
                    return m_modals[i];
                }
            }

            return null;
        }

        public EVRONIAModal modalGet(String className)
        {

            // Exact, case-sensitive comparison on className(), oldest first; modalHide(String)
            // calls this repeatedly to remove every match.
            for (int i = 0; i < m_modals.Count; i++)
            {

                if (m_modals[i].className() == className)
                {
                    return m_modals[i];
                }
            }

            return null;
        }

        public EVRONIAModal modalGet(Type type)
        {
            // Walks from the newest entry down, so modalHide(type, false) retires the most
            // recently created matching modal.
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                if (m_modals[i].GetType() == type || m_modals[i].GetType().IsSubclassOf(type))
                {
                    return m_modals[i];
                }
            }

            return null;
        }

        public EVRONIAModal modalGet(EVRONIAObject prefab)
        {
            // GetComponent(string) looks up a component by type name on the prefab, so a tracked
            // modal matches when the prefab carries a component named by its className().
            for (int i = 0; i < m_modals.Count; i++)
            {
                if (prefab.GetComponent(m_modals[i].className()) != null)
                {
                    return m_modals[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Уничтожает все модалы
        /// </summary>
        public int modalHideAll()
        {
            // Always retires the last entry and lets the list shrink, so the loop finishes only
            // when each retire(true) removes its entry from m_modals.
            while (m_modals.Count > 0)
            {
                m_modals[m_modals.Count - 1].retire(true);
            }

            // Unlike modalHide, this checks only the wait stack, because m_modals is empty once
            // the loop ends; the return value is then 0.
            if (m_modalsWait.Count == 0)
                // разблокируем кнопку навигации BACK
                LGApplication.app().unlockBackButton();

            return m_modals.Count;
        }

        /// <summary>
        /// Уничтожает конкретный модал
        /// </summary>
        public int modalHide(EVRONIAModal modal)
        {
            EVRONIAModal entry = null;
            // The lookup is repeated after each retire, so a modal that somehow appears twice in
            // the list is removed every time.
            while ((entry = modalGet(modal)) != null)
            {
                entry.retire(true);
            }

            if (m_modals.Count == 0 && m_modalsWait.Count == 0)
                // разблокируем кнопку навигации BACK
                LGApplication.app().unlockBackButton();

            return m_modals.Count;

        }

        public int modalHide(String className)
        {
            EVRONIAModal entry = null;
            while ((entry = modalGet(className)) != null)
            {
                entry.retire(true);
            }

            if (m_modals.Count == 0 && m_modalsWait.Count == 0)
                // разблокируем кнопку навигации BACK
                LGApplication.app().unlockBackButton();


            return m_modals.Count;
        }

        /**
		 * Уничтожает модалы заданного типа (все или только первый найденный)
		 */
        public int modalHide(Type type, bool all)
        {

            EVRONIAModal entry = null;
                    // modalGet(Type) is re-run after every retire, so each pass takes the newest
                    // remaining match. For example, with two matches and all=false, only the newer
                    // one is retired.
                    while ((entry = modalGet(type)) != null)
                    {
                        entry.retire(true);

                        if (!all)
                            break;
            }

            if (m_modals.Count == 0 && m_modalsWait.Count == 0)
                // разблокируем кнопку навигации BACK
                LGApplication.app().unlockBackButton();


            return m_modals.Count;
        }

		/// <summary>
		///  Модал был удален из окна
		/// </summary>
		/// <param name="modal"></param>
        public void modalRetired(EVRONIAModal modal) {
            // Checks m_modals first, then the wait stack, and removes at most one entry. It does
            // not unlock BACK, which is left to the hide methods.
            for (int i = 0; i < m_modals.Count; i++) 
                if (m_modals[i] == modal) {
                    m_modals.RemoveAt(i);
                    return;
                }

            for (int i = 0; i < m_modalsWait.Count; i++)
                if (m_modalsWait[i] == modal) {
                     m_modalsWait.RemoveAt(i);
                    return;
                }
                
        }


        //------------ Dialog shorcuts
        public static EVRONIAPicker2Buttons Button2PickerShow(
            EVRONIAPicker2Buttons.OnButtonTouch onButton1Touch,
            EVRONIAPicker2Buttons.OnButtonTouch onButton2Touch)
        {
            // unique=false, so every call creates and shows a new picker. The delegates are
            // attached after create() has already run with a null context.
            EVRONIAPicker2Buttons picker2 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAPicker2Buttons), null,false) as EVRONIAPicker2Buttons;
            picker2.onButton1TouchDelegat = onButton1Touch;
            picker2.onButton2TouchDelegat = onButton2Touch;
            return picker2;
        }



        public static EVRONIAPicker4Buttons Button4PickerShow(
            EVRONIAPicker2Buttons.OnButtonTouch onButton1Touch,
            EVRONIAPicker2Buttons.OnButtonTouch onButton2Touch,
            EVRONIAPicker2Buttons.OnButtonTouch onButton3Touch,
            EVRONIAPicker2Buttons.OnButtonTouch onButton4Touch)
        {
            // Uses the two-button delegate type for all four buttons. Like Button2PickerShow, each
            // call creates a new modal.
            EVRONIAPicker4Buttons picker4 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAPicker4Buttons), null, false) as EVRONIAPicker4Buttons;
            picker4.onButton1TouchDelegat = onButton1Touch;
            picker4.onButton2TouchDelegat = onButton2Touch;
            picker4.onButton3TouchDelegat = onButton3Touch;
            picker4.onButton4TouchDelegat = onButton4Touch;
            return picker4;
           
        }


        public static EVRONIASinglePicker StringPickerShow(string path, Dictionary<string, string> content, EVRONIASinglePicker.OnSelectItemDelegate onSelectItem)
        {

            // path is a prefab key looked up in lower case, so "EVRONIAPickerString" reads
            // "evroniapickerstring". The handler is added with += before the items are set.
            EVRONIASinglePicker picker = LGApplication.app().modalmanager().modalShow(path, null, false) as EVRONIASinglePicker;
            picker.onSelectItem += onSelectItem;
            picker.setItems(content);
            return picker;
        }

        public static EVRONIAModal countryPickerShow(EVRONIASinglePicker.OnSelectItemDelegate onSelectItem)
        {


            // The gender and language shortcuts below share the "EVRONIAPickerString" prefab and
            // differ only in the LGCommon dictionary they pass.
            return StringPickerShow("EVRONIAPickerCountry", LGCommon.countries, onSelectItem);
        }

        public static EVRONIAModal genderWithUnknownPickerShow( EVRONIASinglePicker.OnSelectItemDelegate onSelectItem)
        {
            return StringPickerShow("EVRONIAPickerString", LGCommon.gendersWithUnknown, onSelectItem);
         
        }
        public static EVRONIAModal genderPickerShow(EVRONIASinglePicker.OnSelectItemDelegate onSelectItem)
        {
            return StringPickerShow("EVRONIAPickerString", LGCommon.genders, onSelectItem);

        }

        public static EVRONIAModal languagesPickerShow(EVRONIASinglePicker.OnSelectItemDelegate onSelectItem)
        {
            return StringPickerShow("EVRONIAPickerString", LGCommon.languages, onSelectItem);

        }

        /**
         *  Дата-пикер
         */
        public static EVRONIAModal DataPickerShow(EVRONIADatePicker.OnSelectItemDelegate onSelectItem)
        {

            // Looked up by full type name as in modalCreate(Type). The selection handler is
            // attached through a cast after the picker is already created and shown.
            EVRONIAModal modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIADatePicker), null, false);
            (modal as EVRONIADatePicker).onSelectItem += onSelectItem;
            return modal;

        }



    }
}
