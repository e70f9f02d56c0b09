/*
 * Holds a fixed set of three-letter words, each split into first letter, middle letter and last
 * letter. GetTasks builds a new list in the same order on every call, so a caller may reorder or
 * consume its copy without touching anyone else's.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Pages.WackMole
{
    // A word with its middle letter to find. The words are ones voiced under Sounds/words/.
    public class WordTask
    {
        public string Prefix;
        public char Letter;
        public string Sufix;

        /// <summary>
        /// Rebuilds the whole word: Prefix "c", Letter 'a' and Sufix "t" give "cat", since a char
        /// added to a string is joined as text, not as a number.
        /// </summary>
        public string GetWord()
        {
            return Prefix + Letter + Sufix;
        }

        /// <summary>
        /// Twelve tasks. Each middle letter appears in at least two words (a, e: three each; i, o,
        /// u: two each), so a letter alone does not identify a word.
        /// </summary>
        public static List<WordTask> GetTasks()
        {
            var result = new List<WordTask>();

            result.Add(new WordTask { Prefix = "c", Letter = 'a', Sufix = "t" });
            result.Add(new WordTask { Prefix = "b", Letter = 'e', Sufix = "d" });
            result.Add(new WordTask { Prefix = "p", Letter = 'i', Sufix = "g" });
            result.Add(new WordTask { Prefix = "d", Letter = 'o', Sufix = "g" });
            result.Add(new WordTask { Prefix = "s", Letter = 'u', Sufix = "n" });
            result.Add(new WordTask { Prefix = "h", Letter = 'a', Sufix = "t" });
            result.Add(new WordTask { Prefix = "h", Letter = 'e', Sufix = "n" });
            result.Add(new WordTask { Prefix = "p", Letter = 'i', Sufix = "n" });
            result.Add(new WordTask { Prefix = "b", Letter = 'o', Sufix = "x" });
            result.Add(new WordTask { Prefix = "c", Letter = 'u', Sufix = "p" });
            result.Add(new WordTask { Prefix = "m", Letter = 'a', Sufix = "p" });
            result.Add(new WordTask { Prefix = "t", Letter = 'e', Sufix = "n" });

            return result;
        }
    }
}
