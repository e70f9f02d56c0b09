/*
 * Drives the full build through learn sounds and build letter blocks with scripted touches, clicks
 * and waits. It then checks the sound lines in the output and the page's cube, balloons, lamps and
 * saved options. Open starts a game from the start page, TurnLeft and DropPicture turn the cube or
 * carry a picture onto it, and Count and Ordered read the output text. Two tests reopen the game
 * in a second Play built on the first one's data, to check that an unlock is kept.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Pages;
using Player;
using UnityEngine;
using Xunit;
using App = Assets.Scripts.Application;

namespace Tests
{
    // Learn sounds and build letter blocks: the letter cube turned by horizontal touch drags (a drag of 212 px on a
    // 1024 px screen is about 112 degrees in learn sounds and 90 plus in build blocks).
    public class SoundsBlocksTests
    {
        /// <summary>
        /// Presses at x 512, drags 212 px left to x 300 on the same row, lets go and waits 2 s. In
        /// the first test, three of these bring a_2, a_3 and a_4 round in turn.
        /// </summary>
        private static readonly string[] TurnLeft = { "touch down 512 384", "touch move 300 384", "touch up 300 384", "wait 2" };

        /// <summary>
        /// Finds the one live component of type T; Single throws when there are none or several, so
        /// a missing or doubled page fails the test at once.
        /// </summary>
        private static T Page<T>(Play play) where T : Component
        {
            return Engine.Objects<T>().Single();
        }

        private static string Open(Play play, string game)
        {
            // Puts the output gathered before this call ahead of the run's own output, so sounds
            // played on start-up are part of what the caller checks.
            return play.Output() + play.Run("wait 2", "click PlayButton", "wait 1", "click " + game + "Button", "wait 6");
        }

        private static int Count(string output, string line)
        {
            // Counts lines that begin with the exact text followed by " (volume". Escape keeps
            // slashes and dots literal, and Multiline lets ^ match at each line start. For "sound:
            // Sounds/a_4", the line "sound: Sounds/a_4 (volume 0%)" counts but "sound:
            // Sounds/a_4_US (volume 0%)" does not.
            return Regex.Matches(output, "^" + Regex.Escape(line) + " \\(volume", RegexOptions.Multiline).Count;
        }

        private static void Ordered(string output, params string[] parts)
        {
            // Each search starts where the previous part was found, so the parts must occur in the
            // given order. For output "b a" and parts a, b: a is found at index 2, b is then
            // searched from 2 and the assert fails.
            var at = 0;
            foreach (var part in parts)
            {
                at = output.IndexOf(part, at);
                Assert.True(at >= 0, part + " missing or out of order in\n" + output);
            }
        }

        // Drags the picture of `letter` (or of another letter) from the current set to (x, y).
        private static string DropPicture(Play play, BuildLetterBlocksPage page, bool right, float x, float y)
        {
            // With right true this takes the first answer for the current letter, with false the
            // first answer for any other letter; First throws if there is none.
            var answer = page.CurrentAnswers.Answers.First(a => (a.Letter == page.CurrentLetter) == right);
            var p = Commands.ScreenPoint(answer.gameObject);
            // The press point is cut to whole pixels, and there is a 0.3 s hold before the move.
            // The final 3 s wait falls inside the returned output, so sounds of the drop's outcome
            // can be checked.
            return play.Run("touch down " + (int)p.x + " " + (int)p.y, "wait 0.3", "touch move " + x + " " + y, "touch up " + x + " " + y, "wait 3");
        }

        [Fact]
        public void LearnSoundsUnlocksALetterWhenAllFourFacesAreSeen()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Page<LearnSoundsPage>(play);
                Assert.Contains("sound: Sounds/LearnSounds/turnabcblock", Open(play, "LearnSounds"));
                // Three left turns of 2 s each, then 2 s more. Ordered needs a_2, a_3, a_4 and the
                // balloon sound in that order, so a turn that skips a face fails.
                var output = play.Run(TurnLeft.Concat(TurnLeft).Concat(TurnLeft).Concat(new[] { "wait 2" }).ToArray());
                Ordered(output, "sound: Sounds/a_2", "sound: Sounds/a_3", "sound: Sounds/a_4", "baloon_appear2");
                // Seeing all four faces of a raises the saved unlock to 1, lights only the first
                // balloon and shows Next; the hint hand is checked after 8 idle seconds.
                Assert.Equal(1, App.AppOptions.LearnSounds_LastUnlockedLetter);
                Assert.True(page.Baloons[0].activeSelf);
                Assert.False(page.Baloons[1].activeSelf);
                Assert.True(page.NextButton.activeSelf);
                play.Run("wait 8");
                Assert.True(page.HintHand.gameObject.activeSelf);
                Assert.Contains("sound: Sounds/b_1", play.Run("click NextButton"));
                // The second Play starts on the first one's data, so the cube opening on b with
                // the first balloon lit comes from the saved unlock.
                using (var next = new Play(build: "full", data: play.Data))
                {
                    page = Page<LearnSoundsPage>(next);
                    Open(next, "LearnSounds");
                    Assert.Equal("b", page.Cube3D.NearFace.Letter);
                    Assert.True(page.Baloons[0].activeSelf);
                }
            }
        }

        [Fact]
        public void LearnSoundsSnapsToTheNearestFaceAndATapPlaysItOnce()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Page<LearnSoundsPage>(play);
                Open(play, "LearnSounds");
                // 80 px right is 42 degrees: back to the near face; 88 px is 46 degrees: on to the left face.
                Assert.Contains("sound: Sounds/a_1", play.Run("touch down 512 384", "touch move 592 384", "touch up 592 384", "wait 1"));
                Assert.Same(page.Cube3D.NearFace, page.Cube3D.GetVisibleFace());
                Assert.Contains("sound: Sounds/a_4", play.Run("touch down 512 384", "touch move 600 384", "touch up 600 384", "wait 1"));
                Assert.Same(page.Cube3D.LeftFace, page.Cube3D.GetVisibleFace());
                // A tap with no move voices the shown face; Count fails if a_4 plays twice for one
                // tap.
                Assert.Equal(1, Count(play.Run("touch down 512 384", "touch up 512 384", "wait 1"), "sound: Sounds/a_4"));

                // z_1 and z_4 have a US voice on an en-US device, played once too.
                App.AppOptions.LearnSounds_LastUnlockedLetter = 25;
                // The option is set before leaving and reopening the game, and the reopened cube
                // voices z, the letter at index 25.
                play.Run("click BackButton", "wait 2", "click LearnSoundsButton", "wait 6");
                Assert.Equal(1, Count(play.Run("touch down 512 384", "touch up 512 384", "wait 1"), "sound: Sounds/z_1_US"));
            }
        }

        [Fact]
        public void BuildLetterBlocksLightsTheLampWhenTheCubeIsFull()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Page<BuildLetterBlocksPage>(play);
                Ordered(Open(play, "BuildLetterBlocks"), "beginning_sound_intro", "sound: Sounds/BuildLetterBlocks/a_7");
                Assert.Equal("a_1", page.Cube3D.NearFace.Name);
                var output = "";
                // Each of three rounds checks that the shown face is empty, drops the right
                // picture at (512, 476) and turns the cube 212 px left on that row.
                for (var i = 0; i < 3; i++)
                {
                    Assert.True(page.Cube3D.GetVisibleFace().IsEmpty);
                    output += DropPicture(play, page, true, 512, 476);
                    output += play.Run("touch down 512 476", "touch move 300 476", "touch up 300 476", "wait 2");
                }
                Assert.Contains("first_letter_sound_lightbulb3", output);
                Assert.Contains("sound: Sounds/a_1", output);
                // The faces are read near, right, far, left and must carry a_1 to a_4 in that
                // order.
                Assert.True(page.Cube3D.IsUnlocked());
                Assert.Equal(new[] { "a_1", "a_2", "a_3", "a_4" }, new[] { page.Cube3D.NearFace, page.Cube3D.RightFace, page.Cube3D.FarFace, page.Cube3D.LeftFace }.Select(f => f.Name));
                // The first lamp turns on and the saved unlock becomes 1; Next then moves the page
                // to b and voices b_1.
                Assert.Equal("lamp_on", page.LampsManager.Lamps[0].spriteName);
                Assert.Equal(1, App.AppOptions.BuildBlocks_LastUnlockedLetter);
                Assert.True(page.NextButton.activeSelf);
                Assert.Contains("sound: Sounds/b_1", play.Run("click NextButton", "wait 2"));
                Assert.Equal("b", page.CurrentLetter);
                // Reloaded from the saved data, the first lamp stays on and the second is still
                // off.
                using (var next = new Play(build: "full", data: play.Data))
                {
                    page = Page<BuildLetterBlocksPage>(next);
                    Open(next, "BuildLetterBlocks");
                    Assert.Equal("lamp_on", page.LampsManager.Lamps[0].spriteName);
                    Assert.Equal("lamp_off", page.LampsManager.Lamps[1].spriteName);
                }
            }
        }

        [Fact]
        public void BuildLetterBlocksRefusesAnotherLetterAFilledFaceAMissAndAPlacedPicture()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Page<BuildLetterBlocksPage>(play);
                Open(play, "BuildLetterBlocks");
                // A picture of another letter dropped on the cube falls back, and so does the
                // right picture dropped higher, at y 250.
                Assert.Contains("item_fall", DropPicture(play, page, false, 512, 476));
                Assert.Contains("item_fall", DropPicture(play, page, true, 512, 250));
                // Neither drop placed anything: the shown face is still the right face, and still
                // empty.
                Assert.Same(page.Cube3D.RightFace, page.Cube3D.GetVisibleFace());
                Assert.True(page.Cube3D.RightFace.IsEmpty);

                // After a 188 px turn to the right, dropping the right picture plays the
                // empty-side hint instead of placing it. The near face stays a_1, the question
                // index is 2 and every answer is back at its start position.
                play.Run("touch down 512 476", "touch move 700 476", "touch up 700 476", "wait 1");
                Assert.Contains("sound: Sounds/empty_side_hint", DropPicture(play, page, true, 512, 476));
                Assert.Equal("a_1", page.Cube3D.NearFace.Name);
                Assert.Equal(2, page.QuestionIndex);
                Assert.All(page.CurrentAnswers.Answers, a => Assert.Equal(a.StartPosition, (Vector2)a.transform.localPosition));
                Assert.Contains("sound: Sounds/BuildLetterBlocks/reminder", play.Run("wait 16"));

                // A placed picture is hidden: a touch at its place grabs nothing.
                var p = Commands.ScreenPoint(page.CurrentAnswers.Answers.First(a => a.Letter == "a").gameObject);
                // The touch command is built from the picture's position before the turn, so both
                // later presses hit that same spot.
                var grab = "touch down " + (int)p.x + " " + (int)p.y;
                play.Run(TurnLeft);
                // Turning left and dragging from that spot to (512, 476) fills the right face; a
                // second press at the spot then prints no grab.
                play.Run(grab, "wait 0.3", "touch move 512 476", "touch up 512 476");
                Assert.False(page.Cube3D.RightFace.IsEmpty);
                Assert.DoesNotContain("item_grab", play.Run(grab, "touch up " + (int)p.x + " " + (int)p.y));

                // The reminder comes on a revisit too; z_1 on an en-US device is voiced once per tap (the first touch
                // only settles the cube, the drag turns it to the near face).
                App.AppOptions.BuildBlocks_LastUnlockedLetter = 25;
                play.Run("click BackButton", "wait 2", "click BuildLetterBlocksButton", "wait 6", "touch down 512 476", "touch up 512 476", "wait 1");
                play.Run("touch down 512 476", "touch move 700 476", "touch up 700 476", "wait 1");
                Assert.Equal(1, Count(play.Run("touch down 512 476", "touch up 512 476", "wait 1"), "sound: Sounds/z_1_US"));
                // On this second visit the reminder is checked after 30 idle seconds rather than
                // 16.
                Assert.Contains("sound: Sounds/BuildLetterBlocks/reminder", play.Run("wait 30"));
            }
        }
    }
}
