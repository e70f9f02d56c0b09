/*
 * Runs a bowling-style matching round in which the player sends the current ball toward a target,
 * and that target's answer is checked against the current card task. Each round generates six
 * tasks and puts their words on the card stack and the answer slots. Pointer batches go through
 * OnPointerManipulate, which ignores input while the ball or the shutters animate, then tries
 * voicing an answer, voicing the card, a tap and finally a swipe. A correct hit closes the
 * shutters and sends the card away, then either shows rewards at six hits or moves on to the next
 * task and card; a miss only returns the ball. Ball colors rotate through a shared shuffled
 * palette each time the ball goes back to start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.Scripts.Pages.Bowling;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class BowlingPage : PageBase
    {
        /// <summary>
        /// Played when a shutter animation starts and stopped from each answer's completion
        /// callback.
        /// </summary>
        private const string ShutterOpenSoundName = "rhyming_words/rhyming_words_score_window_opening_CORRECTED4";
        public BoxCollider CardsBoxCollider;
        public List<Ball> BallsFromBox = new List<Ball>();
        public Ball CurrentBall;
        public Vector2 BallStartPosition;
        public List<BallTargetPosition> TargetPositions = new List<BallTargetPosition>();
        public List<Card> Cards = new List<Card>();
        public List<Answer> Answers = new List<Answer>();
        public PointerManipulationReporter ManipulationReporter;
        /// <summary>
        /// Screen-pixel limit on the distance between Down and Up for the gesture to count as a
        /// tap.
        /// </summary>
        public float TapEpsilon = 50;
        /// <summary>
        /// Screen-pixel limit on how far from the ball's on-screen position a swipe may begin.
        /// </summary>
        public float StartSwipeEpsilon = 50;
        /// <summary>
        /// Pointer whose gesture is being tracked; null means no gesture. It is set on Down and
        /// cleared after a tap, a swipe or a voiced item, or when the pointer drops out of a batch.
        /// </summary>
        public int? ActivePointerId;
        public Vector3 StartManipulationPosition;
        public float StartTimeManipulation;
        public List<Color> BallsColors = new List<Color>();
        public Card CurrentCard;

        /// <summary>
        /// Correct hits in the current round; it also indexes the depth-ordered card stack and
        /// drives the single-digit display (value % 10).
        /// </summary>
        public int DisplayCount;
        public UISprite GameDisplay;

        private List<BowlingCardTask> _cardTasks;
        private int _currentTaskIndex;

        /// <summary>
        /// True from the start of a shutter animation until an answer's completion callback clears
        /// it; pointer input is ignored meanwhile.
        /// </summary>
        private bool _shutterAnimating;

        protected override void Start()
        {
            base.Start();

            ManipulationReporter.Manipulated += OnPointerManipulate;

            // Shuffles a copy so the inspector list keeps its order. The palette needs
            // BallsFromBox.Count + 1 colors: with 4 box balls the current ball takes colors[4].
            var colors = new List<Color>(BallsColors);
            colors.Shuffle();

            for (var i = 0; i < BallsFromBox.Count; i++)
                BallsFromBox[i].SetColor(colors[i]);

            CurrentBall.SetColor(colors[BallsFromBox.Count]);
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            // Reset because the page may have been left while a shutter callback was still
            // pending.
            _shutterAnimating = false;

            foreach (var answer in Answers)
                answer.CloseShutter();

            CurrentBall.StartPosition = BallStartPosition;
            BallToStart();
            // InitRound must run before InitSet, because InitSet reads the tasks and DisplayCount
            // that InitRound sets.
            InitRound();
            InitSet();

            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        private void InitRound()
        {
            DisplayCount = 0;
            GameDisplay.spriteName = (DisplayCount % 10).ToString();
            PrepareTasks();
            InitCards();
        }

        private void PrepareTasks()
        {
            // Six tasks, matching the six correct hits that trigger rewards in CheckAnswer.
            _cardTasks = BowlingCardTask.GenerateTasks(6);
            _currentTaskIndex = 0;
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            StartIntro();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            BallToStart();
            CancelAllAnimations();

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }

        private void StartIntro()
        {
            Application.AppMediaPlayer.PlaySoundsLine
                (
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(0.2),
                    "Bowling/bowling_intro1",
                    "Bowling/bowling_intro2"
                );
            // The shutters start opening at once, in parallel with the intro lines, so input stays
            // locked until they finish.
            OpenShutter();
        }

        private void OnPointerManipulate(object sender, List<Pointer> pointers)
        {
            // While the ball flies, Down events are not recorded, so a gesture begun mid-flight is
            // lost entirely.
            if (CurrentBall.IsAnimated)
                return;

            if (_shutterAnimating)
                return;

            // Only the first Down in the batch is taken, and it replaces any pointer already being
            // tracked.
            var newPointer = pointers.FirstOrDefault(p => p.Action == PointerActionEnum.Down);
            if (newPointer != null)
            {
                ActivePointerId = newPointer.Id;
                StartManipulationPosition = newPointer.Position;
                StartTimeManipulation = Time.timeSinceLevelLoad;
            }

            if (ActivePointerId == null)
                return;

            // If the tracked pointer is absent from this batch, the gesture is dropped.
            var activePointer = pointers.FirstOrDefault(p => p.Id == ActivePointerId);
            if (activePointer == null)
            {
                ActivePointerId = null;
                return;
            }

            // Voicing is checked before tap and swipe, so an Up inside an answer or the card area
            // voices that item instead of throwing the ball.
            if (VoiceAnswerIfTapped(activePointer))
                return;

            if (VoiceCardIfTapped(activePointer))
                return;

            // An Up farther than TapEpsilon from the start matches neither branch, so the id stays
            // set until the next Down or until the pointer disappears.
            if (activePointer.Action == PointerActionEnum.Up && TapAllowed(StartManipulationPosition, activePointer.Position))
            {
                Tap(StartManipulationPosition);
                ActivePointerId = null;
            }
            else if (activePointer.Action == PointerActionEnum.Move && SwipeAllowed(StartManipulationPosition, activePointer.Position))
            {
                Swipe(StartManipulationPosition, activePointer.Position);
                ActivePointerId = null;
            }
        }

        /// <summary>
        /// Both the start and the end of the gesture must lie inside the card collider, so a drag
        /// that merely ends on the card does not voice it.
        /// </summary>
        private bool VoiceCardIfTapped(Pointer pointer)
        {
            if (pointer.Action == PointerActionEnum.Up)
            {
                var worldPointPosition = UICamera.mainCamera.ScreenToWorldPoint(pointer.Position);
                var worldPointStartPosition = UICamera.mainCamera.ScreenToWorldPoint(StartManipulationPosition);
                if (CardsBoxCollider.bounds.Contains(worldPointPosition))
                {
                    if (CardsBoxCollider.bounds.Contains(worldPointStartPosition))
                    {
                        CurrentCard.Voice();
                        ActivePointerId = null;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool VoiceAnswerIfTapped(Pointer pointer)
        {
            if (pointer.Action == PointerActionEnum.Up)
            {
                var worldPointPosition = UICamera.mainCamera.ScreenToWorldPoint(pointer.Position);
                var worldPointStartPosition = UICamera.mainCamera.ScreenToWorldPoint(StartManipulationPosition);
                // The first answer that contains both the release point and the start point wins.
                var answerTapped = Answers.FirstOrDefault(a => a.ContainsPoint(worldPointPosition) && a.ContainsPoint(worldPointStartPosition));
                if (answerTapped != null)
                {
                    answerTapped.VoiceAnswer();
                    ActivePointerId = null;
                    return true;
                }
            }
            return false;
        }

        private bool SwipeAllowed(Vector2 startPosition, Vector2 endPosition)
        {
            // Maps the ball's world position to screen pixels, taking one world unit as half the
            // screen height with the origin at the centre. On a 1920×1080 screen, a ball at (0,
            // -0.5) maps to (960, 270).
            var ballPosition = (Vector2)CurrentBall.transform.position * Screen.height * 0.5f + new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

            var dist1 = (startPosition - ballPosition).magnitude;
            var dist2 = (startPosition - endPosition).magnitude;
            return dist1 < StartSwipeEpsilon && dist2 > 3; // 3 is hand drag epsilon
        }

        private bool TapAllowed(Vector2 startPosition, Vector2 endPosition)
        {
            return (startPosition - endPosition).magnitude < TapEpsilon;
        }

        /// <summary>
        /// Chooses the target whose direction from the ball best matches the swipe, by the dot
        /// product of unit vectors (the cosine). For a swipe straight up, a target straight above
        /// scores 1 and one up-left at 45° scores about 0.707.
        /// </summary>
        private void Swipe(Vector2 startPosition, Vector2 endPosition)
        {
            var swipeDirection = endPosition - startPosition;
            // Starting at float.MinValue means any target with a finite score is taken, so the
            // result is null only when TargetPositions is empty.
            var maxDelta = float.MinValue;
            BallTargetPosition targetPosition = null;
            foreach (var targetPos in TargetPositions)
            {
                var directionToTarget = (Vector2)(targetPos.transform.localPosition - CurrentBall.transform.localPosition);
                var delta = Vector2.Dot(directionToTarget.normalized, swipeDirection.normalized);
                if (delta > maxDelta)
                {
                    maxDelta = delta;
                    targetPosition = targetPos;
                }
            }

            if (targetPosition != null)
            {
                // Swipe speed in pixels per second since Down. A 500 px/s swipe gives a factor of
                // 100/500 = 0.2, while a tap passes 1.
                var swipeSpeed = swipeDirection.magnitude / (Time.timeSinceLevelLoad - StartTimeManipulation);
                MoveBallToPosition(targetPosition, 100f / swipeSpeed);
            }
        }

        private void Tap(Vector2 position)
        {
            var worldPoint = UICamera.mainCamera.ScreenToWorldPoint(position);
            // Only a release inside a target's collider throws the ball; a tap anywhere else is
            // ignored.
            var targetPosition = TargetPositions.FirstOrDefault(tp => tp.BoxCollider.bounds.Contains(worldPoint));
            if (targetPosition == null)
                return;

            MoveBallToPosition(targetPosition, 1);
        }

        private void MoveBallToPosition(BallTargetPosition targetPosition, float speedFactor)
        {
            // The answer is judged only once the ball animation completes.
            CurrentBall.AnimateTo(targetPosition, speedFactor, () => CheckAnswer(targetPosition));
        }

        private void CheckAnswer(BallTargetPosition targetPosition)
        {
            if (_cardTasks[_currentTaskIndex].Match(targetPosition.Answer.Value))
            {
                Debug.Log("correct answer");
                Application.AppMediaPlayer.PlayCorrectSound();

                // BallToStart also rotates the colors, so the next throw uses the next ball's
                // color.
                BallToStart();
                DisplayCount++;

                CloseShutter();
                // The card slides 1200 units along x. The display update and the next set wait for
                // this animation to finish, and by then DisplayCount is already incremented, so
                // InitNextCard picks the next card.
                CurrentCard.GoAwayAnimation(new Vector2(1200, 0),
                    () =>
                    {
                        GameDisplay.spriteName = (DisplayCount % 10).ToString();
                        // The sixth correct hit ends the round with rewards, and no new set is
                        // prepared.
                        if (DisplayCount >= 6)
                        {
                            ((Application)ApplicationBase.Current).ShowRewards(true);
                        }
                        else
                        {
                            GoToNextTask();
                            InitSet();

                            Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_score", false);
                            OpenShutter();
                        }
                    });

            }
            else
            {
                Debug.Log("incorrect answer");
                Application.AppMediaPlayer.PlayIncorrectSound();
                // On a miss, the task, the card and the counter stay the same and only the ball
                // returns.
                BallToStart();
            }
        }

        private void CloseShutter()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ShutterOpenSoundName, false);
            _shutterAnimating = true;
            foreach (var answer in Answers)
                answer.AnimateShutterClosing(() =>
                {
                    Application.AppMediaPlayer.StopSoundEffect(ShutterOpenSoundName);
                    _shutterAnimating = false;
                });
        }

        private void OpenShutter()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ShutterOpenSoundName, false);
            _shutterAnimating = true;
            foreach (var answer in Answers)
                answer.AnimateShutterOpening(() =>
                {
                    Application.AppMediaPlayer.StopSoundEffect(ShutterOpenSoundName);
                    _shutterAnimating = false;
                });
        }

        private void InitSet()
        {
            InitNextCard();
            SetAnswers();
        }

        private void GoToNextTask()
        {
            // Wraps to 0. With six tasks and rewards at six hits, a round ends before the wrap is
            // reached.
            _currentTaskIndex++;
            if (_currentTaskIndex >= _cardTasks.Count)
                _currentTaskIndex = 0;
        }

        private void SetAnswers()
        {
            // Answer i takes word i, so WordsForAnswers needs at least Answers.Count entries.
            for (var i = 0; i < Answers.Count; i++)
                Answers[i].SetValueAndPicture(_cardTasks[_currentTaskIndex].WordsForAnswers[i]);
        }

        private void InitNextCard()
        {
            // Cards are ordered by descending depth and DisplayCount of them are skipped. With
            // DisplayCount 2, the third-highest card is current; the result is null once
            // DisplayCount reaches Cards.Count.
            CurrentCard = Cards.OrderByDescending(c => c.Depth).Skip(DisplayCount).FirstOrDefault();
        }

        private void InitCards()
        {
            for (var i = 0; i < Cards.Count; i++)
            {
                // Tasks are assigned in reverse: Cards[0] gets the last task and Cards[Count-1]
                // gets task 0, so _cardTasks needs at least Cards.Count entries.
                Cards[i].SetValueAndPicture(_cardTasks[Cards.Count - (i + 1)].WordForCard);
                Cards[i].MoveToStartPosition();
                Cards[i].gameObject.SetActive(true);
            }
        }

        private void BallToStart()
        {
            CurrentBall.ToStart();

            ShiftBallsColors();
        }

        /// <summary>
        /// Rotates colors one step. With the current ball red and box balls [green, blue], the
        /// current ball becomes green and the box becomes [blue, red]. First and Last throw if
        /// BallsFromBox is empty.
        /// </summary>
        private void ShiftBallsColors()
        {
            var color = CurrentBall.Color;

            CurrentBall.SetColor(BallsFromBox.First().Color);

            for (var i = 0; i < BallsFromBox.Count - 1; i++)
            {
                BallsFromBox[i].SetColor(BallsFromBox[i + 1].Color);
            }

            BallsFromBox.Last().SetColor(color);
        }

        private void CancelAllAnimations()
        {
            foreach (var card in Cards)
                card.CancelAnimations();

            foreach (var answer in Answers)
                answer.CancelAnimations();
        }
    }
}
