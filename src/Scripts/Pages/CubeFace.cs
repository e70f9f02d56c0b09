/*
 * Shows one cube face by loading a texture from Resources and setting it as the material's
 * "_Foreground" texture. SetForeground builds the texture name from the letter and Sufix, and
 * ClearForeground builds it from "cube" and "bg" and marks the face empty.
 */
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class CubeFace : MonoBehaviour
    {
        public MeshRenderer View;

        public string Name;
        public string Sufix;
        public string Letter;
        public bool IsEmpty;
        public bool IsUnlocked;
        public void SetForeground(string letter, string nameFormat, string folderForegrounds)
        {
            Letter = letter;
            IsEmpty = false;

            // The format gets the letter as {0} and Sufix as {1}.
            var foregroundName = string.Format(nameFormat, letter, Sufix);
            UpdateForeground(folderForegrounds, foregroundName);
        }

        public void UpdateForeground(string folder, string faceName)
        {
            Name = faceName;

            // Folder and name are joined with no separator added, so the folder must already end
            // with one.
            var pathToForeground = folder + faceName;
            var texture = Resources.Load<Texture2D>(pathToForeground);

            View.material.SetTexture("_Foreground", texture);
        }

        public void ClearForeground(string nameFormat, string folderForegrounds)
        {
            Letter = null;

            Name = string.Format(nameFormat, "cube", "bg");
            IsEmpty = true;

            UpdateForeground(folderForegrounds, Name);
        }
    }
}
