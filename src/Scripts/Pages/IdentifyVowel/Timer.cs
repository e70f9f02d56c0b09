/*
 * Runs a round countdown by sliding the Progress object from MinYPosition up to MaxYPosition over
 * TimeForRound seconds, then calls onFinish when the slide completes. Init puts the bar back at
 * the bottom and destroys any previous storyboard. StopTimer halts the current slide in place.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class Timer : MonoBehaviour
    {
        public GameObject Progress;
        public float MinYPosition = -270;
        public float MaxYPosition = 270;
        public int TimeForRound = 120;

        private Storyboard _timerAnimation;

        public void Init()
        {
            var localPosition = Progress.transform.localPosition;
            localPosition.y = MinYPosition;
            Progress.transform.localPosition = localPosition;

            if (_timerAnimation != null)
            {
                Destroy(_timerAnimation);
            }
        }

        public void StarTimer(Action onFinish)
        {
            // Restarting replaces the old storyboard so two never move the bar together.
            if (_timerAnimation != null)
            {
                Destroy(_timerAnimation);
            }

            _timerAnimation = gameObject.AddComponent<Storyboard>();

            var progressTransform = Progress.transform;
            // x is captured once; only y is animated.
            var x = progressTransform.localPosition.x;

            var anim = new DoubleAnimation()
            {
                From = MinYPosition,
                To = MaxYPosition,
                Duration = TimeSpan.FromSeconds(TimeForRound)
            };

            anim.Tick += y => progressTransform.localPosition = new Vector2(x, (float)y);
            _timerAnimation.Children.Add(anim);
            _timerAnimation.Completed += (sender, args) =>
            {
                if (onFinish != null)
                {
                    onFinish();
                }
            };

            _timerAnimation.Begin();
        }

        public void StopTimer()
        {
            // Stopping keeps the storyboard component; the next StarTimer or Init destroys it.
            if (_timerAnimation != null)
            {
                _timerAnimation.Stop();
            }
        }
    }
}
