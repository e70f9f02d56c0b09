/*
 * Animates a float (despite the name); Tick passes it boxed as float.
 */
namespace Assets.FenvilorLib.Unity3D.Animations {
  public class DoubleAnimation : AnimationBase {
    public float From { get; set; }
    public float To { get; set; }

    protected override object GetValue(float progress) {
      return From + (To - From) * progress;
    }
  }
}
