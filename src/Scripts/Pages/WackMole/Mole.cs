/*
 * A single mole that slides between MinYPosition and MaxYPosition using a 500 ms Storyboard while
 * showing a letter. Once it has risen, a 750 ms timer hides its light and lowers it. IsActive is
 * true from the start of the rise until lowering begins. IsAnimationRun stays true until the
 * lowering finishes. OnLampAndMoveDown shows tap feedback and restarts the lowering timer.
 * IsPressed hit-tests points against the collider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class Mole : MonoBehaviour
    {
        public UILabel Label;
        public BoxCollider BoxCollider;
        public UISprite Light;
        public string Letter;
        public float MinYPosition;
        public float MaxYPosition;
        public int Depth;
        public bool IsActive;
        public bool IsAnimationRun;

        private Storyboard _upDownAnimation;
        private DispatcherTimer _predownTimer;

        private System.Random _random;

        void Start()
        {
            IsActive = false;
            Depth = Label.depth;
            Init();
            // The lowering timer is created here, so MoveUpAnimation and OnLampAndMoveDown rely on
            // Start having already run.
            _predownTimer = gameObject.AddComponent<DispatcherTimer>();
            _predownTimer.Interval = TimeSpan.FromMilliseconds(750);
            _predownTimer.Tick += (sender, args) =>
            {
                Light.gameObject.SetActive(false);
                MoveDownAnimation();
                // IsActive is cleared as soon as lowering starts, while IsAnimationRun stays true
                // until the lowering animation completes.
                IsActive = false;
            };

            // Seeding with the instance ID gives each mole its own sequence of rise sounds.
            _random=new System.Random(gameObject.GetInstanceID());
        }

        /// <summary>
        /// Snaps the mole to the bottom, hides the light and destroys any running move animation,
        /// so an unfinished move cannot reposition it afterwards.
        /// </summary>
        public void Init()
        {
            Vector3 temp = transform.localPosition;
            temp.y = MinYPosition;
            transform.localPosition = temp;
            Light.gameObject.SetActive(false);

            if (_upDownAnimation != null)
            {
                Destroy(_upDownAnimation);
            }
        }

        public void MoveUpAnimation(string letter)
        {
            Light.gameObject.SetActive(false);
            Letter = letter;
            Label.text = Letter;
            IsActive = true;
            IsAnimationRun = true;
            MoveAnimation(MaxYPosition, () =>
            {
                // The lowering countdown only starts once the mole is fully up, so it stays up for
                // 750 ms after the 500 ms rise.
                _predownTimer.Begin();
                // Next(1, 5) excludes the upper bound, so the sound suffix is 1, 2, 3 or 4.
                var sound = "find_the_middle_letters/find_the_middle_letters_mole_up" + _random.Next(1, 5);
                UnityEngine.Debug.Log("##### "+ sound);
                Application.AppMediaPlayer.PlaySoundEffect(sound);
            });
        }

        public void MoveDownAnimation()
        {
             MoveAnimation(MinYPosition, () =>
            {
                IsActive = false;
                IsAnimationRun = false;
            });
        }

        public void OnLampAndMoveDown(bool isCorrect)
        {
            Light.gameObject.SetActive(true);
            Light.spriteName = isCorrect ? "Light_Correct" : "Light_Incorrect";
            if (!isCorrect)
            {
                Application.AppMediaPlayer.PlaySoundEffect("find_the_middle_letters/find_the_middle_letters_mole_incorrect");
            }
            else
            {
                Application.AppMediaPlayer.PlaySoundEffect("find_the_middle_letters/find_the_middle_letters_mole_correct_CORRECTED2");
            }
            // Restarting a running timer keeps the mole up for another full 750 ms, so the correct
            // or incorrect light stays visible. If the timer is not running, the mole is left as
            // it is.
            if (_predownTimer.IsEnabled)
            {
                _predownTimer.Stop();
                _predownTimer.Begin();
            }
        }

        private void MoveAnimation(float targetY, Action callback)
        {
            // Destroying the previous Storyboard cancels any unfinished move. Because the new one
            // starts from the current y, a reversal mid-way has no jump.
            if (_upDownAnimation != null)
            {
                Destroy(_upDownAnimation);
            }
            _upDownAnimation = gameObject.AddComponent<Storyboard>();
            float x = transform.localPosition.x;
            float startY = transform.localPosition.y;
            var yc = new DoubleAnimation
            {
                From = startY,
                To = targetY,
                Duration = TimeSpan.FromMilliseconds(500)
            };
            // Assigning a Vector2 to localPosition sets z to 0.
            yc.Tick += y => transform.localPosition = new Vector2(x, (float)y);
            _upDownAnimation.Children.Add(yc);
            _upDownAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            _upDownAnimation.Begin();
        }

        public bool IsPressed(IEnumerable<Vector3> worldPositions)
        {
            var bounds = BoxCollider.bounds;
            // Returns true if any of the points lies inside the collider's world bounds. An empty
            // sequence gives false.
            return worldPositions.Any(bounds.Contains);
        }
    }
}
