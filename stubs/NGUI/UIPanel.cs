// Stand-in for NGUI's UIPanel: a depth-sorted group of widgets with an alpha; keeps the list of enabled panels.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    private static readonly List<UIPanel> live = new List<UIPanel>();

    [SerializeField] private int mDepth;
    [SerializeField] private float mAlpha = 1f;

    public int depth { get { return mDepth; } set { mDepth = value; } }
    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public static int nextUnusedDepth
    {
        get
        {
            live.RemoveAll(p => p == null);
            if (live.Count == 0)
            {
                return 0;
            }
            int max = int.MinValue;
            foreach (UIPanel p in live)
            {
                max = Mathf.Max(max, p.depth);
            }
            return max + 1;
        }
    }

    private void OnEnable()
    {
        if (!live.Contains(this))
        {
            live.Add(this);
        }
    }

    private void OnDisable()
    {
        live.Remove(this);
    }
}
