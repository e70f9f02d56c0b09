/*
 * Checks the animation library's storyboards, easings and dispatcher timers, and the media
 * player's sound lines, by stepping a Play's clock with Commands.Wait. Each test builds its
 * objects under a bare Play and attaches Tick or Completed handlers that gather values or counts.
 * Between waits it asserts on what was gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Xunit;
using App = Assets.Scripts.Application;

namespace Tests
{
    // The library's clocks under the game's scene: storyboards, timers and the media player's sound lines.
    public class TimingTests
    {
        [Fact]
        public void StoryboardWaitsItsDelayRunsThereAndBackAndCompletesOnce()
        {
            using (var play = new Play())
            {
                var storyboard = new GameObject("Animated").AddComponent<Storyboard>();
                var values = new List<float>();
                var completed = 0;
                // The checks below expect this negative BeginTime to hold the start by 0.5 s.
                // There is no tick by 0.4 s and a peak near 3 by 1.5 s. AutoReverse then brings
                // the value back to 1, and Completed fires once by 3 s.
                var animation = new DoubleAnimation { From = 1, To = 3, Duration = TimeSpan.FromSeconds(1), BeginTime = TimeSpan.FromSeconds(-0.5), AutoReverse = true };
                animation.Tick += value => values.Add((float)value);
                storyboard.Children.Add(animation);
                storyboard.Completed += (sender, args) => completed++;

                storyboard.Begin();
                Assert.Empty(values);
                play.Commands.Wait(0.4f);
                Assert.Empty(values);
                play.Commands.Wait(1.1f);
                // A range rather than exactly 3, since ticks come at frame times and may fall just
                // short of the peak.
                Assert.InRange(values.Max(), 2.9f, 3f);
                Assert.Equal(0, completed);
                play.Commands.Wait(1.5f);
                Assert.Equal(1, completed);
                Assert.Equal(1f, values.Last());
                // One more second must not raise Completed a second time.
                play.Commands.Wait(1);
                Assert.Equal(1, completed);
            }
        }

        [Fact]
        public void AnimationsEndOnTheirTargetWhateverTheEasing()
        {
            using (var play = new Play())
            {
                var storyboard = new GameObject("Animated").AddComponent<Storyboard>();
                // Each Tick overwrites its entry, so the map keeps the last value every animation
                // reported.
                var ends = new Dictionary<string, object>();
                Action<string, AnimationBase> add = (name, animation) =>
                {
                    animation.Duration = TimeSpan.FromSeconds(0.5);
                    animation.Tick += value => ends[name] = value;
                    storyboard.Children.Add(animation);
                };
                // No To is set here; the check expects this animation to end at 0.
                add("to zero", new DoubleAnimation { From = 5 });
                add("bounce", new DoubleAnimation { From = 0, To = 2, EasingFunction = new BounceEase { EasingMode = EasingMode.EaseOut } });
                add("back", new Vector3Animation { From = Vector3.zero, To = Vector3.one, EasingFunction = new BackEase() });
                add("quadratic", new Vector2Animation { From = Vector2.zero, To = new Vector2(4, 2), EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } });
                storyboard.Begin();
                // A 1 s wait is twice the 0.5 s duration, so all four have ended. Easings such as
                // back may leave the From–To range midway, but only the final value is checked.
                play.Commands.Wait(1);

                Assert.Equal(0f, ends["to zero"]);
                Assert.Equal(2f, ends["bounce"]);
                Assert.Equal(Vector3.one, (Vector3)ends["back"]);
                Assert.Equal(new Vector2(4, 2), (Vector2)ends["quadratic"]);
            }
        }

        [Fact]
        public void TimersFireOnceOrInALoopUntilStoppedAndHoldWhileTimeStands()
        {
            using (var play = new Play())
            {
                var go = new GameObject("Timers");
                var once = go.AddComponent<DispatcherTimer>();
                var loop = go.AddComponent<DispatcherTimer>();
                int onceTicks = 0, loopTicks = 0;
                // Both fire every 0.5 s. In 2.1 s the looped timer ticks at 0.5, 1, 1.5 and 2 s,
                // while the other ticks once and turns itself off.
                once.Interval = loop.Interval = TimeSpan.FromSeconds(0.5);
                loop.IsLooped = true;
                once.Tick += (sender, args) => onceTicks++;
                loop.Tick += (sender, args) => loopTicks++;
                once.Begin();
                loop.Begin();

                play.Commands.Wait(2.1f);
                Assert.Equal(1, onceTicks);
                Assert.False(once.IsEnabled);
                Assert.Equal(4, loopTicks);

                // With timeScale at 0, two seconds pass without a tick; it is set back to 1 before
                // the next check so the rest of the test runs at normal speed.
                Time.timeScale = 0;
                play.Commands.Wait(2);
                Time.timeScale = 1;
                Assert.Equal(4, loopTicks);

                // After Stop, two more seconds bring no tick.
                loop.Stop();
                play.Commands.Wait(2);
                Assert.Equal(4, loopTicks);
            }
        }

        [Fact]
        public void SoundLinePlaysItsSoundsInOrderAfterTheDelayWithTheOffsetBetween()
        {
            using (var play = new Play())
            {
                // Output is read before the line starts and after each 0.1 s step. The exact list
                // at the end relies on each call returning only the lines since the previous one.
                play.Output();
                // Sounds that are not shipped are 1 s placeholders: a, then b at 0.5 + 1 + 0.2, c at 2.9.
                App.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.2), "test/a", "test/b", "test/c");
                var heard = new List<string>();
                for (var t = 0; t < 40; t++)
                {
                    play.Commands.Wait(0.1f);
                    // Substring(19, 1) takes the character after the 19-character prefix "sound:
                    // Sounds/test/". t is the step index, so "4:a" means a was heard in the fifth
                    // step, at 0.5 s.
                    heard.AddRange(play.Output().Split('\n').Where(line => line.StartsWith("sound: Sounds/test/")).Select(line => t + ":" + line.Substring(19, 1)));
                }
                Assert.Equal(new[] { "4:a", "16:b", "28:c" }, heard);

                // Stopped at once, with no delay or offset given, the line must not reach b within
                // 3 s.
                var line = App.AppMediaPlayer.PlaySoundsLine("test/a", "test/b");
                App.AppMediaPlayer.StopSoundsLine(line);
                play.Commands.Wait(3);
                Assert.DoesNotContain("test/b", play.Output());
            }
        }
    }
}
