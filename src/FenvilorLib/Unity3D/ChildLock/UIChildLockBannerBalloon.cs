/*
 * Shows a small banner next to a child-locked button, counting down 3, 2, 1 while the button and
 * banner grow, then fades out and destroys itself. Show picks an orientation from the button's
 * screen quadrant, starts the countdown and zoom-in, places the banner, and prepares (but does not
 * start) the fade storyboard. Finish stops the countdown, zooms back out and starts
 * _timerBeforeHide; its tick begins the fade, whose completion runs Kill. Finish uses
 * _currentButton and the countdown timer, so Show must come first. OnDestroy puts the button back
 * to the scale it had before its first Show.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Timer;
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ChildLock
{
    public class UIChildLockBannerBalloon : UIChildLockBannerBase
    {
        public Transform     Background;
        public Transform     Text;
        public UISprite      Seconds;
        public UISprite      Suffix;

        /// <summary>
        /// Read once in Awake; changing it later does not affect the timer interval.
        /// </summary>
        public int           MillisecondsBeforeHide = 2000;
        /// <summary>
        /// Reference screen size for the banner scale; only its x is used in DrawBanner.
        /// </summary>
        public Vector2       DefaultScreenSize      = new Vector2(960, 540);
        public Vector2       DefaultLocalScale      = new Vector2(.7f, .7f);

        private UIPanel                _panel;

        private DispatcherTimer        _timerBeforeHide;
        private Storyboard             _scalingStoryboard;
        private Storyboard             _hideStoryboard;

        private UIButtonLockable       _currentButton;
        private Vector3                _initScaleOfButton;

        private DispatcherTimer        _countdownTimer;

        /// <summary>
        /// Chosen by the Make* methods in DrawBanner; UpdatePosition calls it, so it is null until
        /// DrawBanner has run.
        /// </summary>
        private Func<UIWidget, float>  _getYPosition;

        private void Awake()
        {
            _panel = GetComponent<UIPanel>();
            // Without a panel, the rest of the setup is skipped and _timerBeforeHide is never
            // created.
            if (_panel == null)
            {
                Debug.LogError("UIChildLockBannerBalloon.Awake() - No panel attached");
                return;
            }

            _panel.alpha = 1;

            _timerBeforeHide = gameObject.GetComponent<DispatcherTimer>()
                               ?? gameObject.AddComponent<DispatcherTimer>();
            _timerBeforeHide.Interval = new TimeSpan(0, 0, 0, 0, MillisecondsBeforeHide);
            _timerBeforeHide.DestroyOnDisable = false;
            // Fires once per Begin: it starts the fade prepared by CreateHideAnimation, then stops
            // itself.
            _timerBeforeHide.Tick += (sender, e) =>
            {
                _hideStoryboard.Begin();
                _timerBeforeHide.Stop();
            };
        }

        public void OnDestroy()
        {
            if (_currentButton != null)
            {
                // Undoes the 1.15 zoom applied to the button, even if the banner is destroyed
                // mid-animation.
                _currentButton.transform.localScale = _initScaleOfButton;
            }
        }

        #region Public methods

        public override void Show(UIButtonLockable button)
        {
            // Only a new button has its scale recorded, so re-showing the same button while it is
            // still zoomed to 1.15 does not store the zoomed scale as its original.
            if (_currentButton != button)
            {
                _initScaleOfButton = button.transform.localScale;
            }
            _currentButton = button;

            DrawBanner(button);
            StartCountdownSeconds();
            AnimateScaling(button.gameObject.transform, true);
            UpdatePosition(button.GetComponent<UIWidget>());

            // Built after the rest so that any pending fade and hide timer from an earlier Show
            // are cancelled and alpha is reset to 1.
            CreateHideAnimation();
        }

        public override void Reattach(UIButtonLockable button)
        {
            Show(button);
        }

        public override void Restart(UIButtonLockable button)
        {
            Show(button);
        }

        #endregion

        #region Drawing

        private void DrawBanner(UIButtonLockable button)
        {
            // The banner scales with screen width: for 1920 pixels, 1920 / 960 * 0.7 = 1.4; for
            // 960 pixels it is 0.7.
            float localScale = Screen.width/DefaultScreenSize.x*DefaultLocalScale.x;
            gameObject.transform.localScale = (Vector2.one*localScale);

            // NGUI hands out a depth above the existing panels, so the banner draws over the page.
            _panel.depth = UIPanel.nextUnusedDepth;
            _panel.alpha = 1;

            // The quadrant is taken from the sign of the button's world position, and zero counts
            // as right or top.
            if (button.transform.position.x >= 0)
            {
                if (button.transform.position.y >= 0)
                {
                    MakeRightTop();
                }
                else
                {
                    MakeRightBottom();
                }
            }
            else
            {
                if (button.transform.position.y >= 0)
                {
                    MakeLeftTop();
                }
                else
                {
                    MakeLeftBottom();
                }
            }
        }

        #endregion

        public override void Finish()
        {
            // The zoom-out shrinks the banner from its current scale, and the timer then starts
            // the fade after MillisecondsBeforeHide.
            StopCountdownSeconds();
            AnimateScaling(_currentButton.transform,false);
            _timerBeforeHide.Begin();
        }

        #region Countdown

        private void StartCountdownSeconds()
        {
            // Unity's bool check on the component is false once it is destroyed, so only a live
            // earlier countdown is stopped before it is replaced.
            if (_countdownTimer)
            {
                StopCountdownSeconds();
            }
            SetSeconds(3);
            SetSuffix(3);

            // With a 700 ms looped interval, the display reads 3, then 2 at 0.7 s, then 1 at 1.4
            // s, where the timer stops.
            uint ticksCount = 3;
            _countdownTimer = gameObject.AddComponent<DispatcherTimer>();
            _countdownTimer.Interval = TimeSpan.FromMilliseconds(700);
            _countdownTimer.IsLooped = true;
            _countdownTimer.Tick += (sender, args) =>
            {
                ticksCount--;
                SetSeconds(ticksCount);
                SetSuffix(ticksCount);

                if (ticksCount == 1)
                {
                    _countdownTimer.Stop();
                }
            };
            _countdownTimer.Begin();
        }

        private void StopCountdownSeconds()
        {
            _countdownTimer.Stop();
            // Each start adds a new timer component, so the old one is destroyed rather than
            // reused.
            Destroy(_countdownTimer);

            SetSeconds(3);
            SetSuffix(3);
        }

        private void SetSeconds(uint seconds)
        {
            // The digit is used directly as the sprite name, so the atlas needs sprites named
            // after each count shown.
            Seconds.spriteName = seconds.ToString();
            Seconds.MakePixelPerfect();
        }

        private void SetSuffix(uint seconds)
        {
            // Only a count of 1 takes the singular suffix sprite.
            Suffix.spriteName = seconds == 1 ? "singular_suffix" : "plural_suffix";
            Suffix.MakePixelPerfect();
        }

        #endregion

        #region Animation of Scaling

        private void AnimateScaling(Transform ownerButton, bool zoomIn)
        {
            // Both the banner and the button animate over the same 100 ms.
            TimeSpan duration = TimeSpan.FromSeconds(0.1);

            // Banner
            var animBannerScaling = new DoubleAnimation
            {
                From = gameObject.transform.localScale.x,
                To = zoomIn
                    ? gameObject.transform.localScale.x*1.15f
                    : gameObject.transform.localScale.x*0.86956525f,
                Duration = duration
            };
            animBannerScaling.Tick += (value) =>
            {
                gameObject.transform.localScale = new Vector3((float)value,
                                                              (float)value);
            };

            // Button
            var animButtonScaling = new DoubleAnimation
            {
                From = zoomIn ? 1.0f : 1.15f,
                To = zoomIn ? 1.15f : 1.0f,
                Duration = duration
            };
            UIWidget buttonWidget = ownerButton.transform.GetComponent<UIWidget>();
            animButtonScaling.Tick += (value) =>
            {
                ownerButton.localScale = new Vector3((float)value, (float)value);
                // The button grows under the banner, so the banner is re-placed on every tick to
                // stay at the button's edge.
                UpdatePosition(buttonWidget);
            };

            // Each call adds a fresh Storyboard component, and the field keeps only the latest
            // one.
            _scalingStoryboard = gameObject.AddComponent<Storyboard>();
            _scalingStoryboard.Children.Add(animBannerScaling);
            _scalingStoryboard.Children.Add(animButtonScaling);
            _scalingStoryboard.Begin();
        }

        #endregion

        #region Position

        private void UpdatePosition(UIWidget buttonWidget)
        {
            // NGUI world corners run bottom-left, top-left, top-right, bottom-right, so this is
            // the midpoint of the bottom edge: corners at x 2 and 4 give 1 + 2 = 3.
            var center = Math.Abs(buttonWidget.worldCorners[3].x - buttonWidget.worldCorners[0].x) / 2 +
                         buttonWidget.worldCorners[0].x;
            var yPos = _getYPosition(buttonWidget);
            transform.position = new Vector3(center, yPos);
            // Set after the world position so that z becomes -5 in local space while x and y keep
            // their new values.
            transform.localPosition = new Vector3(transform.localPosition.x,
                                                  transform.localPosition.y,
                                                  -5);
        }

        private void MakeRightBottom()
        {
            // A 180 degree turn about z mirrors the banner both ways; the text gets the same local
            // turn, which cancels out so the text reads upright, while the background keeps the
            // parent's flip.
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 180);
            Background.localEulerAngles = Vector3.zero;
            Text.localEulerAngles = new Vector3(0, 0, 180);
            // Buttons in the lower half get the banner just above their top edge.
            _getYPosition = (buttonWidget) => buttonWidget.worldCorners[1].y + 0.1f;
        }

        private void MakeLeftBottom()
        {
            gameObject.transform.localEulerAngles = new Vector3(180, 0, 0);
            Background.transform.localEulerAngles = Vector3.zero;
            Text.localEulerAngles = new Vector3(180, 0, 0);
            _getYPosition = (buttonWidget) => buttonWidget.worldCorners[1].y + 0.1f;
        }

        private void MakeLeftTop()
        {
            gameObject.transform.localEulerAngles = Vector3.zero;
            Background.transform.localEulerAngles = Vector3.zero;
            Text.localEulerAngles = Vector3.zero;
            // Buttons in the upper half get the banner just below their bottom edge.
            _getYPosition = (buttonWidget) => buttonWidget.worldCorners[0].y - 0.12f;
        }

        private void MakeRightTop()
        {
            gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
            Background.transform.localEulerAngles = Vector3.zero;
            Text.localEulerAngles = new Vector3(0, 180, 0);
            _getYPosition = (buttonWidget) => buttonWidget.worldCorners[0].y - 0.12f;
        }

        #endregion

        #region Hiding

        private void Kill()
        {
            if(_scalingStoryboard)
            {
                _scalingStoryboard.Stop();
            }
            // Destroying the game object also removes its other components, including the timers
            // and storyboards.
            Destroy(_scalingStoryboard);
            Destroy(gameObject);
        }

        private void CreateHideAnimation()
        {
            if(_hideStoryboard)
            {
                // Stops any earlier fade so that only the storyboard built here can finish and
                // destroy the banner.
                _hideStoryboard.Stop();
            }
            _panel.alpha = 1;
            // Cancels a hide that an earlier Finish had scheduled.
            _timerBeforeHide.Stop();

            var animHide = new DoubleAnimation
            {
                From = 1,
                Duration = TimeSpan.FromSeconds(0.7f),
            };

            animHide.Tick += (value) =>
            {
                _panel.alpha = (float)value;
            };

            _hideStoryboard = gameObject.AddComponent<Storyboard>();
            _hideStoryboard.Children.Add(animHide);
            _hideStoryboard.Completed += (sender, e) =>
            {
                _scalingStoryboard.Stop();
                Kill();
            };
        }

        #endregion
    }
}
