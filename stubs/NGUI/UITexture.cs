// Stand-in for NGUI's UITexture: a widget showing one texture; MakePixelPerfect takes the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] private Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture != null ? mTexture : base.mainTexture; }
        set { mTexture = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null)
        {
            width = tex.width;
            height = tex.height;
        }
    }
}
