/*
 * Moves a row of CubeAnswer items as one group along x. Awake records the starting x, which
 * MoveToStart snaps back to. MoveToAnimation slides the group to a target x over one second with a
 * Storyboard, and SetAnswers fills the answers by index with letters and textures.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks
{
    public class AnswersSet : MonoBehaviour
    {
        public List<CubeAnswer> Answers;
        public float StartPositionX;
        private Storyboard _setAnimation;

        private void Awake()
        {
            // Captured before any movement, so MoveToStart returns to the editor-placed x.
            StartPositionX = gameObject.transform.localPosition.x;
        }

        public void DownDepthAnswers()
        {
            // Setting every view to depth -1 makes them sort beneath widgets of higher depth.
            foreach (var answer in Answers)
                answer.View.depth = -1;
        }

        public void MoveToAnimation(float targetXPosition, Action callback)
        {
            var setTransform = gameObject.transform;

            // The previous storyboard is removed so two animations never drive the transform at
            // once.
            if (_setAnimation != null)
                Destroy(_setAnimation);

            _setAnimation = gameObject.AddComponent<Storyboard>();

            var animation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(1000),
                From = setTransform.localPosition.x,
                To = targetXPosition
            };
            // Only x is rewritten; y and z keep their current values on every tick.
            animation.Tick += (x) =>
            {
                var currentPosition = setTransform.localPosition;
                currentPosition.x = (float)x;
                setTransform.localPosition = currentPosition;
            };
            _setAnimation.Children.Add(animation);
            _setAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                    callback();
            };
            _setAnimation.Begin();
        }

        /// <summary>
        /// Answer i receives letter i, so letterAnswers must not be longer than Answers; any extra
        /// answers keep their previous letters.
        /// </summary>
        public void SetAnswers(List<string> letterAnswers, int questionIndex, string nameFormat, string folderForegrounds)
        {
            for (var i = 0; i < letterAnswers.Count; i++)
            {
                var letterAnswer = letterAnswers[i];

                Answers[i].SetLetter(letterAnswer, questionIndex.ToString(), nameFormat, folderForegrounds);
            }
        }

        public void MoveToStart()
        {
            var startPosition = gameObject.transform.localPosition;
            startPosition.x = StartPositionX;
            gameObject.transform.localPosition = startPosition;
        }
    }
}
