/*
 * Rolls one ball toward a BallTargetPosition while a looped timer cycles its design frames, and
 * ToStart puts it back. Each throw adds a new Storyboard and DispatcherTimer component and
 * destroys the previous ones. The Storyboard's Completed handler stops the frame timer, runs the
 * caller's callback and restores the base depth. SetDepth stacks the four sprites above a base
 * depth; the drop into the target lowers that base.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
	public class Ball : MonoBehaviour
	{
		/// <summary>
		/// Storyboard component for the current throw; AnimateTo replaces it and ToStart destroys
		/// it.
		/// </summary>
		private Storyboard _moveAnimation;
		/// <summary>
		/// Looped frame timer whose interval is SpriteAnimationFrameDuration in milliseconds, so
		/// the default 200 gives five frames a second.
		/// </summary>
		private DispatcherTimer _spriteAnimation;

		public GameObject RootLayout;
		public UISprite ColoredLayout;
		public UISprite Shadow;
		public UISprite Design;
		public UISprite Lightning;

		public Color32 Color;

		public int Depth = 1;

		public float ScaleCoeff;

		public float Angle;

		public bool IsAnimated;

		public Vector2 StartPosition;

		public float SpriteAnimationFrameDuration = 200f;


		/// <summary>
		/// Set on the first tick of the drop so the depth change and catch sound happen once per
		/// throw; ToStart and SetColor clear it.
		/// </summary>
		private bool _isUnderground;

		public int CurrentFrameIndex = 1;
		public int MaxFrameIndex = 8;
		public int MinFrameIndex = 1;

		/// <summary>
		/// Moves and rescales this object's own transform, while AnimateTo moves RootLayout's
		/// transform; depth is not reapplied here.
		/// </summary>
		public void ToStart()
		{
			CancelAllAnimations();
			transform.localPosition = StartPosition;
			transform.localScale = Vector2.one;

			CurrentFrameIndex = 1;
			RefreshDesign();
			_isUnderground = false;

			IsAnimated = false;
		}

		private void CancelAllAnimations()
		{
			if (_moveAnimation != null)
			{
				Destroy(_moveAnimation);
			}
			if (_spriteAnimation != null)
			{
				Destroy(_spriteAnimation);
			}
		}

		public void SetColor(Color32 color)
		{
			ColoredLayout.color = color;
			Color = color;
			_isUnderground = false;
			SetDepth(Depth);
		}

		public void AnimateTo(BallTargetPosition target, float timeFactor, Action callback)
		{
			// The design sprite turns to the target's angle at once, before any motion starts.
			Vector3 eulers = Design.transform.localEulerAngles;
			eulers.z = target.BallAngle;
			Design.transform.localEulerAngles = eulers;
			Angle = target.BallAngle;

			if (_moveAnimation != null)
			{
				Destroy(_moveAnimation);
			}
			_moveAnimation = gameObject.AddComponent<Storyboard>();

			Transform ballTransform = RootLayout.transform;
			// The duration is 3 s times timeFactor, clamped to 1.5–3.5 s: a factor of 0.4 gives
			// 1.2 s, raised to 1.5 s; a factor of 2 gives 6 s, cut to 3.5 s.
			TimeSpan duration = TimeSpan.FromSeconds(3 * timeFactor);
			var lowerDurationBound = TimeSpan.FromSeconds(1.5);
			var upperDurationBound = TimeSpan.FromSeconds(3.5);
			if (duration < lowerDurationBound)
			{
				duration = lowerDurationBound;
			}
			else if (duration > upperDurationBound)
			{
				duration = upperDurationBound;
			}
			Debug.Log("duration = " + duration.TotalSeconds);
			var moveAnimation = new Vector2Animation
			{
				From = ballTransform.localPosition,
				To = target.transform.localPosition,
				Duration = duration,
				EasingFunction = new QuadraticEase {EasingMode = EasingMode.EaseOut}
			};
			moveAnimation.Tick += delegate(object position) { ballTransform.localPosition = (Vector2) position; };

			var scaleAnimation = new DoubleAnimation
			{
				From = 1f,
				To = ScaleCoeff,
				Duration = duration,
				EasingFunction = new QuadraticEase {EasingMode = EasingMode.EaseOut}
			};
			scaleAnimation.Tick += delegate(object scale) { ballTransform.localScale = Vector2.one*(float) scale; };

			// The drop lowers y from the target's y to 120 below it over 500 ms, with BeginTime
			// set to minus the throw duration.
			var yAnimation = new DoubleAnimation
			{
				From = target.transform.localPosition.y,
				To = target.transform.localPosition.y - 120f,
				Duration = TimeSpan.FromMilliseconds(500),
				BeginTime = -duration
			};
			yAnimation.Tick += delegate(object y)
			{
				// On the first tick only, the base depth drops to -10 so the ball draws beneath
				// other layers, and the catch sound plays.
				if (!_isUnderground)
				{
					_isUnderground = true;
					SetDepth(-10);
					Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_ball_catch", false);
				}

				Vector3 position = ballTransform.localPosition;
				position.y = (float) y;
				ballTransform.localPosition = position;
			};

			_moveAnimation.Children.Add(scaleAnimation);
			_moveAnimation.Children.Add(moveAnimation);
			_moveAnimation.Children.Add(yAnimation);
			// The callback runs before IsAnimated is cleared, so it still sees the ball as
			// animated.
			_moveAnimation.Completed += delegate(object sender, EventArgs args)
			{
				if (_spriteAnimation != null)
				{
					_spriteAnimation.Stop();
				}
				if (callback != null)
				{
					callback();
				}
				IsAnimated = false;
				SetDepth(Depth);
			};

			if (_spriteAnimation != null)
			{
				Destroy(_spriteAnimation);
			}
			_spriteAnimation = gameObject.AddComponent<DispatcherTimer>();
			_spriteAnimation.Interval = TimeSpan.FromMilliseconds(SpriteAnimationFrameDuration);
			_spriteAnimation.IsLooped = true;
			// With the defaults, index 8 steps to 9, which is above MaxFrameIndex, so it wraps to
			// 1.
			_spriteAnimation.Tick += delegate
			{
				CurrentFrameIndex++;
				if (CurrentFrameIndex > MaxFrameIndex)
				{
					CurrentFrameIndex = MinFrameIndex;
				}
				RefreshDesign();
			};

			_moveAnimation.Begin();
			_spriteAnimation.Begin();
			IsAnimated = true;
			Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_ball_rolling", false);
		}

		/// <summary>
		/// Puts the shadow lowest and the lightning highest on consecutive depths: base 1 gives 2
		/// to 5, and base -10 gives -9 to -6.
		/// </summary>
		private void SetDepth(int depth)
		{
			Shadow.depth = depth + 1;
			Shadow.CreatePanel();
			ColoredLayout.depth = depth + 2;
			ColoredLayout.CreatePanel();
			Design.depth = depth + 3;
			Design.CreatePanel();
			Lightning.depth = depth + 4;
			Lightning.CreatePanel();
		}

		public void RefreshDesign()
		{
			Design.spriteName = "Design_" + CurrentFrameIndex;
		}
	}
}
