/*
 * Base of the easing curves. A subclass gives the ease-in curve on 0..1; EasingMode turns it into
 * ease-out (mirrored) or ease-in-out (first half in, second half out). Default mode is EaseOut.
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public abstract class EasingFunctionBase {
    private EasingMode _easingMode = EasingMode.EaseOut;

    public EasingMode EasingMode {
      get { return _easingMode; }
      set { _easingMode = value; }
    }

    public float Ease(float progress) {
      switch (_easingMode) {
        case EasingMode.EaseIn:
          return EaseInCore(progress);
        case EasingMode.EaseOut:
          return 1f - EaseInCore(1f - progress);
        default:
          return progress < 0.5f
                   ? EaseInCore(progress * 2f) * 0.5f
                   : (1f - EaseInCore(2f - progress * 2f)) * 0.5f + 0.5f;
      }
    }

    protected abstract float EaseInCore(float progress);
  }
}
