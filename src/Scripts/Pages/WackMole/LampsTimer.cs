/*
 * Shows a countdown as a row of lamps. Init stops any running timer and lights every lamp.
 * StartTimer adds a looping one-second DispatcherTimer that turns off the lit lamp with the lowest
 * Index on each tick. When the last lit lamp goes out, it stops and calls onFinish. StopTimer
 * destroys the timer component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class LampsTimer : MonoBehaviour
    {
        public List<Lamp> Lamps = new List<Lamp>();
        private DispatcherTimer _timer;

        public void Init()
        {
            StopTimer();
            foreach (Lamp lamp in Lamps)
            {
                lamp.On();
            }

        }

        public void StartTimer(Action onFinish)
        {
            // The previous timer component is destroyed before a new one is added, so two timers
            // never tick on the same lamps.
            StopTimer();
            _timer = gameObject.AddComponent<DispatcherTimer>();
            _timer.IsLooped = true;
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (sender, args) =>
            {
                var activeLamps=Lamps.Where(l=>l.IsOn).ToList();
                var lamp=activeLamps.OrderBy(l => l.Index).FirstOrDefault();
                lamp.Off();
                // The list was taken before the lamp was switched off, so a count of 1 means the
                // last lit lamp just went out. With five lit lamps, onFinish runs on the fifth
                // tick, about five seconds after StartTimer.
                if (activeLamps.Count == 1)
                {
                    _timer.Stop();
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
            };
            _timer.Begin();
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                Destroy(_timer);
            }
        }

    }
}
