/*
 * Drives one Ferris wheel cabin: it shows a word with its last letter blanked, voices the word
 * when tapped while at the bottom, and plays label animations. Init sets the word and the blank,
 * ShowKid reveals the letter once the cabin is solved, and AnimateEnlargeWord plays the
 * solved-word animation before calling back. Animations are Storyboard and DispatcherTimer
 * components added to the cabin's own game object and kept in three fields. Each new run destroys
 * the previous one of its kind, and StopAnimateText destroys all three and restores the resting
 * label look.
 */
using System;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
    public class Cabin : MonoBehaviour
    {
        public UISprite Kid;
        public UILabel Prefix;
        public UILabel Letter;

        public BoxCollider BoxCollider;

        public string Word;
        public string CorrectLetter;

        public bool IsSolved;

        public event Action VoicedWordOnClick;
        /// <summary>
        /// The page writes both flags and only this class reads them; a click voices the word only
        /// when touches are enabled and this cabin is the one marked as down.
        /// </summary>
        public bool EnableTouches { private get; set; }
        public bool IsDown { private get; set; }

        protected virtual void OnVoicedWordOnClick()
        {
            Action handler = VoicedWordOnClick;
            if (handler != null)
            {
                handler();
            }
        }

        private void Awake()
        {
            // Clicks come from the collider's game object; a null or empty Word, as before Init,
            // plays nothing and raises no event.
            UIEventListener.Get(BoxCollider.gameObject).onClick += go =>
                                                                  {
                                                                      if (EnableTouches && IsDown)
                                                                      {
                                                                          if (!string.IsNullOrEmpty(Word))
                                                                          {
                                                                              Application.AppMediaPlayer.PlaySound("words/" + Word);
                                                                              OnVoicedWordOnClick();
                                                                          }
                                                                      }
                                                                  };
        }

        /// <summary>
        /// Word joins the prefix with the missing letter, so "ca" and 't' give "cat", which also
        /// names the sound under "words/". The letter label shows an underscore until ShowKid
        /// reveals the letter, and StopAnimateText clears scale, colour and outline left from an
        /// earlier round.
        /// </summary>
        public void Init(string prefix, char correctLetter)
        {
            Word = prefix + correctLetter;
            CorrectLetter = correctLetter.ToString();

            Prefix.text = prefix;
            Letter.text = "_";
            StopAnimateText();
            Kid.gameObject.SetActive(false);

            var word = prefix + CorrectLetter;
            Debug.Log("$$$ " + word);

            IsSolved = false;
        }

        /// <summary>
        /// Restores the resting look that the animations change: no outline, letter scale 1.2,
        /// parent scale 1, both labels black.
        /// </summary>
        private void SetLabelInitialView()
        {
            Letter.effectStyle = Prefix.effectStyle = UILabel.Effect.None;
            Letter.transform.localScale = 1.2f * Vector3.one;
            Letter.transform.parent.localScale = Vector3.one;
            Letter.color = Prefix.color = Color.black;
        }

        private Storyboard _textAnimation;
        private Storyboard _suffixAnimation;
        private DispatcherTimer _textAnimationTimer;
        /// <summary>
        /// Waits beginTime on a DispatcherTimer, then outlines both labels and runs a blink in
        /// which the letter's parent scales from 1 to 1.5 and the labels go from black to blue,
        /// each over 700 ms and then reversed. On completion StopAnimateText resets the view before
        /// onComplete runs. A second call replaces a pending timer and storyboard but leaves the
        /// letter-pulse storyboard running.
        /// </summary>
        public void AnimateText(TimeSpan beginTime, Action onComplete)
        {
            if (_textAnimation != null)
            {
                Destroy(_textAnimation);
            }
            _textAnimation = gameObject.AddComponent<Storyboard>();
            var blinkDuration = TimeSpan.FromMilliseconds(700);

            var enlarge = new DoubleAnimation
                          {
                              AutoReverse = true,
                              From = 1.0f,
                              To = 1.5f,
                              Duration = blinkDuration
                          };

            enlarge.Tick += s =>
                            {
                                var scale = (float)s;

                                Letter.transform.parent.transform.localScale = (Vector2.one * scale);
                            };

            var colorBlink = new Vector4Animation
                             {
                                 AutoReverse = true,
                                 From = Color.black,
                                 To = Color.blue,
                                 Duration = blinkDuration
                             };

            colorBlink.Tick += value =>
                               {
                                   var vector = (Vector4) value;
                                   var color = (Color)vector;

                                   Letter.color = Prefix.color = color;
                               };

            _textAnimation.Children.Add(enlarge);
            _textAnimation.Children.Add(colorBlink);

            _textAnimation.Completed += (sender, args) =>
                                        {
                                            StopAnimateText();
                                            if (onComplete != null)
                                            {
                                                onComplete();
                                            }
                                        };

            if (_textAnimationTimer != null)
            {
                Destroy(_textAnimationTimer);
            }
            _textAnimationTimer = gameObject.AddComponent<DispatcherTimer>();
            _textAnimationTimer.Interval = beginTime;
            _textAnimationTimer.Tick += (sender, args) =>
                                        {
                                            Letter.effectStyle = Prefix.effectStyle = UILabel.Effect.Outline;
                                            _textAnimation.Begin();
                                        };

            _textAnimationTimer.Begin();
        }

        /// <summary>
        /// Each field is checked for null, so this can run before any animation was created; it
        /// ends by restoring the resting label look.
        /// </summary>
        public void StopAnimateText()
        {
            if (_textAnimationTimer != null)
            {
                Destroy(_textAnimationTimer);
            }

            if (_textAnimation != null)
            {
                Destroy(_textAnimation);
            }

            if (_suffixAnimation != null)
            {
                Destroy(_suffixAnimation);
            }

            SetLabelInitialView();
        }

        /// <summary>
        /// Marks the cabin solved, shows the kid sprite picked by number (3 gives "Kids_3") and
        /// puts the real letter where the underscore was.
        /// </summary>
        public void ShowKid(int kidNumber)
        {
            Kid.gameObject.SetActive(true);
            Kid.spriteName = "Kids_" + kidNumber;

            Letter.text = CorrectLetter;

            IsSolved = true;
        }

        /// <summary>
        /// Runs after a correct answer: the letter pulses at once, from scale 1.2 to 2 over 500 ms
        /// and back, and after 1200 ms the whole word blinks. onComplete fires only when that blink
        /// ends. StopAnimateText first clears any intro blink so the two do not overlap.
        /// </summary>
        public void AnimateEnlargeWord(Action onComplete)
        {
            StopAnimateText();
            Letter.effectStyle = UILabel.Effect.Outline;

            RunSuffixAnimation();
            RunWholeWordAnimation(onComplete);
        }

        private void RunWholeWordAnimation(Action onComplete)
        {
            AnimateText(TimeSpan.FromMilliseconds(1200), onComplete);
        }

        private void RunSuffixAnimation()
        {
            var enlarge = new DoubleAnimation
                          {
                              AutoReverse = true,
                              Duration = TimeSpan.FromMilliseconds(500),
                              From = 1.2f,
                              To = 2f
                          };

            enlarge.Tick += value =>
                            {
                                Letter.transform.localScale = (Vector3.one * ((float)value));
                            };

            if (_suffixAnimation != null)
            {
                Destroy(_suffixAnimation);
            }
            _suffixAnimation = gameObject.AddComponent<Storyboard>();
            _suffixAnimation.Children.Add(enlarge);

            // When the pulse ends, the letter's outline and colour are reset so it matches the
            // rest of the word.
            _suffixAnimation.Completed += (sender, args) => UnificateColorOfWord();
            _suffixAnimation.Begin();
        }

        private void UnificateColorOfWord()
        {
            Letter.color = Color.black;
            Letter.effectStyle = UILabel.Effect.None;
        }

        /// <summary>
        /// Delegates to StopAnimateText, which also destroys the letter-pulse storyboard.
        /// </summary>
        public void CancelAllAnimations()
        {
            StopAnimateText();
        }
    }
}
