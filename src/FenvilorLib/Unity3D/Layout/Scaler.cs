/*
 * Scales its GameObject uniformly so that art made for the design resolution fits the screen;
 * localScale.x is then the design -> screen pixel factor. Done in Awake and again on Scale().
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Layout {
  public class Scaler : MonoBehaviour {
    private const float DesignWidth = 2048;
    private const float DesignHeight = 1536;

    private void Awake() {
      Scale();
    }

    public void Scale() {
      var factor = Stretch.FindScaleCoefficientUniform(Stretch.ScreenSize, new Vector2(DesignWidth, DesignHeight));
      transform.localScale = Vector3.one * factor;
    }
  }
}
