/*
 * Lays out its direct children in a column, Spacing apart, first at the top, centred on itself.
 */
using System.Linq;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.MoreGames {
  public class UIItemsList : MonoBehaviour {
    private const float Spacing = 120;

    public void OnReposition() {
      var items = GetComponentsInChildren<Transform>().Where(item => item.parent == transform).ToList();
      var top = (items.Count - 1) * Spacing / 2;
      for (var i = 0; i < items.Count; i++) {
        items[i].localPosition = new Vector3(0, top - i * Spacing);
      }
    }
  }
}
