/*
 * Holds one word puzzle as a prefix plus its missing last letter, and builds the fixed list of
 * puzzles the Ferris wheel page draws from. Tasks returns a new list of 34 entries on each call,
 * always in the same order; the page shuffles it.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Pages.FerrisWheel
{
    public class Task
    {
        /// <summary>
        /// Start of the word shown in a cabin; the cabin adds Letter to form the full word, which
        /// also names its sound.
        /// </summary>
        public string Prefix;

        /// <summary>
        /// The answer; cabins and kids compare it as a one-character string.
        /// </summary>
        public char Letter;

        /// <summary>
        /// Entries are not unique: "su" with 'n' appears twice, "ca" and "pi" each pair with two
        /// letters, and letters such as 'g' and 't' recur. One round can therefore ask for the same
        /// letter in more than one cabin.
        /// </summary>
        public static List<Task> Tasks()
        {
            var result = new List<Task>();

            result.Add(new Task {Prefix = "an",  Letter = 't' });
            result.Add(new Task { Prefix = "bal",  Letter = 'l' });
            result.Add(new Task { Prefix = "ca",  Letter = 'r' });
            result.Add(new Task { Prefix = "do",  Letter = 'g' });
            result.Add(new Task { Prefix = "eg",  Letter = 'g' });
            result.Add(new Task { Prefix = "fro",  Letter = 'g' });
            result.Add(new Task { Prefix = "goa",  Letter = 't' });
            result.Add(new Task { Prefix = "ha",  Letter = 't' });
            result.Add(new Task { Prefix = "ja",  Letter = 'm' });
            result.Add(new Task { Prefix = "su",  Letter = 'n' });

            result.Add(new Task { Prefix = "bea",  Letter = 'r' });
            result.Add(new Task { Prefix = "ba",  Letter = 't' });
            result.Add(new Task { Prefix = "be",  Letter = 'd' });
            result.Add(new Task { Prefix = "bel",  Letter = 't' });
            result.Add(new Task { Prefix = "ca",  Letter = 't' });
            result.Add(new Task { Prefix = "fa",  Letter = 'n' });
            result.Add(new Task { Prefix = "fla",  Letter = 'g' });
            result.Add(new Task { Prefix = "han",  Letter = 'd' });
            result.Add(new Task { Prefix = "he",  Letter = 'n' });
            result.Add(new Task { Prefix = "lo",  Letter = 'g' });
            result.Add(new Task { Prefix = "ma",  Letter = 'p' });
            result.Add(new Task { Prefix = "mil",  Letter = 'k' });
            result.Add(new Task { Prefix = "mo",  Letter = 'p' });
            result.Add(new Task { Prefix = "cu",  Letter = 'p' });
            result.Add(new Task { Prefix = "nes",  Letter = 't' });
            result.Add(new Task { Prefix = "pe",  Letter = 'n' });
            result.Add(new Task { Prefix = "pi",  Letter = 'g' });
            result.Add(new Task { Prefix = "pi",  Letter = 'n' });
            result.Add(new Task { Prefix = "ra",  Letter = 't' });
            result.Add(new Task { Prefix = "san",  Letter = 'd' });
            result.Add(new Task { Prefix = "su",  Letter = 'n' });
            result.Add(new Task { Prefix = "te",  Letter = 'n' });
            result.Add(new Task { Prefix = "va",  Letter = 'n' });
            result.Add(new Task { Prefix = "bo",  Letter = 'x' });

            return result;
        }
    }
}
