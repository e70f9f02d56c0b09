/*
 * Text pop-up with an input field whose label font size follows the message every frame. With
 * BlockOkButtonIfEmpty set, the OK button's collider is off while the input is empty. Awake hides
 * the touch keyboard's own input box.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class InputPopUp : TextPopUp {
    public UIInput Input;
    public bool BlockOkButtonIfEmpty { private get; set; }

    public string InputText {
      get { return Input.value; }
    }

    protected override void Awake() {
      TouchScreenKeyboard.hideInput = true;
      base.Awake();
    }

    protected override void Update() {
      Input.label.fontSize = Message.fontSize;
      if (BlockOkButtonIfEmpty) {
        OkButton.GetComponent<BoxCollider>().enabled = !string.IsNullOrEmpty(InputText);
      }
      base.Update();
    }

    public void SetPlaceholder(string text) {
      Input.defaultText = text;
    }
  }
}
