/*
 * Shows a full-width child-lock header anchored to the button's ChildLockParentPanel, stretched
 * across the screen and fading out after Finish. Awake creates the hide timer, stretches the
 * background and prepares the fade storyboard. Show, Reattach and Restart all end in Restart,
 * which makes the banner visible again and rebuilds the fade, cancelling any pending hide. Finish
 * starts the timer; after MillisecondsBeforeHide its tick begins a one-second fade, whose
 * completion deactivates and destroys the banner. Update rescales the content each frame to keep
 * the 800x72 design proportions inside the stretched background.
 */
using UnityEngine;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Pages;
using System;

namespace Assets.FenvilorLib.Unity3D.ChildLock
{
    public class UIChildLockBannerHeader : UIChildLockBannerBase
    {
        public int                     MillisecondsBeforeHide = 500;
        public Vector2                 BackgroundWidgetSizeInStdScreen = new Vector2(800, 72);
        public UIPanel                 ContentPanel;
        public UIWidget                BackgroundWidget;

        private Storyboard             _storyboard;
        private DispatcherTimer        _timerForHide;

        private UIPanel                _myPanel;

        private void Awake()
        {
            _myPanel = gameObject.GetComponent<UIPanel>();
            if (_myPanel == null)
            {
                Debug.LogError("UIChildLockBanner: UIPanel must be on the prefab!");
                // Without a panel, the timer, stretch and fade setup are all skipped.
                return;
            }

            _timerForHide = gameObject.GetComponent<DispatcherTimer>()
                            ?? gameObject.AddComponent<DispatcherTimer>();

            _timerForHide.Interval = new TimeSpan(0, 0, 0, 0, MillisecondsBeforeHide);
            _timerForHide.Tick += (sender, e) =>
            {
                // Starts the fade that ReNewHideAnimation prepared, then stops so it runs only
                // once.
                _storyboard.Begin();
                _timerForHide.Stop();
            };

            var stretch = BackgroundWidget.GetComponent<UIStretch>() ?? BackgroundWidget.gameObject.AddComponent<UIStretch>();
            stretch.style = UIStretch.Style.Both;
            // The background spans the full width and 15% of the height in landscape or 25% in
            // portrait.
            stretch.relativeSize = new Vector2(1,
                                               (Screen.width > Screen.height) ? 0.15f : 0.25f);


            ReNewHideAnimation();
        }

        private void Start()
        {
            // Keeps both panels invisible for the first 100 ms, after which the one-shot timer
            // makes them visible and removes itself.
            _myPanel.alpha = ContentPanel.alpha = 0;

            var dt = gameObject.AddComponent<DispatcherTimer>();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dt.Tick += (sender, args) =>
            {
                _myPanel.alpha = ContentPanel.alpha = 1;

                dt.Stop();
                Destroy(dt);

            };
            dt.Begin();
        }

        private void Update()
        {
            // The design ratio is 800 / 72 ≈ 11.1.
            var bgWSizeR = BackgroundWidgetSizeInStdScreen.x/BackgroundWidgetSizeInStdScreen.y;
            var bgWR = (float)BackgroundWidget.width/(float)BackgroundWidget.height;

            float scale;
            // The content fits inside the background: a wider widget scales by height, so 1920x162
            // (ratio 11.85) gives 162 / 72 = 2.25, and 1600x144 (ratio 11.1) scales by width,
            // giving 1600 / 800 = 2.
            if (bgWR > bgWSizeR)
            {
                scale = BackgroundWidget.height/BackgroundWidgetSizeInStdScreen.y;
            }
            else
            {
                scale = BackgroundWidget.width/BackgroundWidgetSizeInStdScreen.x;
            }

            ContentPanel.transform.localScale = new Vector3(scale, scale);
        }

        #region Public methods

        public override void Show(UIButtonLockable button)
        {
            SetSizeAndVisible();
            // The anchor follows the button's lock panel; this is set only on Show, so Reattach
            // and Restart keep the earlier container.
            GetComponent<UIAnchor>().container = button.ChildLockParentPanel.gameObject;

            Restart(button);
        }

        public override void Reattach(UIButtonLockable button)
        {
            Restart(button);
        }

        public override void Restart(UIButtonLockable button)
        {
            SetSizeAndVisible();

            // Reactivates the object in case a finished fade had already deactivated it.
            NGUITools.SetActive(gameObject, true);

            ReNewHideAnimation();
        }

        public override void Finish()
        {
            _timerForHide.Begin();
        }

        #endregion

        private void SetSizeAndVisible()
        {
            // The panel may not be cached yet if Awake's setup did not get it, so it is fetched
            // again here.
            if (_myPanel == null)
            {
                _myPanel = gameObject.GetComponent<UIPanel>();
            }

            _myPanel.depth = UIPanel.nextUnusedDepth;
            // Read again after the outer panel's depth was raised, so the content panel can land
            // above its own background.
            ContentPanel.depth = UIPanel.nextUnusedDepth;

            _myPanel.alpha = 1;
            ContentPanel.alpha = 1;
        }

        #region Hide

        private void ReNewHideAnimation()
        {
            // Stops an earlier fade so that a restart keeps the banner visible instead of letting
            // the old one finish.
            if (_storyboard)
            {
                _storyboard.Stop();
            }

            _myPanel.alpha = 1;
            ContentPanel.alpha = 1;
            _timerForHide.Stop();

            var animHide = new DoubleAnimation
            {
                From = 1,
                Duration = TimeSpan.FromSeconds(1),
            };

            animHide.Tick += (value) =>
            {
                var val = (float)value;
                ContentPanel.alpha = val;
                _myPanel.alpha = val;
            };

            _storyboard = gameObject.AddComponent<Storyboard>();
            _storyboard.Children.Add(animHide);
            _storyboard.Completed += (sender, e) =>
            {
                // The destroy follows the deactivation, so the banner disappears at once even
                // before it is removed.
                _storyboard.Stop();
                NGUITools.SetActive(gameObject, false);
                Destroy(gameObject);
            };
        }

        #endregion
    }
}
