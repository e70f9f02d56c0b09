/*
 * Raises Tick after Interval of scaled game time (counted in Update, so Time.timeScale = 0 and a
 * disabled component pause it). Begin (re)starts the interval from zero. A looped timer then
 * starts the next interval; an unlooped one stops (IsEnabled false) before raising Tick, so a
 * handler may Begin it again. DestroyOnDisable removes the component when it gets disabled.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Timer {
  public class DispatcherTimer : MonoBehaviour {
    private double _elapsed;

    public TimeSpan Interval { get; set; }
    public bool IsLooped { get; set; }
    public bool DestroyOnDisable { get; set; }
    public bool IsEnabled { get; private set; }

    public event EventHandler Tick;

    public void Begin() {
      _elapsed = 0;
      IsEnabled = true;
    }

    public void Stop() {
      IsEnabled = false;
    }

    private void Update() {
      if (!IsEnabled) {
        return;
      }

      _elapsed += Time.deltaTime;
      var interval = Interval.TotalSeconds;
      if (_elapsed < interval) {
        return;
      }

      if (IsLooped) {
        // At most one Tick per frame; a backlog longer than an interval is dropped.
        _elapsed -= interval;
        if (_elapsed >= interval) {
          _elapsed = 0;
        }
      } else {
        IsEnabled = false;
      }

      var handler = Tick;
      if (handler != null) {
        handler(this, EventArgs.Empty);
      }
    }

    private void OnDisable() {
      if (DestroyOnDisable) {
        Destroy(this);
      }
    }
  }
}
