/*
 * Lists the easing modes; EaseOut is the only value defined.
 */
namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction {
  public enum EasingMode {
    EaseOut
  }
}
