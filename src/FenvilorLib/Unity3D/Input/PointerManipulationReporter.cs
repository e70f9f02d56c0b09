/*
 * Each frame while enabled, reports every touch as a Pointer (finger id, Down/Move/Up, position
 * in screen pixels) through Manipulated. A finger that disappears without ending is reported
 * once as Up at its last position, so listeners always see an Up. Frames without pointers are
 * not reported.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Input {
  public delegate void PointerManipulationHandler(object sender, List<Pointer> pointers);

  public class PointerManipulationReporter : MonoBehaviour {
    private Dictionary<int, Vector3> _lastPositions = new Dictionary<int, Vector3>();

    public event PointerManipulationHandler Manipulated;

    private void Update() {
      var pointers = new List<Pointer>();
      var positions = new Dictionary<int, Vector3>();
      for (var i = 0; i < UnityEngine.Input.touchCount; i++) {
        var touch = UnityEngine.Input.GetTouch(i);
        var position = new Vector3(touch.position.x, touch.position.y, 0);
        var action = ToAction(touch.phase);
        pointers.Add(new Pointer(touch.fingerId, action, position));
        if (action != PointerActionEnum.Up) {
          positions[touch.fingerId] = position;
        }
      }
      foreach (var last in _lastPositions) {
        if (!positions.ContainsKey(last.Key) && pointers.TrueForAll(p => p.Id != last.Key)) {
          pointers.Add(new Pointer(last.Key, PointerActionEnum.Up, last.Value));
        }
      }
      _lastPositions = positions;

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
