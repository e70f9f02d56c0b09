/*
 * Pop-up that shows a texture as its message, fitted to the screen, with up to three buttons sized
 * to it. Awake finds the UIPanel and, when animation is on, drops the message in with a one-second
 * bounce. Init must follow Awake: it moves the panel to the next unused depth, applies the
 * texture, then sizes the buttons. Close shrinks the message and fades the background over 0.2
 * seconds before calling onComplete.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using Assets.FenvilorLib.Unity3D.Layout;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class ImagePopUp : PopUpBase {
    public UIWidget Message;
    public GameObject YesButton;
    public GameObject CancelButton;
    public GameObject LaterButton;
    public int ButtonsHeightInPercents = 20;
    public int MarginPercent = 5;
    private UIPanel _panel;

    protected override void Awake() {
      _panel = GetComponent<UIPanel>();

      if (_panel == null) {
        Debug.LogError("ImagePopup - Awake: No panel on ImagePopup prefab");
        return;
      }

      if (AnimateOpenClose) {
        // Placed at screen height first so the message is not drawn at its resting spot before the
        // first tick.
        Message.transform.localPosition = new Vector3(Message.transform.localPosition.x, Screen.height);
        var popUpAnimation = new DoubleAnimation {
                                                   Duration = TimeSpan.FromSeconds(1),
                                                   EasingFunction = new BounceEase { EasingMode = EasingMode.EaseOut },
                                                   From = Screen.height
                                                 };
        popUpAnimation.Tick += value => {
                                 Message.transform.localPosition = new Vector3(Message.transform.localPosition.x,
                                                                               (float)value);
                               };
        var storyboard = gameObject.AddComponent<Storyboard>();
        storyboard.Children.Add(popUpAnimation);
        storyboard.Begin();
      }
      base.Awake();
    }

    private void ConfigureButton(GameObject button, float buttonWidth, float buttonHeight) {
      UISprite uiSprite = button.GetComponent<UISprite>();
      uiSprite.width = (int)buttonWidth;
      uiSprite.height = (int)buttonHeight;
    }

    public void Init(Texture texture) {
      Init(texture, 3);
    }

    public void Init(Texture texture, int buttonCount) {
      _panel.depth = UIPanel.nextUnusedDepth;
      SetTexture(texture);
      SetButtonsCount(buttonCount);
    }

    private void SetButtonsCount(int count) {
      // Each button gets an equal share of the message width and ButtonsHeightInPercents of its
      // height; for a 600x400 message, 3 buttons and 20 percent, each is 200 wide and 80 high.
      var buttonWidth = ((float)Message.width) / count;
      var buttonHeight = ((float)Message.height) / 100 * ButtonsHeightInPercents;

      // Counts below 2 size no buttons; 2 sizes Yes and Cancel; 3 also sizes Later; counts above 3
      // size only Yes and Cancel.
      if (count >= 2) {
        ConfigureButton(YesButton, buttonWidth, buttonHeight);
        ConfigureButton(CancelButton, buttonWidth, buttonHeight);
      }
      if (count == 3) {
        ConfigureButton(LaterButton, buttonWidth, buttonHeight);
      }
    }

    private void SetTexture(Texture texture) {
      // If the shader is not found, neither the texture nor the sizing is applied.
      var shader = Shader.Find("Unlit/Transparent Colored");
      if (shader != null) {
        var material = new Material(shader);
        material.mainTexture = Message.mainTexture = texture;

        Message.material = material;
        Message.color = Color.white;
        Message.MakePixelPerfect();
        // The margin is MarginPercent of the screen width and is taken off both sides in both
        // directions; on a 1000-pixel-wide screen at 5 percent it is 50, so the fitting box is 100
        // pixels smaller each way.
        var margin = Screen.width / 100f * MarginPercent;
        
        var textureSize = new Vector2(texture.width, texture.height);
        Message.width = texture.width;
        Message.height = texture.height;
        var scaleCoefficient = Stretch.FindScaleCoefficientUniform(Stretch.ScreenSize - Vector2.one * margin * 2, textureSize);
        (Message as UITexture).SetScale(textureSize * scaleCoefficient);
      }
    }

    public override void Close(Action onComplete = null) {
      if (!AnimateOpenClose) {
        base.Close(onComplete);
        return;
      }

      // Animates down from the current x scale, and the same value drives the background alpha.
      var popUpAnimation = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.2), From = Message.transform.localScale.x };
      popUpAnimation.Tick += value => {
                               Message.transform.localScale = new Vector3((float)value, (float)value);
                               if (Background != null) {
                                 Background.alpha = (float)value;
                               }
                             };
      var storyboard = gameObject.AddComponent<Storyboard>();
      storyboard.Children.Add(popUpAnimation);
      storyboard.Begin();
      storyboard.Completed += (sender, args) => {
                               if (onComplete != null) {
                                 onComplete();
                               }
                             };
    }
  }
}
