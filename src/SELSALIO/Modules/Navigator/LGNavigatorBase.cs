/*
 * Singleton navigator that keeps two stacks. One holds scene layouts; the other holds window
 * prefabs, of which only the top one exists as a live instance. Scene moves come in animated,
 * no-animation and silent variants. Animated moves attach EVRONIAAnimBase components to layouts
 * and register them in the shared animations list. onUpdate advances each registered animation
 * and, when one finishes, calls its onAnimFin with the list index to complete the scene lifecycle.
 * Subclasses map names to prefabs through windowByName and SceneNomByName. The collections exist
 * only between onCreate and onDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Modules.Navigator
{
    public class LGNavigatorBase : LGObjectUpdate 
    {
        #region Static
        public static string eventInitTry = "/event/navigator/init/try";
        public static string eventInit = "/event/navigator/init";
        public static string eventNavigation = "/event/navigator/navigation";
        public static string eventNavbar = "/event/navigator/navbar";

        /// <summary>
        /// Set by the constructor, which throws a bare Exception if a navigator already exists.
        /// onDestroy clears it, so a new navigator can be built afterwards.
        /// </summary>
        protected static LGNavigatorBase g_navigator = null;
        public static LGNavigatorBase navigator ()
        {
            return g_navigator;
        }
        #endregion

        public RectTransform m_scenePlace;
        /// <summary>
        /// Passed as the length to the animated goto and back paths. Those paths raise values of
        /// zero or less to float.Epsilon.
        /// </summary>
        public float AnimDuration = 0.3f;

        protected Stack<EVRONIALayout> m_layouts = null;
        /// <summary>
        /// Holds the running scene animations. onUpdate walks it from the end, and each finish
        /// callback removes its own entry by index.
        /// </summary>
        protected List<EVRONIAAnimBase> animations = null;

        protected string pendingScene = null;
        protected object pendingContext = null;
        protected int pendingMethod = 0;

        /// <summary>
        /// Holds prefabs, not instances. Only m_currentWindow is live, and it is rebuilt from the
        /// prefab on the new top whenever windows are popped.
        /// </summary>
        protected Stack<LGWindowBase> m_windows = null;
        protected Dictionary<string, LGWindowBase> m_windowDescriptions = null;
        /// <summary>
        /// Saved window contexts, keyed by the window instance's gameObject name. Two windows with
        /// the same name therefore share one entry.
        /// </summary>
        protected Dictionary<string, object> m_windowContexts = null;
        protected LGWindowBase m_currentWindow = null;
        protected LGWindowBase m_appLoadWindow = null;
        protected LGWindowBase m_notFoundWindow = null;
        protected LGWindowBase m_downloadingWindow = null;
        /// <summary>
        /// When true, gotoScene and sceneBack take the no-animation paths.
        /// </summary>
        protected bool m_disableAnimations = false;

        public LGNavigatorBase(RectTransform place)
        {
            m_scenePlace = place;

            if (g_navigator == null)
            {
                g_navigator = this;
            }
            else
            {
                Exception ex = new Exception();
                throw ex;
            }

        }

        protected override bool onCreate ()
        {
            m_layouts = new Stack<EVRONIALayout>();
            animations = new List<EVRONIAAnimBase>();
            m_windows = new Stack<LGWindowBase>();
            m_windowDescriptions = new Dictionary<string, LGWindowBase>();
            m_windowContexts = new Dictionary<string, object>();

            return base.onCreate ();
        }

        protected override void onDestroy ()
        {
            eventUnscheduleAll ();
            eventUnsignAll ();

            m_layouts = null;
            animations = null;
            m_windows = null;
            m_windowDescriptions = null;
            m_windowContexts = null;
            g_navigator = null;

            base.onDestroy ();
            logMsg ("navigator destroy ok");
        }

        protected override bool onStart ()
        {
            logMsg ("navigator start...");
            if (!base.onStart ())
            {
                logMsg ("navigator start failed");
                return false;
            }
            logMsg ("navigator start ok");
            return true;
        }

        protected override void onStop ()
        {
            logMsg ("navigator stop...");

            // Layouts are torn down from the top, each scene through LGSceneDestroy before its
            // GameObject is destroyed.
            while(m_layouts.Count != 0)
            {
                EVRONIALayout toRemove = m_layouts.Pop();
                toRemove.m_scene.LGSceneDestroy();
                GameObject.Destroy (toRemove.gameObject);
            }
            m_layouts.Clear();

            animations.Clear();

            // The window stack holds only prefabs, so the current window is the one instance that
            // needs destroying.
            m_windows.Clear();
            m_windowDescriptions.Clear();
            m_windowContexts.Clear();
            if (m_currentWindow != null)
            {
                m_currentWindow.destroy();
                GameObject.Destroy (m_currentWindow.gameObject);
                m_currentWindow = null;
            }

            logMsg ("navigator stop ok");
        }
		//
		// Window Stack
		//
        protected virtual LGWindowBase windowByName(string name, object context)
        {
            // Subclasses override this to resolve a name to a window prefab. The base version
            // returns a new LGWindowBase.
            return new LGWindowBase ();
        }

        public void windowPush(string name)
        {
            windowPush(name, null);
        }

        public void windowPush(string name, object context)
        {
            windowPush(windowByName (name, context), context);
        }

		/// <summary>
		/// Scene touches are blocked during the swap. The current window is hidden, destroyed and
		/// released before the new one is instantiated, so at most one window instance exists.
		/// </summary>
		public void windowPush(LGWindowBase prefab, object context)
        {
            EVRONIARoot.current.blockSceneTouch(true);

            if (m_currentWindow != null)
            {
                m_currentWindow.hideBegin();
                m_currentWindow.hideEnd();
                m_currentWindow.destroy();
                GameObject.Destroy (m_currentWindow.gameObject);
                m_currentWindow = null;
            }

            m_currentWindow = loadWindow(prefab, context);

            // A null prefab leaves no current window and an unchanged stack. The method returns
            // before blockSceneTouch(false) runs.
            if (m_currentWindow == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }
            // The prefab is pushed only after a successful load. A non-null context is stored
            // under the instance name so windowPop can restore it when this window is rebuilt.
            m_windows.Push(prefab);
            if (context != null)
            {
                if (m_windowContexts.ContainsKey(m_currentWindow.gameObject.name))
                {
                    m_windowContexts[m_currentWindow.gameObject.name] = context;
                }
                else
                {
                    m_windowContexts.Add (m_currentWindow.gameObject.name, context);
                }
            }
            m_currentWindow.create();

            // create() runs between the push and this check, so the window is shown only if its
            // prefab is still on top afterwards.
            if (m_windows.Peek() == prefab)
            {
                m_currentWindow.showBegin();
                m_currentWindow.showEnd();
            }

            EVRONIARoot.current.blockSceneTouch(false);
        }

        /// <summary>
        /// Needs at least two entries, so the bottom window is never popped. The current instance
        /// is destroyed and its saved context dropped. The new top prefab is then re-instantiated
        /// with a null context and receives its saved context, if it has one.
        /// </summary>
        public void windowPop ()
        {
            if (m_windows.Count < 2)
                return;

            EVRONIARoot.current.blockSceneTouch(true);

            m_currentWindow.hideBegin();
            m_currentWindow.hideEnd();
            m_currentWindow.destroy();
            if (m_currentWindow.context() != null)
            {
                m_windowContexts.Remove(m_currentWindow.gameObject.name);
            }
            GameObject.Destroy (m_currentWindow.gameObject);
            m_currentWindow = null;

            m_windows.Pop();

            LGWindowBase prevID = m_windows.Peek();
            if (prevID == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }

            m_currentWindow = loadWindow(prevID, null);

            if (m_currentWindow == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }

            if (m_windowContexts.ContainsKey(m_currentWindow.gameObject.name))
            {
                m_currentWindow.context(m_windowContexts[m_currentWindow.gameObject.name]);
            }
            m_currentWindow.create();

            if (m_windows.Peek() == prevID)
            {
                m_currentWindow.showBegin();
                m_currentWindow.showEnd();
            }

            EVRONIARoot.current.blockSceneTouch(false);
        }

        /// <summary>
        /// Does nothing unless a window with this name, compared case-insensitively, is on the
        /// stack below the top window. Windows popped on the way lose their saved contexts; a
        /// non-null context replaces the target's saved one.
        /// </summary>
        public void windowPopTo (string name, string context)
        {
            if (m_windows.Count < 2)
                return;

            bool canDoPop = false;
            bool isTopWindow = true;
            // Stack enumeration runs from the top down. The first item skipped is therefore the
            // current window, and matching compares lowercased prefab names.
            foreach(LGWindowBase item in m_windows)
            {
                if (isTopWindow)
                {
                    isTopWindow = false;
                    continue;
                }
                if (item.gameObject.name.ToLower() == name.ToLower())
                {
                    canDoPop = true;
                    break;
                }
            }

            if (!canDoPop)
                return;

            EVRONIARoot.current.blockSceneTouch(true);

            m_currentWindow.hideBegin();
            m_currentWindow.hideEnd();
            m_currentWindow.destroy();
            if (m_currentWindow.context() != null)
            {
                m_windowContexts.Remove(m_currentWindow.gameObject.name);
            }
            GameObject.Destroy (m_currentWindow.gameObject);
            m_currentWindow = null;

            m_windows.Pop();

            LGWindowBase prevID = m_windows.Peek();
            if (prevID == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }

            // Intermediate prefabs are popped without being instantiated, and their saved contexts
            // are removed. The earlier scan guarantees the loop stops on the target. For example,
            // with [Shop, Cart, Menu, Home] and name "menu", Shop is destroyed, Cart is discarded,
            // and Menu is rebuilt.
            while (prevID.gameObject.name.ToLower() != name.ToLower())
            {
                if (m_windowContexts.ContainsKey(prevID.gameObject.name))
                {
                    m_windowContexts.Remove(prevID.gameObject.name);
                }
                
                m_windows.Pop();

                prevID = m_windows.Peek();
                if (prevID == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return;
                }
            }

            m_currentWindow = loadWindow(prevID, null);

            if (m_currentWindow == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }

            if (context == null)
            {
                if (m_windowContexts.ContainsKey(m_currentWindow.gameObject.name))
                {
                    m_currentWindow.context(m_windowContexts[m_currentWindow.gameObject.name]);
                }
            }
            else
            {
                if (m_windowContexts.ContainsKey(m_currentWindow.gameObject.name))
                {
                    m_currentWindow.context(context);
                    m_windowContexts[m_currentWindow.gameObject.name] = context;
                }
                else
                {
                    m_currentWindow.context(context);
                    m_windowContexts.Add(m_currentWindow.gameObject.name, context);
                }
            }

            m_currentWindow.create();

            if (m_windows.Peek() == prevID)
            {
                m_currentWindow.showBegin();
                m_currentWindow.showEnd();
            }

            EVRONIARoot.current.blockSceneTouch(false);
        }

		/// <summary>
		/// A null prefab yields null. Otherwise the instance is constructed with this navigator,
		/// the prefab name and the context. No reparenting happens here.
		/// </summary>
		private LGWindowBase loadWindow(EVRONIAObject prefab, object context)
        {
            if (prefab == null)
                return null;

            LGWindowBase newWindow = (prefab.instantiate()).GetComponent<LGWindowBase>();
            newWindow.construct(this, prefab.name, context);

            return newWindow;
        }

        public LGWindowBase lastWindow()
        {
            return m_currentWindow;
        }

        /// <summary>
        /// The index comes from onUpdate's backward loop. Removing entry i only shifts entries the
        /// loop has already visited. Destroy removes the animation component, not the layout.
        /// </summary>
        private void onAnimShowEnd(int i)
        {
            if (i >= 0)
            {
                EVRONIASceneBase scene = animations[i].gameObject.GetComponent<EVRONIALayout>().m_scene;
                scene.LGSceneShowEnd();

                GameObject.Destroy(animations[i]);
                animations.RemoveAt(i);
            }
        }

        /// <summary>
        /// The covered scene stays in the stack but is deactivated. The back paths reactivate it
        /// later.
        /// </summary>
        private void onAnimHideEnd(int i)
        {
            if (i >= 0)
            {
                EVRONIALayout goScene = animations[i].gameObject.GetComponent<EVRONIALayout>();
                EVRONIASceneBase scene = goScene.m_scene;
                scene.LGSceneHideEnd();
                
                GameObject.Destroy(animations[i]);
                animations.RemoveAt(i);

                goScene.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Used for the popped scene in backSceneInternal. After the hide callback, both the scene
        /// and its layout object are destroyed.
        /// </summary>
        private void onAnimHideAndDestroyEnd(int i)
        {
            if (i >= 0)
            {
                EVRONIALayout backScene = animations[i].gameObject.GetComponent<EVRONIALayout>();
                EVRONIASceneBase scene = backScene.m_scene;
                scene.LGSceneHideEnd();

                UnityEngine.Object.Destroy(animations[i]);
                animations.RemoveAt(i);

                scene.LGSceneDestroy();
                UnityEngine.Object.Destroy(backScene.gameObject);
            }
        }

        private EVRONIALayout loadSceneLayout (EVRONIAObject prefab)
        {
            GameObject goLay = prefab.instantiate();

            goLay.transform.SetParent(m_scenePlace, false);

            return goLay.GetComponent<EVRONIALayout>();
        }

        /// <summary>
        /// Callers push the returned scene's m_layout onto the stack, not the scene itself.
        /// </summary>
        private EVRONIASceneBase loadScene(EVRONIAObject prefab, object context)
        {
            EVRONIASceneBase newScene = (prefab.instantiate ()).GetComponent<EVRONIASceneBase>();
            newScene.construct(this, prefab.name, context);

            return newScene;
        }

        /// <summary>
        /// The base version returns null; subclasses resolve the name. method identifies the
        /// caller: 1 is animated gotoScene, 2 is the no-animation goto, and 3 is scenePopToAndPush.
        /// </summary>
        protected virtual EVRONIAObject SceneNomByName(string name, object context, int method)
        {
            return null;
        }

        /// <summary>
        /// ToArray lists the stack top first, so scenes[1] is the layout below the current one. For
        /// example, [Shop, LGSAppLoad] counts as the last scene, as does any stack with fewer than
        /// two layouts.
        /// </summary>
        public bool isLastScene()
        {
            EVRONIALayout [] scenes = m_layouts.ToArray ();
            if (scenes.Length < 2)
                return true;
            if (scenes[1].name.ToLower().Contains("lgsappload"))
                return true;
            return false;
        }

        /// <summary>
        /// Stops and removes every animation on the layout right away, so the next AddComponent
        /// leaves exactly one EVRONIAAnimBase for GetComponent to find. DestroyImmediate is used
        /// because Unity's Destroy is deferred to the end of the frame.
        /// </summary>
        protected void clearSceneFromAnim (EVRONIALayout os)
        {
            EVRONIAAnimBase [] l_anim_backs = os.GetComponents<EVRONIAAnimBase>();
            for (int i = l_anim_backs.Length - 1; i >= 0; i--)
            {
                l_anim_backs[i].lgStop();
                animations.Remove (l_anim_backs[i]);

                GameObject.DestroyImmediate (l_anim_backs[i]);
            }
        }

        /// <summary>
        /// Pops the top layout and gives it hideAnim, which ends in onAnimHideAndDestroyEnd. The
        /// layout underneath is reactivated and given showAnim. Returns the revealed layout, or
        /// null with fewer than two layouts.
        /// </summary>
        protected EVRONIALayout backSceneInternal(Type showAnim, Type hideAnim, float AnimLength)
        {
            // Keeps the length positive. For example, 0 or -1 becomes float.Epsilon.
            if (AnimLength <= 0.0f)
                AnimLength = float.Epsilon;

            EVRONIALayout backScene;


            if (m_layouts.Count > 1)
            {
                backScene = m_layouts.Pop();

                clearSceneFromAnim (backScene);

                // GetComponent returns the component just added, because clearSceneFromAnim
                // removed any earlier animation on this object.
                backScene.gameObject.AddComponent(hideAnim);
                EVRONIAAnimBase anim_back = backScene.gameObject.GetComponent<EVRONIAAnimBase>();
                anim_back.length = AnimLength;
                anim_back.onAnimFin = onAnimHideAndDestroyEnd;
                animations.Add(anim_back);
                anim_back.lgStart();

                backScene.m_scene.LGSceneHideBegin();


                EVRONIALayout goScene = m_layouts.Peek();
                if (goScene == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return null;
                }

                goScene.gameObject.SetActive(true);

                clearSceneFromAnim (goScene);

                goScene.gameObject.AddComponent(showAnim);
                EVRONIAAnimBase anim_prev = goScene.gameObject.GetComponent<EVRONIAAnimBase>();
                anim_prev.length = AnimLength;
                anim_prev.onAnimFin = onAnimShowEnd;
                animations.Add(anim_prev);
                anim_prev.lgStart();

                goScene.m_scene.LGSceneShowBegin();

                return goScene;
            }

            logErr ("scene count < 2");
            return null;
        }

        /// <summary>
        /// Runs the full hide, destroy and show lifecycle synchronously, without adding anything to
        /// the animations list.
        /// </summary>
        protected EVRONIALayout backSceneNoAnimInternal()
        {
            if (m_layouts.Count > 1)
            {
                EVRONIALayout backScene = m_layouts.Pop();

                clearSceneFromAnim (backScene);

                backScene.m_scene.LGSceneHideBegin();
                backScene.m_scene.LGSceneHideEnd();
                backScene.m_scene.LGSceneDestroy();
                GameObject.Destroy(backScene.gameObject);

                EVRONIALayout goScene = m_layouts.Peek();
                if (goScene == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return null;
                }

                goScene.gameObject.SetActive(true);

                clearSceneFromAnim (goScene);

                goScene.m_scene.LGSceneShowBegin();
                goScene.m_scene.LGSceneShowEnd();

                return goScene;
            }

            logErr ("scene count < 2");

            return null;
        }

        /// <summary>
        /// Skips all hide and show callbacks and leaves the revealed layout inactive. The pop-to
        /// methods use it to strip middle layouts before a final sceneBack reveals the target.
        /// </summary>
        protected EVRONIALayout backSceneSilentInternal()
        {
            if (m_layouts.Count > 1)
            {
                EVRONIALayout backScene = m_layouts.Pop();

                clearSceneFromAnim (backScene);

                backScene.m_scene.LGSceneDestroy();
                GameObject.Destroy(backScene.gameObject);

                EVRONIALayout goScene = m_layouts.Peek();

                clearSceneFromAnim (goScene);

                return goScene;
            }

            logErr ("scene count < 2");

            return null;
        }

        /// <summary>
        /// At the root scene on web, the bridge is asked to show the target under its non-empty
        /// "parent" entry. A null result leads to LGSFatal; any other result leads to
        /// LGSDownloadingWeb. Off web, the root scene is simply returned.
        /// </summary>
        public EVRONIALayout sceneBack(bool noanim = false)
        {
            if (isLastScene())
            {
                if (LGApplication.app().isWeb())
                {
                    if (LGApplication.app().webBridge().m_targetContext["parent"] == null)
                        return null;
                    if (LGApplication.app().webBridge().m_targetContext["parent"].Length < 1)
                        return null;

                    if (LGApplication.app().webBridge().jsTargetShow(LGApplication.app().webBridge().m_targetContext["target"], LGApplication.app().webBridge().m_targetContext["parent"], LGApplication.app().session().infoUrlParam()) == null)
                    {
                        gotoScene ("LGSFatal", LGError.errorTargetShowFailed);
                        return null;
                    }
                    else
                    {
                        gotoScene ("LGSDownloadingWeb");
                    }
                }
                return m_layouts.Peek();
            }

            EVRONIALayout ret = null;
            if ((m_disableAnimations || noanim))
            {
                ret = backSceneNoAnimInternal();
            }
            else
            {
                ret = backSceneInternal (typeof(EVRONIAAnimNoAnim), typeof(EVRONIAAnimFromCenterToRight), AnimDuration);
            }

            // Each revealed scene that reports isNeedsRemove is popped in turn without animation,
            // always keeping at least one layout.
            while (m_layouts.Count > 1 && LastSceneInStack().isNeedsRemove())
            {
                ret = backSceneNoAnimInternal ();
            }

            return ret;
        }

        private void UntBackSceneEvent ()
        {
            sceneBack (false);
        }

        /// <summary>
        /// The previous layout's hideAnim ends in onAnimHideEnd, so it is deactivated and kept for
        /// a later back move. Note that loadScene is called before the null check, so a null prefab
        /// cannot reach that check.
        /// </summary>
        protected EVRONIALayout gotoSceneInternal(EVRONIAObject prefab, Type showAnim, Type hideAnim, float AnimLength, object context)
        {
            if (AnimLength <= 0.0f)
                AnimLength = float.Epsilon;

            if (m_layouts.Count > 0)
            {
                EVRONIALayout prevScene = m_layouts.Peek();

                clearSceneFromAnim (prevScene);

                prevScene.gameObject.AddComponent(hideAnim);
                EVRONIAAnimBase anim_prev = prevScene.gameObject.GetComponent<EVRONIAAnimBase>();
                anim_prev.length = AnimLength;
                anim_prev.onAnimFin = onAnimHideEnd;
                animations.Add(anim_prev);
                anim_prev.lgStart();

                prevScene.m_scene.LGSceneHideBegin();
            }
            
            
            EVRONIASceneBase goScene = loadScene (prefab, context);
            if (goScene == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return null;
            }
            m_layouts.Push(goScene.m_layout);

            goScene.m_layout.gameObject.AddComponent(showAnim);
            EVRONIAAnimBase anim_back = goScene.m_layout.gameObject.GetComponent<EVRONIAAnimBase>();
            anim_back.length = AnimLength;
            anim_back.onAnimFin = onAnimShowEnd;
            animations.Add(anim_back);


            // Starts the show only if the new layout is still the top after construct. Otherwise
            // the animation stays in the list without lgStart being called.
            if (m_layouts.Peek() == goScene.m_layout && anim_back != null)
            {
                anim_back.lgStart();

                goScene.LGSceneShowBegin();
            }

            return goScene.m_layout;
        }

        /// <summary>
        /// Deactivates the previous layout and pushes the new one with no hide or show callbacks.
        /// scenePopToAndPush relies on the sceneBack that follows to reveal the new scene.
        /// </summary>
        protected EVRONIALayout gotoSceneSilentInternal(EVRONIAObject prefab, object context)
        {
            if (m_layouts.Count > 0)
            {
                EVRONIALayout prevScene = m_layouts.Peek();
                if (prevScene == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return null;
                }

                clearSceneFromAnim (prevScene);

                prevScene.gameObject.SetActive(false);
            }
            
            
            EVRONIASceneBase goScene = loadScene (prefab, context);
            if (goScene == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return null;
            }
            m_layouts.Push(goScene.m_layout);

            return goScene.m_layout;
        }

        protected EVRONIALayout gotoSceneNoAnimInternal(EVRONIAObject prefab, object context)
        {
            if (m_layouts.Count > 0)
            {
                EVRONIALayout prevScene = m_layouts.Peek();

                clearSceneFromAnim (prevScene);

                prevScene.m_scene.LGSceneHideBegin();
                prevScene.m_scene.LGSceneHideEnd();

                prevScene.gameObject.SetActive(false);
            }

            EVRONIASceneBase goScene = loadScene (prefab, context);
            if (goScene == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return null;
            }
            m_layouts.Push(goScene.m_layout);

            if (m_layouts.Peek() == goScene.m_layout)
            {
                goScene.LGSceneShowBegin();
                goScene.LGSceneShowEnd();
            }

            return goScene.m_layout;
        }

        public EVRONIALayout gotoScene(string sceneName)
        {
            return gotoScene (sceneName, null);
        }

        /// <summary>
        /// By default the new scene slides from right to centre while the old one uses
        /// EVRONIAAnimNoAnim. When animations are disabled, the no-animation path is used instead.
        /// </summary>
        public EVRONIALayout gotoScene(string sceneName, object context)
        {
            if (m_disableAnimations)
                return gotoSceneNoAnimInternal(SceneNomByName (sceneName, context, 2), context);

            return gotoSceneInternal(SceneNomByName (sceneName, context, 1), typeof(EVRONIAAnimFromRightToCenter), typeof(EVRONIAAnimNoAnim), AnimDuration, context);
        }

        public EVRONIALayout gotoSceneDownloading ()
        {
            if (m_disableAnimations)
                return gotoSceneNoAnimInternal(EVRONIAPrefabStorage.getInstance().sceneDownloading, null);

            return gotoSceneInternal(EVRONIAPrefabStorage.getInstance().sceneDownloading, typeof(EVRONIAAnimFromRightToCenter), typeof(EVRONIAAnimNoAnim), AnimDuration, null);
        }

        public EVRONIALayout gotoSceneNoAnim(string sceneName)
        {
            return gotoSceneNoAnim (sceneName, null);
        }

        public EVRONIALayout gotoSceneNoAnim(string sceneName, object context)
        {
            return gotoSceneNoAnimInternal(SceneNomByName(sceneName, context, 2), context);
        }

        /// <summary>
        /// Walks backwards so a callback that removes entry i does not skip the rest. For example,
        /// if entries 1 and 0 finish in the same tick, 1 is handled and removed, then 0. Touches
        /// stay blocked until a tick sees the list empty.
        /// </summary>
        protected override void onUpdate(long now)
        {
            if (animations.Count > 0)
            {
                EVRONIARoot.current.blockSceneTouch(true);

                for(int i = animations.Count - 1; i >= 0; i--)
                {
                    if (animations[i].lgUpdate(Time.deltaTime))
                    {
                        if (animations[i].onAnimFin != null)
                        {
                            animations[i].onAnimFin(i);
                        }
                        else
                        {
                            logErr ("NO OnAnimFin");
                        }
                    }
                }
            }
            else
            {
                EVRONIARoot.current.blockSceneTouch(false);
            }
        }

        public bool noAnimPlaying
        {
            get
            {
                return animations.Count == 0;
            }
        }

        public bool canDoBack()
        {
            return !isLastScene();
        }

        /// <summary>
        /// Back is refused while any scene animation runs or while the application locks the back
        /// button.
        /// </summary>
        public bool canPressBack()
        {
            return noAnimPlaying && !LGApplication.app().isBackButtonLock();
        }

        /// <summary>
        /// Finds the topmost layout whose name matches any given name, ignoring case. Nothing
        /// happens if that layout is already on top or if nothing matches. For example, with [C, B,
        /// A] and names ["a"], C is set aside, B is removed silently, C is pushed back, and
        /// sceneBack animates C away to reveal A.
        /// </summary>
        public void scenePopTo(string[] names)
        {
            List<string> mnames = new List<string>();
            foreach(string item in names)
            {
                mnames.Add(item.ToLower());
            }

            bool needsProceed = false;
            string foundScene = "";
            foreach (EVRONIALayout scene in m_layouts)
            {
                if (mnames.Contains(scene.name.ToLower()))
                {
                    foundScene = scene.name;
                    needsProceed = true;
                    break;
                }
            }
            
            if (needsProceed)
            {
                if (m_layouts.Peek() == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return;
                }
                if (m_layouts.Peek().name == foundScene)
                {
                    return;
                }

                EVRONIALayout backed = m_layouts.Pop();
                if (backed == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return;
                }
                if (m_layouts.Peek() == null)
                {
                    logErr ("INVALID LAYOUT STACK", "red");
                    return;
                }

                // Silent removal leaves the found layout inactive. The sceneBack call below
                // reactivates it.
                while (m_layouts.Peek().name != foundScene && m_layouts.Count > 1)
                {
                    backSceneSilentInternal();
                }

                m_layouts.Push (backed);

                sceneBack (false);
            }
        }

        /// <summary>
        /// Names are tried in the order given, and the first name with a match wins. If none match,
        /// everything down to the bottom layout is removed. For example, with [C, B, A], pops ["b"]
        /// and push "D", the stack becomes [C, D, B, A], and sceneBack then reveals D. At least two
        /// layouts are needed, because Peek after Pop would otherwise throw.
        /// </summary>
        public void scenePopToAndPush(string [] namestopops, string namestopush, object context)
        {
            string foundScene = null;
            foreach(string i in namestopops)
            {
                foreach (EVRONIALayout scene in m_layouts)
                {
                    if (i.ToLower().Equals(scene.name.ToLower()))
                    {
                        foundScene = scene.name;
                        break;
                    }
                }

                if (foundScene != null)
                    break;
            }

            EVRONIALayout backed = m_layouts.Pop();
            if (backed == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }
            if (m_layouts.Peek() == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return;
            }

            if (foundScene != null)
            {
                while (!m_layouts.Peek().name.Equals(foundScene) && m_layouts.Count > 1)
                {
                    backSceneSilentInternal();
                }
            }
            else
            {
                while (m_layouts.Count > 1)
                {
                    backSceneSilentInternal();
                }
            }

            gotoSceneSilentInternal(SceneNomByName(namestopush, context, 3), context);

            m_layouts.Push (backed);
            // Moves the set-aside layout to the end of its parent's children. In uGUI this draws
            // it above the newly added scene while it animates out.
            backed.transform.SetAsLastSibling();

            sceneBack (false);
        }

        public void scenePopToAndPush(string [] namestopops, string namestopush)
        {
            scenePopToAndPush (namestopops, namestopush, null);
        }

        /// <summary>
        /// Peek throws on an empty stack, so at least one layout must exist.
        /// </summary>
        public EVRONIASceneBase LastSceneInStack()
        {
            if (m_layouts.Peek() == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return null;
            }
            return m_layouts.Peek().m_scene;
        }

        /// <summary>
        /// Returns the scene directly under the current one, or null when there are fewer than two
        /// layouts.
        /// </summary>
        public EVRONIASceneBase PrevSceneInStack()
        {
            EVRONIALayout [] scenes = m_layouts.ToArray ();
            if (scenes.Length < 2)
                return null;
            return scenes[1].m_scene;
        }

        /// <summary>
        /// Returns true when the given scene is on top. It also returns true when the top scene is
        /// not yet created or not yet opened, so callers treat a top scene that is still starting
        /// up as absent.
        /// </summary>
        public bool isLastSceneInStack(EVRONIASceneBase scene)
        {
            if (m_layouts.Peek() == null)
            {
                logErr ("INVALID LAYOUT STACK", "red");
                return false;
            }
            if (m_layouts.Peek().m_scene == scene)
                return true;
            if (!m_layouts.Peek().m_scene.isCreated())
                return true;
            if (!m_layouts.Peek().m_scene.isOpened())
                return true;
            return false;
        }

        public int sceneCount()
        {
            return m_layouts.Count;
        }
    }
}
