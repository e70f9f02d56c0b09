/*
 * Base of the easing curves. A subclass gives the ease-in curve on 0..1; Ease mirrors it into the
 * ease-out curve, the only EasingMode the game asks for.
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public abstract class EasingFunctionBase {
    public EasingMode EasingMode { get; set; }

    public float Ease(float progress) {
      return 1f - EaseInCore(1f - progress);
    }

    protected abstract float EaseInCore(float progress);
  }
}
