/*
 * A bubble that moves each frame by Speed, swaying sideways, until its bottom edge passes
 * YEndPosition. Taps, collisions with another bubble or direct calls pop it. The two public Init
 * overloads share a private one. The letter overload shows a label, ends at the mirror of its
 * start height and reports reaching it through OnDestroyBubble. The round overload shows a star,
 * ends at y 0 and does not report. Pop plays a sound, swaps the background for splash layers and
 * cycles splash frames on a looping timer before calling OnDestroyBubble.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class Bubble : MonoBehaviour
    {
        public string Letter;

        public Vector2 Speed;

        public float XAcceleration;

        public Vector2 StartPosition;

        public float YEndPosition;

        // ReSharper disable once InconsistentNaming
        public Transform BubbleLayout;

        // ReSharper disable once InconsistentNaming
        public UISprite Background;

        // ReSharper disable once InconsistentNaming
        public UILabel Label;

        // ReSharper disable once InconsistentNaming
        public OnTriggerHandler TriggerHandler;

        // ReSharper disable once InconsistentNaming
        public CircleCollider2D CircleCollider2D;

        // ReSharper disable once InconsistentNaming
        public UIEventListener EventListener;

        public UISprite Star;

        /// <summary>
        /// Indexes Colors and the sprite names, so it must lie in 0–6 because Colors has seven
        /// entries.
        /// </summary>
        public int ColorIndex;

        public int TypeIndex;

        public float PopFrameDuration = 0.3f;

        public bool IsPopped;

        /// <summary>
        /// Filled with the type index and the color index, e.g. type 2, color 3 gives "bubble_2_3".
        /// </summary>
        public string SpriteNameTemplate = "bubble_{0}_{1}";

        public string StarNameTemplate = "star_{0}";

        public Action<Bubble> OnDestroyBubble;

        public Action<Bubble> OnTapBubble;

        public bool IsRoundBubble;

        public List<UISprite> SplashLayers;

        public UISprite ColoredSplashLayer;

        public List<Color32> Colors = new List<Color32>
            {
                new Color32(255, 255, 255, 255),
                new Color32(0, 0, 191, 255),
                new Color32(0, 249, 0, 255),
                new Color32(161, 0, 186,255),
                new Color32(255, 96, 0 , 255),
                new Color32(255, 216, 0, 255),
                new Color32(255, 0, 0, 255)
            };

        private DispatcherTimer _popAnimation;

        /// <summary>
        /// Filled with the animation frame and the splash layer index.
        /// </summary>
        private string _bubbleSplash = "bubble_splash_{0}_{1}";

        /// <summary>
        /// Set once the end height is passed, after which Update does nothing more.
        /// </summary>
        private bool IsEndPosition;

        public void Init(char letter, int typeIndex, int colorIndex, Vector2 speed, float xAcceleration, Vector2 startPosition, Action<Bubble> destroyBubble, Action<Bubble> onTapBubble)
        {
            Init(colorIndex, typeIndex, speed, startPosition, onTapBubble, false);

            Letter = letter.ToString();
            XAcceleration = xAcceleration;
            // Set after the private Init has stored StartPosition. A bubble starting at y -500
            // ends when its bottom edge rises above 500.
            YEndPosition = -StartPosition.y;
            OnDestroyBubble = destroyBubble;
            
            Label.text = Letter;
        
            // Both bubbles pop. The other collider is expected to carry a Bubble, and the disabled
            // collider and IsPopped check stop repeat pops.
            TriggerHandler.TriggerEnter2D += otherCollider =>
                {
                    Pop();
                    otherCollider.GetComponent<Bubble>().Pop();
                };
        }

        public void Init(int colorIndex, int typeIndex, Vector2 speed, Vector2 startPosition, Action<Bubble> onTapBubble)
        {
            Init(colorIndex, typeIndex, speed, startPosition, onTapBubble, true);

            // Round bubbles end at y 0.
            YEndPosition = 0;
            Star.spriteName = string.Format(StarNameTemplate, ColorIndex);
        }

        private void Init(int colorIndex, int typeIndex, Vector2 speed, Vector2 startPosition, Action<Bubble> onTapBubble, bool isRoundBubble)
        {
            TypeIndex = typeIndex;
            IsRoundBubble = isRoundBubble;

            // Round bubbles show a star; letter bubbles show a label.
            Star.gameObject.SetActive(isRoundBubble);
            Label.gameObject.SetActive(!isRoundBubble);

            Speed = speed;
            StartPosition = startPosition;
            ColorIndex = colorIndex;
            OnTapBubble = onTapBubble;

            // Splash layers stay hidden until Pop shows them.
            foreach (var layer in SplashLayers)
            {
                layer.gameObject.SetActive(false);
            }
            ColoredSplashLayer.color = Colors[ColorIndex];

            Background.spriteName = string.Format(SpriteNameTemplate, typeIndex, ColorIndex);
            
            // Fires on press down only. OnTapBubble is read when the event happens, so a later
            // reassignment takes effect.
            EventListener.onPress += (go, state) =>
                {
                    if (state && OnTapBubble != null)
                    {
                        OnTapBubble(this);
                    }
                };
        }

        public bool IsContainsPoint(Vector3 clickPosition)
        {
            // Bounds is an axis-aligned box, so points just outside the circle but inside its
            // square also count.
            var worldPosition = UICamera.mainCamera.ScreenToWorldPoint(clickPosition);
            return CircleCollider2D.bounds.Contains(worldPosition);
        }

        // ReSharper disable once InconsistentNaming
        private void Update()
        {
            if (IsPopped || IsEndPosition)
            {
                return;
            }

            float deltaTime = Time.deltaTime;

            float deltaY = Speed.y * deltaTime;

            var currentPosition = BubbleLayout.localPosition;

            // The sign follows which side of StartPosition.x the bubble is on. With a negative
            // XAcceleration this pulls the bubble back toward the start line, producing the sway.
            float xAcceleration = XAcceleration * (currentPosition.x < StartPosition.x ? -1 : 1);
            float currentXSpeed = Speed.x + xAcceleration * deltaTime;
            
            // Constant-acceleration step using the speed from before the update. Example: Speed.x
            // 10, acceleration -20, dt 0.1 gives a step of 1 - 0.1 = 0.9, and the new speed is 8.
            float deltaX = (float)(Speed.x * deltaTime + xAcceleration * deltaTime * deltaTime * 0.5);

            Vector3 newPosition = new Vector3(currentPosition.x + deltaX, currentPosition.y + deltaY);

            Speed.x = currentXSpeed;

            // Compares the bottom edge, half the background height below the centre, against the
            // end height.
            if (newPosition.y - Background.height * 0.5 > YEndPosition)
            {
                IsEndPosition = true;
                // Only letter bubbles report reaching the end; round bubbles just stop.
                if (OnDestroyBubble != null && !IsRoundBubble)
                {
                    OnDestroyBubble(this);
                }
            }
            else
            {
                BubbleLayout.localPosition = newPosition;
            }
        }

        public void Pop()
        {
            // Makes Pop idempotent, so a collision and a tap on the same bubble pop it once.
            if (IsPopped)
            {
                return;
            }

            IsPopped = true;
            // Disabling the collider prevents further trigger pops and contains-point hits.
            CircleCollider2D.enabled = false;
            Label.gameObject.SetActive(false);

            Application.AppMediaPlayer.PlaySound("pop", false);

            Background.gameObject.SetActive(false);
            foreach (var layer in SplashLayers)
            {
                layer.gameObject.SetActive(true);
            }
            int frameIndex = 0;

            // Any previous animation timer is replaced rather than left running.
            if (_popAnimation != null)
            {
                Destroy(_popAnimation);
            }
            _popAnimation = gameObject.AddComponent<DispatcherTimer>();
            _popAnimation.Interval = TimeSpan.FromSeconds(PopFrameDuration);
            _popAnimation.IsLooped = true; 
            _popAnimation.Tick += (sender, args) =>
                {
                    // Ticks 1 and 2 switch the layers to frames 1 and 2, and tick 3 reports
                    // destruction. With 0.3 s frames, that comes about 0.9 s after the pop.
                    frameIndex++;
                    if (frameIndex >= 3)
                    {
                        if (OnDestroyBubble != null)
                        {
                            OnDestroyBubble(this);
                        }
                        _popAnimation.Stop();
                    }
                    else
                    {
                        for (int i = 0; i < SplashLayers.Count; i++)
                        {
                            SplashLayers[i].spriteName = string.Format(_bubbleSplash, frameIndex, i);
                        }
                    }
                };
            _popAnimation.Begin();
        }
    }
}
