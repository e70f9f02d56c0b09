/*
 * A word round. Each task is a word split into a prefix, a missing letter and a suffix. The labels
 * show the prefix, an underscore and the suffix, and the player must tap the mole showing the
 * missing letter. A correct tap fills the gap and plays the word. After a 1.5-second timer, the
 * round either moves to the next word and lights another helmet, or, after the third word, plays a
 * closing sound and finishes. Tasks are shuffled for each full pass. HideMolesAfterTap and
 * StartMoles are invoked to pause the moles and to restart them after the next word is announced.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class WakeMoleWordGame : WackMoleGameBase
    {
        #region Fields

        private List<char> _allLetters = new List<char>();
        private System.Random _random;
        private List<WordTask> Tasks;
        private int _currentTaskIndex;

        private readonly List<string> _introSounds = new List<string> { "WackMole/wam_13", "WackMole/wam_14" };

        #endregion


        #region Events

        public Action<Mole> HideMolesAfterTap;
        public Action StartMoles;

        #endregion



        #region Methods

        public WakeMoleWordGame()
        {
            Tasks = WordTask.GetTasks();
            Tasks.Shuffle();
            // Starting at -1 makes the first GoToNextTask land on index 0.
            _currentTaskIndex = -1;
        }

        public override void Init()
        {
            Timer.Init();
            HelmetProgress.Show();
            // Show turns every helmet on, so they are reset to all off for the start of the round.
            HelmetProgress.UpdateHelmetsState(0);
            _allLetters.Clear();
            for (int i = 'a'; i <= 'z'; i++)
            {
                _allLetters.Add((char)i);
            }
            _random = new System.Random();

            // Each Init advances to a new task instead of repeating the last word.
            GoToNextTask();
            ShowWord();

            Application.AppMediaPlayer.PlaySoundsLine("WackMole/wam_11", "words/" + GetCorrectWord());

        }

        public override void StartGame()
        {
        }

        private void GoToNextTask()
        {
            _currentTaskIndex++;
            // After the last task, the list is reloaded and reshuffled, and the index starts again
            // at 0.
            if (_currentTaskIndex >= Tasks.Count)
            {
                _currentTaskIndex = 0;
                Tasks = WordTask.GetTasks();
                Tasks.Shuffle();
            }
        }

        private void ShowWord()
        {
            SetLabelsInitialView();

            var wordParts = Tasks[_currentTaskIndex];
            PrefixLabel.text = wordParts.Prefix;
            MiddleLabel.text = "_";
            SuffixLabel.text = wordParts.Sufix;
        }
       
        private void SetLabelsInitialView()
        {
            // Undoes the scale and outline left by the enlarge animations, before a new word is
            // shown and on Exit.
            PrefixLabel.transform.localScale = MiddleLabel.transform.localScale = SuffixLabel.transform.localScale = Vector3.one;
            PrefixLabel.effectStyle = SuffixLabel.effectStyle = MiddleLabel.effectStyle = UILabel.Effect.None;
        }

        public override void OnTap(Mole mole)
        {
            if (mole.Letter == GetCorrectLetter())
            {
                mole.OnLampAndMoveDown(true);
                MiddleLabel.text = GetCorrectLetter();

                // Invoked without a null check, so HideMolesAfterTap must be assigned before any
                // correct tap.
                HideMolesAfterTap(mole);
                // Captured before the delay, this counts the words already completed in this
                // round: 0 right after Init.
                var stage = HelmetProgress.CountEnabledHelmets();

                Application.AppMediaPlayer.DeferredSoundPlay("words/" + GetCorrectWord(), 1000);

                AnimateEnlargeWord(()=>
                {
                    var timer = MiddleLabel.gameObject.AddComponent<DispatcherTimer>();
                    timer.Interval = TimeSpan.FromSeconds(1.5d);
                    timer.DestroyOnDisable = true;
                    timer.Tick += (sender, args) =>
                    {
                        // The trace runs as follows. First correct word: stage 0 plays wam_13 and
                        // the next word, and one helmet lights. Second: stage 1 plays wam_14, and
                        // two helmets light. Third: stage 2 plays wam_15 with Finish as its
                        // callback, and all three helmets light. _introSounds is only indexed with
                        // 0 or 1.
                        if (stage == 2)
                        {
                            Application.AppMediaPlayer.PlaySound("WackMole/wam_15", Finish, true);
                            HelmetProgress.UpdateHelmetsState(3);
                        }
                        else
                        {
                            var sounds = new List<string>() {_introSounds[stage]};
                            stage++;

                            HelmetProgress.UpdateHelmetsState(stage);
                            GoToNextTask();
                            ShowWord();
                            sounds.Add("words/" + GetCorrectWord());
                            // StartMoles is handed to the sound line as its callback, so the moles
                            // are restarted through the media player rather than directly here.
                            Application.AppMediaPlayer.PlaySoundsLine(StartMoles, sounds.ToArray());
                        }
                    };
                    timer.Begin();
                }); 
                
              
            }
            else
            {
                Application.AppMediaPlayer.PlaySound("WackMole/wam_12");

                mole.OnLampAndMoveDown(false);
            }
        }

        private string GetCorrectLetter()
        {
            // The task letter is a char and is turned into a string so it can be compared with
            // Mole.Letter.
            return Tasks[_currentTaskIndex].Letter.ToString();
        }

        private string GetCorrectWord()
        {
            return Tasks[_currentTaskIndex].GetWord();
        }

        private void Finish()
        {
            UnityEngine.Debug.Log("Finished: WakeMoleWordGame !");
            // Clears all three labels before OnFinish runs.
            PrefixLabel.text = MiddleLabel.text = SuffixLabel.text = string.Empty;
            if (OnFinish != null)
            {
                OnFinish();
            }
        }

        public override string GetNextLetter()
        {
           // Next(3) returns 0, 1 or 2. In two cases out of three, a random letter from the whole
           // alphabet is returned, which can itself be the correct one. Overall the chance of the
           // correct letter is 1/3 + 2/3 × 1/26.
           if (_random.Next(3) > 0)
            {
                return _allLetters[_random.Next(_allLetters.Count)].ToString();
            }
            return GetCorrectLetter();
        }


        /// <summary>
        /// Incidently it scales label
        /// </summary>
        private void AnimateEnlargeWord(System.Action onComplete)
        {
            // The outline is removed again when the whole-word storyboard completes.
            MiddleLabel.effectStyle = UILabel.Effect.Outline;
            RunMiddleAnimation();
            RunWholeWordAnimation(onComplete);
        }

        private void RunWholeWordAnimation(System.Action onComplete)
        {
            var scl = new DoubleAnimation
                              {
                                  Duration = TimeSpan.FromMilliseconds(500),
                                  From = 1,
                                  To = 1.6f,
                                  BeginTime = TimeSpan.FromMilliseconds(-1200)
                              };
            // Scales the label's parent rather than the label itself, so this scale combines with
            // the pulse that RunMiddleAnimation applies to the label.
            scl.Tick += value => MiddleLabel.transform.parent.localScale = Vector3.one * (float)value;

            var scl2 = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(500),
                From = 1.6f,
                To = 1,
                BeginTime = TimeSpan.FromMilliseconds(-1700)
            };
            scl2.Tick += value => MiddleLabel.transform.parent.localScale = Vector3.one * (float)value;

            var anim = MiddleLabel.gameObject.AddComponent<Storyboard>();
            anim.Children.Add(scl);
            anim.Children.Add(scl2);
            // onComplete runs only after this storyboard completes. The next-word timer in OnTap
            // is started from it.
            anim.Completed += (sender, args) =>
            {
                MiddleLabel.effectStyle = UILabel.Effect.None;
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            anim.Begin();
        }

        /// <summary>
        /// AutoReverse pulses the label from 1 to 1.6 and back. The storyboard is not kept in a
        /// field, and Exit removes it by destroying every Storyboard on the label.
        /// </summary>
        private void RunMiddleAnimation()
        {
            //Animate MiddleLabel scale: BoundAnimation Periodic
            var periodic = new DoubleAnimation
            {
                AutoReverse = true,
                Duration = TimeSpan.FromMilliseconds(500),
                From = 1,
                To = 1.6f,
            };
            periodic.Tick += value => MiddleLabel.transform.localScale = Vector3.one * (float)value;

            var anim = MiddleLabel.gameObject.AddComponent<Storyboard>();
            anim.Children.Add(periodic);

            anim.Begin();
        }

        public override void Exit()
        {
            // Destroys every Storyboard on MiddleLabel, including unfinished ones, before
            // resetting the labels' scale and outline.
            var anims=MiddleLabel.GetComponents<Storyboard>();
            foreach (var a in anims)
            {
                UnityEngine.Object.Destroy(a);              
            }
            SetLabelsInitialView();
        }

        #endregion
    }
}
