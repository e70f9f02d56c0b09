/*
 * A colored bottle that drains over DurationSec. StartTimer sets shader parameters so the material
 * animates from the current time, and starts a one-shot timer that calls OnTimeFinished.
 * StopTimerAndAnimation freezes the shader shift at 0.8 and stops the timer, and SetFullBottle
 * resets the shift and start time. Awake caches the material, so it must run before any of these.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class Bottle : MonoBehaviour
    {
        // ReSharper disable InconsistentNaming

        public UITexture ColoredLayout;

        public UITexture Water;

        public Color Color;

        public float DurationSec;

        public Action OnTimeFinished;

        public List<Color32> Colors = new List<Color32>
            {
                new Color32(255, 255, 255, 255),
                new Color32(0, 44, 255, 255),
                new Color32(36, 255, 1,255),
                new Color32(221, 97, 255,255),
                new Color32(225, 139, 44 , 255),
                new Color32(225, 225, 1, 255),
                new Color32(255, 0, 0, 255)
            };

        private Material _material;
        private DispatcherTimer _totalTimer;

        // ReSharper restore InconsistentNaming

        private void Awake()
        {
            _material = ColoredLayout.material;
            _material.SetFloat("_TexShift", 0f);
            _material.SetFloat("_TexSpeed", 0f);
        }

        public void SetColor(Color color)
        {
            Color = color;
            ColoredLayout.color = color;
        }

        public void SetFullBottle()
        {
            _material.SetFloat("_TexShift", 0);
            _material.SetFloat("_StartTime", 0);
        }

        public void StartTimer()
        {
            _material.SetFloat("_TexShift", 0);
            _material.SetFloat("_StartTime", Time.time);
            // The shader speed is chosen so the shift covers 0.8 in DurationSec. For example, 10
            // seconds gives 0.08 per second, which reaches the 0.8 that StopTimerAndAnimation
            // sets.
            _material.SetFloat("_TexSpeed", 0.8f / DurationSec);

            // A previous timer is destroyed first, so calling StartTimer again does not leave two
            // timers firing.
            if (_totalTimer != null)
            {
                Destroy(_totalTimer);
            }
            _totalTimer = gameObject.AddComponent<DispatcherTimer>();
            _totalTimer.Interval = TimeSpan.FromSeconds(DurationSec);
            _totalTimer.IsLooped = false;
            _totalTimer.Tick += (sender, args) => 
                {
                    if (OnTimeFinished != null)
                    {
                        OnTimeFinished();
                    }
                    ;};
            _totalTimer.Begin();
        }

        public void StopTimerAndAnimation()
        {
            _material.SetFloat("_TexShift", 0.8f);
            _material.SetFloat("_TexSpeed", 0);

            if (_totalTimer != null)
            {
                _totalTimer.Stop();
            }
        }
    }
}
