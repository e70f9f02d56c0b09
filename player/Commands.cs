/*
 * Drives a built scene from text commands. Run splits a line into words, Execute dispatches on the
 * verb and word count, and each command becomes one or more simulated frames through Frame, which
 * sets the touches, steps the engine and reports page and pop-up changes. Object arguments go
 * through Find, which builds a search order over the transform tree and picks the k-th match.
 * Finger 0's state persists between lines, so a `touch down` keeps that finger held through every
 * later frame until a `touch up`. A frame is also stepped once on construction and after each
 * command Execute accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Player
{
    // Runs the player's commands on a built scene, one frame = 1/30 s, and prints `page: NAME` when the active page
    // changes and `popup: NAME` when a pop-up opens. Finger 0 is the `touch` pointer (held between its down and up);
    // click, hold and drag use finger 1.
    public class Commands
    {
        /// <summary>
        /// Every step advances the engine by this much; Wait and hold turn seconds into frames by
        /// rounding, so 0.5 s gives 15 frames.
        /// </summary>
        private const float FrameTime = 1f / 30;
        /// <summary>
        /// A drag is split into this many equal Moved steps, so a delta of (100, 0) moves 10 px per
        /// frame.
        /// </summary>
        private const int DragFrames = 10;

        public readonly Scene Scene;
        /// <summary>
        /// Last page reported, compared by reference in Report so a name is printed only when the
        /// active page changes.
        /// </summary>
        private PageBase _page;
        /// <summary>
        /// Instance IDs of pop-ups already printed; an ID is never removed, so a pop-up instance
        /// that closes and reopens is not printed again.
        /// </summary>
        private readonly HashSet<int> _popUps = new HashSet<int>();
        /// <summary>
        /// Whether finger 0 is held; only a `touch up` clears it, so `touch move` without a prior
        /// down also sets it.
        /// </summary>
        private bool _fingerDown;
        private Vector2 _finger;

        public Commands(Scene scene)
        {
            Scene = scene;
            // Steps a first frame so the starting page is reported before any command runs.
            Frame();
        }

        public void Run(string line)
        {
            // A null separator splits on any whitespace, and empty entries are dropped, so extra
            // spaces do not change the word count that Execute keys on.
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            try
            {
                // A false result and a FormatException from Number print the same error, and
                // neither steps the trailing frame.
                if (!Execute(words))
                {
                    Console.WriteLine("error: bad command " + line.Trim());
                    return;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine("error: bad command " + line.Trim());
                return;
            }
            Frame();
        }

        private bool Execute(string[] w)
        {
            // The key joins verb and word count, e.g. `touch down 10 20` gives "touch/4", so a
            // known verb with the wrong number of words misses its case.
            switch (w[0] + "/" + w.Length)
            {
                case "wait/2":
                    Wait(Number(w[1]));
                    return true;
                case "key/2":
                    if (w[1] != "escape")
                    {
                        return false;
                    }
                    // Escape is set for one stepped frame here; Run then steps one more.
                    Input.SetKeyDown(KeyCode.Escape);
                    Frame();
                    return true;
                case "resume/1":
                    // Steps one frame with the engine paused, then clears the pause.
                    Engine.Pause(true);
                    Frame();
                    Engine.Pause(false);
                    return true;
                case "touch/4":
                    return TouchCommand(w[1], new Vector2(Number(w[2]), Number(w[3])));
            }
            // Every remaining verb names an object in the second word.
            if (w.Length < 2)
            {
                return false;
            }
            // Only `show` allows an inactive object, so it can inspect hidden things while click,
            // hold, drag and slide need an active match.
            var go = Find(w[1], w[0] == "show");
            if (go == null)
            {
                Console.WriteLine("error: no object " + w[1]);
                // Returns true so no "bad command" error is added; Run still steps a frame.
                return true;
            }
            // Same key as above; a verb with the wrong count, such as `click A B`, falls through
            // to return false.
            switch (w[0] + "/" + w.Length)
            {
                case "click/2":
                    // Zero hold: Began and Ended land in consecutive frames.
                    Press(go, 0, Vector2.zero);
                    return true;
                case "hold/3":
                    Press(go, Number(w[2]), Vector2.zero);
                    return true;
                case "drag/4":
                    Press(go, 0, new Vector2(Number(w[2]), Number(w[3])));
                    return true;
                case "slide/3":
                    // Slide prints its own errors and always returns true.
                    return Slide(go, Number(w[2]));
                case "show/2":
                    Show(go);
                    return true;
            }
            return false;
        }

        private static float Number(string s)
        {
            // Invariant culture, so "0.5" parses with a dot on any locale; bad text throws
            // FormatException, which Run catches.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public void Wait(float seconds)
        {
            // Rounds to the nearest frame count; 0.01 s gives no frames, as does a negative time.
            for (var i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        // Finger 1 goes down on go (aimed for NGUI, at its screen point for the reporters), is held for `seconds`,
        // moves by `delta` pixels over DragFrames frames when delta is not zero, and goes up.
        private void Press(GameObject go, float seconds, Vector2 delta)
        {
            var p = ScreenPoint(go);
            UICamera.Aim(go);
            Frame(Touch(1, TouchPhase.Began, p, Vector2.zero));
            // After the Began frame, 1 s of hold adds 30 Stationary frames at the same point.
            for (var i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Frame(Touch(1, TouchPhase.Stationary, p, Vector2.zero));
            }
            if (delta.x != 0 || delta.y != 0)
            {
                // A delta of (90, -30) gives steps of (9, -3), so p ends at start + delta, where
                // Ended is sent.
                var step = delta / DragFrames;
                for (var i = 0; i < DragFrames; i++)
                {
                    p += step;
                    Frame(Touch(1, TouchPhase.Moved, p, step));
                }
            }
            Frame(Touch(1, TouchPhase.Ended, p, Vector2.zero));
        }

        private bool TouchCommand(string action, Vector2 p)
        {
            // Any action other than down, move or up maps to Canceled, which here only marks the
            // command as rejected.
            var phase = action == "down" ? TouchPhase.Began : action == "move" ? TouchPhase.Moved : action == "up" ? TouchPhase.Ended : TouchPhase.Canceled;
            if (phase == TouchPhase.Canceled)
            {
                return false;
            }
            // The delta is measured from finger 0's last position only while it is down; a first
            // down has zero delta.
            var delta = _fingerDown ? p - _finger : Vector2.zero;
            _fingerDown = phase != TouchPhase.Ended;
            _finger = p;
            Frame(Touch(0, phase, p, delta));
            return true;
        }

        private static bool Slide(GameObject go, float value)
        {
            var slider = go.GetComponent<UIProgressBar>();
            if (slider == null)
            {
                Console.WriteLine("error: no slider " + go.name);
                return true;
            }
            // When the clamped target differs from the bar's value, e.g. 1.5 clamped to 1 on a
            // half-full bar, it is assigned; when equal, the handlers are run directly below so
            // the command still fires them.
            if (Mathf.Clamp01(value) != slider.value)
            {
                slider.value = value;
                return true;
            }
            // UIProgressBar.current is saved and restored so handlers see this slider as current
            // and later code sees the previous one.
            var previous = UIProgressBar.current;
            UIProgressBar.current = slider;
            EventDelegate.Execute(slider.onChange);
            UIProgressBar.current = previous;
            return true;
        }

        private static Touch Touch(int finger, TouchPhase phase, Vector2 position, Vector2 delta)
        {
            return new Touch { fingerId = finger, phase = phase, position = position, deltaPosition = delta };
        }

        // Steps one frame with these touches (plus finger 0 held still while it is down), then reports.
        private void Frame(params Touch[] touches)
        {
            var all = touches.ToList();
            // Finger 0's Stationary touch is added, first in the list, only when this frame
            // carries no finger-0 touch of its own.
            if (_fingerDown && all.TrueForAll(t => t.fingerId != 0))
            {
                all.Insert(0, Touch(0, TouchPhase.Stationary, _finger, Vector2.zero));
            }
            Input.SetTouches(all.ToArray());
            // The report runs after the step, so it shows the state at the end of the frame.
            Engine.Step(FrameTime);
            Report();
        }

        private void Report()
        {
            var navigation = ApplicationBase.NavigationController;
            // A missing navigation controller counts as no page; changing to no page updates _page
            // without printing.
            var page = navigation != null ? navigation.ActivPage() : null;
            if (!ReferenceEquals(page, _page))
            {
                _page = page;
                if (page != null)
                {
                    Console.WriteLine("page: " + page.gameObject.name);
                }
            }
            foreach (var popUp in Engine.Objects<PopUpBase>())
            {
                // Add is false for a known ID, so each instance prints once, on the first frame it
                // is active in the hierarchy.
                if (popUp.gameObject.activeInHierarchy && _popUps.Add(popUp.GetInstanceID()))
                {
                    Console.WriteLine("popup: " + Plain(popUp.gameObject.name));
                }
            }
        }

        public static Vector2 ScreenPoint(GameObject go)
        {
            return UICamera.mainCamera.WorldToScreenPoint(go.transform.position);
        }

        private static string Plain(string name)
        {
            // Drops the 7-character "(Clone)" suffix, e.g. "Win(Clone)" prints as "Win".
            return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;
        }

        // NAME, or a path "Parent/Child" (consecutive parents), optionally "#k" for the k-th match. Searched in the
        // active page's open pop-ups (newest first), then the active page, then everything but the prefabs; active
        // first. A clone answers to its prefab's name.
        public GameObject Find(string name, bool orInactive = false)
        {
            // "Button#2" becomes name "Button" with index 2; a '#' at position 0 stays in the
            // name, and text after '#' that is not a number leaves the name whole.
            var index = 1;
            var hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
            {
                name = name.Substring(0, hash);
            }
            var path = name.Split('/');
            // A transform can be walked more than once (a pop-up with its page, the page with its
            // root); Distinct keeps the first position, which sets priority.
            var order = new List<Transform>();
            var page = ApplicationBase.NavigationController != null ? ApplicationBase.NavigationController.ActivPage() : null;
            if (page != null)
            {
                // Children are reversed, so the last pop-up child is searched first.
                foreach (var popUp in Children(page.transform).Where(t => t.GetComponent<PopUpBase>() != null).Reverse())
                {
                    Walk(popUp, order);
                }
                Walk(page.transform, order);
            }
            // Every root except Scene.Prefabs is walked, so prefab templates never match.
            foreach (var root in Engine.Objects<Transform>().Where(t => t.parent == null && t.gameObject != Scene.Prefabs))
            {
                Walk(root, order);
            }
            var matches = order.Distinct().Where(t => Matches(t, path)).ToList();
            // The k-th match is counted among active objects; only when none is found and
            // orInactive is set is it counted over all matches.
            var found = matches.Where(t => t.gameObject.activeInHierarchy).Skip(index - 1).FirstOrDefault();
            if (found == null && orInactive)
            {
                found = matches.Skip(index - 1).FirstOrDefault();
            }
            return found != null ? found.gameObject : null;
        }

        private static bool Matches(Transform t, string[] path)
        {
            // Matched from the last segment up: "A/B" needs t named B with parent A, and ancestors
            // above the path are not checked.
            for (var i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                // Running out of parents before the path does fails the match.
                if (t == null || (t.name != path[i] && t.name != path[i] + "(Clone)"))
                {
                    return false;
                }
            }
            return true;
        }

        private static IEnumerable<Transform> Children(Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                yield return t.GetChild(i);
            }
        }

        private static void Walk(Transform t, List<Transform> order)
        {
            // Pre-order: a parent is added before its children, so it outranks them in the search
            // order.
            order.Add(t);
            foreach (var child in Children(t))
            {
                Walk(child, order);
            }
        }

        // Prints the object's state, screen point and children, then each widget on it and below it.
        private void Show(GameObject go)
        {
            var p = ScreenPoint(go);
            // Prints activeSelf/activeInHierarchy and the screen point rounded to whole pixels.
            Console.WriteLine("{0}: active {1}/{2} at {3},{4}", go.name, go.activeSelf, go.activeInHierarchy, Math.Round(p.x), Math.Round(p.y));
            Console.WriteLine("  children: " + string.Join(", ", Children(go.transform).Select(t => t.name)));
            // Includes inactive descendants and a widget on go itself; a widget that is inactive
            // or disabled is marked hidden.
            foreach (var widget in go.GetComponentsInChildren<UIWidget>(true))
            {
                var path = widget.transform == go.transform ? go.name : RelativePath(widget.transform, go.transform);
                Console.WriteLine("  {0}: {1}{2}", path, Describe(widget), widget.gameObject.activeInHierarchy && widget.enabled ? "" : " (hidden)");
            }
        }

        private static string RelativePath(Transform t, Transform root)
        {
            var names = new List<string>();
            // Names are inserted at the front while climbing, so the path reads from go downward;
            // the loop relies on t lying under root.
            for (; t != root; t = t.parent)
            {
                names.Insert(0, t.name);
            }
            return string.Join("/", names);
        }

        private static string Describe(UIWidget widget)
        {
            // Tried in turn as sprite, label, then texture; any other widget prints as "widget".
            var sprite = widget as UISprite;
            if (sprite != null)
            {
                return "sprite " + sprite.spriteName;
            }
            var label = widget as UILabel;
            if (label != null)
            {
                return "text \"" + label.text + "\"";
            }
            var texture = widget as UITexture;
            if (texture != null)
            {
                return "texture " + (texture.mainTexture != null ? texture.mainTexture.name : "none");
            }
            return "widget";
        }
    }
}
