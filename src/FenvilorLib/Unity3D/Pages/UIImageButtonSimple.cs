/*
 * Swaps this GameObject's UISprite between NormalSpriteName and PressedSpriteName as it is pressed
 * and released. When SetSourceSize is set, it also resizes the sprite to its source size.
 */
using System;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.FenvilorLib.Unity3D.Pages {
  [ExecuteInEditMode]
  public class UIImageButtonSimple : MonoBehaviour {
    public bool SetSourceSize;
    [HideInInspector]
    public UIAtlas Atlas;
    [HideInInspector]
    public string PressedSpriteName;
    [HideInInspector]
    public string NormalSpriteName;
    [HideInInspector]
    public UISprite TargetUiSprite;

    void Start() {
      TargetUiSprite = gameObject.GetComponent<UISprite>();
      if (TargetUiSprite == null) {
        Debug.LogError("UIImageButtonSimple: can not find UISprite. Please, add UISprite for this GameObject.");
        return;
      }
      Atlas = TargetUiSprite.atlas;
      // An empty NormalSpriteName keeps the sprite that was set in the editor.
      if (!string.IsNullOrEmpty(NormalSpriteName)) {
        TargetUiSprite.spriteName = NormalSpriteName;
      } else {
        NormalSpriteName = TargetUiSprite.spriteName;
      }
    }

    void OnPress(bool pressed) {
      TargetUiSprite.spriteName = pressed ? PressedSpriteName : NormalSpriteName;
      if (SetSourceSize) {
        TargetUiSprite.MakePixelPerfect();
      }
    }

    /// <summary>
    /// Resets to the normal sprite on resume and on disable, so a press interrupted by pausing or
    /// hiding does not leave the sprite stuck in its pressed state.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
      if (!pauseStatus)
        OnPress(false);
    }

    void OnDisable() {
      OnPress(false);
    }
  }
}
