/*
 * The shared contract for the mole game modes. It holds the UI, timer, helmet and mole references
 * that a mode works on, plus an OnFinish callback. Each mode implements setup, start, tap
 * handling, letter supply and exit.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Pages.WackMole
{
    public abstract class WackMoleGameBase
    {
        public Action OnFinish;
        public LampsTimer Timer;
        public HelmetProgress HelmetProgress;
        public UILabel PrefixLabel;
        public UILabel MiddleLabel;
        public UILabel SuffixLabel;
        public List<Mole> Moles=new List<Mole>();        
        public TimeSpan StartTimeDelay;


        public abstract void Init();
        public abstract void StartGame();
        public abstract void OnTap(Mole mole);
        public abstract string GetNextLetter();
        public abstract void Exit();
    }
}
