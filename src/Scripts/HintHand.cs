/*
 * Drives a hand sprite that demonstrates gestures. A drag hint moves a target object and the hand
 * together, keeping their offset fixed. A tap hint glides the hand to a point, holds it pressed,
 * releases it and hides it. Animations run as Storyboard components and delays as DispatcherTimer
 * components, all added to the hand's own GameObject. This is why Stop can find and destroy every
 * pending step by querying that object. The HandShowed, DragCompleted and Stopped delegates tell
 * callers where the sequence is.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts
{
    public class HintHand : MonoBehaviour
    {
        public UISprite View;
        /// <summary>
        /// Holds the storyboard of the most recent hint. It is never cleared, so once any hint has
        /// run, each later Stop call raises Stopped.
        /// </summary>
        private Storyboard _storyboard;

        /// <summary>
        /// Of these, HandShowed is raised only by ShowDragHint, never by the tap hints.
        /// </summary>
        public Action HandShowed;
        public Action DragCompleted;
        public Action Stopped;

        public void FingerUp()
        {
            View.spriteName = "Hand_Normal";
        }

        public void FingerDown()
        {
            View.spriteName = "Hand_Pressed";
        }

        protected virtual void OnHandShowed()
        {
            var handler = HandShowed;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void OnDragCompleted()
        {
            var handler = DragCompleted;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void OnStopped()
        {
            var handler = Stopped;
            if (handler != null)
            {
                handler();
            }
        }

        public void Show(bool state)
        {
            gameObject.SetActive(state);
        }

        public void ShowDragHint(Vector2 initialPosition, GameObject targetObject, Vector2 from, Vector2 to,
            TimeSpan showHandBefore,
            TimeSpan duration, TimeSpan showHandAfter)
        {
            transform.position = initialPosition;
            // The hand keeps this fixed offset from the target during the drag. Example: hand at
            // (2,1) and target at (0,0) gives a delta of (2,1). A tick value of (5,5) then puts
            // the target at (5,5) and the hand at (7,6).
            var deltaPosition = initialPosition - (Vector2) targetObject.transform.position;

            Show(true);
            OnHandShowed();

            FingerUp();

            var animation = new Vector3Animation
            {
                BeginTime = -showHandBefore,
                Duration = duration,
                From = (Vector3) from,
                To = (Vector3) to
            };
            animation.Tick += value =>
            {
                FingerDown();
                targetObject.transform.position = (Vector3) value;
                transform.position = (Vector3) value + (Vector3) deltaPosition;
            };

            _storyboard = gameObject.AddComponent<Storyboard>();
            _storyboard.Children.Add(animation);
            _storyboard.Begin();
            // When the drag ends, the finger is lifted and DragCompleted raised. A zero
            // showHandAfter hides the hand at once; any other value hides it after that delay.
            _storyboard.Completed += (sender, args) =>
            {
                FingerUp();
                OnDragCompleted();
                if (showHandAfter == TimeSpan.Zero)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    HideHandWithDelay(showHandAfter);
                }
            };
        }

        /// <summary>
        /// The timer destroys itself on its only tick before deactivating the hand, so it does not
        /// stay on the object.
        /// </summary>
        private void HideHandWithDelay(TimeSpan showHandAfter)
        {
            DispatcherTimer hideDispatcherTimer = gameObject.AddComponent<DispatcherTimer>();
            hideDispatcherTimer.Interval = showHandAfter;
            hideDispatcherTimer.DestroyOnDisable = true;
            hideDispatcherTimer.Tick += (sender, args) =>
            {
                Destroy(hideDispatcherTimer);
                gameObject.SetActive(false);
            };
            hideDispatcherTimer.Begin();
        }

        public void ShowTapHint(Vector3 targetPosition)
        {
            // Starting and target positions are equal, so the hand does not travel; it only
            // presses and releases in place.
            ShowTapHint(targetPosition, targetPosition);
        }

        public void ShowTapHint(Vector3 initialPosition, Vector3 targetPosition)
        {
            // Default timings: 0.3 s before, 0.5 s to move, 1 s held down, 0.5 s visible
            // afterwards.
            ShowTapHint(initialPosition, targetPosition, TimeSpan.FromSeconds(0.3), TimeSpan.FromSeconds(0.5),
                TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5));
        }

        public void ShowTapHint(Vector3 initialPosition, Vector3 targetPosition, TimeSpan showBefore,
            TimeSpan animateTime, TimeSpan downTime, TimeSpan showAfter)
        {
            transform.position = initialPosition;

            Show(true);
            FingerUp();

            var animation = new Vector3Animation
            {
                From = transform.position,
                To = targetPosition,
                Duration = animateTime,
                BeginTime = -showBefore
            };
            animation.Tick += value => { transform.position = (Vector3) value; };

            _storyboard = gameObject.AddComponent<Storyboard>();
            _storyboard.Children.Add(animation);
            // The press happens only after the move finishes. A second timer then holds it for
            // downTime before releasing and starting the hide delay, so the steps run strictly in
            // sequence.
            _storyboard.Completed += (sender, args) =>
            {
                FingerDown();

                DispatcherTimer fingerDownTimer = gameObject.AddComponent<DispatcherTimer>();
                fingerDownTimer.Interval = downTime;
                fingerDownTimer.DestroyOnDisable = true;
                fingerDownTimer.Tick += (s, a) =>
                {
                    Destroy(fingerDownTimer);
                    FingerUp();
                    HideHandWithDelay(showAfter);
                };
                fingerDownTimer.Begin();
            };

            _storyboard.Begin();
        }

        public void Stop()
        {
            Show(false);

            // Both arrays are collected before anything is destroyed. Unity defers the actual
            // destruction to the end of the frame, which is why _storyboard.Stop can still be
            // called below.
            var dispatcherTimers = gameObject.GetComponents<DispatcherTimer>();
            var storyboards = gameObject.GetComponents<Storyboard>();
            foreach (var dispatcherTimer in dispatcherTimers)
            {
                Destroy(dispatcherTimer);
            }

            foreach (var storyboard in storyboards)
            {
                Destroy(storyboard);
            }

            if (_storyboard != null)
            {
                _storyboard.Stop();
                OnStopped();
            }
        }
    }
}
