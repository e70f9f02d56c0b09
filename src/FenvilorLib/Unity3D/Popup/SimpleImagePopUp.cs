/*
 * Pop-up assembled from prefab widgets. With AnimateOpenClose set, the whole PopUpWidget drops in
 * from screen height with a one-second bounce. On Close it shrinks while the background fades over
 * 0.2 seconds. Unlike ImagePopUp it does no sizing, and its buttons are UIButtonSimple references
 * set in the inspector.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class SimpleImagePopUp : PopUpBase {
    public UIWidget ColoredBackground;
    public UIWidget Foreground;
    public Pages.UIButtonSimple YesButton;
    public Pages.UIButtonSimple LaterButton;
    public Pages.UIButtonSimple CancelButton;
    public UIWidget PopUpWidget;

    protected override void Awake() {
      if (AnimateOpenClose) {
        // Moved to the animation's From value first, so the widget does not appear at its resting
        // position before the first tick.
        PopUpWidget.transform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, Screen.height);
        var popUpAnimation = new DoubleAnimation {
                                                   Duration = TimeSpan.FromSeconds(1),
                                                   EasingFunction = new BounceEase { EasingMode = EasingMode.EaseOut },
                                                   From = Screen.height
                                                 };
        popUpAnimation.Tick += value => {
                                 PopUpWidget.transform.localPosition = new Vector3(PopUpWidget.transform.localPosition.x, (float)value);
                                };
        var storyboard = gameObject.AddComponent<Storyboard>();
        storyboard.Children.Add(popUpAnimation);
        storyboard.Begin();
      }
      base.Awake();
    }
    
    public override void Close(Action onComplete = null) {
      if (!AnimateOpenClose) {
        // Without animation the base close handles it and receives onComplete.
        base.Close(onComplete);
        return;
      }

      // Animates from the current x scale, and the same value drives the background alpha, so both
      // reach the end together.
      var popUpAnimation = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.2), From = PopUpWidget.transform.localScale.x };
      popUpAnimation.Tick += value => {
                               PopUpWidget.transform.localScale = new Vector3((float)value, (float)value);
                               if (Background != null) {
                                 Background.alpha = (float)value;
                               }
                             };
      var storyboard = gameObject.AddComponent<Storyboard>();
      storyboard.Children.Add(popUpAnimation);
      storyboard.Begin();
      // onComplete is optional, and a null value is skipped.
      storyboard.Completed += (sender, args) => {
                               if (onComplete != null) {
                                 onComplete();
                               }
                             };
    }
  }
}
