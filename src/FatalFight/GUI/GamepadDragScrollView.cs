/*
 * Scrolls an NGUI scroll view from gamepad and mouse-wheel input every frame, scaled by
 * ScrollMultiplier. OnEnable moves the hidden legacy draggablePanel reference into scrollView.
 * Start, and any re-enable after it, searches the parents for the nearest UIScrollView; mStarted
 * keeps that search from running before Start. Update combines the two inputs and scrolls on the
 * vertical axis when the view can move vertically, otherwise on the horizontal one.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI
{
    public class GamepadDragScrollView : MonoBehaviour
    {
        public UIScrollView scrollView;
        public float ScrollMultiplier = 1f;

        [HideInInspector]
        [SerializeField]
        private UIScrollView draggablePanel; // Deprecated functionality, reference is stored in 'scrollView' instead

        Transform mTrans;
        UIScrollView mScroll;
        /// <summary>
        /// Set once the parent search has supplied or matched scrollView, so later re-enables keep
        /// following the nearest parent scroll view.
        /// </summary>
        bool mAutoFind = false;
        bool mStarted = false;

        void OnEnable()
        {
            mTrans = transform;

            if (scrollView == null && draggablePanel != null)
            {
                scrollView = draggablePanel;
                draggablePanel = null;
            }

            if (mStarted && (mAutoFind || mScroll == null))
            {
                FindScrollView();
            }
        }

        void Start()
        {
            mStarted = true;
            FindScrollView();
        }

        void FindScrollView()
        {
            var sv = NGUITools.FindInParents<UIScrollView>(mTrans);

            // A view assigned by hand that differs from the parent's is kept, unless an earlier
            // search had filled it in.
            if (scrollView == null || (mAutoFind && scrollView != sv))
            {
                scrollView = sv;
                mAutoFind = true;
            }
            else if (scrollView == sv)
            {
                mAutoFind = true;
            }

            mScroll = scrollView;
        }

        void Update()
        {
            // Mouse scroll is weighted by 0.35 and the sum is halved; a gamepad y of 1 with no
            // mouse input gives a delta of 0.5.
            var scrollDelta = (InputHelper.GamepadScroll + InputHelper.MouseScroll * 0.35f) * 0.5f;

            if (Mathf.Approximately(scrollDelta.sqrMagnitude, 0) || !scrollView || !NGUITools.GetActive(this))
            {
                return;
            }

            var scroll = ScrollMultiplier * (scrollView.canMoveVertically ? scrollDelta.y : scrollDelta.x);
            scrollView.Scroll(scroll);
        }
    }
}
