/*
 * Plays a fireworks reward over the current screen and blocks input while it runs. PlayFireworks
 * disables the listed pointer reporters and Escape back navigation, enables the overlay camera,
 * turns on emission for the next particle system in turn and fades the background in. An 8-second
 * timer then stops and clears all systems and fades out before restoring input. Escape during the
 * show cancels it at once through Update, and background fades share one storyboard slot so a new
 * fade stops the previous one.
 */
using System;
using System.Collections;

using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.FenvilorLib.Unity3D.Timer;

using UnityEngine;

namespace Assets.Scripts.Pages.Rewards
{
    public class FireworksManager : MonoBehaviour
    {
        public ParticleSystem[] RealFireworks;
        public PointerManipulationReporter[] ReportersToDisable;
        [SerializeField]
        private SpriteRenderer _background;
        [SerializeField]
        private UICamera _camera;

        private int _fireworksCount;
        /// <summary>
        /// Static, so the rotation continues across instances; starting at -1 makes the first show
        /// use system 0, and with three systems shows go 0, 1, 2, 0.
        /// </summary>
        private static int _fireworksIndex = -1;

        private bool _isPlaying;

        private Storyboard _backgroundStoryboard;
        private DispatcherTimer _fireworksTimer;

        private void Awake()
        {
            _isPlaying = false;
            _fireworksCount = RealFireworks.Length;

            // Scaled by the inverse of GraphicCoefficient, so a coefficient of 2 halves the
            // background's local scale.
            _background.transform.localScale = Vector3.one * (1f / GraphicCoefficient.GetCoefficient());
            _camera.enabled = false;

            ClearAllFireworks();
            StopAllFireworks();

            // Only the alpha is zeroed, keeping the background's colour for the later fade-in.
            _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, 0);
        }

        private void Update()
        {
            // Acts only on Escape while a show is playing.
            if (!Input.GetKeyDown(KeyCode.Escape) || !_isPlaying)
            {
                return;
            }

            ClearAllFireworks();
            StopAllFireworks();

            _fireworksTimer.Stop();
            Destroy(_fireworksTimer);

            _isPlaying = _camera.enabled = false;
            foreach (var reporter in ReportersToDisable)
            {
                reporter.enabled = true;
            }
            BackgroundDisappear(null);

            // Back navigation is re-enabled only at the end of the frame, so scripts still
            // checking the flag for this same Escape press see it off.
            StartCoroutine(SetBackNavigationByEscEndOfFrame());
        }

        private IEnumerator SetBackNavigationByEscEndOfFrame()
        {
            yield return new WaitForEndOfFrame();

            Application.Current.BackNavigationByEscape = true;
        }

        public void PlayFireworks(bool leaveActivity)
        {
            SetFlags(false);

            gameObject.SetActive(true);
            _fireworksIndex++;
            if (_fireworksIndex >= _fireworksCount)
            {
                _fireworksIndex = 0;
            }

            RealFireworks[_fireworksIndex].enableEmission = true;

            if (leaveActivity)
            {
                // With leaveActivity the app navigates back once the fade-in finishes, while the
                // 8-second timer still runs.
                BackgroundAppear(() => Application.NavigationController.GoBack());
            }
            else
            {
                BackgroundAppear(null);
            }

            _fireworksTimer = gameObject.AddComponent<DispatcherTimer>();
            _fireworksTimer.Interval = TimeSpan.FromSeconds(8);
            _fireworksTimer.Tick += (sender, args) =>
            {
                StopAllFireworks();
                ClearAllFireworks();
                BackgroundDisappear(() => SetFlags(true));
            };

            _fireworksTimer.Begin();
        }

        private void BackgroundAppear(Action onComplete)
        {
            BackgroundAlphaAnimate(0f, 1f, onComplete);
        }

        private void BackgroundDisappear(Action onComplete)
        {
            BackgroundAlphaAnimate(1f, 0f, onComplete);
        }

        private void BackgroundAlphaAnimate(float from, float to, Action onComplete)
        {
            var animation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(0.75d),
                From = from,
                To = to
            };

            animation.Tick += value =>
            {
                _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, (float) value);
            };

            // Each fade starts from its fixed from value, not the current alpha, so fading out
            // during a fade-in first jumps to opaque.
            if (_backgroundStoryboard != null)
            {
                _backgroundStoryboard.Stop();
            }

            _backgroundStoryboard = gameObject.AddComponent<Storyboard>();
            _backgroundStoryboard.Children.Add(animation);
            _backgroundStoryboard.Completed += (sender, args) =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            _backgroundStoryboard.Begin();
        }

        private void StopAllFireworks()
        {
            foreach (var firework in RealFireworks)
            {
                firework.enableEmission = false;
            }
        }

        private void ClearAllFireworks()
        {
            foreach (var firework in RealFireworks)
            {
                firework.Clear(true);
            }
        }

        private void SetFlags(bool enableTouchesAndBack)
        {
            foreach (var reporter in ReportersToDisable)
            {
                reporter.enabled = enableTouchesAndBack;
            }

            // Input and the overlay are always opposite: enabling touches and back turns the
            // camera off and clears _isPlaying.
            _isPlaying = _camera.enabled = !enableTouchesAndBack;
            Application.Current.BackNavigationByEscape = enableTouchesAndBack;
        }
    }
}
