/*
 * Supplies the fixed word list for the page: 23 three-letter words followed by 13 four-letter
 * words, with each group in alphabetical order.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Tasks
    {
        /// <summary>
        /// Get a list of word tasks for page
        /// </summary>
        /// <returns>
        /// List of words
        /// </returns>
        public static List<string> GetWords()
        {
            // Each call builds a new list, so a caller can shuffle or remove entries without
            // affecting later calls.
            var words = new List<string>();
            words.Add("ant");
            words.Add("bat");
            words.Add("bed");
            words.Add("box");
            words.Add("cat");
            words.Add("cup");
            words.Add("dog");
            words.Add("fan");
            words.Add("fox");
            words.Add("hen");
            words.Add("jam");
            words.Add("log");
            words.Add("map");
            words.Add("mop");
            words.Add("mug");
            words.Add("pen");
            words.Add("pig");
            words.Add("pin");
            words.Add("pot");
            words.Add("rat");
            words.Add("sun");
            words.Add("ten");
            words.Add("van");
            // The four-letter words start here, after all the three-letter words.
            words.Add("belt");
            words.Add("desk");
            words.Add("drop");
            words.Add("flag");
            words.Add("frog");
            words.Add("hand");
            words.Add("lamp");
            words.Add("mask");
            words.Add("milk");
            words.Add("mint");
            words.Add("nest");
            words.Add("plum");
            words.Add("sand");
            return words;
        }

    }
}
