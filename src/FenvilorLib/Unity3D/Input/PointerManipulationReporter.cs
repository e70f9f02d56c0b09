/*
 * Each frame while enabled, reports every touch as a Pointer (finger id, Down/Move/Up, position
 * in screen pixels) through Manipulated. Frames without pointers are not reported.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Input {
  public delegate void PointerManipulationHandler(object sender, List<Pointer> pointers);

  public class PointerManipulationReporter : MonoBehaviour {
    public event PointerManipulationHandler Manipulated;

    private void Update() {
      var pointers = new List<Pointer>();
      for (var i = 0; i < UnityEngine.Input.touchCount; i++) {
        var touch = UnityEngine.Input.GetTouch(i);
        pointers.Add(new Pointer(touch.fingerId, ToAction(touch.phase), new Vector3(touch.position.x, touch.position.y, 0)));
      }

      var handler = Manipulated;
      if (pointers.Count > 0 && handler != null) {
        handler(this, pointers);
      }
    }

    private static PointerActionEnum ToAction(TouchPhase phase) {
      switch (phase) {
        case TouchPhase.Began:
          return PointerActionEnum.Down;
        case TouchPhase.Ended:
        case TouchPhase.Canceled:
          return PointerActionEnum.Up;
        default:
          return PointerActionEnum.Move;
      }
    }
  }
}
