/*
 * Runs the pop-letter bubble game, in which the player taps bubbles showing a target letter while
 * a bottle empties as the round timer. OnNavigatedTo resets the scene and arms a 7-second timer
 * that starts the first round. StartRound draws CurrentLetter, which is static and read by
 * BubbleFactory, and starts the factory and the bottle timer. A round ends at 12 correct taps or
 * when the bottle reports its time finished. RoundFinished announces the score, and FinishRound
 * then shows rewards every third round or moves to the next colour, whose intro bubble must be
 * tapped to begin the next round.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Strip;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.PopLetterBubbles;

using UnityEngine;

using Rnd = System.Random;

namespace Assets.Scripts.Pages
{
    public class PopLetterBubblesPage : PageBase
    {
        private const char MinChar = 'a';
        private const string BottleDrainSoundFile = "identify_sounds/identify_sounds_bottle_drain";
        public BubbleFactory BubbleFactory;

        public int CountCorrectAnswers;
        public Bottle Bottle;

        public int ColorIndex;
        private List<int> _colorNumbers = new List<int>();

        public UIButtonSimple ButtonPause;

        public bool IsGamePaused;

        public bool EnablePopLetterBubbles;
        public int RoundNumber;

        public static char CurrentLetter;

        /// <summary>
        /// Bubbles currently alive, kept in step with the factory through the create and destroy
        /// callbacks wired in Start.
        /// </summary>
        private readonly List<Bubble> Bubbles = new List<Bubble>();

        private readonly List<char> _allLetters = new List<char>();
        /// <summary>
        /// Start letters used for the very first round only; later rounds draw from the whole
        /// alphabet.
        /// </summary>
        private readonly List<char> _lettersToBeginWith = new List<char> { 'a', 'd', 'e', 'g' };

        private readonly Rnd _random = new Rnd();
        /// <summary>
        /// Correct taps that end a round early and earn the maximum-score sound.
        /// </summary>
        private const int MaximumTotalResult = 12;

        private bool _isFirstTask = true;

        private char _maxChar;
        private DispatcherTimer _gameRunerTimer;

        private INativePlugin _nativePlugin;

        protected override void Start()
        {
            base.Start();
            _nativePlugin = new NativePluginFactory().GetNativePlugin();
            RoundNumber = 0;

            BubbleFactory.OnCreatedBubble = bubble => Bubbles.Add(bubble);
            // A destroyed bubble is both dropped from the list and removed from the scene here.
            BubbleFactory.OnDestroyBubble = bubble =>
            {
                Bubbles.Remove(bubble);
                Destroy(bubble.gameObject);
            };
            BubbleFactory.OnTapBubble = BubbleOnClick;

            ButtonPause.Click += (sender, args) =>
                                 {
                                     if (IsGamePaused)
                                         UnpauseGame();
                                     else
                                         PauseGame();
                                 };
        }

        private void UnpauseGame()
        {
            IsGamePaused = false;
            ApplicationBase.Current.BackNavigationByEscape = true;

            // Restores the time-scaled updates that PauseGame froze.
            Time.timeScale = 1f;

            var btn = ButtonPause.GetComponent<UIImageButtonSimple>();
            btn.NormalSpriteName = "button_pause_normal";
            btn.PressedSpriteName = "button_pause_pressed";
            btn.TargetUiSprite.spriteName = "button_pause_normal";

            Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true);
        }

        private void PauseGame()
        {
            Application.AppMediaPlayer.StopSoundEffect(BottleDrainSoundFile);
            IsGamePaused = true;
            ApplicationBase.Current.BackNavigationByEscape = false;

            // A timeScale of 0 halts time-scaled updates; Escape back navigation is turned off so
            // Update can use Escape to resume instead.
            Time.timeScale = 0f;

            var btn = ButtonPause.GetComponent<UIImageButtonSimple>();
            btn.NormalSpriteName = "button_play_normal";
            btn.PressedSpriteName = "button_play_pressed";
            btn.TargetUiSprite.spriteName = "button_play_normal";
        }

        private void BubbleOnClick(Bubble bubble)
        {
            // Taps are ignored while paused and between rounds, when EnablePopLetterBubbles is
            // false.
            if (bubble == null || IsGamePaused || !EnablePopLetterBubbles)
                return;

            // Comparison ignores case, so a bubble showing "A" matches target 'a'.
            if (bubble.Letter.Equals(CurrentLetter.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                bubble.Pop();
                CountCorrectAnswers++;
                if (CountCorrectAnswers >= MaximumTotalResult)
                {
                    RoundFinished();
                }
            }
            else
            {
                _nativePlugin.Vibrate(200);
            }
        }

        public override void OnNavigatedTo(object arg)
        {
            _maxChar = 'z';

            // Appends a to z on every visit, so after two visits each letter appears twice; all
            // counts stay equal, so the draw stays uniform.
            for (var i = (int)MinChar; i <= _maxChar; i++)
            {
                _allLetters.Add((char)i);
            }

            if (_gameRunerTimer != null)
            {
                Destroy(_gameRunerTimer);
            }

            // Replaces any starter timer from an earlier visit so only one first-round start
            // fires.
            _gameRunerTimer = gameObject.AddComponent<DispatcherTimer>();
            _gameRunerTimer.IsLooped = false;
            _gameRunerTimer.Interval = TimeSpan.FromSeconds(7);
            _gameRunerTimer.Tick += (sender, args) =>
            {
                Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true);
                StartRound();
                // The bottle's finish handler is set once here and serves every later round.
                Bottle.OnTimeFinished = RoundFinished;
            };
            _gameRunerTimer.Begin();

            _colorNumbers = InitColors();

            ColorIndex = 0;
            Bottle.SetColor(Bottle.Colors[_colorNumbers[ColorIndex]]);

            Bottle.StopTimerAndAnimation();
            Bottle.SetFullBottle();
            
            // Empties leftover bubbles from an earlier visit, both in the scene and in the
            // tracking list.
            BubbleFactory.BubblesLayout.RemoveAllChild();
            Bubbles.Clear();
            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();

            base.OnNavigatedTo(arg);
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            Application.AppMediaPlayer.DeferredSoundPlay("Bubbles/bubbles_intro_1", 500);
        }

        private List<int> InitColors()
        {
            var result = new List<int>();

            for (var i = 0; i < Bottle.Colors.Count; i++)
            {
                result.Add(i);
            }

            // With four colours, [0,1,2,3] becomes [1,2,3], is shuffled to e.g. [3,1,2], then
            // becomes [0,3,1,2], so colour 0 always comes first.
            result.Remove(0);
            result.Shuffle();
            result.Insert(0, 0);

            return result;
        }

        private void StartRoundIntro()
        {
            var currentColorIndex = _colorNumbers[ColorIndex];
            BubbleFactory.ColorIndex = currentColorIndex;

            var roundBubble = BubbleFactory.CreateBubble(bubble =>
                                                    {
                                                        if (IsGamePaused)
                                                            return;

                                                        bubble.Pop();
                                                        Application.AppMediaPlayer.PlaySoundEffect("identify_sounds/identify_sounds_star_bubble");
                                                        Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true);
                                                        StartRound();
                                                    });

            // The intro bubble is not in Bubbles, so its destruction only removes the GameObject.
            roundBubble.OnDestroyBubble = o => Destroy(o.gameObject);
        }

        private void StartRound()
        {
            // Reset before the factory starts so taps in the new round count from zero.
            CountCorrectAnswers = 0;
            RoundNumber++;
            EnablePopLetterBubbles = true;
            var currentColorIndex = _colorNumbers[ColorIndex];

            InitCurrentLetter();

            BubbleFactory.ColorIndex = currentColorIndex;
            BubbleFactory.Run();
            Bottle.SetColor(Bottle.Colors[currentColorIndex]);
            Bottle.StartTimer();
        }

        private void RoundFinished()
        {
            Application.AppMediaPlayer.StopSoundEffect(BottleDrainSoundFile);
            BubbleFactory.Stop();
            // Only the tracking list is emptied; bubbles already on screen stay in the scene.
            Bubbles.Clear();

            Bottle.StopTimerAndAnimation();
            EnablePopLetterBubbles = false;

            // With 0 correct got0 plays, with 12 or more the maximum clip, otherwise a line of
            // three clips such as bubbles_great, number_5, bubbles_bubbles for five.
            if (CountCorrectAnswers == 0)
            {
                Application.AppMediaPlayer.PlaySound("shared/got0", FinishRound, true, false);
            }
            else if (CountCorrectAnswers >= MaximumTotalResult)
            {
                Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum", FinishRound, true, false);
            }
            else
            {
                var numFile = "numbers/number_" + CountCorrectAnswers;

                Application.AppMediaPlayer.PlaySoundsLine(FinishRound, "Bubbles/bubbles_great", numFile, "Bubbles/bubbles_bubbles");
            }
        }

        private void FinishRound()
        {
            // Rewards follow rounds 3, 6, 9 and so on, and only when at least one answer was
            // correct; otherwise the game goes straight to the next colour.
            if (RoundNumber % 3 == 0 && CountCorrectAnswers > 0)
            {
                ((Application)ApplicationBase.Current).ShowRewards(true);
            }
            else
            {
                NextRound();
            }
        }

        private void NextRound()
        {
            ColorIndex++;
            // Wraps around: with four colours ColorIndex goes 3, then 0.
            if (ColorIndex >= Bottle.Colors.Count)
            {
                ColorIndex = 0;
            }

            StartRoundIntro();
        }

        public override void OnNavigatedFrom()
        {
            // Unpausing first puts Time.timeScale back to 1 before the page is left.
            if (IsGamePaused) UnpauseGame();
            Bubbles.Clear();
            BubbleFactory.Stop();

            BubbleFactory.BubblesLayout.gameObject.RemoveAllChild();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            base.OnNavigatedFrom();
        }

        protected override void Update()
        {
            // Escape resumes a paused game here because back navigation by Escape is off while
            // paused.
            if (Input.GetKeyDown(KeyCode.Escape) && IsGamePaused)
            {
                UnpauseGame();
            }

            base.Update();
        }

        private void InitCurrentLetter()
        {
            if (_isFirstTask)
            {
                _isFirstTask = false;
                CurrentLetter = _lettersToBeginWith[_random.Next(_lettersToBeginWith.Count)];
            }
            else
            {
                CurrentLetter = _allLetters[_random.Next(_allLetters.Count)];
            }
            // Only for English in the US is the z clip swapped for its _US variant, e.g.
            // Bubbles/z_6_US instead of Bubbles/z_6.
            var isZ = CurrentLetter == 'z' && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US";
            Application.AppMediaPlayer.DeferredSoundPlay("Bubbles/" + CurrentLetter + "_6" + (isZ ? "_US" : string.Empty), 2000, false);
            Debug.Log(CurrentLetter);
        }
    }

    /// <summary>
    /// Declares no members beyond those of PageBase.
    /// </summary>
    public abstract class RewardablePageBase : PageBase
    {
    }
}
