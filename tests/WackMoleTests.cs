/*
 * Tests drive a Play session with text commands such as wait and click, and check the wack-a-mole
 * page's labels, lights, lamps and helmets against the sounds and pages named in its output log.
 * Every Run appends its output to one builder, so a test can search the whole history or only the
 * latest run. Each test calls Open first, because Open navigates to the page and returns the
 * letter the time game asks. WaitForMole polls until a fitting mole is up. The word-game tests
 * call WaitForWordGame before reading the missing letter.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.WackMole;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WackMoleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this log covers only the current test.
        /// Text from earlier steps stays in it, which is why some checks search just one Run's
        /// return value.
        /// </summary>
        private readonly StringBuilder _output = new StringBuilder();

        // Opens the wack-a-mole page from the select-game page (full build) and returns the letter the time game asks.
        private string Open(Play play)
        {
            Run(play, "wait 2", "click PlayButton", "wait 1", "click WackMoleButton", "wait 6");
            Assert.Contains("page: WackMolePage", _output.ToString());
            Assert.Contains("sound: Sounds/WackMole/wam_1", _output.ToString());
            // Captures the single character after the first letter_ sound in the log.
            return Regex.Match(_output.ToString(), "sound: Sounds/WackMole/letter_(.)").Groups[1].Value;
        }

        private string Run(Play play, params string[] lines)
        {
            // Returns only this run's output while also adding it to the shared log.
            var output = play.Run(lines);
            _output.Append(output);
            return output;
        }

        private static WackMolePage Page(Play play)
        {
            // Single throws unless exactly one page object exists.
            return Engine.Objects<WackMolePage>().Single();
        }

        // Waits for a mole fully up, not yet lit by a press, whose letter passes the test.
        private Mole WaitForMole(Play play, Func<string, bool> letter)
        {
            // Two hundred polls of 0.1 seconds allow about 20 seconds of game time before the test
            // fails.
            for (var i = 0; i < 200; i++)
            {
                // Exact equality with MaxYPosition skips moles that are still rising or sinking.
                // An inactive Light means the mole has not been pressed yet.
                var mole = Page(play).Moles.FirstOrDefault(m => m.IsActive && m.transform.localPosition.y == m.MaxYPosition && !m.Light.gameObject.activeSelf && letter(m.Letter));
                if (mole != null)
                {
                    return mole;
                }
                Run(play, "wait 0.1");
            }
            throw new Exception("no mole rose");
        }

        // The letter missing from the word shown (the words are those of WordTask).
        private static string MissingLetter(WackMolePage page)
        {
            Assert.Equal("_", page.MiddleLabel.text);
            // First throws if no task has this prefix and suffix pair.
            return WordTask.GetTasks().First(t => t.Prefix == page.PrefixLabel.text && t.Sufix == page.SuffixLabel.text).Letter.ToString();
        }

        private void WaitForWordGame(Play play)
        {
            // Polls once a second, for at most 60 tries, until the blank appears. It then waits
            // six more seconds whether or not the blank appeared.
            for (var i = 0; i < 60 && Page(play).MiddleLabel.text != "_"; i++)
            {
                Run(play, "wait 1");
            }
            Run(play, "wait 6");
        }

        [Fact]
        public void TimeGameCountsTheAskedLetterUntilTheLampsAreOutThenSpeaksTheCount()
        {
            using (var play = new Play())
            {
                var letter = Open(play);
                for (var i = 0; i < 3; i++)
                {
                    Run(play, "click " + WaitForMole(play, l => l == letter).name);
                }
                Assert.Equal("3", Page(play).MiddleLabel.text);
                // Waits at most 40 seconds for the time game's end entry in the log.
                for (var i = 0; i < 40 && !_output.ToString().Contains("Finished: WakeMoleTimeGame"); i++)
                {
                    Run(play, "wait 1");
                }
                Assert.True(Page(play).Timer.Lamps.All(l => !l.IsOn));
                Run(play, "wait 2");
                Assert.Contains("sound: Sounds/WackMole/wam_8", _output.ToString());
                Assert.Contains("sound: Sounds/numbers/number_3", _output.ToString());
            }
        }

        [Fact]
        public void TimeGameCountsOnlyTheAskedLetterOncePerMole()
        {
            using (var play = new Play())
            {
                var letter = Open(play);
                var other = WaitForMole(play, l => l != letter);
                Run(play, "click " + other.name);
                // A wrong-letter press lights the mole as incorrect and leaves the count at zero.
                Assert.Equal("Light_Incorrect", other.Light.spriteName);
                Assert.Equal("0", Page(play).MiddleLabel.text);
                var asked = WaitForMole(play, l => l == letter);
                Run(play, "click " + asked.name);
                Assert.Equal("Light_Correct", asked.Light.spriteName);
                Assert.Equal("1", Page(play).MiddleLabel.text);
                // A second press on the same lit mole does not raise the count.
                Run(play, "click " + asked.name);
                Assert.Equal("1", Page(play).MiddleLabel.text);
            }
        }

        [Fact]
        public void WordGameFillsThreeWordsThenShowsTheRewards()
        {
            using (var play = new Play())
            {
                Open(play);
                WaitForWordGame(play);
                Assert.Contains("sound: Sounds/WackMole/wam_11", _output.ToString());
                var page = Page(play);
                for (var stage = 1; stage <= 3; stage++)
                {
                    var letter = MissingLetter(page);
                    var word = page.PrefixLabel.text + letter + page.SuffixLabel.text;
                    var mole = WaitForMole(play, l => l == letter);
                    // The word is already spoken before any mole is pressed.
                    Assert.Contains("sound: Sounds/words/" + word, _output.ToString());
                    Run(play, "click " + mole.name);
                    Assert.Equal(letter, page.MiddleLabel.text);
                    // Searches only this four-second run, since the earlier announcement already
                    // sits in the shared log.
                    Assert.Contains("sound: Sounds/words/" + word, Run(play, "wait 4"));
                    // Each finished word enables one more helmet: 1, then 2, then 3.
                    Assert.Equal(stage, page.HelmetProgress.CountEnabledHelmets());
                }
                Run(play, "wait 1.5");
                Assert.Contains("sound: Sounds/WackMole/wam_15", _output.ToString());
                Assert.Contains(play.Scene.Application.FireworksManager.RealFireworks, f => f.enableEmission);
                Run(play, "wait 2");
                // Searches only after wam_15, because the select-game page from the opening
                // navigation is already logged.
                Assert.Contains("page: SelectGamePage", _output.ToString().Substring(_output.ToString().IndexOf("wam_15")));
            }
        }

        [Fact]
        public void WordGameMovesOnOnlyOnTheMissingLetterAndFallsSilentWhenLeft()
        {
            using (var play = new Play())
            {
                Open(play);
                WaitForWordGame(play);
                var page = Page(play);
                var letter = MissingLetter(page);
                var word = page.PrefixLabel.text + page.SuffixLabel.text;
                // The wrong press and the three-second wait share one run, so wam_12 must come
                // from them.
                var output = Run(play, "click " + WaitForMole(play, l => l != letter).name, "wait 3");
                Assert.Contains("sound: Sounds/WackMole/wam_12", output);
                Assert.Equal("_", page.MiddleLabel.text);
                // The word stays the same after a wrong letter.
                Assert.Equal(word, page.PrefixLabel.text + page.SuffixLabel.text);
                Assert.Equal(0, page.HelmetProgress.CountEnabledHelmets());
                Run(play, "click " + WaitForMole(play, l => l == letter).name);
                Assert.Equal(letter, page.MiddleLabel.text);
                Run(play, "wait 4");
                Assert.Equal(1, page.HelmetProgress.CountEnabledHelmets());
                // A correct letter moves on to a different word.
                Assert.NotEqual(word, page.PrefixLabel.text + page.SuffixLabel.text);
                // Left while the next word is said: the game falls silent, the menu music (stopped on entry) starts again,
                // and the next visit starts with no mole up.
                var left = Run(play, "click HomeButton", "wait 10");
                Assert.DoesNotContain("Sounds/WackMole", left);
                Assert.Contains("main_menu_music", left);
                // Returning to the page starts the time game again, which announces a new letter.
                Assert.Contains("sound: Sounds/WackMole/letter_", Run(play, "click PlayButton", "wait 1", "click WackMoleButton", "wait 5"));
                // Uses the page reference taken before leaving, and checks it has no raised mole.
                Assert.DoesNotContain(page.Moles, m => m.IsActive);
            }
        }
    }
}
