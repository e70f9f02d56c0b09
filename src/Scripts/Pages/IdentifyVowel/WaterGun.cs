/*
 * Lets the player drag a water gun left and right between MinXPosition and MaxXPosition. It also
 * plays a squirting jet animation and runs an intro that shows both with a hint hand. Press, drag
 * and release come from UIEventListener and are ignored while the jet plays or the hint hand is
 * visible. Init supplies the layout scale used to convert drag deltas. FireAnimation flips through
 * the jet frames, and InitJet puts the jet and input flags back to rest. Every move is clamped
 * through NormalizeXPosition, either at once or via a Storyboard.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using System;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class WaterGun : MonoBehaviour
    {
        public float MinXPosition;
        public float MaxXPosition;
        public UISprite Jet;
        public BoxCollider BoxCollider;
        public int CurrentJetSpriteIndex;
        private DispatcherTimer _jetAnimation;
        public bool IsAnimationRun;
        public int MaxJetSpriteIndex = 7;
        public HintHand HintHand;

        /// <summary>
        /// Divisor for drag deltas; it stays 0 until Init is called, so Init must run before
        /// dragging.
        /// </summary>
        private float _gameLayoutScaleCoeff;

        private Storyboard _moveToAnimation;
        private DispatcherTimer _introAnimationTimer;

        /// <summary>
        /// _dragBegan limits OnDragBegan to once per press; _fingerDown makes drags count only
        /// after an accepted press.
        /// </summary>
        private bool _dragBegan;
        private bool _fingerDown;

        public event Action OnUp;
        public event Action OnDragBegan;

        private void Awake()
        {
            // The hint hand stays hidden until ShowIntro; while it is visible, all input is
            // ignored.
            HintHand.gameObject.SetActive(false);
            InitJet();

            _dragBegan = false;
            _fingerDown = false;

            var listener = UIEventListener.Get(gameObject);

            listener.onClick += go =>
            {
                if (HintHand.gameObject.activeSelf)
                {
                    return;
                }
            };

            listener.onDrag += (go, delta) =>
            {
                if (IsAnimationRun)
                {
                    return;
                }

                if (HintHand.gameObject.activeSelf)
                {
                    return;
                }

                if (!_fingerDown)
                {
                    return;
                }

                // Divides the drag delta by the layout scale before adding it; MoveTo then clamps
                // the result.
                var newPosition = transform.localPosition.x + delta.x / _gameLayoutScaleCoeff;
                MoveTo(newPosition);

                // The flag and the move sound are set only when OnDragBegan has a subscriber.
                if (!_dragBegan && OnDragBegan != null)
                {
                    OnDragBegan();
                    _dragBegan = true;
                    Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_move", false, true);
                }
            };

            // Presses and releases during the hint or a jet are dropped. InitJet clears
            // _fingerDown when the jet ends, so a press made before firing does not keep counting.
            listener.onPress += (go, pressed) =>
            {
                if (HintHand.gameObject.activeSelf)
                {
                    return;
                }

                if (IsAnimationRun)
                {
                    return;
                }

                // Cleared on both press and release, so each new press can raise OnDragBegan
                // again.
                _dragBegan = false;

                if (pressed)
                {
                    _fingerDown = true;
                }
                else
                {
                    _fingerDown = false;

                    if (OnUp != null)
                    {
                        OnUp();
                    }

                    Application.AppMediaPlayer.StopSoundEffect("identify_vowels/identify_vowels_water_gun_move");
                }
            };

            // The gun starts at the right end of its range.
            MoveTo(MaxXPosition);
        }

        public void ShowIntro(Action callback)
        {
            HintHand.gameObject.SetActive(true);
            HintHand.FingerDown();

            if (_introAnimationTimer != null)
            {
                Destroy(_introAnimationTimer);
            }

            _introAnimationTimer = gameObject.AddComponent<DispatcherTimer>();
            _introAnimationTimer.Interval = TimeSpan.FromMilliseconds(350);
            _introAnimationTimer.IsLooped = true;

            var introState = 0;

            // The first tick lifts the finger and fires, passing the intro callback to
            // FireAnimation so it runs when the jet ends. The second tick hides the hint hand,
            // which unblocks input, and stops the timer.
            _introAnimationTimer.Tick += (sender, args) =>
            {
                if (introState == 0)
                {
                    HintHand.FingerUp();
                    FireAnimation(callback);
                }

                if (introState == 1)
                {
                    HintHand.gameObject.SetActive(false);

                    _introAnimationTimer.Stop();
                }

                introState++;
            };

            var startPosition = transform.localPosition.x;
            // Clamping 0 sends the gun to x 0 when that lies in range, otherwise to the nearer
            // limit; the move takes 1.5 s before the tick sequence starts.
            var endPosition = this.NormalizeXPosition(0);

            this.AnimateMoveTo(startPosition, endPosition, TimeSpan.FromSeconds(1.5), () =>
            {
                _introAnimationTimer.Begin();
            });
        }

        public void AnimateMoveTo(float newXPosition, Action callback)
        {
            var startX = transform.localPosition.x;
            var targetX = NormalizeXPosition(newXPosition);

            // 0.5 ms per unit of distance: moving from 300 to -100 covers 400 units, so it takes
            // 200 ms. Only the target is clamped, not the start.
            var duration = TimeSpan.FromMilliseconds(0.5f * Mathf.Abs(targetX - startX));
            this.AnimateMoveTo(startX, targetX, duration, callback);
        }

        private void AnimateMoveTo(float startX, float targetX, TimeSpan duration, Action callback)
        {
            // Only one move storyboard exists at a time; a new move replaces the old one.
            if (_moveToAnimation != null)
            {
                Destroy(_moveToAnimation);
            }

            _moveToAnimation = gameObject.AddComponent<Storyboard>();

            var anim1 = new DoubleAnimation()
            {
                From = startX,
                To = targetX,
                Duration = duration
            };

            // Only x changes; y and z keep their values.
            anim1.Tick += x =>
            {
                var p = transform.localPosition;
                p.x = (float)x;
                transform.localPosition = p;
            };

            _moveToAnimation.Children.Add(anim1);
            _moveToAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };

            _moveToAnimation.Begin();
        }

        private void MoveTo(float newXPosition)
        {
            var localPosition = transform.localPosition;
            localPosition.x = NormalizeXPosition(newXPosition);
            transform.localPosition = localPosition;
        }

        private float NormalizeXPosition(float x)
        {
            // If MinXPosition exceeds MaxXPosition, the second check wins and MaxXPosition is
            // returned.
            if (x < MinXPosition)
            {
                x = MinXPosition;
            }

            if (x > MaxXPosition)
            {
                x = MaxXPosition;
            }

            return x;
        }

        public void Init(float gameLayoutScaleCoeff)
        {
            _gameLayoutScaleCoeff = gameLayoutScaleCoeff;
            InitJet();
        }

        public void FireAnimation(Action callback)
        {
            Jet.gameObject.SetActive(true);
            // IsAnimationRun blocks press and drag handling until the jet finishes.
            IsAnimationRun = true;

            if (_jetAnimation != null)
            {
                Destroy(_jetAnimation);
            }

            _jetAnimation = gameObject.AddComponent<DispatcherTimer>();
            _jetAnimation.IsLooped = true;
            _jetAnimation.Interval = TimeSpan.FromMilliseconds(100);

            // Starts from the index InitJet left, normally 1. Ticks one to six show Jet_2 to
            // Jet_7. The seventh reaches 8, stops, resets the jet and calls back, about 700 ms in
            // all.
            _jetAnimation.Tick += (sender, args) =>
            {
                CurrentJetSpriteIndex++;

                if (CurrentJetSpriteIndex > MaxJetSpriteIndex)
                {
                    _jetAnimation.Stop();
                    InitJet();
                    IsAnimationRun = false;

                    if (callback != null)
                    {
                        callback();
                    }

                    return;
                }

                SetJet(CurrentJetSpriteIndex);
            };

            _jetAnimation.Begin();
        }

        /// <summary>
        /// Returns the jet to frame 1, hidden, clears the input flags and destroys the jet timer.
        /// Called from Awake, Init and the end of FireAnimation.
        /// </summary>
        private void InitJet()
        {
            SetJet(1);
            Jet.gameObject.SetActive(false);
            IsAnimationRun = false;
            _dragBegan = false;
            _fingerDown = false;

            if (_jetAnimation != null)
            {
                Destroy(_jetAnimation);
            }
        }

        private void SetJet(int spriteIndex)
        {
            CurrentJetSpriteIndex = spriteIndex;
            Jet.spriteName = "Jet_" + spriteIndex;
        }
    }
}
