/*
 * Shows a two-digit score with one sprite per digit, refreshes it now or after a delay, and can
 * blink it. The public UpdateDisplay makes both digits visible, then calls the private overload
 * right away or from a new timer. The private overload optionally restarts the score sound and
 * sets the sprite names from DisplayCount.
 */
using System;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class GameDisplay : MonoBehaviour
    {
        public UISprite Units;
        public UISprite Tens;
        private DispatcherTimer _animationTimer;

        public int DisplayCount { get; set; }

        public void Reset()
        {
            // Resolves to the private bool overload, so the zeroed display updates at once and
            // silently.
            DisplayCount = 0;
            UpdateDisplay(false);
        }

        public void UpdateDisplay(TimeSpan delay, bool withSoundEffect = true)
        {
            // Re-enabling both digits first ends any hidden phase left by ShowBlinkingAnimation.
            Units.gameObject.SetActive(true);
            Tens.gameObject.SetActive(true);

            if (delay == TimeSpan.Zero)
            {
                UpdateDisplay(withSoundEffect);
            }
            else
            {
                var timer = gameObject.AddComponent<DispatcherTimer>();
                timer.DestroyOnDisable = true;
                timer.Interval = delay;

                timer.Tick += (sender, args) =>
                {
                    UpdateDisplay(withSoundEffect);
                };

                timer.Begin();
            }

        }

        private void UpdateDisplay(bool withSoundEffect)
        {
            if(withSoundEffect)
            {
                // Stopping first restarts the sound when scores update in quick succession.
                Application.AppMediaPlayer.StopSoundEffect("identify_vowels/identify_vowels_score2");
                Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_score2", false);
            }

            // Sprite names are the digit text: 37 gives Units "7" and Tens "3". 123 would give
            // Tens "12", so only 0 to 99 map to single digits.
            Units.spriteName = (DisplayCount % 10).ToString();
            Tens.spriteName = (DisplayCount / 10).ToString();
        }

        public void ShowBlinkingAnimation()
        {
            if (_animationTimer != null)
            {
                Destroy(_animationTimer);
            }

            _animationTimer = gameObject.AddComponent<DispatcherTimer>();
            _animationTimer.IsLooped = true;
            _animationTimer.Interval = TimeSpan.FromMilliseconds(400);

            var index = 0;

            // index 0 hides, 1 shows, and so on. After six 400 ms ticks (three blinks, 2.4 s) the
            // timer stops with both digits shown.
            _animationTimer.Tick += (sender, args) =>
            {
                var displayEnabled = !(index%2 == 0);
                Units.gameObject.SetActive(displayEnabled);
                Tens.gameObject.SetActive(displayEnabled);
                index++;

                if (index == 6)
                {
                    _animationTimer.Stop();
                    Units.gameObject.SetActive(true);
                    Tens.gameObject.SetActive(true);
                }
            };

            _animationTimer.Begin();
        }
    }
}
