// Stand-in for NGUI's UIWidget: a sized, coloured, depth-sorted rectangle in its transform's local space (nothing is drawn).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] private int mWidth = 100;
    [SerializeField] private int mHeight = 100;
    [SerializeField] private int mDepth;
    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private Pivot mPivot = Pivot.Center;
    [SerializeField] private Material mMaterial;

    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Color color { get { return mColor; } set { mColor = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public virtual Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    public virtual Texture mainTexture
    {
        get { return material != null ? material.mainTexture : null; }
        set { throw new System.NotSupportedException(GetType().Name + " has no mainTexture setter"); }
    }

    // Share of the size that lies left of / below the pivot point.
    private Vector2 PivotOffset()
    {
        int p = (int)mPivot;
        return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
    }

    // World corners: bottom-left, top-left, top-right, bottom-right.
    public Vector3[] worldCorners
    {
        get
        {
            Vector2 po = PivotOffset();
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    // The panel this widget belongs to: the nearest one up the hierarchy, else a new one on the hierarchy's root.
    public UIPanel CreatePanel()
    {
        UIPanel panel = gameObject.GetComponentInParent<UIPanel>();
        if (panel != null)
        {
            return panel;
        }
        Transform root = transform;
        while (root.parent != null)
        {
            root = root.parent;
        }
        return root.gameObject.AddComponent<UIPanel>();
    }

    // Whole-pixel position and unit scale (sign kept).
    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
        Vector3 s = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
    }
}
