/*
 * Represents one kid holding a balloon with a letter, which the player taps or swipes to answer. A
 * press and a drag on either KidBoxCollider or the kid's own game object become a single OnClick
 * event. Release fires it, unless a drag past the distance threshold already fired it during that
 * press. All four handlers share one captured gesture state. Clicks are raised only while touches
 * are enabled and the label is visible, so a kid hidden after a correct answer stops reacting.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
    public class Kid : MonoBehaviour
    {
        public event Action<Kid> OnClick;

        public BoxCollider BoxCollider;
        public BoxCollider KidBoxCollider;
        public UILabel Label;
        public UISprite View;

        public string Letter;
        public int KidNumber;

        /// <summary>
        /// Set by the page; while false, every press and drag is ignored, including the reset of
        /// the gesture state.
        /// </summary>
        public bool EnableTouches { private get; set; }

        private void Awake()
        {
            // State shared by all four handlers: trackDrag means the current press can still fire
            // by dragging, and actionDone means a drag already fired, so the release must not fire
            // again.
            var trackDrag = false;
            var actionDone = false;

            float dragDistance = 0;
            UIEventListener.Get(KidBoxCollider.gameObject).onPress += (go, isDown) =>
                                                                     {
                                                                         if (!EnableTouches)
                                                                         {
                                                                             return;
                                                                         }

                                                                         // A press down starts a new gesture with zero
                                                                         // distance.
                                                                         if (isDown)
                                                                         {
                                                                             trackDrag = true;
                                                                             actionDone = false;
                                                                             dragDistance = 0;
                                                                             return;
                                                                         }

                                                                         // Release fires the click unless the drag threshold
                                                                         // was already crossed during this press.
                                                                         if (!actionDone)
                                                                         {
                                                                             ButtonClicked();
                                                                             trackDrag = false;
                                                                         }
                                                                     };
            UIEventListener.Get(KidBoxCollider.gameObject).onDrag += (go, delta) =>
                                                                    {
                                                                        if (!EnableTouches)
                                                                        {
                                                                            return;
                                                                        }

                                                                        if (trackDrag)
                                                                        {
                                                                            // The distance sums each delta's length, not the
                                                                            // straight-line offset, so back-and-forth movement
                                                                            // also counts. The threshold is 7% of screen width,
                                                                            // 70 pixels on a 1000-pixel-wide screen; crossing it
                                                                            // fires once and stops tracking until the next press
                                                                            // down.
                                                                            dragDistance += delta.magnitude;
                                                                            if (dragDistance > Screen.width * 0.07f)
                                                                            {
                                                                                ButtonClicked();
                                                                                trackDrag = false;
                                                                                actionDone = true;
                                                                            }
                                                                        }
                                                                    };


            // The same gesture handling for the kid's own game object, using the same captured
            // variables as the handlers above.
            UIEventListener.Get(gameObject).onPress += (go, isDown) =>
                                                      {
                                                          if (!EnableTouches)
                                                          {
                                                              return;
                                                          }

                                                          if (isDown)
                                                          {
                                                              trackDrag = true;
                                                              actionDone = false;
                                                              dragDistance = 0;
                                                              return;
                                                          }

                                                          if (!actionDone)
                                                          {
                                                              ButtonClicked();
                                                              trackDrag = false;
                                                          }
                                                      };

            UIEventListener.Get(gameObject).onDrag += (go, delta) =>
                                                     {
                                                         if (!EnableTouches)
                                                         {
                                                             return;
                                                         }

                                                         if (trackDrag)
                                                         {
                                                             dragDistance += delta.magnitude;
                                                             if (dragDistance > Screen.width * 0.07f)
                                                             {
                                                                 ButtonClicked();
                                                                 trackDrag = false;
                                                                 actionDone = true;
                                                             }
                                                         }
                                                     };
        }

        /// <summary>
        /// Only visible kids raise OnClick, because HideView sets Label.enabled to false.
        /// </summary>
        private void ButtonClicked()
        {
            if (OnClick != null && Label.enabled)
            {
                OnClick(this);
            }
        }

        /// <summary>
        /// KidNumber must be set beforehand, since it picks the sprite: 2 gives
        /// "KidsWithBaloons_2". The letter is kept as a string so it can be compared with
        /// Cabin.CorrectLetter.
        /// </summary>
        public void Init(char letter)
        {
            View.spriteName = "KidsWithBaloons_" + KidNumber;
            Letter = letter.ToString();
            Label.text = Letter;

            ShowView();
        }

        private void ShowView()
        {
            Label.enabled = true;
            View.enabled = true;
        }

        /// <summary>
        /// Turns off both label and sprite; IsActive then reads false and ButtonClicked ignores
        /// touches.
        /// </summary>
        public void HideView()
        {
            Label.enabled = false;
            View.enabled = false;
        }

        /// <summary>
        /// The page's hint uses this to find kids that are still shown.
        /// </summary>
        public bool IsActive { get { return View.enabled; } }
    }
}
