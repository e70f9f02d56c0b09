/*
 * Represents one answer cube whose View child carries the picture and all movement. Awake records
 * the view's local position as home. MoveTo places the view at home plus a drag offset, and
 * MoveToStartAnimation glides it back over 700 ms, optionally spinning it. Hide snaps the view
 * home and deactivates it, and SetLetter reactivates it and loads the letter's texture.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks
{
    public class CubeAnswer : MonoBehaviour
    {
        public BoxCollider BoxCollider;
        public UITexture View;
        public Vector2 StartPosition;
        public string Letter;
        public string Name;
        private Transform _localTransform;
        private Storyboard _answerAnimation;

        private void Awake()
        {
            // The cached View transform is moved, not this object's transform.
            _localTransform = View.transform;
            StartPosition = _localTransform.localPosition;
        }

        public void Hide()
        {
            _localTransform.localPosition = StartPosition;
            View.gameObject.SetActive(false);
        }

        public void SetLetter(string letter, string sufix, string nameFormat, string folderForegrounds)
        {
            View.gameObject.SetActive(true);
            Letter = letter;
            // {0} is the letter and {1} the suffix, so "{0}_{1}" with "b" and "3" gives "b_3". The
            // folder is prepended without adding a separator.
            Name = string.Format(nameFormat, letter, sufix);
            var fileName = folderForegrounds + Name;
            View.LoadTexture(fileName);
        }

        public void MoveToStartAnimation(bool needRotate)
        {
            // Any storyboard still running is replaced, so a new return starts from the current
            // position.
            if (_answerAnimation != null)
                Destroy(_answerAnimation);

            _answerAnimation = gameObject.AddComponent<Storyboard>();

            var navigationStory1 = new Vector2Animation
            {
                Duration = TimeSpan.FromMilliseconds(700),
                From = _localTransform.localPosition,
                To = StartPosition
            };

            navigationStory1.Tick += position =>
            {
                // Casting to Vector2 sets z to 0 when the value is assigned back to localPosition.
                _localTransform.localPosition = (Vector2)position;
            };

            // Rotates x and y toward 360 degrees. This part is added only when needRotate is set,
            // and its Vector2 assignment also resets z rotation to 0.
            var navigationStory2 = new Vector2Animation
            {
                Duration = TimeSpan.FromMilliseconds(700),
                From = _localTransform.eulerAngles,
                To = new Vector2(360, 360)
            };

            navigationStory2.Tick += position =>
            {
                _localTransform.eulerAngles = (Vector2)position;
            };

            _answerAnimation.Children.Add(navigationStory1);
            if (needRotate)
                _answerAnimation.Children.Add(navigationStory2);
            _answerAnimation.Begin();

            // The fall sound plays as soon as the animation begins, not when it ends.
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_fall_CORRECTED2", false);
        }

        public bool ContainPoint(Vector3 tapPosition)
        {
            // The argument is a screen position; it is converted to world space with the UI camera
            // before testing the collider.
            var worldPoint = UICamera.mainCamera.ScreenToWorldPoint(tapPosition);
            return BoxCollider.bounds.Contains(worldPoint);
        }

        public void MoveTo(Vector2 delta)
        {
            // The offset is absolute from home rather than cumulative, so MoveTo((10,0)) twice
            // leaves the view at StartPosition + (10,0).
            _localTransform.localPosition = StartPosition + delta;
        }
    }
}
