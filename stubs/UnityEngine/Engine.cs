// Stand-in for the Unity engine (headless): the frame loop and the stand-in-only hooks the player and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static int _frame;

        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PersistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "program");

        /// <summary>
        /// Sends only Start, Update and LateUpdate; FixedUpdate and OnGUI, which Unity sends, never
        /// arrive.
        /// </summary>
        public static void Step(float dt)
        {
            _frame++;
            Time.Advance(dt);
            var behaviours = Live<MonoBehaviour>();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.live && !behaviour.started && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Messages.Send(behaviour, "Start");
                }
            }
            Call(behaviours, "Update");
            ResumeCoroutines(false);
            Call(behaviours, "LateUpdate");
            ResumeCoroutines(true);
            // Destruction waits until after end-of-frame coroutines here, whereas Unity finishes
            // it before rendering, so before those coroutines resume.
            FlushDestroy();
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var root in roots.ToArray())
            {
                DestroyNow(root.gameObject);
            }
            roots.Clear();
            PendingDestroy.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.EndFrame();
            Resources.Clear();
        }

        public static void Pause(bool paused)
        {
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                Messages.Send(behaviour, "OnApplicationPause", paused, true);
            }
        }

        public static List<T> Objects<T>() where T : class
        {
            var result = new List<T>();
            foreach (var root in roots.ToArray())
            {
                result.AddRange(root.gameObject.GetComponentsInChildren<T>(true));
            }
            return result;
        }

        private static List<T> Live<T>() where T : Component
        {
            var result = new List<T>();
            foreach (var root in roots.ToArray())
            {
                result.AddRange(root.gameObject.GetComponentsInChildren<T>());
            }
            return result;
        }

        private static void Call(List<MonoBehaviour> behaviours, string message)
        {
            foreach (var behaviour in behaviours)
            {
                if (behaviour.live && behaviour.started && !behaviour.destroyed)
                {
                    Messages.Send(behaviour, message);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var component in go.components.ToArray())
            {
                if (go.activeInHierarchy == active)
                {
                    if (active)
                    {
                        component.Activate();
                    }
                    else
                    {
                        component.Deactivate();
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == active && go.activeInHierarchy == active)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!PendingDestroy.Contains(obj))
            {
                PendingDestroy.Add(obj);
            }
        }

        private static void FlushDestroy()
        {
            while (PendingDestroy.Count > 0)
            {
                var batch = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.destroying = true;
                    ActivationChanged(go, false);
                }
                go.destroying = true;
                foreach (var c in go.GetComponentsInChildren<Component>(true))
                {
                    if (c.awoken && !(c is Transform))
                    {
                        Messages.Send(c, "OnDestroy");
                    }
                }
                var all = go.GetComponentsInChildren<Component>(true);
                if (ReferenceEquals(go.transform.parent, null))
                {
                    roots.Remove(go.transform);
                }
                else
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                foreach (var c in all)
                {
                    c.gameObject.destroyed = true;
                    c.destroyed = true;
                    StopCoroutines(c);
                }
            }
            else if (component != null)
            {
                // A Transform is skipped without a word, where Unity logs an error that it cannot
                // be destroyed.
                if (component is Transform)
                {
                    return;
                }
                component.Deactivate();
                if (component.awoken)
                {
                    Messages.Send(component, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (var coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                }
            }
            Coroutines.RemoveAll(c => c.done);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.done || (coroutine.waitFor is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                var download = coroutine.waitFor as WWW;
                // Any yielded value other than WaitForEndOfFrame or WWW, a nested Coroutine
                // included, resumes on the next frame, while Unity makes a yielded Coroutine wait
                // until that one ends.
                bool ready = endOfFrame || (download != null ? download.isDone : coroutine.yieldFrame < _frame);
                if (ready)
                {
                    Advance(coroutine);
                }
            }
            Coroutines.RemoveAll(c => c.done);
        }

        private static void Advance(Coroutine coroutine)
        {
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
                coroutine.done = true;
                return;
            }
            coroutine.waitFor = coroutine.routine.Current;
            coroutine.yieldFrame = _frame;
        }
    }
}
