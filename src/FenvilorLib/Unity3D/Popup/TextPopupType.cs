/*
 * Size presets of a TextPopUp: a centred window or one that fills nearly the whole screen.
 */
namespace Assets.FenvilorLib.Unity3D.Popup {
  public enum TextPopupType {
    CenteredPopup,
    FullScreenPopup
  }
}
