// Stand-in for NGUI's UIAnchor: each Update puts its transform at a side of its container widget (or the screen), plus relativeOffset times that size.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public GameObject container;

    private void Update()
    {
        Vector3 min, max;
        NGUITools.WorldRect(container, out min, out max);
        float fx, fy;
        switch (side)
        {
            case Side.BottomLeft: fx = 0f; fy = 0f; break;
            case Side.Left: fx = 0f; fy = 0.5f; break;
            case Side.TopLeft: fx = 0f; fy = 1f; break;
            case Side.Top: fx = 0.5f; fy = 1f; break;
            case Side.TopRight: fx = 1f; fy = 1f; break;
            case Side.Right: fx = 1f; fy = 0.5f; break;
            case Side.BottomRight: fx = 1f; fy = 0f; break;
            case Side.Bottom: fx = 0.5f; fy = 0f; break;
            default: fx = 0.5f; fy = 0.5f; break;
        }
        float w = max.x - min.x;
        float h = max.y - min.y;
        float x = min.x + (fx + relativeOffset.x) * w;
        float y = min.y + (fy + relativeOffset.y) * h;
        transform.position = new Vector3(x, y, transform.position.z);
    }
}
