/*
 * Interpolates a Vector3 linearly from From to To: progress 0 gives From, 1 gives To, and 0.5 the
 * midpoint.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations {
  public class Vector3Animation : AnimationBase {
    public Vector3 From { get; set; }
    public Vector3 To { get; set; }

    protected override object GetValue(float progress) {
      return From + (To - From) * progress;
    }
  }
}
