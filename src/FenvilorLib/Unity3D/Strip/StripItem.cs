/*
 * An item that a StripManager lays out; it adds no members of its own.
 */
using Assets.FenvilorLib.Unity3D.Input;

namespace Assets.FenvilorLib.Unity3D.Strip {
  public class StripItem : PlayableMonoBehaviour {
  }
}
