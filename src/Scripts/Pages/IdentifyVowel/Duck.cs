/*
 * Shows one letter on a duck sprite and plays the duck's knock-down animation. Init sets the
 * letter, goes back to the first frame and clears IsDown. FallAnimation then steps a looping timer
 * through the frames named Duck_ plus the index, squashing the label a little more on each frame
 * and playing a hit sound partway through. When the frames run out it sets IsDown and calls back.
 * SetSprite keeps CurrentSpriteIndex, the sprite name and the label scale in step.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using System.Xml.Serialization;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class Duck : MonoBehaviour
    {
        public UISprite View;
        public UILabel Label;
        public string Letter;

        public int MinSpriteIndex;
        public int MaxSpriteIndex;

        public int CurrentSpriteIndex;

        public bool IsDown;
        private DispatcherTimer _fallAnimation;
        private Dictionary<int, Vector2> _labelScales;

        public Duck()
        {
            MinSpriteIndex = 1;
            MaxSpriteIndex = 4;

            // Vertical label squash for each frame. The keys cover only 1 through 4, so SetSprite
            // with any other index throws KeyNotFoundException.
            _labelScales = new Dictionary<int, Vector2>()
            {
                {1, new Vector2(1, 1)}, {2, new Vector2(1, 0.7f)}, {3, new Vector2(1, 0.3f)}, {4, new Vector2(1, 0.1f)}
            };
        }

        public void Init(char letter)
        {
            Letter = letter.ToString();
            Label.text = Letter;
            SetSprite(MinSpriteIndex);
            IsDown = false;
        }

        public void FallAnimation(Action callback)
        {
            // Replacing the timer component keeps an earlier fall from ticking alongside the new
            // one.
            if (_fallAnimation != null)
            {
                Destroy(_fallAnimation);
            }

            _fallAnimation = gameObject.AddComponent<DispatcherTimer>();
            _fallAnimation.IsLooped = true;
            _fallAnimation.Interval = TimeSpan.FromMilliseconds(100);

            // Trace from frame 1: tick one shortens the interval to 60 ms and moves to 2. Tick two
            // plays the hit sound (2 == 4 / 2) and moves to 3. Tick three moves to 4. Tick four
            // reaches 5, stops, sets IsDown and calls back, leaving frame 4 on screen and
            // CurrentSpriteIndex at 5.
            _fallAnimation.Tick += (sender, args) =>
            {
                if (CurrentSpriteIndex == MinSpriteIndex)
                {
                    _fallAnimation.Interval = TimeSpan.FromMilliseconds(60);
                }

                if (CurrentSpriteIndex == (MaxSpriteIndex / 2))
                {
                    Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_duck_hit_CORRECTED2", false);
                }

                CurrentSpriteIndex++;

                if (CurrentSpriteIndex > MaxSpriteIndex)
                {
                    _fallAnimation.Stop();
                    IsDown = true;

                    if (callback != null)
                    {
                        callback();
                    }

                    return;
                }

                SetSprite(CurrentSpriteIndex);
            };

            _fallAnimation.Begin();
        }

        private void SetSprite(int spriteIndex)
        {
            Label.transform.localScale = _labelScales[spriteIndex];
            CurrentSpriteIndex = spriteIndex;
            View.spriteName = "Duck_" + spriteIndex;
        }
    }
}
