/*
 * The touch phases a pointer reports; a cancelled touch also counts as Up.
 */
namespace Assets.FenvilorLib.Unity3D.Input {
  public enum PointerActionEnum {
    Down,
    Move,
    Up
  }
}
