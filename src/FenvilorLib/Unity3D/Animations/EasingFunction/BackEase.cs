/*
 * Pulls back a little before moving on (ease-in dips about 10 percent below the start).
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public class BackEase : EasingFunctionBase {
    private const float Overshoot = 1.70158f;

    protected override float EaseInCore(float progress) {
      return progress * progress * ((Overshoot + 1f) * progress - Overshoot);
    }
  }
}
