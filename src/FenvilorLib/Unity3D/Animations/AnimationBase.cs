/*
 * One animated value inside a Storyboard. A negative BeginTime delays the start by its length.
 * The value runs From -> To over Duration (then back To -> From when AutoReverse), shaped by
 * EasingFunction. Tick gets the boxed value every frame while running, and once more with the
 * final value (To, or From after AutoReverse) when it ends. Nothing is ticked during the delay.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;

namespace Assets.FenvilorLib.Unity3D.Animations {
  public abstract class AnimationBase {
    private bool _finished;

    public TimeSpan Duration { get; set; }
    public TimeSpan BeginTime { get; set; }
    public bool AutoReverse { get; set; }
    public EasingFunctionBase EasingFunction { get; set; }

    public event Action<object> Tick;

    protected abstract object GetValue(float progress);

    internal void Reset() {
      _finished = false;
    }

    // time: seconds since the storyboard began. Returns true once this animation has ended.
    internal bool Advance(double time) {
      if (_finished) {
        return true;
      }

      var local = time - (BeginTime < TimeSpan.Zero ? BeginTime.Negate().TotalSeconds : 0);
      if (local < 0) {
        return false;
      }

      var duration = Duration.TotalSeconds;
      var progress = duration > 0 ? local / duration : double.MaxValue;
      if (progress >= (AutoReverse ? 2 : 1)) {
        _finished = true;
        RaiseTick(AutoReverse ? 0f : 1f);
        return true;
      }

      RaiseTick((float)(progress > 1 ? 2 - progress : progress));
      return false;
    }

    private void RaiseTick(float progress) {
      if (EasingFunction != null) {
        progress = EasingFunction.Ease(progress);
      }
      var handler = Tick;
      if (handler != null) {
        handler(GetValue(progress));
      }
    }
  }
}
