/*
 * Squares progress for the ease-in curve, so Ease gives 1 - (1 - p)², e.g. 0.5 -> 0.75.
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public class QuadraticEase : EasingFunctionBase {
    protected override float EaseInCore(float progress) {
      return progress * progress;
    }
  }
}
