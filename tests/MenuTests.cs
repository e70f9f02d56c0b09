/*
 * Runs the start menu, settings, store links and navigation in both lite and full builds through
 * Play sessions, checking printed output together with live objects such as the menu music source,
 * the application's escape flag and its fireworks. Music finds the audio source by the name of its
 * clip. Settings are checked across two sessions on one data folder to show they are saved. The
 * first group covers what each screen does, and the second covers the rules those screens rely on:
 * the hold threshold, locked games and escape during fireworks.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Player;
using UnityEngine;
using Xunit;
using App = Assets.Scripts.Application;

namespace Tests
{
    public class MenuTests
    {
        private static AudioSource Music()
        {
            // Sources without a clip are skipped; First throws if no source plays the menu music
            // clip.
            return Engine.Objects<AudioSource>().First(s => s.clip != null && s.clip.name.EndsWith("main_menu_music"));
        }

        // ---- the jobs ----

        [Fact]
        public void AppStartPlaysMusicAndTellsWhetherTheFullBuildCameFromLite()
        {
            // Runs once with the lite package reported as installed and once with no installed
            // apps.
            foreach (var lite in new[] { true, false })
            {
                using (var play = new Play(build: "full", installedApps: lite ? new List<string> { "com.example.letters.lite" } : null))
                {
                    // Output() first collects what the scene printed while starting, before any
                    // command ran.
                    var output = play.Output() + play.Run("wait 1");
                    Assert.Contains("page: StartMenuPage", output);
                    Assert.Contains(lite ? "flurry: paid_version_from_lite" : "flurry: paid_version_not_from_lite", output);
                    Assert.True(Music().isPlaying);
                }
            }
        }

        [Fact]
        public void MusicButtonTurnsMusicOffAndTheChoiceIsKept()
        {
            using (var play = new Play(build: "lite"))
            {
                // One click switches the button to its sound-off sprite and stops the music.
                Assert.Contains("sprite sound_off_normal", play.Run("wait 1", "click MusicButton", "show MusicButton"));
                Assert.False(Music().isPlaying);
                // A new session on the same data folder starts with music off, and a click turns
                // it back on.
                using (var next = new Play(build: "lite", data: play.Data))
                {
                    Assert.Contains("sprite sound_off_normal", next.Run("wait 1", "show MusicButton"));
                    Assert.False(Music().isPlaying);
                    Assert.Contains("sprite sound_on_normal", next.Run("click MusicButton", "show MusicButton"));
                    Assert.True(Music().isPlaying);
                }
            }
        }

        [Fact]
        public void SlidersSetTheirLabelsAndTheVolumes()
        {
            using (var play = new Play(build: "lite"))
            {
                var output = play.Run("wait 1", "slide AmbienceSlider 0.3", "slide VoiceOverSlider 0.5", "slide SoundEffectsSlider 0.25", "show StartMenuLayout", "click PlayButton", "click BowlingButton", "wait 3");
                // Labels show slider values as percentages: 0.5 gives "50" and 0.25 gives "25".
                Assert.Contains("VoiceOverLabel: text \"50\"", output);
                Assert.Contains("SoundEffectsLabel: text \"25\"", output);
                // The volumes heard differ from the slider values: ambience 0.3 plays at 2%,
                // voice-over 0.5 at 40% and sound effects 0.25 at 15%.
                Assert.Contains("park_ambience (volume 2%)", output);
                Assert.Contains("sound: Sounds/Bowling/bowling_intro1 (volume 40%)", output);
                Assert.Contains("score_window_opening_CORRECTED4 (volume 15%)", output);
            }
        }

        [Fact]
        public void SelectGamePagePlaysTheMusicAgainAfterAGame()
        {
            using (var play = new Play(build: "lite"))
            {
                play.Run("wait 1", "click PlayButton", "click BowlingButton", "wait 3");
                // Starting a game stops the menu music.
                Assert.False(Music().isPlaying);
                Assert.Contains("main_menu_music", play.Run("key escape", "wait 2"));
                // Going back to the select-game page plays the music again at volume 0.35.
                Assert.Equal(0.35f, Music().volume, 0.01f);
            }
        }

        [Fact]
        public void StoreButtonsOpenTheirStorePages()
        {
            using (var play = new Play(build: "lite"))
            {
                // YesButton is held 2.5 seconds, longer than the hold threshold that a later test
                // places between 1.9 and 2.1 seconds.
                var output = play.Run("wait 1", "click FullVersionButton", "wait 1", "hold YesButton 2.5", "resume", "wait 1", "show StartMenuPage");
                Assert.Contains("flurry: paid_promo_shown", output);
                Assert.Contains("device: ShowOtherApp com.example.letters", output);
                // Only the listing printed after "StartMenuPage: active" is searched, so the popup
                // must be gone from the page afterward.
                Assert.DoesNotContain("FullVersionImagePopUp(Clone)", output.Substring(output.IndexOf("StartMenuPage: active")));
                Assert.Contains("flurry: paid_promo_cancel_clicked", play.Run("click FullVersionButton", "wait 1", "click CancelButton", "wait 1"));
                Assert.Contains("device: RateThisApp", play.Run("hold RateUsButton 2.5"));
                // The next-step button opens an image popup whose Yes opens the reading lite store
                // page, and the popup is closed afterward.
                output = play.Run("click NextStepButton", "wait 1", "hold YesButton 2.5", "wait 1", "show StartMenuPage");
                Assert.Contains("device: ShowOtherApp com.example.reading.lite", output);
                Assert.DoesNotContain("ImagePopUp(Clone)", output);
            }
        }

        [Fact]
        public void ExternalLinksOffOrAFullBuildHideTheirButtons()
        {
            using (var play = new Play(build: "full"))
            {
                // In the full build the full-version button is hidden.
                Assert.Contains("FullVersionButton: sprite button_full_version (hidden)", play.Run("wait 1", "show StartMenuLayout"));
                // A second lite scene is built directly on the same data folder, and external
                // links are turned off before its first wait.
                var scene = Scene.Build(new Settings { Build = "lite", DataPath = play.Data });
                scene.Application.ShowExternalLinks = false;
                var commands = new Commands(scene);
                commands.Wait(1);
                foreach (var name in new[] { "FullVersionButton", "RateUsButton", "NextStepButton", "MoreGamesButton" })
                {
                    // Each of the four link buttons must be inactive; the button name is the
                    // failure message.
                    Assert.False(commands.Find(name, true).activeSelf, name);
                }
            }
        }

        [Fact]
        public void SelectGameGoesToAGamePage()
        {
            using (var play = new Play(build: "full"))
            {
                var output = play.Run("wait 1", "click PlayButton", "wait 1", "show StripGamesButtons", "click BuildLetterBlocksButton", "wait 1");
                // The strip holds seven game buttons in this order.
                Assert.Contains("children: LearnSoundsButton, BuildLetterBlocksButton, MakeWordsButton, BowlingButton, FerrisWheelButton, IdentifyVowelButton, PopLetterBubblesButton", output);
                Assert.Contains("page: BuildLetterBlocksPage", output);
            }
        }

        [Fact]
        public void MoreGamesListsTheOtherAppsAndOpensTheirStorePages()
        {
            using (var play = new Play(build: "lite"))
            {
                // The more-games list holds three apps, and clicking numbers opens its store page.
                var output = play.Run("wait 1", "click MoreGamesButton", "wait 1", "show ItemsList", "click numbers");
                Assert.Contains("page: MoreGamesPage", output);
                Assert.Contains("children: reading, numbers, allInOne", output);
                Assert.Contains("device: ShowOtherApp com.example.numbers", output);
            }
        }

        [Fact]
        public void BackEscapeHomeAndTaskButtonsNavigate()
        {
            using (var play = new Play(build: "full"))
            {
                play.Run("wait 1", "click PlayButton", "wait 1");
                Assert.Contains("page: StartMenuPage", play.Run("click BackButton", "wait 1"));
                play.Run("click PlayButton", "wait 1");
                Assert.Contains("page: StartMenuPage", play.Run("key escape", "wait 1"));
                Assert.Contains("page: MakeWordsPage", play.Run("click PlayButton", "wait 1", "click MakeWordsButton", "wait 2"));
                play.Run("click NextButton", "wait 1");
                // Next and Prev on the make words page update the saved MakeWordsLast at once, 0
                // to 1 and back to 0.
                Assert.Equal(1, App.AppOptions.MakeWordsLast);
                play.Run("click PrevButton", "wait 1");
                Assert.Equal(0, App.AppOptions.MakeWordsLast);
                Assert.Contains("page: StartMenuPage", play.Run("click HomeButton", "wait 1"));
            }
        }

        [Fact]
        public void ChildLockedButtonCountsDownAndActsOnceAfterAHold()
        {
            using (var play = new Play(build: "full"))
            {
                play.Run("wait 1");
                // A plain click on a child-locked button reaches no device call.
                Assert.DoesNotContain("device:", play.Run("click RateUsButton"));
                var p = Commands.ScreenPoint(play.Commands.Find("RateUsButton"));
                // Touch coordinates are the button's screen point truncated to whole pixels.
                var down = string.Format("touch down {0} {1}", (int)p.x, (int)p.y);
                var output = play.Run(down, "wait 0.1", "show Seconds", "wait 0.8", "show Seconds");
                // The countdown sprite reads 3 just after the press and 2 about 0.9 seconds later.
                Assert.Contains("Seconds: sprite 3", output);
                Assert.Contains("Seconds: sprite 2", output);
                var up = string.Format("touch up {0} {1}", (int)p.x, (int)p.y);
                output = play.Run("wait 3.5", "show ChildLockBanner", up, "wait 1");
                // Holding 3.5 seconds more, well past the threshold, still calls RateThisApp only
                // once, and the countdown banner is already gone.
                Assert.Equal(1, output.Split("device: RateThisApp").Length - 1);
                Assert.Contains("error: no object ChildLockBanner", output);

                // Pressed again while it still shrinks back: once the hold acts, the button has its own size again.
                output = play.Run(down, "wait 0.2", up, down, "wait 2.5", up, "wait 4");
                Assert.Contains("device: RateThisApp", output);
                Assert.Equal(1f, play.Commands.Find("RateUsButton").transform.localScale.x);
            }
        }

        [Fact]
        public void RewardsPlayWithTouchesAndEscapeOffThenLeaveAndRestore()
        {
            using (var play = new Play(build: "full"))
            {
                play.Run("wait 1", "click PlayButton", "wait 1", "click LearnSoundsButton", "wait 1");
                var app = (App)ApplicationBase.Current;
                // With true, the rewards leave the game page within a second.
                app.ShowRewards(true);
                Assert.Contains("page: SelectGamePage", play.Run("wait 1"));
                // While fireworks play, escape navigation and the listed reporters are off and at
                // least one real firework emits.
                Assert.False(app.BackNavigationByEscape);
                Assert.All(app.FireworksManager.ReportersToDisable, r => Assert.False(r.enabled));
                Assert.Contains(app.FireworksManager.RealFireworks, f => f.enableEmission);
                play.Run("wait 8");
                // After 8 seconds all of this is restored and no firework emits.
                Assert.True(app.BackNavigationByEscape);
                Assert.DoesNotContain(app.FireworksManager.RealFireworks, f => f.enableEmission);
                Assert.All(app.FireworksManager.ReportersToDisable, r => Assert.True(r.enabled));
            }
        }

        // ---- the rules they rest on ----

        [Fact]
        public void HoldShorterThanTheThresholdDoesNothing()
        {
            using (var play = new Play(build: "full"))
            {
                play.Run("wait 1");
                // 1.9 seconds is below the threshold and 2.1 seconds above it.
                Assert.DoesNotContain("device:", play.Run("hold RateUsButton 1.9", "wait 1"));
                Assert.Contains("device: RateThisApp", play.Run("hold RateUsButton 2.1"));
            }
        }

        [Fact]
        public void LockedGameInLiteOffersTheFullVersionWhosePopUpBackClosesBeforeThePage()
        {
            using (var play = new Play(build: "lite"))
            {
                var output = play.Run("wait 1", "click PlayButton", "wait 1", "show StripGamesButtons", "click BuildLetterBlocksButton", "wait 1");
                // In lite, this game's button shows its locked texture.
                Assert.Contains("BuildLetterBlocksButton: texture Images/SelectGame/BuildLetterBlocks_locked", output);
                // Carriage returns are removed so the "\n" in the expected text matches, which
                // checks that Bowling's texture name has no locked suffix.
                Assert.Contains("BowlingButton: texture Images/SelectGame/Bowling\n", output.Replace("\r", ""));
                Assert.Contains("popup: FullVersionImagePopUp", output);
                Assert.DoesNotContain("page: BuildLetterBlocksPage", output);
                // The first escape closes only the full-version popup and leaves the page
                // unchanged; the second escape goes back to the start menu.
                output = play.Run("key escape", "wait 1", "show SelectGamePage");
                Assert.DoesNotContain("page:", output);
                Assert.DoesNotContain("FullVersionImagePopUp", output);
                Assert.Contains("page: StartMenuPage", play.Run("key escape", "wait 1"));
            }
        }

        [Fact]
        public void EscapeDuringTheFireworksStopsThemWithoutGoingBack()
        {
            using (var play = new Play(build: "full"))
            {
                play.Run("wait 1", "click PlayButton", "wait 1", "click LearnSoundsButton", "wait 1");
                var app = (App)ApplicationBase.Current;
                // With false, the rewards stay on the current page until escape.
                app.ShowRewards(false);
                var output = play.Run("wait 1", "key escape", "wait 1");
                // Escape during the fireworks stops them, restores escape navigation and the
                // reporters and changes no page; only the next escape goes back.
                Assert.DoesNotContain("page:", output);
                Assert.True(app.BackNavigationByEscape);
                Assert.All(app.FireworksManager.ReportersToDisable, r => Assert.True(r.enabled));
                Assert.Contains("page: SelectGamePage", play.Run("key escape", "wait 1"));
            }
        }
    }
}
