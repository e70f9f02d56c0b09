/*
 * Plays identify vowel and pop letter bubbles in the full build by reading the live ducks and
 * bubbles. It then checks scores, spoken feedback, rewards, pausing and the return to the
 * select-game page. OpenVowels and OpenBubbles start a game and return its single page component.
 * Standing and Rising pick a target of the wanted kind, and Shoot and PressStar turn it into drag
 * or touch commands whose printed output the tests check.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.IdentifyVowel;
using Assets.Scripts.Pages.PopLetterBubbles;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Identify vowel and pop letter bubbles, reached from the select-game page of the full build. The games pick
    // letters at random, so the tests read the ducks and bubbles on screen to choose what to shoot or press.
    public class VowelBubblesTests
    {
        /// <summary>
        /// Letters Standing treats as vowels; string Contains here is a substring test on the
        /// duck's letter.
        /// </summary>
        private const string Vowels = "aeiou";

        private static IdentifyVowelPage OpenVowels(Play play, out string output)
        {
            output = play.Run("wait 2", "click PlayButton", "wait 1", "click IdentifyVowelButton", "wait 6");
            return Engine.Objects<IdentifyVowelPage>().Single();
        }

        private static Duck Standing(IdentifyVowelPage page, bool vowel)
        {
            // First duck still up whose letter is, or is not, a vowel; null when none stands.
            return page.DuckSet.Ducks.FirstOrDefault(d => !d.IsDown && Vowels.Contains(d.Letter) == vowel);
        }

        // Drags the water gun to `dx` pixels beside the duck, lets it go and waits for the shot to end.
        private static string Shoot(Play play, IdentifyVowelPage page, Duck duck, float dx = 0)
        {
            // The drag is the duck's screen x plus dx minus the gun's: a duck at 600, the gun at
            // 512 and dx 30 give 118. Invariant culture keeps a dot as the decimal mark in the
            // command.
            var move = Commands.ScreenPoint(duck.gameObject).x + dx - Commands.ScreenPoint(page.WaterGun.gameObject).x;
            return play.Run("drag WaterGun " + move.ToString(CultureInfo.InvariantCulture) + " 0", "wait 3");
        }

        private static PopLetterBubblesPage OpenBubbles(Play play, out string output)
        {
            output = play.Run("wait 2", "click PlayButton", "wait 1", "click PopLetterBubblesButton", "wait 9");
            return Engine.Objects<PopLetterBubblesPage>().Single();
        }

        // The first letter bubble on screen that is (or is not) the round's letter, waiting up to 30 s for one.
        private static Bubble Rising(Play play, PopLetterBubblesPage page, bool right)
        {
            // Sixty tries, 0.5 s apart, make the 30 s; null comes back if no match appears.
            for (var i = 0; i < 60; i++)
            {
                // Skips the star bubble, popped bubbles and those more than 600 units above or
                // below the layout's centre. It then compares the letter with the round's letter
                // as text.
                var bubble = page.BubbleFactory.BubblesLayout.GetComponentsInChildren<Bubble>()
                    .FirstOrDefault(b => !b.IsRoundBubble && !b.IsPopped && Mathf.Abs(b.transform.localPosition.y) < 600
                        && (b.Letter == PopLetterBubblesPage.CurrentLetter.ToString()) == right);
                if (bubble != null)
                {
                    return bubble;
                }
                play.Run("wait 0.5");
            }
            return null;
        }

        // Touches the star bubble where it floats (its name holds a space, so `click` cannot name it).
        private static string PressStar(Play play, PopLetterBubblesPage page)
        {
            // Single requires exactly one star bubble on the layout.
            var star = page.BubbleFactory.BubblesLayout.GetComponentsInChildren<Bubble>().Single(b => b.IsRoundBubble);
            var p = Commands.ScreenPoint(star.gameObject);
            var at = ((int)p.x).ToString(CultureInfo.InvariantCulture) + " " + ((int)p.y).ToString(CultureInfo.InvariantCulture);
            return play.Run("touch down " + at, "touch up " + at, "wait 1");
        }

        [Fact]
        public void IdentifyVowelRoundOfTwelveVowelsEndsWithRewardsAndGoesBack()
        {
            using (var play = new Play(build: "full"))
            {
                string output;
                var page = OpenVowels(play, out output);
                Assert.Contains("sound: Sounds/IdentifyVowel/Ducks_1a", output);
                Assert.Contains("sound: Sounds/IdentifyVowel/Ducks_1b", output);
                Assert.Equal(7, page.DuckSet.Ducks.Count);
                // Twelve vowel shots; when no vowel duck stands, the test waits 5 s for one before
                // aiming.
                for (var i = 0; i < 12; i++)
                {
                    if (Standing(page, true) == null)
                    {
                        output += play.Run("wait 5");
                    }
                    output += Shoot(play, page, Standing(page, true));
                }
                output += play.Run("show GameDisplay", "wait 3");
                Assert.Contains("sound: Sounds/shared/complement_gotMaximum", output);
                // A score of 12 shows as tens sprite 1 and units sprite 2.
                Assert.Contains("Tens: sprite 1", output);
                Assert.Contains("Units: sprite 2", output);
                Assert.True(play.Scene.Application.FireworksManager.RealFireworks.Any(f => f.enableEmission));
                // The run must end on the select-game page, followed by the menu music line at
                // volume 0%.
                Assert.EndsWith("page: SelectGamePage\nsound: Sounds/Sound effects/main_menu_+_all/main_menu_music (volume 0%)", output.Trim());
            }
        }

        [Fact]
        public void OnlyVowelsScoreAndTheTimerEndsTheRoundWithTheScoreSpoken()
        {
            using (var play = new Play(build: "full"))
            {
                string output;
                var page = OpenVowels(play, out output);
                // Eight shots at non-vowel ducks score nothing; across them Ducks_4 is expected
                // once and Ducks_5 twice.
                for (var i = 0; i < 8; i++)
                {
                    output += Shoot(play, page, Standing(page, false));
                }
                Assert.Equal(0, page.GameDisplay.DisplayCount);
                Assert.Equal(1, Regex.Matches(output, "IdentifyVowel/Ducks_4").Count);
                Assert.Equal(2, Regex.Matches(output, "IdentifyVowel/Ducks_5").Count);
                // One vowel shot makes the score 1. Waiting 100 s lets the timer end the round,
                // speak the score and go back.
                output = Shoot(play, page, Standing(page, true)) + play.Run("show Units", "wait 100");
                Assert.Contains("Units: sprite 1", output);
                Assert.Contains("sound: Sounds/IdentifyVowel/Ducks_6", output);
                Assert.Contains("sound: Sounds/numbers/number_1", output);
                Assert.Contains("page: SelectGamePage", output);
            }
        }

        [Fact]
        public void TheGunLetGoBesideADuckMovesUnderTheNearestAndShootsIt()
        {
            using (var play = new Play(build: "full"))
            {
                var page = OpenVowels(play, out _);
                var duck = Standing(page, true);
                Shoot(play, page, duck, 30);
                Assert.True(duck.IsDown);
                // Precision 1 compares the two x positions rounded to one decimal place, so the
                // gun let go 30 px aside must sit under the duck it downed, the only one down.
                Assert.Equal(Commands.ScreenPoint(duck.gameObject).x, Commands.ScreenPoint(page.WaterGun.gameObject).x, 1);
                Assert.Equal(1, page.DuckSet.Ducks.Count(d => d.IsDown));
            }
        }

        [Fact]
        public void PopLetterBubblesRoundsEndWithTheBottleGoOnByTheStarAndTheThirdShowsRewards()
        {
            using (var play = new Play(build: "full"))
            {
                string output;
                var page = OpenBubbles(play, out output);
                Assert.Contains("sound: Sounds/Bubbles/bubbles_intro_1", output);
                for (var round = 1; round <= 3; round++)
                {
                    output += play.Run("wait 2");
                    Assert.Contains("sound: Sounds/Bubbles/" + PopLetterBubblesPage.CurrentLetter + "_6", output);
                    // Rising is called again for the second click, and the first bubble, now
                    // popped, is skipped.
                    output += play.Run("click " + Rising(play, page, true).name) + play.Run("click " + Rising(play, page, true).name);
                    Assert.Equal(2, page.CountCorrectAnswers);
                    // Polls each second until the page turns popping off at the round's end.
                    while (page.EnablePopLetterBubbles)
                    {
                        output += play.Run("wait 1");
                    }
                    output += play.Run("wait 5");
                    Assert.Contains("sound: Sounds/Bubbles/bubbles_great", output);
                    Assert.Contains("sound: Sounds/numbers/number_2", output);
                    Assert.Contains("sound: Sounds/Bubbles/bubbles_bubbles", output);
                    if (round < 3)
                    {
                        // In the first two rounds the star starts the next round: it plays its
                        // sound, turns popping back on and gives the bottle a new colour.
                        var colour = page.Bottle.Color;
                        // Output is replaced here, so the next round's checks see only what
                        // followed the star.
                        output = PressStar(play, page);
                        Assert.Contains("sound: Sounds/Sound effects/identify_sounds/identify_sounds_star_bubble", output);
                        Assert.True(page.EnablePopLetterBubbles);
                        Assert.NotEqual(colour, page.Bottle.Color);
                    }
                }
                Assert.Contains("page: SelectGamePage", output);
                Assert.True(play.Scene.Application.FireworksManager.RealFireworks.Any(f => f.enableEmission));
            }
        }

        [Fact]
        public void AWrongBubbleVibratesAndDoesNotCount()
        {
            using (var play = new Play(build: "full"))
            {
                var page = OpenBubbles(play, out _);
                var wrong = Rising(play, page, false);
                // A wrong bubble prints a 200 vibration, stays unpopped and leaves the count at 0;
                // a right one pops with no vibration and counts 1.
                Assert.Contains("device: Vibrate 200", play.Run("click " + wrong.name));
                Assert.False(wrong.IsPopped);
                Assert.Equal(0, page.CountCorrectAnswers);
                var right = Rising(play, page, true);
                Assert.DoesNotContain("device: Vibrate", play.Run("click " + right.name));
                Assert.True(right.IsPopped);
                Assert.Equal(1, page.CountCorrectAnswers);
            }
        }

        [Fact]
        public void PauseHoldsTheBubblesAndTheBottleUntilPlayEscapeOrLeaving()
        {
            using (var play = new Play(build: "full"))
            {
                var page = OpenBubbles(play, out _);
                // Pausing swaps the button to its play sprite.
                var output = play.Run("click ButtonPause", "show ButtonPause");
                Assert.Contains("ButtonPause: sprite button_play_normal", output);
                var bubbles = page.BubbleFactory.BubblesLayout.GetComponentsInChildren<Bubble>().ToList();
                var at = bubbles.Select(b => b.transform.localPosition).ToList();
                // After 70 s paused, popping is still on and every bubble is where it was.
                play.Run("wait 70");
                Assert.True(page.EnablePopLetterBubbles);
                Assert.Equal(at, bubbles.Select(b => b.transform.localPosition));
                // Escape resumes, bringing back the pause sprite, without leaving the page.
                output = play.Run("key escape", "show ButtonPause");
                Assert.Contains("ButtonPause: sprite button_pause_normal", output);
                Assert.DoesNotContain("page: SelectGamePage", output);
                // After another 70 s pause and then 55 s of play, the round is still on, and
                // within 5 s more got0 is heard. So the paused time did not count toward the
                // round.
                play.Run("click ButtonPause", "wait 70", "click ButtonPause", "wait 55");
                Assert.True(page.EnablePopLetterBubbles);
                Assert.Contains("sound: Sounds/shared/got0", play.Run("wait 5"));
                // Back from the paused state goes to the select-game page, and Time.timeScale is 1
                // afterwards.
                Assert.Contains("page: SelectGamePage", play.Run("click ButtonPause", "click BackButton"));
                Assert.Equal(1f, Time.timeScale);
            }
        }
    }
}
