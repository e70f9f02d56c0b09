/*
 * Represents one bowling answer tile: a picture loaded from Resources by its Value, a collider
 * used for hit tests, and a shutter sprite that slides vertically between 0 and
 * OpenedShutterYPosition. Shutter motion runs on a Storyboard component on this object, and only
 * one runs at a time.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;
using System;

namespace Assets.Scripts.Pages.Bowling
{
    public class Answer : MonoBehaviour
    {
        [SerializeField]
        private UITexture View;
        [SerializeField]
        private BoxCollider _boxCollider;

        public UITexture Shutter;
        public float OpenedShutterYPosition;

        private Storyboard _shutterAnimation;
        public string Value;

        /// <summary>
        /// Milliseconds of animation per unit of shutter travel.
        /// </summary>
        private float _shutterAnimationSpeed = 3;

        public void CloseShutter()
        {
            // Jumps to closed without animating; assigning a Vector2 also sets x and z to 0.
            Shutter.transform.localPosition = Vector2.zero;
        }

        public void AnimateShutterOpening(Action onComplete)
        {
            AnimateShutter(OpenedShutterYPosition, onComplete);
        }

        public void AnimateShutterClosing(Action onComplete)
        {
            AnimateShutter(0, onComplete);
        }

        private void AnimateShutter(float yPosition, Action onComplete)
        {
            Transform shutterTransform = Shutter.transform;
            float beginPosition = shutterTransform.localPosition.y;
            // The duration scales with distance, so speed is constant. Example: moving from 0 to
            // 300 takes 300 × 3 = 900 ms, and a shutter already at its target gets a zero
            // duration.
            TimeSpan duration = TimeSpan.FromMilliseconds(Mathf.Abs(yPosition - beginPosition) * _shutterAnimationSpeed);

            // An earlier shutter storyboard is removed first, so two animations never fight over
            // the position.
            if (_shutterAnimation != null)
            {
                Destroy(_shutterAnimation);
            }

            _shutterAnimation = gameObject.AddComponent<Storyboard>();

            var animation = new DoubleAnimation
            {
                From = beginPosition,
                To = yPosition,
                Duration = duration
            };
            animation.Tick += y =>
            {
                Vector3 position = shutterTransform.localPosition;
                position.y = (float)y;
                shutterTransform.localPosition = position;
            };
            _shutterAnimation.Children.Add(animation);
            _shutterAnimation.Completed += (sender, args) =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            _shutterAnimation.Begin();
        }

        public void SetValueAndPicture(string value)
        {
            Value = value;
            // Loads Images/Bowling/Answers/ plus the value; VoiceAnswer uses the same value under
            // words/.
            View.mainTexture = Resources.Load("Images/Bowling/Answers/" + Value) as Texture;
        }

        public bool ContainsPoint(Vector3 point)
        {
            // Collider bounds are in world space, so the point must be in world coordinates.
            return _boxCollider.bounds.Contains(point);
        }

        public void VoiceAnswer()
        {
            Application.AppMediaPlayer.PlaySound("words/" + Value);
        }

        public void CancelAnimations()
        {
            // The shutter stays wherever the last tick left it.
            if (_shutterAnimation != null)
            {
                Destroy(_shutterAnimation);
            }
        }
    }
}
