/*
 * Raises a row of hand sprites while cycling their frames to mimic clapping with an applause
 * sound, keeps them up for two seconds, then lowers them and stops the frames and sound. The
 * normal chain is UpHandsAnimation, then a move to TopYPosition whose completion starts the down
 * timer, which after two seconds calls DownHandsAnimation, which moves to BottomYPosition and then
 * calls StopSpriteAnimation. Three component references (move storyboard, frame timer, down timer)
 * are each destroyed and recreated whenever their step restarts. DownAndStopAnimation instead
 * snaps the hands to the bottom at once.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Hands : MonoBehaviour
    {
        public List<UISprite> Views;
        public float BottomYPosition;
        public float TopYPosition;

        private const string ApplauseSoundName = "make_words/make_words_applause";

        private Storyboard _moveAnimation;
        private DispatcherTimer _spritesAnimation;
        private DispatcherTimer _downTimer;

        private readonly int _maxSpriteIndex = 3;
        private readonly int _minSpriteIndex = 1;

        private readonly List<int> _spritesAnimationStep = new List<int>();
        private readonly List<int> _spritesAnimationIndex = new List<int>();

        /// <summary>
        /// This is an instant reset that needs no animation, for example for when the page is
        /// reset.
        /// </summary>
        public void DownAndStopAnimation()
        {
            Vector3 pos = transform.localPosition;
            pos.y = BottomYPosition;
            transform.localPosition = pos;
            StopSpriteAnimation();
            if (_moveAnimation != null)
            {
                Destroy(_moveAnimation);
            }
        }

        public void UpHandsAnimation()
        {
            StartSpriteAnimation();
            MoveHandsAnimation(TopYPosition, StartDownTimer);
        }

        private void StartDownTimer()
        {
            if(_downTimer != null)
            {
                // Destroying the earlier timer first prevents two pending lowerings if the hands
                // are raised again before the first timer fires.
                Destroy(_downTimer);
            }
            _downTimer = this.gameObject.AddComponent<DispatcherTimer>();
            _downTimer.Interval = TimeSpan.FromSeconds(2);
            _downTimer.Tick += (sender, args) =>
            {
                // DownHandsAnimation destroys this same timer, so the tick leads to at most one
                // lowering.
                DownHandsAnimation();
            };
            _downTimer.Begin();
        }

        public void DownHandsAnimation()
        {
            // This also cancels a pending timer when the method is called directly before the two
            // seconds pass.
            if (_downTimer != null)
            {
                Destroy(_downTimer);
            }
            // Frames and applause keep running during the descent and stop only once the hands
            // reach the bottom.
            MoveHandsAnimation(BottomYPosition, StopSpriteAnimation);
        }

        private void MoveHandsAnimation(float yPosition, Action callback)
        {
            if (_moveAnimation != null)
            {
                Destroy(_moveAnimation);
            }
            _moveAnimation = this.gameObject.AddComponent<Storyboard>();
            float currentY = transform.localPosition.y;
            float x = transform.localPosition.x;
            // The travel always takes one second regardless of the distance.
            var animation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(1),
                From = currentY,
                To = yPosition
            };
            animation.Tick += y =>
            {
                transform.localPosition = new Vector2(x, (float)y);
            };
            _moveAnimation.Children.Add(animation);
            _moveAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            };
            _moveAnimation.Begin();
        }

        private void StopSpriteAnimation()
        {
            Application.AppMediaPlayer.StopSoundEffect(ApplauseSoundName);
            if (_spritesAnimation != null)
            {
                Destroy(_spritesAnimation);
            }
        }

        private void StartSpriteAnimation()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ApplauseSoundName, false);
            var random = new System.Random();
            _spritesAnimationIndex.Clear();
            _spritesAnimationStep.Clear();
            // Both lists are rebuilt with one entry per view, and the tick indexes them by view
            // position, so Views must keep its count while the timer runs.
            for (int i = 0; i < Views.Count; i++)
            {
                // The upper bound of Next is exclusive, so each hand starts on a random frame from
                // 1 to 3, which keeps the hands out of phase.
                _spritesAnimationIndex.Add(random.Next(_minSpriteIndex, _maxSpriteIndex + 1));
                // Next(0, 2) gives 0 or 1, and multiplying by 2 then subtracting 1 turns that into
                // a direction of -1 or +1.
                _spritesAnimationStep.Add((random.Next(0, 2) * 2) - 1);
            }
            if (_spritesAnimation != null)
            {
                Destroy(_spritesAnimation);
            }
            _spritesAnimation = this.gameObject.AddComponent<DispatcherTimer>();
            _spritesAnimation.IsLooped = true;
            // The frame changes every 70 ms.
            _spritesAnimation.Interval = TimeSpan.FromMilliseconds(70);
            _spritesAnimation.Tick += (sender, args) =>
            {
                for (int i = 0; i < Views.Count; i++)
                {
                    UISprite sprite = Views[i];
                    int spriteIndex = _spritesAnimationIndex[i];
                    // The current frame is shown before advancing, and the index bounces between
                    // the limits: starting at 3 with step +1, the next value 4 flips the step to
                    // -1 and gives 2, so frames run 3,2,1,2,3 and so on.
                    sprite.spriteName = "Hand_" + spriteIndex;
                    spriteIndex += _spritesAnimationStep[i];
                    if (spriteIndex > _maxSpriteIndex)
                    {
                        _spritesAnimationStep[i] = -1;
                        spriteIndex = _maxSpriteIndex + _spritesAnimationStep[i];
                    }
                    if (spriteIndex < _minSpriteIndex)
                    {
                        _spritesAnimationStep[i] = 1;
                        spriteIndex = _minSpriteIndex + _spritesAnimationStep[i];
                    }
                    _spritesAnimationIndex[i] = spriteIndex;
                }
            };
            _spritesAnimation.Begin();
        }
    }
}
