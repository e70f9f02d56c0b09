/*
 * Turns the Ferris wheel about its local z axis in 60-degree steps, one step per cabin, and
 * reports when a turn ends. ShowRotateAnimation keeps one storyboard at a time and plays a
 * rotation sound until completion. IsAnimationRan stays true from the start of a turn until it
 * completes, so the page can ignore answers while the wheel moves. SetStartPosition returns the
 * wheel to zero degrees and drops any running storyboard.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
    public class Wheel : MonoBehaviour
    {
        private const string WheelRotationSound = "last_letter_sounds/last_letter_sounds_carousel_LOOPED";

        public bool IsAnimationRan;

        public void SetStartPosition()
        {
            IsAnimationRan = false;
            transform.localEulerAngles = Vector3.zero;

            if (_animation != null)
            {
                Destroy(_animation);
            }
        }

        public void AnimateToNextCabine(System.Action callback)
        {
            ShowRotateAnimation(1, callback);
        }

        private Storyboard _animation;
        /// <summary>
        /// Delta first snaps to the next 60-degree mark: from 130 degrees with two cabins, 130 % 60
        /// = 10, so delta = 120 - 10 = 110 and the wheel ends at 240. A remainder above 59 counts
        /// as zero, so an angle just short of a mark, such as 119.5, turns a full 60 degrees per
        /// cabin. The duration is 20 ms per degree, so 120 degrees take 2400 ms.
        /// </summary>
        public void ShowRotateAnimation(int countCabins, System.Action callback)
        {
            IsAnimationRan = true;

            if (_animation != null)
            {
                Destroy(_animation);
            }

            _animation = gameObject.AddComponent<Storyboard>();

            var startAngle = transform.localEulerAngles.z;
            var delta = (60 * countCabins) -
                        (startAngle % 60 > 59 ? 0 : startAngle % 60);

            var finalAngle = startAngle + delta;

            Debug.Log("startAngle:" + startAngle + " finalAngle:" + finalAngle + " delta:" + delta);

            var wheelAnimation = new DoubleAnimation
                                 {
                                     From = startAngle,
                                     To = finalAngle,
                                     Duration = TimeSpan.FromMilliseconds(delta * 20),
                                 };

            // The animated value becomes the whole z angle; x and y are kept at 0.
            wheelAnimation.Tick += (angle) =>
                                   {
                                       transform.localEulerAngles = new Vector3(0, 0, (float)angle);
                                   };

            _animation.Children.Add(wheelAnimation);

            // The sound stops and the flag clears before the callback runs, so the callback can
            // start a new turn.
            _animation.Completed += (sender, args) =>
                                    {
                                        Application.AppMediaPlayer.StopSoundEffect(WheelRotationSound);
                                        IsAnimationRan = false;

                                        if (callback != null)
                                        {
                                            callback();
                                        }
                                    };

            Application.AppMediaPlayer.PlaySoundEffect(WheelRotationSound, false, true);
            _animation.Begin();
        }
    }
}
