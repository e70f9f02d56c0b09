/*
 * Interpolates a Vector4 linearly from From to To: progress 0 gives From, 1 gives To, and 0.5 the
 * midpoint.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations {
  public class Vector4Animation : AnimationBase {
    public Vector4 From { get; set; }
    public Vector4 To { get; set; }

    protected override object GetValue(float progress) {
      return From + (To - From) * progress;
    }
  }
}
