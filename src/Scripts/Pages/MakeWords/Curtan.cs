/*
 * Slides a curtain up and down between two local y-positions, either instantly through Close or
 * with a distance-scaled Storyboard through CloseAnimation and OpenAnimation, both of which route
 * through Animate. Only one storyboard exists at a time, because each new motion destroys the
 * previous one. The _isClosed flag is set to false as soon as opening starts, but it only becomes
 * true when a closing animation completes, so IsClosed reports false while the curtain is still
 * lowering.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Curtan : MonoBehaviour
    {
        public int Speed = 3;
        public float ClosedYPosition;
        public float OpenedYPosition;

        private bool _isClosed;
        private Storyboard _upDownAnimation;

        public bool IsClosed()
        {
            return _isClosed;
        }

        public void Close()
        {
            Vector3 position = transform.localPosition;
            position.y = ClosedYPosition;
            transform.localPosition = position;
            _isClosed = true;
            if (_upDownAnimation != null)
            {
                // Removing the in-flight storyboard keeps it from moving the curtain away from the
                // snapped closed position.
                Destroy(_upDownAnimation);
            }
        }

        public void CloseAnimation(System.Action callback)
        {
            if (IsClosed())
            {
                if(callback != null)
                {
                    callback.Invoke();
                }
                return;
            }
            // The sound is requested after the motion starts; the early return above skips both
            // the motion and the sound when the curtain is already closed.
            Animate(ClosedYPosition, callback, true);
            Application.AppMediaPlayer.PlaySoundEffect("make_words/make_words_curtain_lower_CORRECTED2", false);
        }

        public void OpenAnimation(System.Action callback)
        {
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_curtain_raise_CORRECTED2", false);
            // Clearing the flag before the motion means a CloseAnimation issued mid-raise animates
            // back down instead of returning early.
            _isClosed = false;
            Animate(OpenedYPosition, callback, false);
        }

        private void Animate(float targetY, System.Action callback, bool isClosed)
        {
            if (_upDownAnimation != null)
            {
                Destroy(_upDownAnimation);
            }
            _upDownAnimation = this.gameObject.AddComponent<Storyboard>();
            float currentY = transform.localPosition.y;
            float x = transform.localPosition.x;
            // Duration is Speed milliseconds per unit of distance, so with Speed 3 a 200-unit
            // travel lasts 600 ms, and a zero distance gives zero duration.
            var animation = new DoubleAnimation
            {
                From = currentY,
                To = targetY,
                Duration = System.TimeSpan.FromMilliseconds(Speed * Mathf.Abs(targetY - currentY))
            };
            animation.Tick += y =>
            {
                // Assigning a Vector2 sets z to 0; x stays at the value captured before the
                // animation started.
                transform.localPosition = new Vector2(x, (float)y);
            };
            _upDownAnimation.Children.Add(animation);
            _upDownAnimation.Completed += (sender, args) =>
            {
                _isClosed = isClosed;
                if(callback != null)
                {
                    callback.Invoke();
                }
            };
            _upDownAnimation.Begin();
        }
    }
}
