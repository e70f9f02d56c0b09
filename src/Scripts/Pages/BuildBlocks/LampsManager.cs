/*
 * Shows progress as a row of lamps, keeping the lamp state in each sprite's name. The first N
 * lamps are lit, where N is the last unlocked letter from the app options, and the rest are unlit.
 * Lamps that switch from off to on can blink briefly under a looping DispatcherTimer before
 * settling lit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks
{
    public class LampsManager : MonoBehaviour
    {
        public List<UISprite> Lamps;
        private DispatcherTimer _lampAnimation;

        public void OnLamps(bool showAnimation)
        {
            var lampToAnimate = new List<UISprite>();
            for (var i = 0; i < Lamps.Count; i++)
            {
                var lamp = Lamps[i];
                // Lights lamps 0 to N-1: with N = 3, lamps 0, 1 and 2 turn on, and with N ≤ 0 none
                // do.
                var setState = i <= Application.AppOptions.BuildBlocks_LastUnlockedLetter - 1;
                // Read before OffOnLamp changes the sprite, so only lamps that were off and are
                // now on get animated.
                var currentState = IsLampOn(lamp);

                OffOnLamp(lamp, setState);
                if (!currentState && setState)
                    lampToAnimate.Add(lamp);
            }

            if (showAnimation)
                AnimateLamps(lampToAnimate);
        }

        private bool IsLampOn(UISprite lamp)
        {
            return lamp.spriteName == "lamp_on";
        }

        private void OffOnLamp(UISprite lamp, bool setState)
        {
            lamp.spriteName = setState ? "lamp_on" : "lamp_off";
        }

        private void AnimateLamps(List<UISprite> lamps)
        {
            // With no newly lit lamps, neither the sound nor the timer starts.
            if (!lamps.Any())
                return;

            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_lightbulb3", false);

            var countBlink = 3;
            var blinkIndex = 0;
            var lampsState = true;

            if (_lampAnimation != null)
                Destroy(_lampAnimation);

            _lampAnimation = gameObject.AddComponent<DispatcherTimer>();
            // Ticks every 500/3 ≈ 167 ms.
            _lampAnimation.Interval = TimeSpan.FromMilliseconds(500f / countBlink);
            _lampAnimation.IsLooped = true;
            // Tick 1 turns the lamps off and tick 6 turns them back on, so they toggle six times
            // for three blinks. Tick 7 exceeds 6, leaves them lit and removes the timer, about
            // 1.17 s after Begin.
            _lampAnimation.Tick += (sender, args) =>
            {
                blinkIndex++;
                lampsState = !lampsState;

                if (blinkIndex > countBlink * 2)
                {
                    foreach (var lamp in lamps)
                        OffOnLamp(lamp, true);
                    Destroy(_lampAnimation);
                }
                else
                {
                    foreach (var lamp in lamps)
                    {
                        OffOnLamp(lamp, lampsState);
                    }
                }
            };

            _lampAnimation.Begin();

            // Shows the lamps lit until the first tick, matching the initial lampsState of true.
            foreach (var lamp in lamps)
            {
                OffOnLamp(lamp, lampsState);
            }
        }
    }
}
