using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Layout {
  public static class Stretch {
    public static Vector2 ScreenSize {
      get { return new Vector2(Screen.width, Screen.height); }
    }

    // The largest uniform factor that fits source inside target.
    public static float FindScaleCoefficientUniform(Vector2 target, Vector2 source) {
      return Math.Min(target.x / source.x, target.y / source.y);
    }
  }
}
