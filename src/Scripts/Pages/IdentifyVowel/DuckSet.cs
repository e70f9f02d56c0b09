/*
 * Lays out a row of ducks and slides the whole row horizontally. AddDucks spawns the new ducks to
 * the right of any existing ones and animates this object left so they arrive in view; on
 * completion the old ducks are destroyed and the new ones become Ducks. GoAwayDucks slides
 * everything out by a fixed distance and empties the row. Both completion handlers shift this
 * object back and the ducks the opposite way, so later moves start from the same base x. Both also
 * start a delayed sliding sound that the completion handler stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class DuckSet : MonoBehaviour
    {
        private const string SlidingSoundName = "identify_vowels/identify_vowels_ducks_sliding";
        public GameObject DuckPrefab;
        /// <summary>
        /// Holds the ducks currently shown. AddDucks replaces it only when its storyboard
        /// completes, so during a slide it still lists the previous set.
        /// </summary>
        public List<Duck> Ducks = new List<Duck>();

        public float Distance = 200;
        private readonly TimeSpan _delayBeforeDucksMove = TimeSpan.FromMilliseconds(1000);
        public bool IsAnimationRun;

        private Storyboard _ducksAnimation;

        /// <summary>
        /// Resets the row at once: removes all children, empties the list, sets x back to 0 keeping
        /// y, and destroys any running slide storyboard.
        /// </summary>
        public void Clear()
        {
            gameObject.RemoveAllChild();
            Ducks.Clear();

            ReturnToInitPlace();
            Destroy(_ducksAnimation);
        }

        private void ReturnToInitPlace()
        {
            transform.localPosition = new Vector3(0, transform.localPosition.y);
        }

        public void AddDucks(List<char> letters, Action callback)
        {
            PlaySlidingSoundWithDelay(_delayBeforeDucksMove);

            IsAnimationRun = true;

            // New ducks start at x 1000 in an empty row; otherwise they start two spacings beyond
            // the rightmost existing duck.
            float startPosition = Ducks.Count == 0
                ? 1000
                : Ducks.Max(d => d.transform.localPosition.x) + Distance * 2;

            float lastDuck = 0;

            var newSet = new List<Duck>();

            for (var i = 0; i < letters.Count; i++)
            {
                var letter = letters[i];
                var duckGo = (GameObject)Instantiate(DuckPrefab);
                duckGo.transform.parent = transform;
                duckGo.transform.localScale = Vector2.one;
                var duck = duckGo.GetComponent<Duck>();
                duck.Init(letter);
                // lastDuck ends as the x of the final new duck. With an empty letters list it
                // stays 0.
                lastDuck = startPosition + Distance * i;
                duck.transform.localPosition = new Vector2(lastDuck, 0);
                newSet.Add(duck);
            }

            if (_ducksAnimation != null)
            {
                Destroy(_ducksAnimation);
            }

            _ducksAnimation = gameObject.AddComponent<Storyboard>();

            var y = transform.localPosition.y;
            float start = transform.localPosition.x;
            // path is the midpoint of the new ducks, so the row slides until that midpoint sits
            // where x 0 was. Example: empty row, three letters and Distance 200 put ducks at 1000,
            // 1200 and 1400, giving path 1200 and a 1200 ms slide, since the duration in ms equals
            // the distance.
            float path = (lastDuck + startPosition)*0.5f;
            float target = transform.localPosition.x - path;

            // BeginTime is the negated delay, the same span the sliding sound waits before it
            // plays.
            var anim = new DoubleAnimation()
            {
                BeginTime = -_delayBeforeDucksMove,
                From = start,
                To = target,
                Duration = TimeSpan.FromMilliseconds(path)
            };

            anim.Tick += x => transform.localPosition = new Vector2((float)x, y);
            _ducksAnimation.Children.Add(anim);
            _ducksAnimation.Completed += (sender, args) =>
            {
                IsAnimationRun = false;

                // The old ducks have slid out of view by now; they are destroyed and the new set
                // takes their place.
                foreach (var duck in Ducks)
                {
                    Destroy(duck.gameObject);
                }

                Ducks = newSet;

                // Moving this object right by path and each duck left by path leaves the ducks
                // where they appear. It also recentres their local x around 0 and returns the
                // object to its start x, so the next AddDucks measures from there.
                var localPosition = transform.localPosition;
                localPosition.x += path;
                transform.localPosition = localPosition;
                foreach (var duck in Ducks)
                {
                    var ducPos = duck.transform.localPosition;
                    ducPos.x -= path;
                    duck.transform.localPosition = ducPos;
                }
                if (callback != null)
                {
                    callback();
                }

                StopSlidingSound();
            };

            _ducksAnimation.Begin();
        }

        private static void StopSlidingSound()
        {
            Application.AppMediaPlayer.StopSoundEffect(SlidingSoundName);
        }

        /// <summary>
        /// Each call adds its own DispatcherTimer with DestroyOnDisable set. The sound is stopped
        /// by name when a slide completes.
        /// </summary>
        private void PlaySlidingSoundWithDelay(TimeSpan delay)
        {
            var timer = gameObject.AddComponent<DispatcherTimer>();
            timer.Tick += (sender, args) => Application.AppMediaPlayer.PlaySoundEffect(SlidingSoundName, false, true);
            timer.Interval = delay;
            timer.DestroyOnDisable = true;
            timer.Begin();
        }

        public void GoAwayDucks(Action callback)
        {
            PlaySlidingSoundWithDelay(_delayBeforeDucksMove);

            if (_ducksAnimation != null)
            {
                Destroy(_ducksAnimation);
            }

            _ducksAnimation = gameObject.AddComponent<Storyboard>();

            var y = transform.localPosition.y;
            float start = transform.localPosition.x;
            // Fixed exit distance. As in AddDucks, the duration in milliseconds equals the
            // distance travelled.
            float path = 1689 - 9;
            float target = transform.localPosition.x - path;

            var anim = new DoubleAnimation()
            {
                BeginTime = -_delayBeforeDucksMove,
                From = start,
                To = target,
                Duration = TimeSpan.FromMilliseconds(path)
            };

            anim.Tick += x => transform.localPosition = new Vector2((float)x, y);
            _ducksAnimation.Children.Add(anim);
            _ducksAnimation.Completed += (sender, args) =>
            {
                IsAnimationRun = false;
                // Empties the row and shifts the object back by path, so it ends at its starting
                // x, ready for AddDucks.
                Ducks.Clear();
                gameObject.RemoveAllChild();
                var localPosition = transform.localPosition;
                localPosition.x += path;
                transform.localPosition = localPosition;

                if (callback != null)
                {
                    callback();
                }

                StopSlidingSound();
            };

            _ducksAnimation.Begin();
        }
    }
}
