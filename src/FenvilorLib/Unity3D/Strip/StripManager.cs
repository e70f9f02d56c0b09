/*
 * A horizontal strip of items (children of this GameObject), laid out side by side in the order
 * added, Spacing apart and centred on this GameObject. Dragging any item (NGUI drag deltas, in
 * screen pixels) scrolls the strip by delta / ScaleCoeffForDrag, kept so that a strip wider than
 * the screen never shows empty space at its ends; a narrower one stays centred.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Strip {
  public class StripManager : MonoBehaviour {
    public float ScaleCoeffForDrag = 1;
    public float Spacing;

    private readonly List<StripItem> _items = new List<StripItem>();
    private float _offset;

    public void AddNewItem(StripItem item) {
      _items.Add(item);
      UIEventListener.Get(item.BoxCollider.gameObject).onDrag += OnItemDrag;
    }

    public void Redraw() {
      var x = _offset - ContentWidth() / 2;
      foreach (var item in _items) {
        var width = ItemWidth(item);
        var position = item.Position;
        item.Position = new Vector3(x + width / 2, position.y, position.z);
        x += width + Spacing;
      }
    }

    private void OnItemDrag(GameObject go, Vector2 delta) {
      var maxOffset = Math.Max(0, (ContentWidth() - Screen.width / ScaleCoeffForDrag) / 2);
      _offset = Math.Max(-maxOffset, Math.Min(maxOffset, _offset + delta.x / ScaleCoeffForDrag));
      Redraw();
    }

    private float ContentWidth() {
      var width = 0f;
      foreach (var item in _items) {
        width += ItemWidth(item);
      }
      return width + Spacing * Math.Max(0, _items.Count - 1);
    }

    private static float ItemWidth(StripItem item) {
      return item.BoxCollider.size.x * item.Scale.x;
    }
  }
}
