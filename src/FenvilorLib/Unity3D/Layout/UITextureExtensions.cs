/*
 * Sizes a UITexture in whole pixels from a Vector2; Math.Round sends halves to even, so 12.5 gives
 * 12.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Layout {
  public static class UITextureExtensions {
    public static void SetScale(this UITexture texture, Vector2 size) {
      texture.width = (int)Math.Round(size.x);
      texture.height = (int)Math.Round(size.y);
    }
  }
}
