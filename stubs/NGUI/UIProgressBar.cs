// Stand-in for NGUI's UIProgressBar: a 0..1 value; a change (and Start) runs onChange with UIProgressBar.current set to this bar.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != mValue)
            {
                mValue = v;
                Notify();
            }
        }
    }

    private void Start()
    {
        Notify();
    }

    private void Notify()
    {
        UIProgressBar previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }
}
