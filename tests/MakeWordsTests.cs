/*
 * Plays the make words page of the full build with touch commands in screen pixels. Open navigates
 * there from the start menu. Place returns the i-th child of the places layout, which is where
 * piece i belongs. At turns an object's screen point, plus an optional offset, into the "x y" text
 * the touch commands take. The tests solve the first word, check how a dragged piece is clamped
 * and snapped, and check that word navigation wraps and is kept on the data folder.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.MakeWords;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The make words game, reached from the select-game page of the full build: pieces are dragged with the touch
    // finger in screen pixels; the shuffled start places are read from the page's pieces.
    public class MakeWordsTests
    {
        private static MakeWordsPage Open(Play play)
        {
            play.Run("wait 2", "click PlayButton", "click MakeWordsButton", "wait 2");
            return Engine.Objects<MakeWordsPage>().Single();
        }

        /// <summary>
        /// The first test drags Pieces[i] onto this child for each i and expects the word solved,
        /// so children and pieces share their order.
        /// </summary>
        private static GameObject Place(MakeWordsPage page, int i)
        {
            return page.PlacesLayout.transform.GetChild(i).gameObject;
        }

        private static string At(GameObject go, float dx = 0, float dy = 0)
        {
            var p = Commands.ScreenPoint(go);
            // Rounds to whole pixels, with Math.Round's default to-even rule, and formats with the
            // invariant culture so no locale decimal comma appears; a point at (100.6, 200.4) with
            // dx 40 and dy -30 gives "141 170".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", Math.Round(p.x + dx), Math.Round(p.y + dy));
        }

        [Fact]
        public void DraggingEachPieceOnItsPlaceSolvesTheWord()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Open(play);
                // A fresh data folder starts on the word "ant" with the answer curtain closed.
                Assert.Equal("ant", page.CurrentWord);
                Assert.True(page.Curtan.IsClosed());
                var output = "";
                for (var i = 0; i < page.Pieces.Count; i++)
                {
                    var piece = page.Pieces[i].gameObject;
                    // Each drag presses on the piece, moves onto its place, releases there and
                    // waits half a second for the snap.
                    output += play.Run("touch down " + At(piece), "touch move " + At(Place(page, i)), "touch up " + At(Place(page, i)), "wait 0.5");
                }
                output += play.Run("wait 7");

                // A snap plays click1 and then the letter's sound, both at 80% volume.
                Assert.Contains("sound: Sounds/click1 (volume 80%)\nsound: Sounds/a (volume 80%)\n", output);
                Assert.Contains("sound: Sounds/t (volume 80%)\n", output);
                // Once every piece is placed, the victory sound plays, followed by the word.
                Assert.Contains("make_words_victory_CORRECTED (volume 80%)\nsound: Sounds/MakeWords/words/ant_(men) (volume 80%)\n", output);
                Assert.Equal("Images/MakeWords/Answers/ant", page.Answer.mainTexture.name);
                Assert.False(page.Curtan.IsClosed());
                Assert.True(page.NextButton.activeSelf);
                // Clicking the answer picture afterward says the word again and nothing else.
                Assert.Equal("sound: Sounds/MakeWords/words/ant_(men) (volume 80%)\n", play.Run("click Answer"));
            }
        }

        [Fact]
        public void ADraggedPieceStaysOnScreenAndSnapsOnlyNearItsOwnPlace()
        {
            using (var play = new Play(build: "full"))
            {
                var page = Open(play);
                var piece = page.Pieces[0];
                var output = play.Run("touch down " + At(piece.gameObject), "touch move " + At(Place(page, 1)));
                // Held over another piece's place, the piece does not snap, and the home button is
                // hidden during the drag.
                Assert.False(piece.IsSnapped);
                Assert.False(page.HomeButton.activeSelf);

                // The layout's x scale converts piece sizes into screen pixels.
                var scale = page.GameLayout.transform.localScale.x;
                play.Run("touch move -400 -400");
                var p = Commands.ScreenPoint(piece.gameObject);
                // A drag far past the bottom-left edge keeps the piece's center half its scaled
                // size inside the screen; a 100-pixel-wide piece at scale 0.5 stays centered 25
                // pixels from the left edge.
                Assert.Equal(piece.Width * scale / 2, p.x, 0.5f);
                Assert.Equal(piece.Height * scale / 2, p.y, 0.5f);
                play.Run("touch move 5000 5000");
                p = Commands.ScreenPoint(piece.gameObject);
                // Past the top-right edge, the center stops half the scaled size short of the
                // screen width and height.
                Assert.Equal(Screen.width - piece.Width * scale / 2, p.x, 0.5f);
                Assert.Equal(Screen.height - piece.Height * scale / 2, p.y, 0.5f);
                Assert.DoesNotContain("click1", output + play.Output());

                // Releasing 40 pixels right of and 30 below its own place still snaps the piece
                // onto the exact position of that place.
                output = play.Run("touch move " + At(Place(page, 0), 40, -30), "touch up " + At(Place(page, 0), 40, -30), "wait 0.5");
                Assert.True(piece.IsSnapped);
                Assert.Equal(At(Place(page, 0)), At(piece.gameObject));
                // The first piece's sound is the first letter of the current word.
                Assert.Contains("sound: Sounds/click1 (volume 80%)\nsound: Sounds/" + page.CurrentWord[0] + " (volume 80%)\n", output);
            }
        }

        [Fact]
        public void NextWrapsPastTheLastWordAndIsKeptBetweenRuns()
        {
            var words = Tasks.GetWords();
            using (var play = new Play(build: "full"))
            {
                var page = Open(play);
                // Prev from the first word wraps to the last.
                play.Run("click PrevButton");
                Assert.Equal(words[words.Count - 1], page.CurrentWord);
                play.Run("click NextButton");
                Assert.Equal(words[0], page.CurrentWord);
                play.Run("click NextButton");
                Assert.Equal(words[1], page.CurrentWord);
                // A second Play on the same data folder opens on the word last chosen.
                using (var next = new Play(build: "full", data: play.Data))
                {
                    Assert.Equal(words[1], Open(next).CurrentWord);
                }
            }
        }
    }
}
