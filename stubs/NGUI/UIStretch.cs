// Stand-in for NGUI's UIStretch: each Update sizes the widget on its GameObject to its container widget (or the screen) times relativeSize,
// measured in the parent's space.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal, Vertical, Both }

    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;
    public GameObject container;

    private void Update()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null || style == Style.None)
        {
            return;
        }
        Vector3 min, max;
        NGUITools.WorldRect(container, out min, out max);
        Transform parent = transform.parent;
        Vector3 a = parent != null ? parent.InverseTransformPoint(min) : min;
        Vector3 b = parent != null ? parent.InverseTransformPoint(max) : max;
        if (style == Style.Horizontal || style == Style.Both)
        {
            widget.width = Mathf.RoundToInt(Mathf.Abs(b.x - a.x) * relativeSize.x);
        }
        if (style == Style.Vertical || style == Style.Both)
        {
            widget.height = Mathf.RoundToInt(Mathf.Abs(b.y - a.y) * relativeSize.y);
        }
    }
}
