/*
 * Teaches letter sounds on a 3D cube that the player turns by dragging horizontally; its four side
 * faces show pictures for the current letter. On release, a short tap near screen centre voices
 * the visible face at once. The cube then animates, and VoiceItemAndMarkFaceAsUnlocked voices and
 * unlocks the face it stops on. When Cube3D.IsUnlocked reports true, the letter counts as passed
 * and progress is saved in AppOptions. Balloons then grow for each newly passed letter, a
 * repeating hint points at the Next button, and every sixth passed letter shows rewards. Next and
 * Prev move only among letters up to the first unpassed one, wrapping at both ends.
 */
namespace Assets.Scripts.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.FenvilorLib.Unity3D.Animations;
    using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
    using Assets.FenvilorLib.Unity3D.Application;
    using Assets.FenvilorLib.Unity3D.Input;
    using Assets.FenvilorLib.Unity3D.NativePlugins;
    using Assets.FenvilorLib.Unity3D.Pages;
    using Assets.FenvilorLib.Unity3D.Timer;
    using Assets.Scripts.Pages.MakeWords;
    using UnityEngine;
    using Application = Assets.Scripts.Application;

    public class LearnSoundsPage : GamePageBase
    {
        /// <summary>
        /// Longest press, in seconds, that still counts as a tap.
        /// </summary>
        private const float ClickTimeDeltaSec = 0.4f;

        /// <summary>
        /// Largest turn of the cube, in degrees, during a press that still counts as a tap.
        /// </summary>
        private const int ClickDeltaAngle = 40;

        /// <summary />
        /// <remarks>Injected</remarks>
        public string FolderForegrounds = "Images/LearnSounds/Cube/";

        /// <summary />
        /// <remarks>Injected</remarks>
        public string NameFormat = "{0}_{1}";

        /// <summary />
        /// <remarks>Injected</remarks>
        public List<GameObject> Baloons;

        /// <summary />
        /// <remarks>Injected</remarks>
        public PointerManipulationReporter TouchReporter;

        /// <summary />
        /// <remarks>Injected</remarks>
        public Cube3D Cube3D;

        /// <summary />
        /// <remarks>Injected</remarks>
        public Curtan Curtan;

        /// <summary />
        /// <remarks>Injected</remarks>
        public HintHand HintHand;

        /// <summary />
        /// <remarks>Injected</remarks>
        public int CurrentLetterIndex;

        /// <summary />
        /// <remarks>Injected</remarks>
        public Vector3 StartPositionActivTouch;

        /// <summary />
        /// <remarks>Injected</remarks>
        public float StartManipulationAngle;

        /// <summary>
        /// Name of the face last voiced; lets the post-animation voicing skip a face that a tap has
        /// just voiced.
        /// </summary>
        private string _lastSoundedItem;
        private List<string> _allLetters;
        /// <summary>
        /// Id of the pointer turning the cube, or null when idle; only this pointer changes the
        /// angle.
        /// </summary>
        private int? _activPointerIndex;
        /// <summary>
        /// Tap radius around screen centre, set in Start to 0.166 of screen width; for example, a
        /// 1920-pixel-wide screen gives about 318.7 pixels.
        /// </summary>
        private float _clickNearlyCubeDelta;
        private DateTime _startTimeActivTouch;
        /// <summary>
        /// Kept so that starting a new balloon animation destroys the previous storyboard.
        /// </summary>
        private Storyboard _baloonsAnimation;
        private INativePlugin _nativePlugin;
        /// <summary>
        /// Created in Awake; started after a letter is passed and stopped on navigation or letter
        /// change.
        /// </summary>
        private RepeatHint _nextButtonHintHand;

        public override void NextTask()
        {
            // SetLetter wraps an index past the last reachable letter back to 0; the new face is
            // voiced without the repeat check.
            CurrentLetterIndex++;
            SetLetter();
            VoiceVisibleItemAndGetDuration(false);
            StopHintHand();
        }

        public override void PrevTask()
        {
            // SetLetter wraps an index below 0 to the last reachable letter.
            CurrentLetterIndex--;
            SetLetter();
            VoiceVisibleItemAndGetDuration(false);
            StopHintHand();
        }

        private void SetLetter()
        {
            // LastUnlockedLetter counts passed letters, so it is also the index of the first
            // unpassed letter. For example, with 3 passed, indexes 0 to 3 are reachable; with 26
            // or more passed, the bound clamps to 25.
            int lastUnlockedLetter = Math.Min(_allLetters.Count - 1, Application.AppOptions.LearnSounds_LastUnlockedLetter);
            if (CurrentLetterIndex < 0)
            {
                CurrentLetterIndex = lastUnlockedLetter;
            }

            if (CurrentLetterIndex > lastUnlockedLetter)
            {
                CurrentLetterIndex = 0;
            }

            // The cube is turned back to angle 0 before its faces are reloaded, and SetCubeFaces
            // leaves only the near face unlocked.
            Cube3D.SetAngle(0);
            ShowHideButtons();
            string letter = _allLetters[CurrentLetterIndex];
            SetCubeFaces(letter);
            // Persisted so Start resumes on this letter.
            Application.AppOptions.LearnSounds_CurrentLetterIndex = CurrentLetterIndex;
        }

        private void ShowHideButtons()
        {
            // Next appears only on an already passed letter, and Prev is hidden on letter 0,
            // unless every letter is passed; in that case both show and navigation wraps freely.
            NextButton.SetActive(CurrentLetterUnlocked || AllLettersUnlocked);
            PrevButton.SetActive(CurrentLetterIndex > 0 || AllLettersUnlocked);
        }

        private bool AllLettersUnlocked
        {
            get
            {
                // With 26 letters, this becomes true once LastUnlockedLetter reaches 26.
                return _allLetters.Count <= Application.AppOptions.LearnSounds_LastUnlockedLetter;
            }
        }

        private bool CurrentLetterUnlocked
        {
            get
            {
                return CurrentLetterIndex < Application.AppOptions.LearnSounds_LastUnlockedLetter;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _allLetters = new List<string>();
            // An int loop from 'a' to 'z' yields 26 one-character strings.
            for (int i = 'a'; i <= 'z'; i++)
            {
                _allLetters.Add(((char)i).ToString());
            }

            InitRepeatNextButtonHintHand();
        }

        protected override void Start()
        {
            base.Start();

            TouchReporter.Manipulated += OnTouchManipulated;
            _clickNearlyCubeDelta = Screen.width * 0.166f;

            CurrentLetterIndex = Application.AppOptions.LearnSounds_CurrentLetterIndex;
            // Balloons for letters already passed appear at once, without animation.
            ShowBaloons(false, null);
            SetLetter();
            Calculate3DCameraFieldOfView();
        }

        private void Calculate3DCameraFieldOfView()
        {
            // For example, a 16:9 screen has aspect 1.778, giving 70 / 1.778 ≈ 39.4 plus 8, a
            // field of view of about 47.4; narrower screens get a wider one.
            float aspectRatio = 1.0f * Screen.width / Screen.height;
            const float etalonViewAngle = 70;
            Cube3D.Camera.fieldOfView = (etalonViewAngle / aspectRatio) + 8; // empirical constant to decrease size of object in three dimensional space
        }

        private void ShowBaloons(bool showAnimation, Action callback)
        {
            var hiddenBaloons = new List<GameObject>();

            for (int i = 0; i < Baloons.Count; i++)
            {
                var baloon = Baloons[i];
                // Balloon i shows when i is below the passed count, so with 3 letters passed,
                // balloons 0 to 2 are visible.
                bool shouldShow = i <= Application.AppOptions.LearnSounds_LastUnlockedLetter - 1;
                bool activeBefore = baloon.activeSelf;
                baloon.SetActive(shouldShow);

                // Only balloons switching from hidden to shown are collected for the grow
                // animation.
                if (!activeBefore && shouldShow)
                {
                    hiddenBaloons.Add(baloon);
                }
            }

            if (showAnimation)
            {
                AnimateBaloons(hiddenBaloons, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void AnimateBaloons(List<GameObject> baloons, Action callback)
        {
            // With no newly shown balloons, the callback runs at once and no sound plays.
            if (!baloons.Any())
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            Application.AppMediaPlayer.PlaySoundEffect("learn_letter_sounds/learn_letter_sounds_baloon_appear2", false);

            var transforms = baloons.Select(b => b.transform).ToList();

            // Grows the new balloons from 0.7 to full scale over 500 ms; the back ease overshoots
            // slightly before settling.
            var animation = new DoubleAnimation
                                {
                                    Duration = TimeSpan.FromMilliseconds(500),
                                    From = 0.7f,
                                    To = 1,
                                    EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut },
                                };

            animation.Tick += value =>
                {
                    var scaleCoef = (float)value;

                    foreach (var transform in transforms)
                    {
                        transform.localScale = Vector2.one * scaleCoef;
                    }
                };

            if (_baloonsAnimation != null)
            {
                Destroy(_baloonsAnimation);
            }

            _baloonsAnimation = gameObject.AddComponent<Storyboard>();
            _baloonsAnimation.Children.Add(animation);
            _baloonsAnimation.Completed += (sender, args) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                };

            _baloonsAnimation.Begin();
        }

        private void OnTouchManipulated(object sender, List<Pointer> points)
        {
            // Touch input is ignored while the cube runs its own animation.
            if (Cube3D.AnimationRan)
            {
                return;
            }

            // start manipulate with cube if
            if (!_activPointerIndex.HasValue)
            {
                // The first pointer pressing or moving becomes the active one, and its start time,
                // position and the cube angle are recorded for the drag and tap tests.
                var pointer = points.FirstOrDefault(p => p.Action == PointerActionEnum.Down || p.Action == PointerActionEnum.Move);
                if (pointer != null)
                {
                    _startTimeActivTouch = DateTime.Now;
                    _activPointerIndex = pointer.Id;
                    StartPositionActivTouch = pointer.Position;
                    StartManipulationAngle = Cube3D.GetAngle();
                }
            }

            if (_activPointerIndex.HasValue)
            {
                var activPointer = points.FirstOrDefault(p => p.Id == _activPointerIndex && _activPointerIndex.HasValue);
                // If the active pointer is missing from the report, the manipulation is dropped
                // without animating the cube.
                if (activPointer == null)
                {
                    _activPointerIndex = null;
                    return;
                }

                if (activPointer.Action == PointerActionEnum.Up)
                {
                    // voice item at the end of manipulation
                    _activPointerIndex = null;

                    // A tap voices the face immediately with no repeat check; the animation
                    // callback then skips the same face, so it is not voiced twice.
                    if (TapDetected())
                    {
                        VoiceVisibleItemAndGetDuration(false);
                    }

                    // The animation's end runs VoiceItemAndMarkFaceAsUnlocked on the face now
                    // visible.
                    Cube3D.Animate(VoiceItemAndMarkFaceAsUnlocked);
                }
                else
                {
                    Vector2 activPosition = activPointer.Position;
                    float deltaX = StartPositionActivTouch.x - activPosition.x;

                    // A full screen width of drag turns the cube 540 degrees; dragging left
                    // increases the angle. For example, 360 px left on a 1080-wide screen adds
                    // 180.
                    Cube3D.SetAngle(StartManipulationAngle + (deltaX / Screen.width) * 360 * 1.5f);
                }
            }
        }

        private bool TapDetected()
        {
            TimeSpan startToEndTime = DateTime.Now - _startTimeActivTouch;
            float xDistance = StartPositionActivTouch.x - Screen.width * 0.5f;
            double yDistance = StartPositionActivTouch.y - Screen.height * 0.5;
            double nearlyCubeRadius = Math.Sqrt(xDistance * xDistance + yDistance * yDistance);
            // DeltaAngle gives the shortest signed difference, so a turn across the 0/360 seam
            // still counts as small.
            float deltaTouchAngle = Mathf.DeltaAngle(StartManipulationAngle, Cube3D.GetAngle());

            return startToEndTime.TotalSeconds < ClickTimeDeltaSec
                && nearlyCubeRadius < _clickNearlyCubeDelta
                && Math.Abs(deltaTouchAngle) < ClickDeltaAngle;
        }

        private void VoiceItemAndMarkFaceAsUnlocked()
        {
            // Voiced first; the returned duration delays the balloons until the sound has played.
            TimeSpan duration = VoiceVisibleItemAndGetDuration(true);

            // A face already unlocked is only voiced.
            if (Cube3D.GetVisibleFace().IsUnlocked)
            {
                return;
            }

            Cube3D.GetVisibleFace().IsUnlocked = true;

            if (Cube3D.IsUnlocked())
            {
                Application.AppOptions.LearnSounds_PassedLettersCountToReward++;
                MarkCurrentLetterAsUnlocked();
                // Balloons and prize wait for the face's sound plus 0.1 second.
                ShowFinishingLetter(duration + TimeSpan.FromSeconds(0.1f));
            }
        }

        private void MarkCurrentLetterAsUnlocked()
        {
            // For example, passing index 4 stores 5; Max keeps higher progress when an earlier
            // letter is replayed, and Min caps the value at 26.
            int lastUnlockedLetter = Math.Min(_allLetters.Count, CurrentLetterIndex + 1);
            lastUnlockedLetter = Math.Max(Application.AppOptions.LearnSounds_LastUnlockedLetter, lastUnlockedLetter);
            Application.AppOptions.LearnSounds_LastUnlockedLetter = lastUnlockedLetter;
        }

        private void ShowFinishingLetter(TimeSpan delay)
        {
            // A new one-off delay timer is added per passed letter; DestroyOnDisable removes it if
            // the object is disabled first.
            var timer = gameObject.AddComponent<DispatcherTimer>();
            timer.Interval = delay;
            timer.DestroyOnDisable = true;
            timer.Tick += (sender, args) => ShowBaloons(true, ShowPrize);
            timer.Begin();
        }

        private void ShowPrize()
        {
            // Refreshing the buttons here makes Next appear for the letter just passed.
            ShowHideButtons();
            StartHintHand();

            // show reward every 6 letter
            if (Application.AppOptions.LearnSounds_PassedLettersCountToReward % 6 == 0)
            {
                // The counter restarts after each reward.
                Application.AppOptions.LearnSounds_PassedLettersCountToReward = 0;
                ((Application)ApplicationBase.Current).ShowRewards(false);
            }
        }

        private TimeSpan VoiceVisibleItemAndGetDuration(bool checkLastSound)
        {
            var visibleFace = Cube3D.GetVisibleFace();
            string currentItem = visibleFace.Name;

            // The repeat check applies only when requested; otherwise the face always sounds.
            if (_lastSoundedItem == currentItem && checkLastSound)
            {
                return TimeSpan.Zero;
            }

            _lastSoundedItem = currentItem;

            // The native plugin is obtained on each call to read the device language and country.
            _nativePlugin = new NativePluginFactory().GetNativePlugin();

            // For US English, faces z_1 and z_4 play their _US sound variants.
            bool zAndEn = ((currentItem == "z_1" || currentItem == "z_4")
                            && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US");

            if (zAndEn)
            {
                currentItem += "_US";
            }

            Application.AppMediaPlayer.PlaySound(currentItem);
            TimeSpan duration = Application.AppMediaPlayer.GetSoundDuration(currentItem);
            return duration;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Curtan.Close();
            TouchReporter.enabled = true;
            // Once all letters are passed, the saved letter is resumed; otherwise the page jumps
            // to the first unpassed letter, which SetLetter clamps.
            CurrentLetterIndex = AllLettersUnlocked ? Application.AppOptions.LearnSounds_CurrentLetterIndex : Application.AppOptions.LearnSounds_LastUnlockedLetter;
            SetLetter();
            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
            Application.AppMediaPlayer.PlayParkAmbience();
            StopHintHand();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            Cube3D.RootLayout.SetActive(true);
            Cube3D.SetAngle(0);
            // Touch stays off while the curtain opens, then comes back with the turning
            // instruction sound.
            TouchReporter.enabled = false;

            Curtan.OpenAnimation(() =>
                {
                    TouchReporter.enabled = true;
                    Application.AppMediaPlayer.PlaySound("LearnSounds/turnabcblock");
                });
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();

            Curtan.Close();
            // Hides the cube and cancels pending timers, animations and hints so nothing fires
            // after leaving the page.
            Cube3D.RootLayout.SetActive(false);
            CancelAllAnimations();
            StopHintHand();
            TouchReporter.enabled = false;
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
        }

        private void RestartGame()
        {
            Baloons.ForEach(b => b.SetActive(false));
            CurrentLetterIndex = 0;
            SetLetter();
            VoiceVisibleItemAndGetDuration(false);
            // Progress is zeroed after SetLetter, so the buttons shown by SetLetter still reflect
            // the previous progress.
            Application.AppOptions.LearnSounds_LastUnlockedLetter = 0;
        }

        private void SetCubeFaces(string letter)
        {
            // All four faces load images for the same letter through NameFormat and the folder;
            // only the near face starts unlocked, so the other three must be reached by turning.
            Cube3D.NearFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.LeftFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.FarFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.RightFace.SetForeground(letter, NameFormat, FolderForegrounds);

            Cube3D.NearFace.IsUnlocked = true;
            Cube3D.LeftFace.IsUnlocked = false;
            Cube3D.FarFace.IsUnlocked = false;
            Cube3D.RightFace.IsUnlocked = false;
        }

        private void CancelAllAnimations()
        {
            // Covers this object and its children, including the balloon storyboard and
            // ShowFinishingLetter delay timers.
            var timers = gameObject.GetComponentsInChildren<DispatcherTimer>();
            var animations = gameObject.GetComponentsInChildren<Storyboard>();

            foreach (var timer in timers)
            {
                Destroy(timer);
            }

            foreach (var animation in animations)
            {
                Destroy(animation);
            }
        }

        private void ShowNextButtonHintHand()
        {
            // The hand starts 45% of the button's absolute x to its left and 15% of its absolute y
            // below it, in world coordinates, then taps the button.
            var startTapPosition = new Vector3(NextButton.transform.position.x - 0.45f * Math.Abs(NextButton.transform.position.x), NextButton.transform.position.y - 0.15f * Math.Abs(NextButton.transform.position.y));
            HintHand.ShowTapHint(
                startTapPosition,
                NextButton.transform.position,
                TimeSpan.FromSeconds(0.4),
                TimeSpan.FromSeconds(1.2),
                TimeSpan.FromSeconds(0.75),
                TimeSpan.FromSeconds(0.4));
        }

        private void InitRepeatNextButtonHintHand()
        {
            // Waits nine seconds between hints, for three hints; each run shows the tap hint and
            // returns three seconds to RepeatHint.
            _nextButtonHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(9), TimeSpan.FromSeconds(9), hintsCount: 3, hintRunnable: () =>
            {
                ShowNextButtonHintHand();
                return TimeSpan.FromSeconds(3);
            });
        }

        private void StartHintHand()
        {
            _nextButtonHintHand.Start();
        }

        private void StopHintHand()
        {
            // Stops both the repeat schedule and any hand currently on screen.
            _nextButtonHintHand.Stop();
            HintHand.Stop();
        }
    }
}
