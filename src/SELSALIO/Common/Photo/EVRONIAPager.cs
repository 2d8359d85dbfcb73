/*
 * A ScrollRect that snaps horizontally to whole pages, each page being one GridLayoutGroup cell
 * sized to the pager's own rect. Content x divided by the cell width and rounded gives a page
 * number, from 0 for the first page down to -(childCount - 1) for the last. A drag records its
 * start page and, on release, the drag velocity. LateUpdate then picks a target page at most one
 * page from the start, steers velocity toward it and reports the page once settled. next, prev and
 * the navbar names "albumRight" and "albumLeft" move one page by setting a velocity above the
 * threshold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SELSALIO.Common.Photo
{
    using SELSALIO.Common;
    using SELSALIO.Common.Events;
    using SELSALIO.Common.Photo;
    using SELSALIO.Modules.Navigator;
    public class EVRONIAPager : ScrollRect
    {
        [Serializable]
        public class PagerEvent : UnityEvent<int> { }
        [SerializeField] protected GridLayoutGroup Glg;
        protected RectTransform MyRecttransform;
        /// <summary>
        /// A release, next or prev faster than this moves one extra page in the velocity's
        /// direction.
        /// </summary>
        [SerializeField] protected float maxVelocity = 300f;
        /// <summary>
        /// LateUpdate judges the page change by this value: the drag velocity at release,
        /// ±(maxVelocity + 1) from next or prev, and 0 after settling.
        /// </summary>
        protected float appliedVelocity;
        [SerializeField] private PagerEvent m_OnPageChanged = new PagerEvent();

        public PagerEvent onPageChanged
        {
            get { return m_OnPageChanged; }
            set { m_OnPageChanged = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            MyRecttransform = GetComponent<RectTransform>();
            if (Glg != null)
            {
                // Each cell is one visible page, so a page's width equals the pager's width.
                Glg.cellSize = MyRecttransform.rect.size;

            }
            else
            {
                Debug.LogError("Set GridLayoutGroup in Glg");
            }
            // Paired with the unsign in OnDestroy.
            LGApplication.app().manager().eventSign(this, LGNavigatorBase.eventNavbar, onNavbar);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            LGApplication.app().manager().eventUnsign(this, LGNavigatorBase.eventNavbar, onNavbar);
        }
        protected void onNavbar(LGEvent e)
        {
            // Data that is not a string casts to null and matches neither name.
            if ((e.m_data as String) == "albumRight")
                next();
            if ((e.m_data as String) == "albumLeft")
                prev();
        }

        public void next()
        {
            // This is negative and past the threshold, so LateUpdate adds -1 to the page, moving
            // to the next one.
            appliedVelocity = -(maxVelocity + 1);

            content.anchoredPosition = new Vector2(content.anchoredPosition.x - 1, content.anchoredPosition.y);
        }
        public void prev()
        {


            // The mirror of next: +1 page, toward the first.
            appliedVelocity = (maxVelocity + 1);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x + 1, content.anchoredPosition.y);

        }
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (Glg != null)
            {
                Glg.cellSize = GetComponent<RectTransform>().rect.size;
            }
            else
            {
                Debug.LogError("Set GridLayoutGroup in Glg");
            }
        }
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            // Only left-button drags are tracked here; base.OnBeginDrag has already run for every
            // button.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!IsActive())
                return;
            appliedVelocity = 0;
            // Records the start page for LateUpdate's one-page limit. With cell width 500 and x =
            // -1020, round(-2.04) gives page -2.
            prevPage = Mathf.RoundToInt(content.anchoredPosition.x / Glg.cellSize.x);
            if (prevPage > 0)
            {
                prevPage = 0;
            }
            else if (prevPage < -(content.childCount - 1))
            {
                prevPage = -(content.childCount - 1);
            }
            m_Dragging1 = true;
        }
        private bool m_Dragging1 = false;
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);


            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            // The release speed decides whether the snap goes one page beyond where the content
            // sits.
            appliedVelocity = velocity.x;
            m_Dragging1 = false;

        }
        /// <summary>
        /// The page last settled on or dragged from; the snap target never moves more than one page
        /// from it.
        /// </summary>
        protected int prevPage = 0;
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!m_Dragging1)
            {
                // Example with cell width 500, x = -700, appliedVelocity -400, maxVelocity 300 and
                // prevPage 0: round(-1.4) gives -1, the fast flick makes it -2, and the one-page
                // limit brings it back to -1. The offset is then -500 - (-700) = 200.
                int page = Mathf.RoundToInt(content.anchoredPosition.x / Glg.cellSize.x);
                if (Mathf.Abs(appliedVelocity) > maxVelocity)
                {
                    page += Mathf.RoundToInt(Mathf.Sign(appliedVelocity));
                }
                if (Mathf.Abs(page - prevPage) > 1)
                {
                    page = prevPage + Mathf.RoundToInt(Mathf.Sign(page - prevPage));
                }
                if (page > 0)
                {
                    page = 0;
                }
                else if (page < -(content.childCount - 1))
                {
                    page = -(content.childCount - 1);
                }
                float disOffset = page * Glg.cellSize.x - content.anchoredPosition.x;
                float smoothVelocity = velocity.x;
                // SmoothDamp's returned position is discarded and only the damped velocity is
                // kept. It uses elasticity as the smoothing time and unscaled time.
                Mathf.SmoothDamp(content.anchoredPosition.x, content.anchoredPosition.x + disOffset, ref smoothVelocity, elasticity, Mathf.Infinity, Time.unscaledDeltaTime);
                velocity = new Vector2(smoothVelocity, 0);
                // Below 1 unit per second the pager counts as settled. A change is reported once,
                // and prevPage is re-read from where the content stopped.
                if (Mathf.Abs(velocity.x) < 1)
                {
                    if (prevPage != page)
                    {
                        // Negated so listeners get 0, 1, 2 … instead of 0, -1, -2.
                        m_OnPageChanged.Invoke(-page);
                    }
                    appliedVelocity = 0;
                    prevPage = Mathf.RoundToInt(content.anchoredPosition.x / Glg.cellSize.x);
                    if (prevPage > 0)
                    {
                        prevPage = 0;
                    }
                    else if (prevPage < -(content.childCount - 1))
                    {
                        prevPage = -(content.childCount - 1);
                    }
                }
            }
        }
    }
}
