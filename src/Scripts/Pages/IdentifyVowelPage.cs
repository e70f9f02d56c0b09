/*
 * Runs a timed round in which the player aims a water gun at ducks that carry letters, and must
 * hit only the vowels. Releasing the gun snaps it to the nearest standing duck within 150 units,
 * and the gun then fires. Fire counts a hit only when the nozzle is within 10 units horizontally
 * of that duck. Vowel hits raise the display count, and when the hit duck was the last standing
 * vowel a fresh batch of letters is added. The round ends at 12 hits, or when the timer expires
 * and neither ducks nor gun are animating. A looping seven-second timer cycles spoken hints, and
 * input stops or restarts it.
 */
namespace Assets.Scripts.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.FenvilorLib.Unity3D;
    using Assets.FenvilorLib.Unity3D.Application;
    using Assets.FenvilorLib.Unity3D.Layout;
    using Assets.FenvilorLib.Unity3D.Pages;
    using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
    using Assets.FenvilorLib.Unity3D.Timer;
    using Assets.Scripts.Pages.IdentifyVowel;
    using UnityEngine;
    using Application = Assets.Scripts.Application;

    public class IdentifyVowelPage : PageBase
    {
        /// <summary>
        /// Hit count that ends the round at once; FinishRound also compares against it to pick the
        /// maximum-result sound.
        /// </summary>
        private const int MaximumTotalResult = 12;

        /// <summary />
        /// <remarks>Injected</remarks>
        public WaterGun WaterGun;

        /// <summary />
        /// <remarks>Injected</remarks>
        public Scaler GameLayout;

        /// <summary />
        /// <remarks>Injected</remarks>
        public DuckSet DuckSet;

        /// <summary />
        /// <remarks>Injected</remarks>
        public GameDisplay GameDisplay;

        /// <summary />
        /// <remarks>Injected</remarks>
        public Timer Timer;

        /// <summary>
        /// Inclusive lower bound for vowels per batch in GenerateLetters.
        /// </summary>
        public int MinCorrectLetters = 3;

        /// <summary>
        /// Inclusive upper bound; GenerateLetters adds 1 because integer Random.Range excludes its
        /// maximum.
        /// </summary>
        public int MaxCorrectLetters = 5;

        /// <summary>
        /// Total letters per batch; whatever is left after the vowels is filled with consonants.
        /// </summary>
        public int CountLetters = 7;

        /// <summary>
        /// Set by OnTimeOut even while animations are still running, so that animation callbacks
        /// reaching CheckTimeOut can finish the round later; cleared when a round starts and after
        /// ducks go away.
        /// </summary>
        public bool IsTimeOut;

        private List<char> _correctLetters = new List<char> { 'a', 'e', 'i', 'o', 'u' };

        /// <summary>
        /// Filled once in Start with every lowercase letter not in _correctLetters, giving 21
        /// consonants.
        /// </summary>
        private List<char> _incorrectLetters = new List<char>();

        private DispatcherTimer _soundHintTimer;

        /// <summary>
        /// Only ever incremented and read modulo the hint count, so the two hints alternate.
        /// </summary>
        private int _soundHintIndex;

        private List<string> _soundHints = new List<string>
            {
                "IdentifyVowel/Ducks_2",
                "IdentifyVowel/Ducks_3",
            };

        private bool _isFirstMistake = true;

        private DispatcherTimer _restartTimer;

        /// <summary>
        /// Mistakes in the current round; reset on navigation and on restart; scolding sounds play
        /// at exactly 1, 4 and 8.
        /// </summary>
        private uint _mistakesCount;

        protected override void Start()
        {
            base.Start();

            for (char i = 'a'; i <= 'z'; i++)
            {
                if (!_correctLetters.Contains(i))
                {
                    _incorrectLetters.Add(i);
                }
            }

            // MoveGunToDuck calls Fire only through the gun's move animation, so releasing far
            // from every duck neither moves nor fires; the hint countdown restarts from each
            // release.
            WaterGun.OnUp += () =>
            {
                MoveGunToDuck(Fire);

                RestartSoundHint();
            };
            // Hints stay silent while the gun is being dragged.
            WaterGun.OnDragBegan += StopSoundHint;

            InitGame();
        }

        private void InitGame()
        {
            // Called from Start and again on every navigation; the gun receives the layout's
            // horizontal scale after Scale has been applied.
            DuckSet.Clear();
            GameLayout.Scale();
            WaterGun.Init(GameLayout.transform.localScale.x);
            Timer.Init();
        }

        private void Fire()
        {
            Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_fire_CORRECTED", false);

            Vector2 gunNozzlePosition = WaterGun.transform.localPosition;
            var duckNearly = GetDuckNearly(gunNozzlePosition);

            if (duckNearly == null)
            {
                return;
            }

            // Only horizontal distance counts, and the tolerance is far tighter than
            // MoveGunToDuck's 150; a shot further than 10 units off plays the fire sound and
            // nothing else.
            float deltaX = Mathf.Abs(gunNozzlePosition.x - duckNearly.transform.localPosition.x);
            if (deltaX > 10)
            {
                return;
            }

            bool isCorrect = IsCorrectLetter(duckNearly);
            if (isCorrect)
            {
                // Incremented before the limit test, so the 12th vowel hit is the one that ends
                // the round.
                GameDisplay.DisplayCount++;

                if (GameDisplay.DisplayCount >= MaximumTotalResult)
                {
                    GameDisplay.UpdateDisplay(TimeSpan.FromSeconds(0.75));
                    // Stopping the timer keeps OnTimeOut out; FinishRound runs once this duck has
                    // fallen.
                    Timer.StopTimer();

                    duckNearly.FallAnimation(FinishRound);

                    WaterGun.FireAnimation(null);
                    return;
                }

                // Counted before the hit duck starts falling, and that duck is still standing
                // because GetDuckNearly skips fallen ones, so 1 means it is the last standing
                // vowel.
                var otherCorrectDucksCount = DuckSet.Ducks.Count(d => !d.IsDown && IsCorrectLetter(d));
                if (otherCorrectDucksCount == 1)
                {
                    duckNearly.FallAnimation(() => GameDisplay.UpdateDisplay(TimeSpan.FromSeconds(0.75)));
                    WaterGun.FireAnimation(
                        () =>
                        {
                            // After a timeout, no new batch is added and the round finishes
                            // instead; AddDucks' completion also checks, so a timeout during the
                            // ducks' entry still ends the round.
                            if (!IsTimeOut)
                            {
                                DuckSet.AddDucks(GenerateLetters(), CheckTimeOut);
                            }
                            else
                            {
                                CheckTimeOut();
                            }
                        });
                }
                else
                {
                    RestartSoundHint();
                    duckNearly.FallAnimation(() => GameDisplay.UpdateDisplay(TimeSpan.FromSeconds(0.75)));
                    WaterGun.FireAnimation(CheckTimeOut);
                }
            }
            else
            {
                // A wrong letter leaves the duck standing; the gun's completion still runs
                // CheckTimeOut.
                WaterGun.FireAnimation(CheckTimeOut);
                _mistakesCount++;
                if (_mistakesCount == 1)
                {
                    Application.AppMediaPlayer.PlaySound("IdentifyVowel/Ducks_4", true);
                }

                if (_mistakesCount == 4 || _mistakesCount == 8)
                {
                    Application.AppMediaPlayer.PlaySound("IdentifyVowel/Ducks_5", true);
                }
            }
        }

        private bool IsCorrectLetter(Duck duckNearly)
        {
            // Only the first character of the duck's Letter is tested, against lowercase vowels.
            return _correctLetters.Contains(duckNearly.Letter[0]);
        }

        private void MoveGunToDuck(Action callback)
        {
            Vector2 gunNozzlePosition = WaterGun.transform.localPosition;
            // Same nearest-duck search as Fire, but with a 150-unit horizontal snap range.
            var duckNearly = GetDuckNearly(gunNozzlePosition);

            if (duckNearly == null)
            {
                return;
            }

            float deltaX = Mathf.Abs(gunNozzlePosition.x - duckNearly.transform.localPosition.x);
            if (deltaX > 150)
            {
                return;
            }

            Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_install", false);

            WaterGun.AnimateMoveTo(duckNearly.transform.localPosition.x, callback);
        }

        /// <summary>
        /// Resets the board, score and mistakes; ducks are added later in OnNavigatedToCompleted.
        /// </summary>
        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            InitGame();

            _mistakesCount = 0;
            GameDisplay.Reset();

            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            // Instruction sounds play once the first ducks are in; the intro is appended only the
            // first time, and the flag is persisted in options.
            Action addDucksCallback = () => Application.AppMediaPlayer.PlaySoundsLine(
                                                new[] { "IdentifyVowel/Ducks_1a", "IdentifyVowel/Ducks_1b" });

            if (!Application.AppOptions.IdentifyVowelIntroShowed)
            {
                addDucksCallback += ShowIntro;
                Application.AppOptions.IdentifyVowelIntroShowed = true;
            }

            DuckSet.AddDucks(GenerateLetters(), addDucksCallback);
            Timer.StarTimer(OnTimeOut);
            IsTimeOut = false;

            // InitSoundHint does not call Begin; the first Begin comes from RestartSoundHint after
            // a release or a non-final vowel hit.
            InitSoundHint();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }

        /// <summary>
        /// Used as an animation completion callback, so a deferred timeout finishes the round once
        /// animations end.
        /// </summary>
        private void CheckTimeOut()
        {
            if (IsTimeOut)
            {
                OnTimeOut();
            }
        }

        private void OnTimeOut()
        {
            IsTimeOut = true;

            // If anything is animating, finishing is deferred until a completion callback reaches
            // CheckTimeOut.
            if (!DuckSet.IsAnimationRun && !WaterGun.IsAnimationRun)
            {
                FinishRound();
            }
        }

        private void FinishRound()
        {
            // Knocks down every duck still standing before the set leaves.
            DuckSet.Ducks.Where(d => !d.IsDown).ToList().ForEach(d => d.FallAnimation(null));

            DuckSet.GoAwayDucks(
                () =>
                    {
                        IsTimeOut = false;
                        GameDisplay.ShowBlinkingAnimation();
                        // Any hit leads to rewards; a round with zero hits restarts after three
                        // seconds.
                        if (GameDisplay.DisplayCount > 0)
                        {
                            ((Application)ApplicationBase.Current).ShowRewards(true);
                        }
                        else
                        {
                            RestartGame();
                        }
                    });

            StopSoundHint();

            // Chooses the closing sound; for example, 5 hits plays Ducks_6 followed by
            // numbers/number_5.
            if (GameDisplay.DisplayCount == 0)
            {
                Application.AppMediaPlayer.PlaySound("shared/got0");
            }
            else if (GameDisplay.DisplayCount >= MaximumTotalResult)
            {
                Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum", false);
            }
            else
            {
                Application.AppMediaPlayer.PlaySoundsLine(
                    new[] { "IdentifyVowel/Ducks_6", "numbers/number_" + GameDisplay.DisplayCount });
            }
        }

        private void RestartGame()
        {
            // Destroying the previous restart timer leaves at most one pending restart.
            if (_restartTimer != null)
            {
                Destroy(_restartTimer);
            }

            _restartTimer = gameObject.AddComponent<DispatcherTimer>();
            _restartTimer.Interval = TimeSpan.FromSeconds(3);
            _restartTimer.Tick += (sender, args) =>
                {
                    // The restart rebuilds the round much as OnNavigatedToCompleted does, but
                    // without instruction sounds.
                    Timer.Init();
                    DuckSet.AddDucks(GenerateLetters(), null);
                    Timer.StarTimer(OnTimeOut);
                    IsTimeOut = false;
                    _mistakesCount = 0;

                    GameDisplay.Reset();
                };

            _restartTimer.Begin();
        }

        private void ShowIntro()
        {
            WaterGun.ShowIntro(null);
        }

        private List<char> GenerateLetters()
        {
            // With the defaults, Range(3, 6) yields 3, 4 or 5 vowels; 4 vowels leaves 7 − 4 = 3
            // consonants.
            int correctCount = UnityEngine.Random.Range(MinCorrectLetters, MaxCorrectLetters + 1);
            int incorrectCount = CountLetters - correctCount;
            var letters = new List<char>();

            for (int i = 0; i < correctCount; i++)
            {
                // Each letter is drawn independently, so a batch can repeat letters.
                letters.Add(_correctLetters[UnityEngine.Random.Range(0, _correctLetters.Count)]);
            }

            for (int i = 0; i < incorrectCount; i++)
            {
                letters.Add(_incorrectLetters[UnityEngine.Random.Range(0, _incorrectLetters.Count)]);
            }

            // Shuffled so the vowels are not grouped at the front.
            letters.Shuffle();

            return letters;
        }

        private Duck GetDuckNearly(Vector2 position)
        {
            // Ranks ducks by full 2D distance, though callers test only horizontal distance;
            // returns null when every duck is down.
            return DuckSet.Ducks.Where(d => !d.IsDown).OrderBy(d => Vector2.Distance(position, d.transform.localPosition)).FirstOrDefault();
        }

        private void InitSoundHint()
        {
            if (_soundHintTimer != null)
            {
                Destroy(_soundHintTimer);
            }

            // A fresh looping timer replaces the old one each round.
            _soundHintTimer = gameObject.AddComponent<DispatcherTimer>();
            _soundHintTimer.IsLooped = true;
            _soundHintTimer.Interval = TimeSpan.FromSeconds(7);
            _soundHintTimer.Tick += (sender, args) =>
                {
                    // For example, index 0 plays Ducks_2, 1 plays Ducks_3, and 2 plays Ducks_2
                    // again.
                    string soundName = _soundHints[_soundHintIndex % _soundHints.Count];
                    Application.AppMediaPlayer.PlaySound(soundName);
                    _soundHintIndex++;
                };
        }

        private void StopSoundHint()
        {
            if (_soundHintTimer != null)
            {
                _soundHintTimer.Stop();
            }
        }

        private void RestartSoundHint()
        {
            Debug.Log("RestartSoundHint");
            if (_soundHintTimer != null)
            {
                // Stop followed by Begin restarts the full seven-second wait.
                _soundHintTimer.Stop();
                _soundHintTimer.Begin();
            }
        }
    }
}
