/*
 * Interpolates a Vector2 linearly from From to To: progress 0 gives From, 1 gives To, and 0.5 the
 * midpoint.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations {
  public class Vector2Animation : AnimationBase {
    public Vector2 From { get; set; }
    public Vector2 To { get; set; }

    protected override object GetValue(float progress) {
      return From + (To - From) * progress;
    }
  }
}
