// Stand-in for NGUI's UILabel: a widget holding text, font size and effect style (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Effect mEffectStyle = Effect.None;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
}
