/*
 * Schedules a repeating hint on a DispatcherTimer that it adds to the owner GameObject on the
 * first Start and reuses afterwards. Each tick counts the hint and runs it. Until the count is
 * reached, it then rearms the timer for the hint's returned length plus the repeat delay.
 */
using System;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts
{
    // Runs a hint after firstDelay, then again repeatDelay after each hint's own duration (the
    // hint returns it), at most hintsCount times. Start restarts the count; Stop cancels.
    public class RepeatHint
    {
        private readonly GameObject _owner;
        private readonly TimeSpan _firstDelay;
        private readonly TimeSpan _repeatDelay;
        private readonly int _hintsCount;
        private readonly Func<TimeSpan> _hintRunnable;

        private DispatcherTimer _timer;
        private int _shownCount;

        public RepeatHint(GameObject owner, TimeSpan firstDelay, TimeSpan repeatDelay, int hintsCount, Func<TimeSpan> hintRunnable)
        {
            _owner = owner;
            _firstDelay = firstDelay;
            _repeatDelay = repeatDelay;
            _hintsCount = hintsCount;
            _hintRunnable = hintRunnable;
        }

        public void Start()
        {
            if (_timer == null)
            {
                _timer = _owner.AddComponent<DispatcherTimer>();
                _timer.Tick += OnTick;
            }

            _shownCount = 0;
            _timer.Interval = _firstDelay;
            _timer.Begin();
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void OnTick(object sender, EventArgs args)
        {
            _shownCount++;
            var hintDuration = _hintRunnable();
            // With hintsCount 3, three ticks run the hint and the third does not rearm. With
            // hintsCount 0 or 1, the first tick still runs the hint once.
            if (_shownCount < _hintsCount)
            {
                _timer.Interval = hintDuration + _repeatDelay;
                _timer.Begin();
            }
        }
    }
}
