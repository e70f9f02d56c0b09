/*
 * A timed letter round. Init picks the next target letter from a shuffled list of five, resets the
 * hit counter, plays a sound sequence naming the letter and arms a 4-second reminder. StartGame
 * starts the lamp countdown and the reminder. Each tap on the target letter raises the counter.
 * The round ends when the lamps run out or the counter reaches 12, and the result is announced by
 * sound. GetNextLetter decides whether the next mole shows the target or a wrong letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using Random = System.Random;

namespace Assets.Scripts.Pages.WackMole
{
    public class WakeMoleTimeGame : WackMoleGameBase
    {
        /// <summary>
        /// Reaching 12 correct taps ends the round before the lamps run out.
        /// </summary>
        private const int MaximumTotalResult = 12;
        private List<char> _correctLetters = new List<char> { 'a', 'b', 'c', 'd', 'g'};
        private List<char> _incorrectLetters;
        private string _correctLetter;
        private int _displayCounter;
        private int _indexCorrectLetter;
        private Random _random;
        private bool _isFirstTime=true;
        public DispatcherTimer ReminderTimer;
       
        public override void Init()
        {
            Timer.Init();
            HelmetProgress.Hide();

            // The first Init builds the 21 wrong letters (26 minus the five targets), shuffles the
            // targets and creates the Random. Later Inits reuse all three.
            if (_incorrectLetters == null)
            {
                _incorrectLetters = new List<char>();
                for (int i = 'a'; i <= 'z'; i++)
                {
                    if (!_correctLetters.Contains((char)i))
                    {
                        _incorrectLetters.Add((char)i);
                    }
                }
                _correctLetters.Shuffle();
                _indexCorrectLetter = 0;
                _random = new Random();
            }
            // The index wraps, so the sixth Init uses index 5 % 5 = 0 and the same target order
            // repeats.
            _correctLetter = _correctLetters[_indexCorrectLetter % _correctLetters.Count].ToString();
            _indexCorrectLetter++;

            UnityEngine.Debug.Log("_correctLetter:" + _correctLetter);

            _displayCounter = 0;
            PrefixLabel.text = string.Empty;
            MiddleLabel.text = _displayCounter.ToString();
            SuffixLabel.text = string.Empty;

            string sound1;
            // Only the first round opens with wam_1; every later round opens with wam_2.
            if (_isFirstTime)
            {
                _isFirstTime = false;
                sound1 = "WackMole/wam_1";
            }
            else
            {
                sound1 = "WackMole/wam_2";
            }
            string sound4 = "WackMole/letter_" + _correctLetter;
            Application.AppMediaPlayer.PlaySoundsLine(sound1, "WackMole/wam_3", sound4, "WackMole/wam_5", "WackMole/wam_6");

            ReminderTimer.Interval = TimeSpan.FromSeconds(4);
            // Removing before adding keeps exactly one reminder handler, however many times Init
            // runs.
            ReminderTimer.Tick -= SoundReminderHint;
            ReminderTimer.Tick += SoundReminderHint;
        }

        /// <summary>
        /// Hint diction
        /// </summary>
        private void SoundReminderHint(object sender, EventArgs e)
        {
            Application.AppMediaPlayer.PlaySound("WackMole/wam_10");
        }

        public override void StartGame()
        {
            // Finish runs when the last lamp goes out.
            Timer.StartTimer(Finish);
            ReminderTimer.Begin();
        }

        private void Finish()
        {
            UnityEngine.Debug.Log("Finished: WakeMoleTimeGame !");
            Timer.StopTimer();
            ReminderTimer.Stop();
            if (OnFinish != null)
            {
                // OnFinish is invoked before the result sound starts.
                OnFinish();
            }
            // 0 hits plays got0, and 12 or more plays the maximum sound. Any other count, for
            // example 7, plays wam_8 followed by number_7.
            if (_displayCounter == 0)
            {
                Application.AppMediaPlayer.PlaySound("shared/got0");
            }
            else if (_displayCounter >= MaximumTotalResult)
            {
                Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum");
            }
            else
            {
                Application.AppMediaPlayer.PlaySoundsLine("WackMole/wam_8", "numbers/number_" + _displayCounter);
            }
        }

        public override void OnTap(Mole mole)
        {
            if (mole.Letter == _correctLetter)
            {
                // A correct tap stops the reminder. Nothing in this class starts it again before
                // the next StartGame.
                ReminderTimer.Stop();
                mole.OnLampAndMoveDown(true);
                _displayCounter++;
                MiddleLabel.text = _displayCounter.ToString();
                if (_displayCounter >= MaximumTotalResult)
                {
                    // Finishing early also stops the still-running lamp timer through Finish.
                    Finish();
                }
            }
            else
            {
                mole.OnLampAndMoveDown(false);
            }
        }

        public override string GetNextLetter()
        {
            // A wrong letter is returned when no raised mole shows one, including when no mole is
            // raised; otherwise the target letter is returned. For example, with only a
            // target-letter mole up, the next mole gets a wrong letter, and once a wrong one is
            // up, the next gets the target.
            if (!Moles.Any(m => m.IsActive && m.Letter != _correctLetter))
            {
                return _incorrectLetters[_random.Next(_incorrectLetters.Count)].ToString();
            }
            return _correctLetter;

        }

        public override void Exit()
        {
            // Exit stops only the reminder timer.
            ReminderTimer.Stop();
        }
    }
}
