/*
 * Drives the bowling and ferris wheel pages of the full build through a Play session, checking
 * both the printed output (pages, sounds) and private page state read by reflection. Field reads a
 * non-public instance field by name, and Task and Down build on it to get the card task the page
 * is on and the cabin it treats as down. Each scene test first calls Open, which goes from the
 * start menu to the select-game page and presses one game button. The tests then feed clicks,
 * drags and waits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Bowling;
using Assets.Scripts.Pages.FerrisWheel;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Bowling (rhyming words) and ferris wheel (last letter), reached from the select-game page of the full build.
    public class BowlingFerrisTests
    {
        /// <summary>
        /// Searches only the runtime type's own non-public instance fields, so a private field
        /// declared on a base class is not found; a missing name makes GetValue throw a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Returns everything printed during the navigation, so the intro sounds played within the
        /// final 6-second wait can be asserted on.
        /// </summary>
        private static string Open(Play play, string button)
        {
            return play.Run("wait 2", "click PlayButton", "wait 1", "click " + button, "wait 6");
        }

        /// <summary>
        /// Indexes the private task list by the private current index, so a call made after a
        /// correct answer already returns the following task.
        /// </summary>
        private static BowlingCardTask Task(BowlingPage page)
        {
            return Field<List<BowlingCardTask>>(page, "_cardTasks")[Field<int>(page, "_currentTaskIndex")];
        }

        /// <summary>
        /// The second test checks that this cabin has the lowest local y of all cabins.
        /// </summary>
        private static Cabin Down(FerrisWheelPage page)
        {
            return Field<Cabin>(page, "_downCabin");
        }

        /// <summary>
        /// Six correct answers move the score sprite from "0" to "6", after which the rewards run
        /// and the game returns to the select-game page.
        /// </summary>
        [Fact]
        public void BowlingPlaysSixRhymesToTheRewardsAndBack()
        {
            using (var play = new Play(build: "full"))
            {
                var output = Open(play, "BowlingButton");
                var page = Engine.Objects<BowlingPage>().Single();
                Assert.Contains("page: BowlingPage", output);
                Assert.Contains("sound: Sounds/Bowling/bowling_intro1", output);
                Assert.Contains("sound: Sounds/Bowling/bowling_intro2", output);
                Assert.Equal("0", page.GameDisplay.spriteName);
                // Every answer shutter starts at its opened y position.
                Assert.All(page.Answers, a => Assert.Equal(a.OpenedShutterYPosition, a.Shutter.transform.localPosition.y));
                for (var n = 0; n < 6; n++)
                {
                    var task = Task(page);
                    // Picks the index of the answer that rhymes with the card; the generation test
                    // checks that exactly one does.
                    var right = page.Answers.FindIndex(a => task.Match(a.Value));
                    // Cards are used from Card6 down, so round n=0 shows Card6 and round n=5 shows
                    // Card1.
                    Assert.Equal("Card" + (6 - n), page.CurrentCard.name);
                    // Clicking the card box says the card word, and clicking the answer says that
                    // answer's word.
                    output = play.Run("click CardsBoxCollider", "click Answer" + (right + 1));
                    Assert.Contains("sound: Sounds/words/" + task.WordForCard, output);
                    Assert.Contains("sound: Sounds/words/" + page.Answers[right].Value, output);
                    // Even cards by a swipe from the ball toward the target, odd ones by a tap on the target.
                    output = play.Run(n % 2 == 0 ? "drag Ball " + (right - 1) * 150 + " 200" : "click Target" + (right + 1), "wait 6");
                    Assert.Contains("correct answer", output);
                    Assert.Contains("sound: Sounds/complements/", output);
                    // The score sprite is named after the count of solved cards.
                    Assert.Equal((n + 1).ToString(), page.GameDisplay.spriteName);
                }
                // The last round's 6-second wait already covers the rewards and the return to the
                // select-game page.
                Assert.Contains("page: SelectGamePage", output);
            }
        }

        /// <summary>
        /// Task generation is checked over 20 draws because answers are drawn at random.
        /// </summary>
        [Fact]
        public void BowlingCardTasksHoldExactlyOneRhymingAnswerAmongThree()
        {
            for (var draw = 0; draw < 20; draw++)
            {
                foreach (var task in BowlingCardTask.GenerateTasks(18))
                {
                    Assert.Equal(3, task.WordsForAnswers.Length);
                    Assert.Equal(3, task.WordsForAnswers.Distinct().Count());
                    // The predicate form of Assert.Single requires exactly one answer word for
                    // which Match holds.
                    Assert.Single(task.WordsForAnswers, task.Match);
                    Assert.DoesNotContain(task.WordForCard, task.WordsForAnswers);
                }
            }
        }

        [Fact]
        public void BowlingWrongAnswerBringsTheBallBackAndLeavesTheScore()
        {
            using (var play = new Play(build: "full"))
            {
                Open(play, "BowlingButton");
                var page = Engine.Objects<BowlingPage>().Single();
                var task = Task(page);
                var card = page.CurrentCard;
                // Takes the first answer that does not rhyme with the card.
                var wrong = page.Answers.FindIndex(a => !task.Match(a.Value));
                var output = play.Run("click Target" + (wrong + 1), "wait 4");
                Assert.Contains("incorrect answer", output);
                Assert.Contains("sound: Sounds/incorrect/", output);
                Assert.Equal("0", page.GameDisplay.spriteName);
                // A wrong answer keeps the same task and card objects, leaves the score at "0" and
                // puts the ball back at its start position.
                Assert.Same(task, Task(page));
                Assert.Same(card, page.CurrentCard);
                Assert.Equal((Vector3)page.BallStartPosition, page.CurrentBall.transform.localPosition);
            }
        }

        [Fact]
        public void FerrisWheelFillsSixCabinsToTheRewardsAndTheNextVisitBringsTheNextRound()
        {
            using (var play = new Play(build: "full"))
            {
                var output = Open(play, "FerrisWheelButton");
                var page = Engine.Objects<FerrisWheelPage>().Single();
                var down = Down(page);
                Assert.Contains("page: FerrisWheelPage", output);
                Assert.Contains("sound: Sounds/FerrisWheel/FerrisWheel_Intro", output);
                Assert.Contains("sound: Sounds/words/" + down.Word, output);
                // An unsolved cabin shows "_" in place of its last letter.
                Assert.Equal("_", down.Letter.text);
                // A cabin's word is its prefix text followed by its correct letter.
                Assert.Equal(down.Word, down.Prefix.text + down.CorrectLetter);
                Assert.Contains("sound: Sounds/words/" + down.Word, play.Run("click " + down.name));
                for (var n = 0; n < 6; n++)
                {
                    // The down cabin is read again each round because solving one cabin turns the
                    // next one down.
                    down = Down(page);
                    // A kid who has answered becomes inactive, so only active kids are searched.
                    var kid = page.Kids.First(k => k.IsActive && k.Letter == down.CorrectLetter);
                    output = play.Run("click " + kid.name, "wait 4");
                    Assert.True(down.IsSolved);
                    Assert.False(kid.IsActive);
                    Assert.Equal(down.CorrectLetter, down.Letter.text);
                    Assert.Contains("sound: Sounds/words/" + down.Word, output);
                }
                // The loop's last output is kept and extended, so the switch to the select-game
                // page may appear in either part.
                output += play.Run("wait 12");
                Assert.Contains("page: SelectGamePage", output);
                play.Run("click FerrisWheelButton");
                // Read after the second visit opened, from the same page object as the first
                // visit.
                var tasks = Field<List<Assets.Scripts.Pages.FerrisWheel.Task>>(page, "_tasks");
                for (var i = 0; i < 6; i++)
                {
                    // The second visit's cabins hold tasks 6 to 11, so cabin 0 gets tasks[6],
                    // cabin 5 gets tasks[11].
                    Assert.Equal(tasks[6 + i].Prefix + tasks[6 + i].Letter, page.Cabins[i].Word);
                }
            }
        }

        [Fact]
        public void FerrisWheelKeepsAWrongKidOutAndTurnsTheNextCabinDown()
        {
            using (var play = new Play(build: "full"))
            {
                Open(play, "FerrisWheelButton");
                var page = Engine.Objects<FerrisWheelPage>().Single();
                var down = Down(page);
                // The down cabin starts as the lowest of all cabins.
                Assert.Equal(page.Cabins.Min(c => c.transform.localPosition.y), down.transform.localPosition.y);

                // No right answer: the instruction repeats every 15 s, three times at most, and the hand taps a kid
                // with the missing letter, even when other kids come first.
                var answers = page.Kids.Where(k => k.Letter == down.CorrectLetter).ToList();
                // Moving the right kids to the end of the list checks that the hint looks for a
                // matching letter and does not simply take the first kid.
                page.Kids.RemoveAll(answers.Contains);
                page.Kids.AddRange(answers);
                var output = play.Run("wait 60");
                // Splitting on the sound name and subtracting one counts its occurrences, which
                // must be 3 even in 60 seconds.
                Assert.Equal(3, output.Split("FerrisWheel_Repeat_Instruction").Length - 1);
                Assert.Contains(answers, k => Vector2.Distance(k.Label.transform.position, page.HintHand.transform.position) < 0.001f);

                var wrong = page.Kids.First(k => k.Letter != down.CorrectLetter);
                output = play.Run("click " + wrong.name, "wait 1");
                // A first wrong tap plays only the balloon sound; the second tap on the same kid
                // plays the ferris wheel incorrect sound.
                Assert.Contains("last_letter_sounds_wrong_baloon2", output);
                Assert.DoesNotContain("FerrisWheel_Incorrect", output);
                Assert.True(wrong.IsActive);
                Assert.False(down.IsSolved);
                Assert.Equal("_", down.Letter.text);
                Assert.Contains("sound: Sounds/FerrisWheel/FerrisWheel_Incorrect", play.Run("click " + wrong.name, "wait 1"));

                var kid = page.Kids.First(k => k.Letter == down.CorrectLetter);
                play.Run("click " + kid.name, "wait 4");
                var next = Down(page);
                Assert.NotSame(down, next);
                Assert.False(next.IsSolved);
                Assert.Equal(page.Cabins.Min(c => c.transform.localPosition.y), next.transform.localPosition.y);
                // Once solved, the old down cabin sits above the new one, which is now lowest.
                Assert.True(down.transform.localPosition.y > next.transform.localPosition.y);
            }
        }
    }
}
