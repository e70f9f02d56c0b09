/*
 * Spawns letter bubbles for the pop-letter game on a self-rescheduling timer, giving each one a
 * random start position, sideways drift and rise speed. Run creates a DispatcherTimer whose first
 * tick comes after 400 ms. Each tick stops the timer, picks either the round's letter (read from
 * PopLetterBubblesPage.CurrentLetter) or a distractor, and builds the bubble. It then restarts the
 * timer with a random delay between MinTimeCretaBubble and MaxTimeCretaBubble. New bubbles are
 * reported through OnCreatedBubble, slider callbacks retune the factory while it runs, and a
 * separate CreateBubble overload makes the letterless bubble that opens a round.
 */
using System;
using System.Collections.Generic;

using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;

using UnityEngine;

using Rnd = System.Random;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class BubbleFactory : MonoBehaviour
    {
        /// <summary>
        /// Horizontal swing of a bubble in layout units, drawn from [MinAmplitude, MaxAmplitude);
        /// CreateBubble also derives the sideways deceleration from it.
        /// </summary>
        public int MaxAmplitude = 200;

        public int MinAmplitude = 50;
        
        public int MaxXSpeed = 120;
        public int MinXSpeed = 60;
        
        public int MaxYSpeed = 1040;
        public int MinYSpeed = 890;

        /// <summary>
        /// Delay range in milliseconds between spawns; the upper bound is exclusive, and Max below
        /// Min would make Random.Next throw.
        /// </summary>
        public int MinTimeCretaBubble = 800;
        public int MaxTimeCretaBubble = 1200;

        public float MarginLeftRight = 0.1f;

        public int ColorIndex;
        public int BubbleTypeMaxIndex = 3;

        public GameObject BubblesLayout;
        public GameObject BubblePrefab;

        public Scaler GameLayout;

        public bool FactoryRun;

        /// <summary>
        /// Distractor letters; the tick handler removes the current target from a copy before
        /// drawing, so this list itself is not changed.
        /// </summary>
        private readonly List<char> _allIncorrectAnswers = new List<char>
                                                  {
                                                      'b', 'd', 'e', 'f', 'g',
                                                      'h', 'i', 'j', 'l', 'm', 
                                                      'n', 'o', 'p', 'q', 'r',
                                                      's', 't', 'u', 'v', 'w', 
                                                      'y', 'z',
                                                  };

        private readonly List<string> _bubbleSplashSprites = new List<string>();

        private DispatcherTimer _factoryTimer;

        private List<char> _incorrectAnswers = new List<char>();
        
        public Action<Bubble> OnCreatedBubble;
        public Action<Bubble> OnDestroyBubble;
        public Action<Bubble> OnTapBubble;

        /// <summary>
        /// Ratio of layout units to screen pixels, read from GameLayout's x scale; screen sizes are
        /// divided by it to get layout coordinates.
        /// </summary>
        public float _scaleCoeff;
        public UILabel Rate;
        public UILabel Speed;

        public UILabel Correct;

        /// <summary>
        /// Chance out of 10 that a spawned bubble carries the target letter: 0 never, 10 or more
        /// always, since Random.Next(10) yields 0 to 9.
        /// </summary>
        public int correctRateDEBUG;
        public UILabel Size;
        public float BubbleSize;

        private readonly Rnd _random = new Rnd();

        private long _bubbleIndex;

        public UIButtonLockable ShowSlidersButton;
        /// <summary>
        /// Static, so the toggle state is shared by every factory instance.
        /// </summary>
        private static bool ShowSliders = false;

        public void SetRate()
        {
            // Slider value maps inversely to delay: 0.5 gives 100 + 750 = 850 to 950 ms, 1 gives
            // 100 to 200 ms, 0 gives 1600 to 1700 ms.
            MinTimeCretaBubble = 100 + (int) ((1f - UIProgressBar.current.value)*1500);
            MaxTimeCretaBubble = MinTimeCretaBubble + 100;
            Rate.text = Mathf.Round(UIProgressBar.current.value*100).ToString();
        }

        public void SetSpeed()
        {
            // Value 0.5 gives MinYSpeed 170 + 200 = 370 and MaxYSpeed 420.
            MinYSpeed = 170 + (int) (UIProgressBar.current.value*400);
            MaxYSpeed = MinYSpeed + 50;
            Speed.text = Mathf.Round(UIProgressBar.current.value*100).ToString();
        }

        public void SetCorrectRate()
        {
            // Value 0.3 gives 3, so about 30% of bubbles carry the target letter.
            correctRateDEBUG = 0 + (int)(UIProgressBar.current.value * 10);
            Correct.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }

        public void SetBubbleSize()
        {
            Size.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
            // Affects only bubbles created afterwards; value 0 gives scale 0.9, value 1 gives 1.9.
            BubbleSize = 0.9f + UIProgressBar.current.value;;
        }

        public void ShowMoreSliders()
        {
            // The size slider is not in this group, so it stays visible either way.
            ShowSliders = !ShowSliders;
            Correct.transform.parent.gameObject.SetActive(ShowSliders);
            Speed.transform.parent.gameObject.SetActive(ShowSliders);
            Rate.transform.parent.gameObject.SetActive(ShowSliders);
        }

        private void Start()
        {
            ShowSlidersButton.Click += (sender, args) => ShowMoreSliders();
            _bubbleIndex = 0;
            for (var i = 1; i <= 3; i++)
            {
                _bubbleSplashSprites.Add("bubble_splash_" + i);
            }
            
            _incorrectAnswers = _allIncorrectAnswers;
        }

        public void Run()
        {
            // Refreshed before the early return, so calling Run again while running still picks up
            // a changed layout scale.
            _scaleCoeff = GameLayout.transform.localScale.x;

            if (FactoryRun)
            {
                return;
            }

            FactoryRun = true;
            // Removes an earlier timer component so two timers cannot spawn in parallel.
            if (_factoryTimer != null)
            {
                Destroy(_factoryTimer);
            }

            _factoryTimer = gameObject.AddComponent<DispatcherTimer>(); 

            _factoryTimer.Interval = TimeSpan.FromMilliseconds(400);
            _factoryTimer.Tick += OnFactoryTimerOnTick;
            _factoryTimer.IsLooped = true;
            _factoryTimer.Begin();

        }

        public void Stop()
        {
            // Clearing the flag is enough to stop spawning, since a tick checks it before creating
            // anything; the timer component stays attached until the next Run destroys it.
            FactoryRun = false;
            if (_factoryTimer != null)
            {
                _factoryTimer.Stop();
            }
        }

        private void OnFactoryTimerOnTick(object sender, EventArgs args)
        {
            // Stopped first and restarted at the end, so the new random interval applies from the
            // next tick.
            _factoryTimer.Stop();
            if (!FactoryRun)
                return;
            var letter = PopLetterBubblesPage.CurrentLetter;

            char newLetter;
            if (_random.Next(10) < correctRateDEBUG)
            {
                newLetter = letter;
            }
            else
            {
                var list = new List<char>(_incorrectAnswers);
                if (list.Contains(letter))
                {
                    list.Remove(letter);
                }

                // With target 'e' the copy holds 21 letters; with target 'a', which is not in the
                // list, all 22 are candidates.
                newLetter = list[_random.Next(list.Count)];
            }

            CreateBubble(newLetter);

            var ms = MinTimeCretaBubble + _random.Next(MaxTimeCretaBubble - MinTimeCretaBubble);
            _factoryTimer.Interval = TimeSpan.FromMilliseconds(ms);

            _factoryTimer.Begin();
        }

        private Bubble CreateBubble(char letter)
        {
            _bubbleIndex++;
            var newBubble = CreateBubble("Bubble" + _bubbleIndex);

            var screenWidth = (int)(Screen.width / _scaleCoeff);
            var screenHeight = (int)(Screen.height / _scaleCoeff);

            var amplitude = MinAmplitude + _random.Next(MaxAmplitude - MinAmplitude);
            // x runs from -screenWidth/2 + amplitude + half the bubble width upward by
            // screenWidth·(1 − 2·margin) − 2·amplitude − width; e.g. width 1000, margin 0.1,
            // amplitude 100 and bubble 200 give x from -300 to 100.
            var x = amplitude + newBubble.Background.width * 0.5f + (float)(_random.NextDouble()) * (screenWidth * (1f - MarginLeftRight * 2f) - 2 * amplitude - newBubble.Background.width) - screenWidth * 0.5f;
            // Starts one bubble width below the bottom edge so it rises into view.
            var y = -screenHeight * 0.5f - newBubble.Background.width;

            var startPosition = new Vector2(x, y);
            newBubble.BubbleLayout.localPosition = startPosition;

            var xSpeed = MinXSpeed + _random.Next(MaxXSpeed - MinXSpeed);
            xSpeed *= (_random.Next(2) < 1 ? 1 : -1);
            var ySpeed = MinYSpeed + _random.Next(MaxYSpeed - MinYSpeed);
            var speed = new Vector2(xSpeed, ySpeed);

            // Constant acceleration that brings a sideways speed of xSpeed to zero over a distance
            // equal to amplitude (v² = 2ad); xSpeed 100 and amplitude 100 give -50, negative
            // whatever the sign of xSpeed.
            var xAcceleration = -(xSpeed * xSpeed) / (2f * amplitude);

            // Adding 1 makes the max index inclusive: 3 gives types 0 to 3.
            var bubbleVisualType = _random.Next(BubbleTypeMaxIndex + 1);

            newBubble.Init(letter, bubbleVisualType, ColorIndex, speed, xAcceleration, startPosition, OnDestroyBubble, OnTapBubble);

            // Invoked without a null check, so OnCreatedBubble must be assigned before Run.
            OnCreatedBubble(newBubble);

            return newBubble;
        }

        private Bubble CreateBubble(string bubbleName)
        {
            var bubbleGo = Instantiate(BubblePrefab) as GameObject;
            bubbleGo.name = bubbleName;

            bubbleGo.transform.parent = BubblesLayout.transform;
            
            bubbleGo.transform.localScale = Vector3.one;

            bubbleGo.transform.localScale = BubbleSize*Vector3.one;
            
            var bubble = bubbleGo.GetComponent<Bubble>();

            return bubble;
        }

        public Bubble CreateBubble(Action<Bubble> onTapBubble)
        {
            _scaleCoeff = GameLayout.transform.localScale.x;

            var newBubble = CreateBubble("Bubble round!");

            // The round bubble rises straight up from the horizontal centre at the minimum speed,
            // with no sideways drift.
            var speed = new Vector2(0, MinYSpeed);

            var screenHeight = (int)(Screen.height / _scaleCoeff);
            var y = -screenHeight * 0.6f - newBubble.Background.width;
            var startPosition = new Vector2(0, y);
            newBubble.BubbleLayout.localPosition = startPosition;

            var bubbleVisualType = _random.Next(BubbleTypeMaxIndex + 1);

            // This Init overload takes no letter and no destroy callback; taps go to the caller's
            // onTapBubble.
            newBubble.Init(ColorIndex, bubbleVisualType, speed, startPosition, onTapBubble);

            return newBubble;
        }
    }

}
