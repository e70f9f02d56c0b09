/*
 * Loads a Resources texture into a UITexture; a path that loads nothing sets mainTexture to null.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public static class TextureExtensions
    {
        public static void LoadTexture(this UITexture texture, string resourcePath)
        {
            texture.mainTexture = Resources.Load<Texture>(resourcePath);
        }
    }
}
