/*
 * A word-building puzzle page. When the page is shown it restores the saved word index, and
 * StartGame builds one draggable Piece per letter, three or four of them, each with a target
 * place. Pointer events drive the drag. The first pressed or moving pointer over an unsnapped
 * piece grabs it, and later events from that same pointer move it. The piece snaps and is released
 * once it comes near its target. When no unsnapped piece remains, the snap callback of the last
 * grabbed piece plays the victory sounds, reveals the answer and restores the navigation buttons.
 * NextTask and PrevTask wrap the word index, save it and rebuild the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.Scripts.Pages.MakeWords;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class MakeWordsPage : GamePageBase
    {
        // ReSharper disable InconsistentNaming

        public PointerManipulationReporter PointerManipulationReporter;

        /// <summary>
        /// Shows the answer image for the current word; clicking it replays the spoken word, but
        /// only after the word is solved.
        /// </summary>
        public UITexture Answer;

        public GameObject HomeButton;

        public HintHand HintHand;

        public Curtan Curtan;

        public string CurrentWord;

        public GameObject PiecePrefab;

        public GameObject PiecesLayout;

        public GameObject PlacesLayout;

        public Scaler GameLayout;

        public Hands Hands;

        /// <summary>
        /// Rebuilt by every StartGame call. The word counts as solved when none of these is left
        /// unsnapped.
        /// </summary>
        public List<Piece> Pieces = new List<Piece>();

        public int CountSolvedWords;

        /// <summary>
        /// The piece being dragged, or null when no drag is in progress. It switches
        /// OnPointerManipulation between grabbing and moving.
        /// </summary>
        private Piece _activePiece;

        /// <summary>
        /// Unlike _activePiece, this stays set after release, so only the snap callback of the
        /// piece that completed the word runs the finish sequence.
        /// </summary>
        private Piece _lastActivePiece;

        /// <summary>
        /// Ten distinct colors. StartGame copies and shuffles them and uses the first three or
        /// four, so the pieces of one word never share a color.
        /// </summary>
        private readonly List<Color> _piecesColors = new List<Color>
        {
            new Color32(23, 159, 0, 255),
            new Color32(0, 99, 199, 255),
            new Color32(255, 191, 0, 255),
            new Color32(0, 99, 0, 255),
            new Color32(23, 0, 167, 255),
            new Color32(206, 0, 0, 255),
            new Color32(199, 39, 164, 255),
            new Color32(0, 150, 234, 255),
            new Color32(104, 52, 185, 255),
            new Color32(255, 111, 0, 255)
        };

        /// <summary>
        /// Six start slots, shuffled per word. Each piece takes a different slot and at most four
        /// are used.
        /// </summary>
        private readonly List<Vector3> _startPossitions = new List<Vector3>
        {
            new Vector3(-0.84f, 0, 0),
            Vector3.zero,
            new Vector3(0.84f, 0, 0),
            new Vector3(-0.84f, 0.6f, 0),
            new Vector3(0, 0.6f, 0),
            new Vector3(0.84f, 0.6f, 0)
        };

        public float PlacesYPosition = -278f;

        /// <summary>
        /// Piece types by letter position. The count sets how many pieces are built, so it must
        /// match the count of ThreePlacesXPosition.
        /// </summary>
        [NonSerialized]
        public List<int> ThreePiecesTypes = new List<int> { 7, 6, 4 };

        [NonSerialized]
        public List<int> ForePiecesTypes = new List<int> { 1, 2, 3, 5 };

        /// <summary>
        /// X positions of the target places, indexed in parallel with the piece-type lists.
        /// </summary>
        [NonSerialized]
        public List<float> ThreePlacesXPosition = new List<float> { -360, 0, 356 };

        [NonSerialized]
        public List<float> ForePlacesXPosition = new List<float> { -501, -144, 173, 491 };


        /// <summary>
        /// The offset from the pointer to the piece at the moment of the grab, so the piece does
        /// not jump to centre on the finger.
        /// </summary>
        private Vector2 _drugAndDropDelta;

        /// <summary>
        /// While a piece is held, only the pointer with this Id moves it; all other pointers are
        /// ignored.
        /// </summary>
        private int _indefOfActiveTouch;

        private int _indexCurrentWord;

        private List<string> _allWords = new List<string>();

        private OptionsProvider _options;

        /// <summary>
        /// The GameLayout x scale read in Start, used to convert centred screen pixels into layout
        /// units.
        /// </summary>
        private float _scaleCoeff;

        private RepeatHint _nextButtonHintHand;

        // ReSharper restore InconsistentNaming

        protected override void Awake()
        {
            base.Awake();

            _allWords = Tasks.GetWords();

            _options = new OptionsProvider();

            // Built once here and reused by StartHintHand and StopHintHand.
            InitRepeatNextButtonHintHand();
        }

        protected override void Start()
        {
            base.Start();

            CountSolvedWords = 0;
            PointerManipulationReporter.Manipulated += OnPointerManipulation;
            _scaleCoeff = GameLayout.transform.localScale.x;

            // A click component is attached at runtime, and SoundWord decides whether the click
            // does anything.
            Answer.gameObject.AddComponent<UIButtonSimple>().Click += (sender, args) => SoundWord();
        }

        private void SoundWord()
        {
            if (IsTaskSolved())
            {
                Application.AppMediaPlayer.SoundItem("MakeWords/words/" + CurrentWord + "_(men)");
            }
        }

        private void OnPointerManipulation(object sender, List<Pointer> pointers)
        {
            if (_activePiece == null)
            {
                // Move counts as well as Down, so a finger that slides onto a piece picks it up.
                var pressedPointers = pointers.Where(p => p.Action == PointerActionEnum.Down || p.Action == PointerActionEnum.Move);

                foreach (var pointer in pressedPointers)
                {
                    Vector2 scaledPosition = GetScaledCentredPosition(pointer);

                    // Sorting by BaseDepth before filtering makes the topmost unsnapped piece
                    // under the pointer win when pieces overlap.
                    var candidate = Pieces
                        .Where(p => !p.IsSnapped)
                        .OrderByDescending(p => p.BaseDepth)
                        .Where(p => p.IsNearly(scaledPosition))
                        .FirstOrDefault();

                    // The loop does not break, so if several pointers hit pieces in one batch, the
                    // last hit becomes the active piece.
                    if (candidate != null)
                    {
                        HideNextPrevButtons();
                        _activePiece = _lastActivePiece = candidate;
                        _indefOfActiveTouch = pointer.Id;
                        // Example: piece at (100, 50) and pointer at (90, 40) gives a delta of
                        // (10, 10), which is added back to every later pointer position.
                        _drugAndDropDelta = (Vector2)_activePiece.transform.localPosition - scaledPosition;
                        UpPiece(_activePiece);
                    }
                }
            }
            else
            {
                // Precondition: while a drag is active, the reporter includes the grabbing pointer
                // in every batch; otherwise this throws.
                var activePointer = pointers.FirstOrDefault(p => p.Id == _indefOfActiveTouch);
                if (activePointer == null)
                {
                    throw new ArgumentNullException("activePointer", "Active pointer is null.");
                }

                // Releasing drops the piece where it is and re-enables grabbing on the next batch.
                if (activePointer.Action == PointerActionEnum.Up)
                {
                    _activePiece = null;
                    return;
                }

                Vector2 newCoord = GetScaledCentredPosition(activePointer) + _drugAndDropDelta;

                _activePiece.MoveTo(newCoord, _scaleCoeff);
                // Once near its target, the piece snaps and is released at once, so further moves
                // of the pointer no longer drag it.
                if (_activePiece.IsNearly(_activePiece.TargetPosition))
                {
                    _activePiece.SnapOnTargetPosition(ShowFinishWordIfNeed);
                    _activePiece = null;

                    // After the last snap, PiecesLayout is moved from the Curtan (where StartGame
                    // placed it) back under GameLayout.
                    if (IsTaskSolved())
                    {
                        PiecesLayout.transform.parent = GameLayout.transform;
                        CountSolvedWords++;
                    }
                }
            }
        }

        /// <summary>
        /// Called when a piece finishes snapping. Requiring both a solved board and the last
        /// grabbed piece makes the finish sequence run once per word.
        /// </summary>
        private void ShowFinishWordIfNeed(Piece senderPiece)
        {
            if (IsTaskSolved() && senderPiece == _lastActivePiece)
            {
                UpdateAnswerImage();
                Curtan.OpenAnimation(() => { });
                Hands.UpHandsAnimation();

                // The victory effect plays first, then the word. The callback runs after both.
                Application.AppMediaPlayer.PlaySoundsLine(
                    () =>
                    {
                        // CountSolvedWords is reset only in Start, so it counts across words. For
                        // example, the 5th and 10th solved words show rewards.
                        if (CountSolvedWords % 5 == 0)
                        {
                            ((Application)ApplicationBase.Current).ShowRewards(true);
                        }
                        ShowNextPrevButtons();
                        StartHintHand();
                    },
                    "Sound effects/make_words/make_words_victory_CORRECTED",
                    "MakeWords/words/" + CurrentWord + "_(men)");
            }
        }

        private bool IsTaskSolved()
        {
            // Also true when Pieces is empty.
            return Pieces.Count(p => !p.IsSnapped) == 0;
        }

        /// <summary>
        /// Called only with an unsnapped candidate, so stillNotSnappedPieces is never empty and Max
        /// does not throw.
        /// </summary>
        private void UpPiece(Piece piece)
        {
            List<Piece> stillNotSnappedPieces = Pieces.Where(p => !p.IsSnapped).ToList();
            int maxDepth = stillNotSnappedPieces.Max(p => p.BaseDepth);
            piece.SetDepth(maxDepth + 5);

            List<Piece> otherPieces = stillNotSnappedPieces.OrderBy(p => p.BaseDepth).ToList();
            for (int i = 0; i < otherPieces.Count; i++)
            {
                // Renumbers to 20, 25, 30… (the same values StartGame assigns), so depths stay in
                // that range however often pieces are grabbed.
                otherPieces[i].SetDepth(20 + 5 * i);
            }
        }

        public Vector2 GetScaledCentredPosition(Pointer pointer)
        {
            // Moves the origin to the screen centre and divides by the layout scale. Example: on a
            // 1024×768 screen, pointer (612, 384) with scale 0.8 gives (100, 0) / 0.8 = (125, 0).
            return ((Vector2)pointer.Position - Stretch.ScreenSize * 0.5f) / _scaleCoeff;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Curtan.Close();
            Hands.DownAndStopAnimation();

            // Resumes at the word saved by NextTask or PrevTask.
            _indexCurrentWord = _options.MakeWordsLast;

            GameLayout.Scale();
            StartGame();
            ShowNextPrevButtons();
            Application.AppMediaPlayer.BackgroundMusicMakeQuietAndStop();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            Application.AppMediaPlayer.DeferredSoundPlay("MakeWords/puzzle_intro", 1000);
        }

        public override void OnNavigatedFrom()
        {
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
            base.OnNavigatedFrom();
        }

        private void UpdateAnswerImage()
        {
            Answer.LoadTexture("Images/MakeWords/Answers/" + CurrentWord);
        }

        private void StartGame()
        {
            // The answer image switches to the new word here only when the curtain is already
            // closed. Otherwise UpdateAnswerImage loads it once the word is solved.
            if (Curtan.IsClosed())
            {
                Answer.LoadTexture("Images/MakeWords/Answers/" + _allWords[_indexCurrentWord]);
            }

            ShowNextPrevButtons();

            StopHintHand();

            // Old pieces and places are removed and the list cleared before the new word is built,
            // so nothing from the previous word remains.
            PiecesLayout.RemoveAllChild();
            PlacesLayout.RemoveAllChild();
            Pieces.Clear();

            CurrentWord = _allWords[_indexCurrentWord];

            // A three-letter word uses the three-piece set, and any other length uses four,
            // reading CurrentWord[0] through [3].
            var piecesTypes = CurrentWord.Length == 3 ? ThreePiecesTypes : ForePiecesTypes;
            var placesXPosition = CurrentWord.Length == 3 ? ThreePlacesXPosition : ForePlacesXPosition;

            // Shuffling copies keeps the field lists in their declared order.
            List<Color> piecesColors = new List<Color>(_piecesColors);
            piecesColors.Shuffle();
            List<Vector3> startPossitions = new List<Vector3>(_startPossitions);
            startPossitions.Shuffle();

            // Pieces start under the Curtan, offset down by 768 local units. OnPointerManipulation
            // moves them back under GameLayout when the word is solved.
            PiecesLayout.gameObject.transform.parent = Curtan.gameObject.transform;
            PiecesLayout.transform.localPosition = new Vector3(0, -768);

            for (int i = 0; i < piecesTypes.Count; i++)
            {
                int type = piecesTypes[i];

                var newGameObject = Instantiate(PiecePrefab) as GameObject;
                newGameObject.transform.parent = PiecesLayout.transform;
                newGameObject.transform.localScale = Vector2.one;
                newGameObject.transform.localPosition = Vector2.zero;
                var piece = newGameObject.GetComponent<Piece>();
                Pieces.Add(piece);
                // Base depths come out as 20, 25, 30 and 35 by letter position.
                piece.Init(type, piecesColors[i], CurrentWord[i], 20 + 5 * i, startPossitions[i]);
                // Example: the second letter of a three-letter word gets its place at (0, -278).
                piece.AddPlace(PlacesLayout, new Vector2(placesXPosition[i], PlacesYPosition));
            }

            Application.AppMediaPlayer.StopAllSounds();
        }

        public override void NextTask()
        {
            // Wraps forward; with 10 words, index 9 becomes 0. The saved value makes the next
            // visit resume here.
            _indexCurrentWord++;
            if (_indexCurrentWord >= _allWords.Count)
            {
                _indexCurrentWord = 0;
            }
            _options.MakeWordsLast = _indexCurrentWord;

            Curtan.CloseAnimation(null);
            Hands.DownHandsAnimation();

            StartGame();
        }

        public override void PrevTask()
        {
            // Wraps backward; index 0 becomes the last word.
            _indexCurrentWord--;
            if (_indexCurrentWord < 0)
            {
                _indexCurrentWord = _allWords.Count - 1;
            }
            _options.MakeWordsLast = _indexCurrentWord;

            Curtan.CloseAnimation(null);
            Hands.DownHandsAnimation();

            StartGame();
        }

        /// <summary>
        /// Shown when a word starts and after the victory sounds. HideNextPrevButtons hides them
        /// while a piece is grabbed.
        /// </summary>
        private void ShowNextPrevButtons()
        {
            NGUITools.SetActive(HomeButton, true);
            NGUITools.SetActive(PrevButton, true);
            NGUITools.SetActive(NextButton, true);
        }

        private void HideNextPrevButtons()
        {
            NGUITools.SetActive(HomeButton, false);
            NGUITools.SetActive(PrevButton, false);
            NGUITools.SetActive(NextButton, false);
        }

        private void ShowNextButtonHintHand()
        {
            // Starts the hand left of and below the button by 45% and 15% of its absolute
            // coordinates. Example: a button at (2, -1.5) gives (1.1, -1.725).
            Vector3 hintPosition = new Vector3(
                NextButton.transform.position.x - 0.45f * Math.Abs(NextButton.transform.position.x),
                NextButton.transform.position.y - 0.15f * Math.Abs(NextButton.transform.position.y));
            HintHand.ShowTapHint(hintPosition, NextButton.transform.position,
                TimeSpan.FromSeconds(0.4), TimeSpan.FromSeconds(1.2), TimeSpan.FromSeconds(0.75), TimeSpan.FromSeconds(0.4));
        }

        private void InitRepeatNextButtonHintHand()
        {
            // The callback shows the tap hint and hands RepeatHint a 3-second value each time it
            // fires.
            _nextButtonHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(7), TimeSpan.FromSeconds(8), 3, () =>
                {
                    ShowNextButtonHintHand();
                    return TimeSpan.FromSeconds(3);
                });
        }

        private void StartHintHand()
        {
            _nextButtonHintHand.Start();
        }

        /// <summary>
        /// Stops both the repeat scheduler and any hand already on screen.
        /// </summary>
        private void StopHintHand()
        {
            _nextButtonHintHand.Stop();
            HintHand.Stop();
        }
    }
}
