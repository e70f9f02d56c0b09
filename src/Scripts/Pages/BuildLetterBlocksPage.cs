/*
 * Runs a letter-block game page with a rotatable cube and a row of four draggable answer tiles,
 * one of which matches the current letter. When the page is entered, the cube's four side faces
 * are reset so that the near face shows the letter and the other three are empty. Touch input
 * either grabs a tile and drags it toward the cube or, when no tile is hit, spins the cube by
 * horizontal drag and snaps it to the nearest face on release. Dropping the matching tile on an
 * empty visible face fills and unlocks that face. A fresh answer set then slides in, or, once all
 * four faces are unlocked, the letter is saved as passed and lamps, buttons and rewards follow.
 * Timers added as components drive reminders, delays and hints, and the navigation handlers set
 * these up and tear them down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.BuildBlocks;
using Assets.Scripts.Pages.MakeWords;
using UnityEngine;

namespace Assets.Scripts.Pages {
    public class BuildLetterBlocksPage : GamePageBase {
        /// <summary>
        /// Longest press, in seconds, whose release still counts as a tap in TapDetected.
        /// </summary>
        private const float ClickTimeDeltaSec = 0.400F;
        /// <summary>
        /// Largest cube rotation, in degrees, between press and release that still counts as a tap.
        /// </summary>
        private const int ClickDeltaAngle = 40;
        public string FolderForegrounds = "Images/LearnSounds/Cube/";
        public string NameFormat = "{0}_{1}";
        /// <summary>
        /// Fraction of screen height used as the drop radius in IsAnswerNearlyCube; on a 1000 px
        /// tall screen a tile must land within 150 px of the target point.
        /// </summary>
        public float EpsilonAnswerMatch = 0.15f;
        private const string SoundSlideName = "first_letter_sound/first_letter_sound_new_items_slide";
        public LampsManager LampsManager;
        public PointerManipulationReporter TouchReporter;
        public Cube3D Cube3D;
        public Curtan Curtan;
        public HintHand HintHand;
        /// <summary>
        /// Name of the face item voiced last, so that VoiceVisibleItem(true) does not repeat it
        /// after every cube snap.
        /// </summary>
        private string _lastSoundedItem;

        /// <summary>
        /// Index into _allLetters; SetLetter wraps -1 to the highest unlocked index and anything
        /// above that back to 0.
        /// </summary>
        public int CurrentLetterIndex;
        public string CurrentLetter;

        private List<string> _allLetters;
        /// <summary>
        /// Set to 2 by SetLetter and incremented before each new answer set; passed to the answer
        /// set and used by PasteSticker to choose hint sounds.
        /// </summary>
        public int QuestionIndex;
        public GameObject AnswerContainer;
        public GameObject AnswersSetPrefab;
        /// <summary>
        /// Id of the pointer driving the current drag of a tile or of the cube, or null when no
        /// touch is tracked.
        /// </summary>
        private int? _activPointerIndex;
        /// <summary>
        /// Radius in pixels around the screen centre within which a press can count as a tap on the
        /// cube; set in Start to a sixth of the screen width.
        /// </summary>
        private float _clickNearlyCubeDelta;
        /// <summary>
        /// Time at which the tracked touch began; TapDetected measures the press length from it.
        /// </summary>
        private DateTime _startTimeActivTouch;
        /// <summary>
        /// Start position of the tracked touch; tile moves and cube rotation are measured as
        /// offsets from it.
        /// </summary>
        private Vector3 _startPositionActivTouch;
        /// <summary>
        /// Cube angle at touch start; the drag rotation is added to it, and TapDetected compares it
        /// with the angle at release.
        /// </summary>
        private float _startManipulationAngle;
        private DispatcherTimer _reminderTimer;
        /// <summary>
        /// One-shot timer started after the curtain opens that starts the reminder timer 12 s later
        /// and then destroys itself.
        /// </summary>
        private DispatcherTimer _firstRunTime;
        /// <summary>
        /// True from navigation until the first touch, which snaps the cube from its initial 46
        /// degrees; while true, SetLetter leaves the angle alone.
        /// </summary>
        private bool _isFirstRan;
        /// <summary>
        /// Set currently on screen and hit-tested by TryHookAnswer; it is replaced by NextAnswers
        /// once the slide animation completes.
        /// </summary>
        public AnswersSet CurrentAnswers;
        /// <summary>
        /// Set that is being spawned and slid in; it is null between slides.
        /// </summary>
        public AnswersSet NextAnswers;
        /// <summary>
        /// Local position where a new answer set is spawned; the outgoing set slides to the negated
        /// x of this offset.
        /// </summary>
        public Vector2 NextSetOffset;
        public CubeAnswer ActivAnswer;

        /// <summary>
        /// Holds only the most recently created delay timer, so that InitTask can destroy a pending
        /// NextQuestion or AnswersGoAway when the letter changes.
        /// </summary>
        DispatcherTimer _answersDelayTimer;
        /// <summary>
        /// While true, ShowAnswers does nothing, so a new set cannot be spawned during a slide.
        /// </summary>
        bool _isAnswerAnimating;
        /// <summary>
        /// Time.time at which the grabbed tile's voice line ends; ShowLampsAndPrizeAfterDelay waits
        /// for it.
        /// </summary>
        double _voiceAnswerEndTime;
        /// <summary>
        /// Handle returned by PlaySoundsLine, kept so that StopIntro can cut the intro off when a
        /// tile is grabbed.
        /// </summary>
        List<string> _introSoundLine;
        public Scaler GameLayout;

        /// <summary>
        /// Created lazily and queried for device language and country to choose between sound
        /// variants.
        /// </summary>
        INativePlugin _nativePlugin;
        //-----------------------------------------------------
        private RepeatHint _nextButtonHintHand;

        /// <summary>
        /// Builds the 26 lowercase letters "a" to "z"; CurrentLetterIndex and the unlock counters
        /// index into this list.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            _allLetters = new List<string>();
            for(int i = 'a'; i <= 'z'; i++) {
                _allLetters.Add(((char)i).ToString());
            }
            // The next-button hint is only built here; it is started from the lamps timer once a
            // letter is finished.
            InitRepeatNextButtonHintHand();
        }


        protected override void Start() {
            base.Start();
            // All touch handling flows through OnTouchManipulated.
            TouchReporter.Manipulated += OnTouchManipulated;
            _clickNearlyCubeDelta = Screen.width * 0.166f;


            // While running, fires every 15 s and replays the reminder followed by the current
            // letter's voice; StartReminderTimer and StopReminderTimer control it.
            _reminderTimer = gameObject.AddComponent<DispatcherTimer>();
            _reminderTimer.Interval = TimeSpan.FromSeconds(15);
            _reminderTimer.Tick += delegate {
                Application.AppMediaPlayer.PlaySoundsLine("BuildLetterBlocks/reminder", GetLetterVoiceName(_allLetters[CurrentLetterIndex]));
            };
            Calculate3DCameraFieldOfView();
        }

        /// <summary>
        /// Maps a letter to its voice clip, e.g. "b" gives "BuildLetterBlocks/b_7".
        /// </summary>
        private string GetLetterVoiceName(string letterName) {
            return "BuildLetterBlocks/" + letterName + "_7";
        }

        /// <summary>
        /// The field of view shrinks as the screen gets wider: 16:9 gives 70/1.78+8 ≈ 47.4 degrees
        /// and 4:3 gives 70/1.33+8 = 60.5.
        /// </summary>
        private void Calculate3DCameraFieldOfView() {
            var scaleX = (float)Screen.width / (float)Screen.height;
            Cube3D.Camera.fieldOfView = 70 / scaleX + 8;
        }

        private void StopReminderTimer() {
            _reminderTimer.Stop();
        }
        /// <summary>
        /// Stops the timer before beginning it again; this is called after every tile release and
        /// when the first-run timer fires.
        /// </summary>
        private void StartReminderTimer() {
            _reminderTimer.Stop();
            _reminderTimer.Begin();
        }

        /// <summary>
        /// Handles every touch report. While no pointer is tracked, a press either grabs a tile or
        /// starts a cube drag; later reports from the same pointer id move the tile or rotate the
        /// cube until release, which drops the tile or snaps the cube.
        /// </summary>
        private void OnTouchManipulated(object sender, List<Pointer> pointers) {
            // The first touch after navigation snaps the cube from 46 to 90 degrees; because
            // Animate sets AnimationRan, the check below also swallows this touch.
            if(_isFirstRan) {
                _isFirstRan = false;
                Cube3D.Animate(null);
            }
            // Touches are ignored while a snap animation runs, so the angle cannot be changed
            // mid-animation.
            if(Cube3D.AnimationRan) {
                return;
            }

            //Нажатие
            if(_activPointerIndex == null) {
                // A tile under any pointer takes priority; only when none is hit does the first
                // pointer that is down or moving start a cube drag.
                TryHookAnswer(pointers);
                if(ActivAnswer == null) {
                    var pointer = pointers.FirstOrDefault(p => p.Action == PointerActionEnum.Down || p.Action == PointerActionEnum.Move);
                    if(pointer != null) {
                        _startTimeActivTouch = DateTime.Now;
                        _activPointerIndex = pointer.Id;
                        _startPositionActivTouch = pointer.Position;
                        _startManipulationAngle = Cube3D.GetAngle();
                    }
                }
            }

            if(_activPointerIndex != null) {
                var pointer = pointers.FirstOrDefault(p => p.Id == _activPointerIndex);
                // If the tracked pointer is missing from this report, the gesture is dropped
                // without snapping the cube or returning the tile.
                if(pointer == null) {
                    _activPointerIndex = null;
                    ActivAnswer = null;
                    return;
                }

                if(ActivAnswer != null) {
                    if(pointer.Action == PointerActionEnum.Up) {
                        StartReminderTimer();
                        // On release near the cube, only the matching letter dropped on an empty
                        // visible face is pasted; a wrong letter returns to its slot, and a filled
                        // face also plays a hint.
                        if(IsAnswerNearlyCube()) {
                            var visibleFace = Cube3D.GetVisibleFace();
                            Debug.Log("Cube3D.GetVisibleFace().IsEmpty:" + visibleFace.IsEmpty);
                            if(visibleFace.IsEmpty) {
                                if(ActivAnswer.Letter != CurrentLetter) {
                                    ActivAnswer.MoveToStartAnimation(true);
                                } else {
                                    PasteSticker(visibleFace);
                                }
                            } else {
                                ActivAnswer.MoveToStartAnimation(true);
                                Application.AppMediaPlayer.PlaySound("empty_side_hint");
                            }
                        } else {
                            Debug.Log("IsAnswerNearlyCube():" + IsAnswerNearlyCube());
                            // A tile released away from the cube goes back with a false argument,
                            // unlike the returns above.
                            ActivAnswer.MoveToStartAnimation(false);
                        }
                        ActivAnswer = null;
                        _activPointerIndex = null;
                    } else if(pointer.Action == PointerActionEnum.Move) {
                        // The offset from the grab point is divided by the layout's x scale on
                        // both axes to convert pixels into layout units; at scale 2, a 100 px drag
                        // moves the tile 50 units.
                        ActivAnswer.MoveTo(new Vector2((pointer.Position - _startPositionActivTouch).x / GameLayout.transform.localScale.x,
                                                        (pointer.Position - _startPositionActivTouch).y / GameLayout.transform.localScale.x));
                    }
                } else {
                    //Куб
                    if(pointer.Action == PointerActionEnum.Up) {
                        // Clearing the id first means the next press starts a new gesture.
                        _activPointerIndex = null;
                        if(TapDetected()) {
                            // A quick tap voices the current face without the last-sound check;
                            // the snap callback voices again only if the face changed.
                            VoiceVisibleItem(false);
                        }
                        Cube3D.Animate(OnCubeAnimationFinished);
                    } else {
                        var p = pointer.Position;
                        var deltaX = _startPositionActivTouch.x - p.x;
                        // A drag across the full screen width turns the cube 540 degrees; dragging
                        // left makes deltaX positive and increases the angle.
                        Cube3D.SetAngle(_startManipulationAngle + (deltaX / Screen.width) * 540f);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the visible face with the dragged tile's image and unlocks it, then either
        /// finishes the letter or schedules the next answer set.
        /// </summary>
        private void PasteSticker(CubeFace visibleFace) {
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_place_to_cube_CORRECTED", false);
            visibleFace.UpdateForeground(FolderForegrounds, ActivAnswer.Name);
            ActivAnswer.Hide();
            MarkFaceAsUnlocked(visibleFace);

            // QuestionIndex is 2 at the first placement and 3 at the second, so those two
            // placements get a hint 1.5 s later and later placements get none.
            if(QuestionIndex < 4) {
                string sound = null;
                if(QuestionIndex == 2) {
                    sound = "BuildLetterBlocks/turn_the_letter_cube";
                }
                if(QuestionIndex == 3) {
                    sound = "BuildLetterBlocks/next_side_hint";
                }
                if(!string.IsNullOrEmpty(sound)) {
                    Application.AppMediaPlayer.DeferredSoundPlay(sound, 1500, false);
                }
            }

            // SetCubeFaces unlocks the near face, so the third placed tile completes the cube.
            if(Cube3D.IsUnlocked()) {
                StopReminderTimer();
                MarkCurrentLetterAsUnlocked();
                Application.AppOptions.BuildBlocks_PassedLettersCountToReward++;
                // The answers slide away 500 ms after the lamps appear, plus the 1500 ms that
                // AnswersGoAwayAfterDelay adds.
                var delay = ShowLampsAndPrizeAfterDelay();
                AnswersGoAwayAfterDelay(delay + TimeSpan.FromMilliseconds(500));
            } else {
                NextQuestionAfterDelay(TimeSpan.FromMilliseconds(1500));
            }
        }

        /// <summary>
        /// Stores the number of letters passed, capped at 26, and never lowers the stored value:
        /// finishing "c" (index 2) with 1 stored writes 3, and replaying "a" with 3 stored keeps 3.
        /// </summary>
        void MarkCurrentLetterAsUnlocked() {
            var maxLetterIndex = Math.Min(_allLetters.Count, CurrentLetterIndex + 1);
            maxLetterIndex = Math.Max(Application.AppOptions.BuildBlocks_LastUnlockedLetter, maxLetterIndex);
            Application.AppOptions.BuildBlocks_LastUnlockedLetter = maxLetterIndex;
        }

        /// <summary>
        /// A tap needs a release within 0.4 s, a press near the screen centre and a cube turn under
        /// 40 degrees; DeltaAngle handles wrap-around, so 350 to 10 degrees counts as 20.
        /// </summary>
        bool TapDetected() {
            var detectClickTimeDelta = DateTime.Now - _startTimeActivTouch;
            var x = _startPositionActivTouch.x - Screen.width * 0.5f;
            var y = _startPositionActivTouch.y - Screen.height * 0.5;
            return detectClickTimeDelta.TotalSeconds < ClickTimeDeltaSec
                && Math.Sqrt(x * x + y * y) < _clickNearlyCubeDelta
                && Math.Abs(Mathf.DeltaAngle(_startManipulationAngle, Cube3D.GetAngle())) < ClickDeltaAngle;
        }

        /// <summary>
        /// Waits the given delay plus 1.5 s before sliding the answers off.
        /// </summary>
        void AnswersGoAwayAfterDelay(TimeSpan delayForLamps) {
            _answersDelayTimer = gameObject.AddComponent<DispatcherTimer>();
            _answersDelayTimer.DestroyOnDisable = true;
            _answersDelayTimer.Interval = delayForLamps + TimeSpan.FromMilliseconds(1500);
            _answersDelayTimer.Tick += delegate {
                AnswersGoAway();
            };
            _answersDelayTimer.Begin();
        }

        private void MarkFaceAsUnlocked(CubeFace visibleFace) {
            visibleFace.IsEmpty = false;
            visibleFace.IsUnlocked = true;
        }

        /// <summary>
        /// Waits until the grabbed tile's voice has ended, plus 0.5 s; with 1.2 s of voice left the
        /// interval is 1.7 s. The interval is returned so that the answer exit can be chained after
        /// it.
        /// </summary>
        TimeSpan ShowLampsAndPrizeAfterDelay() {
            bool soundAmswerPlayed = Time.time >= _voiceAnswerEndTime;

            var timer = gameObject.AddComponent<DispatcherTimer>();
            timer.Interval = soundAmswerPlayed
                                            ? TimeSpan.FromSeconds(0.5f)
                                            : TimeSpan.FromSeconds(_voiceAnswerEndTime - Time.time) + TimeSpan.FromSeconds(0.5f);

            timer.DestroyOnDisable = true;
            timer.Tick += delegate {
                ShowHideButtons();
                StartHintHand();
                LampsManager.OnLamps(true);

                // Every third passed letter shows the reward and resets the counter.
                if(Application.AppOptions.BuildBlocks_PassedLettersCountToReward % 3 == 0) {
                    Application.AppOptions.BuildBlocks_PassedLettersCountToReward = 0;
                    ((Application)ApplicationBase.Current).ShowRewards(false);
                }
            };
            timer.Begin();
            return timer.Interval;
        }

        void NextQuestion() {
            QuestionIndex++;
            ShowAnswers(CurrentLetter);
        }

        void NextQuestionAfterDelay(TimeSpan delay) {
            _answersDelayTimer = gameObject.AddComponent<DispatcherTimer>();
            _answersDelayTimer.DestroyOnDisable = true;
            _answersDelayTimer.Interval = delay;
            _answersDelayTimer.Tick += delegate {
                NextQuestion();
            };
            _answersDelayTimer.Begin();
        }

        /// <summary>
        /// Takes the first tile hit by any pointer, raises it above the others and plays its letter
        /// and item voice; if no tile is hit, ActivAnswer is cleared.
        /// </summary>
        void TryHookAnswer(IEnumerable<Pointer> pointers) {
            foreach(var pointer in pointers) {
                if(CurrentAnswers == null) {
                    break;
                }
                foreach(var answer in CurrentAnswers.Answers) {
                    if(answer.ContainPoint(pointer.Position)) {
                        _activPointerIndex = pointer.Id;
                        ActivAnswer = answer;
                        CurrentAnswers.DownDepthAnswers();
                        // DownDepthAnswers lowers the whole set first, so setting the depth to 10
                        // draws the dragged tile on top.
                        ActivAnswer.View.depth = 10;
                        _startTimeActivTouch = DateTime.Now;
                        _startPositionActivTouch = pointer.Position;

                        StopIntro();
                        Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_grab");
                        // For "z_1" and "z_4" on an en-US device the clip with "_US" appended is
                        // used; the plugin is only created when one of these names is grabbed.
                        bool overrideNamesService = ActivAnswer.Name == "z_1" || ActivAnswer.Name == "z_4";
                        if(overrideNamesService && _nativePlugin == null) {
                            _nativePlugin = new NativePluginFactory().GetNativePlugin();
                        }
                        
                        bool us_gb = overrideNamesService && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US";
                        if(overrideNamesService && us_gb) {
                            Application.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromMilliseconds(235), TimeSpan.FromMilliseconds(110),
                                GetLetterVoiceName(ActivAnswer.Letter), ActivAnswer.Name + "_US");
                        }
                        else {
                            Application.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromMilliseconds(235), TimeSpan.FromMilliseconds(110),
                                GetLetterVoiceName(ActivAnswer.Letter), ActivAnswer.Name);
                        }

                        // The end-time estimate sums both clip durations with the same 235 ms and
                        // twice the 110 ms passed to PlaySoundsLine.
                        var duration = 
                            ApplicationBase.MediaPlayer.GetSoundDuration(GetLetterVoiceName(ActivAnswer.Letter)) + 
                            (overrideNamesService && us_gb ? 
                                ApplicationBase.MediaPlayer.GetSoundDuration(ActivAnswer.Name + "_US") : 
                                ApplicationBase.MediaPlayer.GetSoundDuration(ActivAnswer.Name)) + 
                            TimeSpan.FromMilliseconds(235) + TimeSpan.FromMilliseconds(110*2);
                        _voiceAnswerEndTime = Time.time + duration.TotalSeconds;
                        return;
                    }
                }
            }
            ActivAnswer = null;
        }

        /// <summary>
        /// Callback for the snap animation; it voices an unlocked, filled face only if it differs
        /// from the last one voiced.
        /// </summary>
        void OnCubeAnimationFinished() {
            var visibleFace = Cube3D.GetVisibleFace();
            if(visibleFace.IsUnlocked && !visibleFace.IsEmpty) {
                VoiceVisibleItem(true);
            }
        }

        public override void OnNavigatedTo(object arg) {
            base.OnNavigatedTo(arg);
            Curtan.Close();
            TouchReporter.enabled = true;
            // When every letter is unlocked, play resumes at the saved index; otherwise it starts
            // at the stored count of passed letters, e.g. 3 passed gives index 3, "d".
            CurrentLetterIndex = AllLettersUnlocked ? Application.AppOptions.BuildBlocks_CurrentLetterIndex : Application.AppOptions.BuildBlocks_LastUnlockedLetter;
            // The cube starts at 46 degrees, between two faces, until the first touch snaps it.
            Cube3D.SetAngle(46);
            _isFirstRan = true;
            SetLetter();
            LampsManager.OnLamps(false);
            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        /// <summary>
        /// Destroys both answer sets and clears the slide flag, leaving no tiles for the next
        /// visit.
        /// </summary>
        void RemoveAllAnswers() {
            if(CurrentAnswers != null) {
                Destroy(CurrentAnswers.gameObject);
                CurrentAnswers = null;
            }
            if(NextAnswers != null) {
                Destroy(NextAnswers.gameObject);
                NextAnswers = null;
            }
            _isAnswerAnimating = false;
        }  

        /// <summary>
        /// Touch stays disabled until the curtain has opened; then the intro plays, and the
        /// reminder starts 12 s after this call.
        /// </summary>
        public override void OnNavigatedToCompleted() {
            base.OnNavigatedToCompleted();
            Cube3D.RootLayout.SetActive(true);
            StopReminderTimer();
            if(_firstRunTime != null) {
                Destroy(_firstRunTime);
            }
            _firstRunTime = gameObject.AddComponent<DispatcherTimer>();
            _firstRunTime.Interval = TimeSpan.FromSeconds(12);
            _firstRunTime.Tick += delegate
	        {
		        _firstRunTime.Stop();
		        NGUITools.Destroy(_firstRunTime);
		        StartReminderTimer();
	        };
            _firstRunTime.Begin();
            TouchReporter.enabled = false;
            Curtan.OpenAnimation(() => {
                TouchReporter.enabled = true;
                PlayIntro();
            });
        }

        /// <summary>
        /// maxLetterIndex is min(25, letters passed): with 3 passed, Next from index 3 wraps to 0
        /// and Prev from 0 goes to 3.
        /// </summary>
        void SetLetter() {
            var maxLetterIndex = Math.Min(_allLetters.Count - 1, Application.AppOptions.BuildBlocks_LastUnlockedLetter);
            if(CurrentLetterIndex < 0) {
                CurrentLetterIndex = maxLetterIndex;
            }
            if(CurrentLetterIndex > maxLetterIndex) {
                CurrentLetterIndex = 0;
            }
            if(!_isFirstRan) {
                Cube3D.SetAngle(0);
            }
            ShowHideButtons();
            var currentLetter = _allLetters[CurrentLetterIndex];
            SetCubeFaces(currentLetter);
            CurrentLetter = currentLetter;
            Application.AppOptions.BuildBlocks_CurrentLetterIndex = CurrentLetterIndex;
            // Resets the question counter so that PasteSticker's hints play again for this letter.
            QuestionIndex = 2;
            ShowAnswers(currentLetter);
        }

        /// <summary>
        /// Builds four choices: three shuffled distractors without the current letter or its
        /// confusable partner, plus the correct letter, then shuffled again; the set is spawned at
        /// NextSetOffset and slid in.
        /// </summary>
        void ShowAnswers(string currentLetter) {
            if(_isAnswerAnimating) {
                return;
            }
            var possibleAnswers = new List<string>(_allLetters);
            possibleAnswers.Shuffle();
            var answersChange = RemoveSameLetters(possibleAnswers, currentLetter).Take(3).ToList();
            answersChange.Add(currentLetter);
            answersChange.Shuffle();
            var go = Instantiate(AnswersSetPrefab) as GameObject;
            go.transform.parent = AnswerContainer.transform;
            go.transform.localScale = Vector2.one;
            go.transform.localPosition = NextSetOffset;
            NextAnswers = go.GetComponent<AnswersSet>();
            NextAnswers.SetAnswers(answersChange, QuestionIndex, NameFormat, FolderForegrounds);
            NextAnswers.DownDepthAnswers();
            if(CurrentAnswers != null) {
                CurrentAnswers.DownDepthAnswers();
            }
            ScrollToNextAnswers();
        }

        /// <summary>
        /// Slides the new set to x 0 and the old set to the negated offset; on completion the old
        /// set is destroyed and the new one becomes CurrentAnswers.
        /// </summary>
        void ScrollToNextAnswers() {
            Application.AppMediaPlayer.PlaySoundEffect(SoundSlideName, false);
            _isAnswerAnimating = true;
            NextAnswers.MoveToAnimation(0, () => {
                _isAnswerAnimating = false;
                if(CurrentAnswers != null) {
                    Destroy(CurrentAnswers.gameObject);
                }
                CurrentAnswers = NextAnswers;
                NextAnswers = null;
                Application.AppMediaPlayer.StopSoundEffect(SoundSlideName);
                
            });
            if(CurrentAnswers != null && CurrentAnswers.gameObject.activeSelf) {
                CurrentAnswers.MoveToAnimation(-NextSetOffset.x, null);
            }
        }
        /// <summary>
        /// Slides the current set off screen and clears the reference when the slide ends.
        /// </summary>
        void AnswersGoAway() {
            if(CurrentAnswers != null && CurrentAnswers.gameObject.activeSelf) {
                _isAnswerAnimating = true;
                Application.AppMediaPlayer.PlaySoundEffect(SoundSlideName, false);
                CurrentAnswers.MoveToAnimation(-NextSetOffset.x, () => {
                    _isAnswerAnimating = false;
                    CurrentAnswers = null;
                    Application.AppMediaPlayer.StopSoundEffect(SoundSlideName);
                });
            }
        }

        /// <summary>
        /// Removes the letter itself and, for c/k and a/x, its partner, so 24 candidates remain for
        /// those letters and 25 for the rest.
        /// </summary>
        private IEnumerable<string> RemoveSameLetters(IEnumerable<string> possibleLetters, string currentChar) {
            var possibleAnswers = new List<string>(possibleLetters);
            possibleAnswers.Remove(currentChar);
            switch(currentChar) {
                case "c":
                    possibleAnswers.Remove("k");
                    break;
                case "k":
                    possibleAnswers.Remove("c");
                    break;
                case "a":
                    possibleAnswers.Remove("x");
                    break;
                case "x":
                    possibleAnswers.Remove("a");
                    break;
            }
            return possibleAnswers;
        }

        /// <summary>
        /// Scales the tile's world position by half the screen height and measures its distance to
        /// the point (0, 12% of height); at 1000 px height the target is (0, 120) with a 150 px
        /// radius.
        /// </summary>
        bool IsAnswerNearlyCube() {
            const double x = 0;
            var y = Screen.height * 0.12f;
            var vec3 = ActivAnswer.transform.position * Screen.height * 0.5f;
            var objectX = vec3.x;
            var objectY = vec3.y;
            var dx = x - objectX;
            var dy = y - objectY;
            Debug.Log("dx:" + dx + " dy:" + dy);
            return Math.Sqrt(dx * dx + dy * dy) < EpsilonAnswerMatch * Screen.height;
        }

        void ShowHideButtons() {
            // Next is shown only for a passed letter or when all letters are unlocked; Prev is
            // hidden on the first letter unless all letters are unlocked.
            NextButton.SetActive(CurrentLetterUnlocked || AllLettersUnlocked);
            PrevButton.SetActive(CurrentLetterIndex > 0 || AllLettersUnlocked);
        }

        bool AllLettersUnlocked {
            // True once 26 or more letters have been passed.
            get { return _allLetters.Count <= Application.AppOptions.BuildBlocks_LastUnlockedLetter; }
        }

        bool CurrentLetterUnlocked {
            // A letter counts as passed when its index is below the stored count of passed
            // letters.
            get { return CurrentLetterIndex < Application.AppOptions.BuildBlocks_LastUnlockedLetter; }
        }

        /// <summary>
        /// SetLetter wraps the index, so stepping back from the first letter goes to the last
        /// unlocked one.
        /// </summary>
        public override void PrevTask() {
            CurrentLetterIndex--;
            InitTask();
        }

        public override void NextTask() {
            CurrentLetterIndex++;
            InitTask();
        }

        /// <summary>
        /// Hides the cube and destroys every pending timer and storyboard except the reminder timer
        /// before stopping all sounds.
        /// </summary>
        public override void OnNavigatedFrom() {
            base.OnNavigatedFrom();
            Cube3D.RootLayout.SetActive(false);
            CancelAllAnimations();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
            Curtan.Close();
        }

        public override void OnNavigatedFromCompleted() {
            base.OnNavigatedFromCompleted();
            RemoveAllAnswers();
        }

        /// <summary>
        /// Destroying the pending delay timer keeps a NextQuestion or AnswersGoAway from the
        /// previous letter from firing on the new one.
        /// </summary>
        void InitTask() {
            if(_isAnswerAnimating) {
                RemoveAllAnswers();
                _isAnswerAnimating = false;
            }
            if(_answersDelayTimer != null) {
                Destroy(_answersDelayTimer);
            }
            SetLetter();
            VoiceVisibleItem(false);
            StopHintHand();
        }

        private void PlayIntro()
        {
            _introSoundLine = Application.AppMediaPlayer.PlaySoundsLine("BuildLetterBlocks/beginning_sound_intro", GetLetterVoiceName(_allLetters[CurrentLetterIndex]));
        }

        private void StopIntro() {
            Application.AppMediaPlayer.StopSoundsLine(_introSoundLine);
        }

        /// <summary>
        /// Destroys the DispatcherTimers and Storyboards on this object and its children, except
        /// the reminder timer.
        /// </summary>
        void CancelAllAnimations() {
            var timers = gameObject.GetComponentsInChildren<DispatcherTimer>().Where(t => t != _reminderTimer);
            var anim = gameObject.GetComponentsInChildren<Storyboard>();

            foreach(var dispatcherTimer in timers) {
                Destroy(dispatcherTimer);
            }
            foreach(var storyboard in anim) {
                Destroy(storyboard);
            }
        }

        /// <summary>
        /// The near face shows the letter and counts as already unlocked; the other three are
        /// cleared and locked, so three placements finish a letter.
        /// </summary>
        private void SetCubeFaces(string letter) {
            Cube3D.NearFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.LeftFace.ClearForeground(NameFormat, FolderForegrounds);
            Cube3D.FarFace.ClearForeground(NameFormat, FolderForegrounds);
            Cube3D.RightFace.ClearForeground(NameFormat, FolderForegrounds);

            Cube3D.NearFace.IsUnlocked = true;
            Cube3D.LeftFace.IsUnlocked = false;
            Cube3D.FarFace.IsUnlocked = false;
            Cube3D.RightFace.IsUnlocked = false;
        }

        /// <summary>
        /// Plays the visible face's item if the face is unlocked and named; with checkLastSound
        /// set, the same item is not repeated. On en-US devices "z_1" and "z_4" get "_US" appended.
        /// </summary>
        private void VoiceVisibleItem(bool checkLastSound) {
            var visibleFace = Cube3D.GetVisibleFace();
            var soundName = visibleFace.Name;
            if(visibleFace.IsUnlocked && !string.IsNullOrEmpty(soundName)) {
                if(_lastSoundedItem != soundName || !checkLastSound) {
                    _lastSoundedItem = soundName;

                    _nativePlugin = new NativePluginFactory().GetNativePlugin();
                    bool us_gb = _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US";
                    bool overrideNamesService = soundName == "z_1" || soundName == "z_4";
                    if(overrideNamesService && us_gb) {
                        soundName = soundName + "_US";
                    }

                    Application.AppMediaPlayer.PlaySound(soundName, true);
                }
            }
        }

        /// <summary>
        /// The hand starts left of and below the button by 45% and 15% of its coordinate
        /// magnitudes; a button at (2, -1) gives (1.1, -1.15).
        /// </summary>
        private void ShowNextButtonHintHand() {
            var nextButtonPos = 
                new Vector3(
                    NextButton.transform.position.x - 0.45f * Math.Abs(NextButton.transform.position.x), 
                    NextButton.transform.position.y - 0.15f * Math.Abs(NextButton.transform.position.y));
            HintHand.ShowTapHint(
                nextButtonPos, 
                NextButton.transform.position, 
                TimeSpan.FromSeconds(0.4), 
                TimeSpan.FromSeconds(1.2), 
                TimeSpan.FromSeconds(0.75), 
                TimeSpan.FromSeconds(0.4));
        }

        /// <summary>
        /// Each repetition shows the tap hint on the Next button and returns 3 s to RepeatHint.
        /// </summary>
        private void InitRepeatNextButtonHintHand() {
            _nextButtonHintHand = 
                new RepeatHint(
                    gameObject, 
                    TimeSpan.FromSeconds(9), TimeSpan.FromSeconds(9), 3, 
                    () => {
                        ShowNextButtonHintHand();
                        return TimeSpan.FromSeconds(3);
                    });
        }
        private void StartHintHand() {
            _nextButtonHintHand.Start();
        }
        private void StopHintHand() {
            _nextButtonHintHand.Stop();
            // Also stops the hand itself, in case a hint is mid-animation.
            HintHand.Stop();
        }
    }
}
