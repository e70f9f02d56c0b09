/*
 * Bounces against the end value: ease-out lands at 1 and rebounds three times, each lower.
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public class BounceEase : EasingFunctionBase {
    protected override float EaseInCore(float progress) {
      return 1f - BounceOut(1f - progress);
    }

    private static float BounceOut(float t) {
      const float k = 7.5625f;
      const float d = 2.75f;
      if (t < 1f / d) {
        return k * t * t;
      }
      if (t < 2f / d) {
        t -= 1.5f / d;
        return k * t * t + 0.75f;
      }
      if (t < 2.5f / d) {
        t -= 2.25f / d;
        return k * t * t + 0.9375f;
      }
      t -= 2.625f / d;
      return k * t * t + 0.984375f;
    }
  }
}
