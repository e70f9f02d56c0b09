/*
 * Runs the Ferris wheel last-letter game: each cabin shows a word missing its final letter, and
 * the player picks the kid whose balloon carries the letter for the cabin now at the bottom. On
 * arrival the tasks fill the cabins and the wheel turns two steps. Then touches open, the lowest
 * cabin becomes active, and the intro and the repeating hint start. A correct pick moves the kid
 * into the cabin, and after its animation the wheel turns one step, or eight steps with rewards
 * once every cabin is solved. _downCabin, RoundNumber and the hint timer are the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class FerrisWheelPage : PageBase
    {
        public FerrisWheel.Wheel Wheel;
        public List<FerrisWheel.Cabin> Cabins = new List<FerrisWheel.Cabin>();
        private FerrisWheel.Cabin _downCabin;
        public List<FerrisWheel.Kid> Kids = new List<FerrisWheel.Kid>();

        public int RoundNumber;

        public HintHand HintHand;

        /// <summary>
        /// Voice lines for every second wrong answer, used in turn.
        /// </summary>
        private List<string> _incorrectSounds = new List<string>()
        {
            "FerrisWheel/FerrisWheel_Incorrect1",
            "FerrisWheel/FerrisWheel_Incorrect2",
        };

        private List<FerrisWheel.Task> _tasks = new List<FerrisWheel.Task>();
        private int _countIncorrectAnswers;

        protected override void Awake()
        {
            base.Awake();

            // The list is shuffled once per Awake, and every round walks through that same
            // shuffled order.
            _tasks = new List<FerrisWheel.Task>(FerrisWheel.Task.Tasks());
            _tasks.Shuffle();

            RoundNumber = 0;
            _countIncorrectAnswers = 0;

            foreach (var cabin in Cabins)
            {
                // Tapping the active cabin voices its word and also restarts the hint cycle.
                cabin.VoicedWordOnClick += StartHint;
            }

            foreach (var kid in Kids)
            {
                kid.OnClick += IsCorrectLetter;
            }
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Wheel.SetStartPosition();
            ShowTask();
            HintHand.Stop();

            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            // Touches stay off during the opening two-step turn; the active cabin can only be
            // chosen after it, since the choice depends on cabin positions.
            SetEnableTouches(false);
            Wheel.ShowRotateAnimation(2, () =>
                                         {
                                             SetEnableTouches(true);
                                             SetDownCabinAndTouches();
                                             StartHint();
                                             PlayIntro(false);
                                         });
        }

        private void SetEnableTouches(bool state)
        {
            foreach (var cabin in Cabins)
            {
                cabin.EnableTouches = state;
            }

            foreach (var kid in Kids)
            {
                kid.EnableTouches = state;
            }
        }

        private void PlayIntro(bool isReminder)
        {
            var instructionName = "FerrisWheel/" + (isReminder
                ? "FerrisWheel_Repeat_Instruction"
                : "FerrisWheel_Intro");

            // Needs _downCabin, so PlayIntro runs only after SetDownCabinAndTouches.
            var namePath = "words/" + _downCabin.Word;

            Application.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromSeconds(1), instructionName, namePath);

            // The blink is delayed by the instruction's duration plus 500 ms.
            var duration = Application.AppMediaPlayer.GetSoundDuration(instructionName) + TimeSpan.FromMilliseconds(500);
            _downCabin.AnimateText(duration, null);

            // Kept so StopHintOrIntro can end this blink.
            _introCabinAnimation = _downCabin;
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            // Destroys every timer and storyboard first, then stops the hint and all audio.
            CancelAllAnimations();
            StopHintOrIntro();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }

        private DispatcherTimer _hintTimer;
        private int _countHints;
        private FerrisWheel.Cabin _introCabinAnimation;

        /// <summary>
        /// Restarts the reminder cycle. Any previous timer is destroyed, then a looping 15 s timer
        /// replays the reminder and shows a tap hint on the correct kid. After the third tick, at
        /// 45 s, the cycle stops until the next restart; each answer and each tap on the active
        /// cabin restarts it.
        /// </summary>
        private void StartHint()
        {
            StopHintOrIntro();
            _countHints = 0;

            _hintTimer = gameObject.AddComponent<DispatcherTimer>();
            _hintTimer.Interval = TimeSpan.FromSeconds(15);
            _hintTimer.IsLooped = true;
            _hintTimer.Tick += (sender, args) =>
                               {
                                   PlayIntro(true);

                                   // First needs a shown kid with the matching letter and throws
                                   // if there is none; any such kid serves, since letters can
                                   // repeat.
                                   var kid = Kids.First(k => k.IsActive && k.Letter == _downCabin.CorrectLetter);
                                   HintHand.ShowTapHint(kid.Label.transform.position,
                                                        kid.Label.transform.position,
                                                        TimeSpan.FromSeconds(1.5),
                                                        TimeSpan.Zero,
                                                        TimeSpan.FromSeconds(1.5),
                                                        TimeSpan.FromSeconds(1));

                                   _countHints++;
                                   if (_countHints > 2)
                                   {
                                       StopHintOrIntro();
                                   }
                               };

            _hintTimer.Begin();
        }

        private void StopHintOrIntro()
        {
            if (_hintTimer != null)
            {
                Destroy(_hintTimer);
            }

            if (_introCabinAnimation != null)
            {
                _introCabinAnimation.StopAnimateText();
            }

            HintHand.Stop();
        }

        private void ShowTask()
        {
            // Each round takes the next Cabins.Count tasks and wraps around: with 6 cabins and 34
            // tasks, round 5 starts at 30 and uses indices 30 to 33, then 0 and 1. Kids are
            // shuffled so each letter lands on a random kid, and Kids must have at least as many
            // entries as Cabins.
            var taskIndex = RoundNumber * Cabins.Count;

            var kidsList = new List<FerrisWheel.Kid>(Kids);
            kidsList.Shuffle();

            for (int cabinNumber = 0; cabinNumber < Cabins.Count; cabinNumber++)
            {
                var cabin = Cabins[cabinNumber];

                var kid = kidsList[cabinNumber];

                var taskRealIndex = (taskIndex + cabinNumber) % _tasks.Count;
                var task = _tasks[taskRealIndex];

                kid.Init(task.Letter);
                cabin.Init(task.Prefix, task.Letter);
            }
        }

        private void GoToNextTask()
        {
            // Only moves the counter forward; the new words are loaded by ShowTask on the next
            // OnNavigatedTo.
            RoundNumber++;
        }

        private void IsCorrectLetter(FerrisWheel.Kid kid)
        {
            // Answers are ignored while the wheel turns, because _downCabin is about to change.
            if (Wheel.IsAnimationRan)
            {
                return;
            }

            StartHint();

            // Any kid carrying the right letter counts, not one particular kid.
            if (kid.Letter == _downCabin.CorrectLetter)
            {
                kid.HideView();
                _downCabin.ShowKid(kid.KidNumber);

                Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_baloon_click", true);
                Application.AppMediaPlayer.DeferredSoundPlay("words/" + _downCabin.Word, 1000, true);
                SetEnableTouches(false);
                // Touches stay off through the animation and the turn that follows;
                // MarkCabinAsSolved turns them back on.
                _downCabin.AnimateEnlargeWord(MarkCabinAsSolved);
            }
            else
            {
                _countIncorrectAnswers++;

                // Every second miss adds a voice line, alternating: 2 misses give (2 / 2) % 2 = 1,
                // the second sound, and 4 misses give 0, the first. Every miss plays the
                // wrong-balloon effect.
                if (_countIncorrectAnswers % 2 == 0)
                {
                    var soundName = _incorrectSounds[(_countIncorrectAnswers / 2) % _incorrectSounds.Count];
                    Application.AppMediaPlayer.DeferredSoundPlay(soundName, 150, true);
                    Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_wrong_baloon2", false);
                }
                else
                {
                    Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_wrong_baloon2", false);
                }
            }
        }

        private void MarkCabinAsSolved()
        {
            // When every cabin is solved the round ends: the hint stops, and the wheel turns eight
            // steps (480 degrees) before rewards show.
            if (Cabins.Count(c => !c.IsSolved) == 0)
            {
                StopHintOrIntro();
                Wheel.ShowRotateAnimation(8, () =>
                                             {
                                                 SetEnableTouches(true);
                                                 GoToNextTask();
                                                 ((Application)ApplicationBase.Current).ShowRewards(true);
                                             });

                Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_carousel_MUSIC", false);
            }
            else
            {
                // Otherwise one step brings the next cabin down; it is then made active and its
                // word is voiced.
                Wheel.AnimateToNextCabine(() =>
                                          {
                                              SetEnableTouches(true);
                                              SetDownCabinAndTouches();
                                              var word = "words/" + _downCabin.Word;
                                              Application.AppMediaPlayer.PlaySound(word, true);
                                          });

                Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_carousel", false);
            }
        }

        private void SetDownCabinAndTouches()
        {
            // The active cabin is the one with the lowest local y. It alone gets IsDown, so it
            // alone responds to taps.
            _downCabin = Cabins
                .OrderBy(c => c.transform.localPosition.y)
                .First();

            Cabins.ForEach(c => c.IsDown = false);
            _downCabin.IsDown = true;
        }

        private void CancelAllAnimations()
        {
            // Collects components from the page's own object, including the hint timer; cabin
            // animations live on the cabins and are stopped separately.
            var timers = gameObject.GetComponents<DispatcherTimer>();
            var animations = gameObject.GetComponents<Storyboard>();

            foreach (var timer in timers)
            {
                Destroy(timer);
            }

            foreach (var animation in animations)
            {
                Destroy(animation);
            }

            foreach (var cabin in Cabins)
            {
                cabin.CancelAllAnimations();
            }
        }
    }
}
