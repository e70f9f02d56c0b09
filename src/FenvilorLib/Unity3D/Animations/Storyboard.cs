/*
 * Runs its Children together from Begin, advancing them by scaled game time in Update (so
 * Time.timeScale = 0 pauses it). Completed is raised once, from Update, after every child has
 * ended; Stop halts without raising it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations {
  public class Storyboard : MonoBehaviour {
    private readonly List<AnimationBase> _children = new List<AnimationBase>();
    private bool _isRunning;
    private double _time;

    public List<AnimationBase> Children {
      get { return _children; }
    }

    public event EventHandler Completed;

    public void Begin() {
      foreach (var child in _children) {
        child.Reset();
      }
      _time = 0;
      _isRunning = true;
    }

    public void Stop() {
      _isRunning = false;
    }

    private void Update() {
      if (!_isRunning) {
        return;
      }

      _time += Time.deltaTime;
      var allFinished = true;
      foreach (var child in _children.ToArray()) {
        if (!child.Advance(_time)) {
          allFinished = false;
        }
        // A Tick handler may have stopped or destroyed this storyboard.
        if (!_isRunning) {
          return;
        }
      }

      if (allFinished) {
        _isRunning = false;
        var handler = Completed;
        if (handler != null) {
          handler(this, EventArgs.Empty);
        }
      }
    }
  }
}
