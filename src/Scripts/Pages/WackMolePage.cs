/*
 * Runs the mole page as two games in sequence, the time game and then the word game, both wired to
 * the same scene references by Setup. One unlooped DispatcherTimer holds a single pending delayed
 * action (After). A looped one raises a random free mole every second while a game is on, and
 * stopping it is also what makes taps ignored. The time game's finish lowers the moles and queues
 * the word game three seconds later; the word game's finish shows rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.WackMole;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class WackMolePage : PageBase
    {
        public PointerManipulationReporter TouchReporter;
        public LampsTimer Timer;
        public HelmetProgress HelmetProgress;
        public UILabel PrefixLabel;
        public UILabel MiddleLabel;
        public UILabel SuffixLabel;
        public List<Mole> Moles = new List<Mole>();

        // Moles rise when the time game's intro sounds are over.
        private const float StartDelaySeconds = 6;
        private const float NextGameDelaySeconds = 3;
        private const float MoleIntervalSeconds = 1;

        private WakeMoleTimeGame _timeGame;
        private WakeMoleWordGame _wordGame;
        private WackMoleGameBase _game;
        private DispatcherTimer _delayTimer;
        private DispatcherTimer _molesTimer;
        private Action _afterDelay;

        protected override void Awake()
        {
            base.Awake();
            _delayTimer = gameObject.AddComponent<DispatcherTimer>();
            // Every delayed action goes through this one timer; it is not looped, so each After
            // fires once.
            _delayTimer.Tick += (sender, args) => _afterDelay();
            _molesTimer = gameObject.AddComponent<DispatcherTimer>();
            _molesTimer.IsLooped = true;
            _molesTimer.Interval = TimeSpan.FromSeconds(MoleIntervalSeconds);
            _molesTimer.Tick += (sender, args) => RaiseMole();

            _timeGame = Setup(new WakeMoleTimeGame { ReminderTimer = gameObject.AddComponent<DispatcherTimer>() });
            _timeGame.OnFinish = () =>
            {
                HideMoles(null);
                After(TimeSpan.FromSeconds(NextGameDelaySeconds), () => Play(_wordGame));
            };
            // StartMoles gives the word game the looped timer's Begin, so the word game can
            // restart mole raising. HideMolesAfterTap lets it stop raising and lower every mole
            // except the tapped one.
            _wordGame = Setup(new WakeMoleWordGame { HideMolesAfterTap = HideMoles, StartMoles = _molesTimer.Begin });
            _wordGame.OnFinish = () => ((Application)ApplicationBase.Current).ShowRewards(true);
        }

        protected override void Start()
        {
            base.Start();
            TouchReporter.Manipulated += OnTouch;
        }

        private T Setup<T>(T game) where T : WackMoleGameBase
        {
            game.Timer = Timer;
            game.HelmetProgress = HelmetProgress;
            game.PrefixLabel = PrefixLabel;
            game.MiddleLabel = MiddleLabel;
            game.SuffixLabel = SuffixLabel;
            game.Moles = Moles;
            game.StartTimeDelay = TimeSpan.FromSeconds(StartDelaySeconds);
            return game;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            Play(_timeGame);
            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            _delayTimer.Stop();
            HideMoles(null);
            // Leaving relies on OnNavigatedTo having run first, since _game is only set by Play.
            _game.Exit();
            Timer.StopTimer();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }

        private void Play(WackMoleGameBase game)
        {
            _game = game;
            _game.Init();
            After(game.StartTimeDelay, () =>
            {
                _game.StartGame();
                _molesTimer.Begin();
            });
        }

        /// <summary>
        /// Only one delayed action can be pending: a new call replaces _afterDelay and restarts the
        /// interval from zero, so the earlier action never runs.
        /// </summary>
        private void After(TimeSpan delay, Action action)
        {
            _afterDelay = action;
            _delayTimer.Interval = delay;
            _delayTimer.Begin();
        }

        private void RaiseMole()
        {
            // A mole still animating counts as busy even when no longer active, so a mole on its
            // way down is not raised mid-animation. When every mole is busy, the tick raises none.
            var free = Moles.Where(m => !m.IsActive && !m.IsAnimationRun).ToList();
            if (free.Count > 0)
            {
                free[UnityEngine.Random.Range(0, free.Count)].MoveUpAnimation(_game.GetNextLetter());
            }
        }

        private void HideMoles(Mole tapped)
        {
            _molesTimer.Stop();
            Moles.Where(m => m != tapped && m.IsActive).ToList().ForEach(m => m.MoveDownAnimation());
        }

        private void OnTouch(object sender, List<Pointer> pointers)
        {
            var points = pointers.Where(p => p.Action == PointerActionEnum.Down).Select(p => UICamera.mainCamera.ScreenToWorldPoint(p.Position)).ToList();
            // Only the first matching mole is taken, and only while the mole timer runs. Taps
            // before a game starts, or after HideMoles has stopped the timer, go nowhere.
            var mole = Moles.FirstOrDefault(m => m.IsActive && !m.Light.gameObject.activeSelf && m.IsPressed(points));
            if (mole != null && _molesTimer.IsEnabled)
            {
                _game.OnTap(mole);
            }
        }
    }
}
