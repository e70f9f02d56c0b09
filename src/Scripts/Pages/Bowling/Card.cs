/*
 * Shows one picture card for a word, voices that word and can fly away. GoAwayAnimation moves and
 * spins the card layout over one second, then hides the card and runs the callback. Awake records
 * the layout's starting position and rotation so MoveToStartPosition can restore them.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
	public class Card : MonoBehaviour
	{
		[SerializeField] private UITexture View;
		[SerializeField] private UITexture Background;
		[SerializeField] public int Depth;
		[SerializeField] private GameObject CardLayout;

		[SerializeField] private Vector3 NormalPosition;
		[SerializeField] private Vector3 NormalRotation;
		private Storyboard _cardAnimation;
		[SerializeField] private string _value;

		/// <summary>
		/// Must run before the layout moves, since later restores return to whatever is recorded
		/// here.
		/// </summary>
		private void Awake()
		{
			NormalPosition = CardLayout.transform.localPosition;
			NormalRotation = CardLayout.transform.localEulerAngles;
		}

		public void MoveToStartPosition()
		{
			Transform cardTransform = CardLayout.transform;
			cardTransform.localPosition = NormalPosition;
			cardTransform.localEulerAngles = NormalRotation;
		}

		public void SetValueAndPicture(string value)
		{
			_value = value;
			// The texture is loaded from Resources by value; a missing or non-texture asset leaves
			// mainTexture null.
			View.mainTexture = Resources.Load("Images/Bowling/Answers/" + _value) as Texture;
		}

		public void GoAwayAnimation(Vector2 targetPosition, Action callback)
		{
			Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_paper_card_CORRECTED2", false);

			if (_cardAnimation != null)
			{
				Destroy(_cardAnimation);
			}
			_cardAnimation = CardLayout.gameObject.AddComponent<Storyboard>();

			Transform cardTransform = CardLayout.transform;
			Vector3 position = cardTransform.localPosition;
			var duration = TimeSpan.FromSeconds(1);

			var moveAnimation = new Vector2Animation
			{
				Duration = duration,
				From = position,
				To = targetPosition
			};
			// Assigning a Vector2 sets the local z to 0 on every tick.
			moveAnimation.Tick += delegate(object pos) { cardTransform.localPosition = (Vector2) pos; };

			var rotationAnimation = new DoubleAnimation()
			{
				Duration = duration,
				From = cardTransform.localEulerAngles.z,
				To = 1000f,
			};
			// Spins from the current z angle up to 1000 degrees and sets the x and y angles to 0.
			rotationAnimation.Tick += delegate(object angle)
			{
				cardTransform.localEulerAngles = new Vector3(0f, 0f, (float) angle);
			};

			_cardAnimation.Children.Add(moveAnimation);
			_cardAnimation.Children.Add(rotationAnimation);
			// Deactivates the whole card before the callback; MoveToStartPosition does not
			// reactivate it.
			_cardAnimation.Completed += delegate(object sender, EventArgs args)
			{
				gameObject.SetActive(false);
				if (callback != null)
				{
					callback();
				}
			};
			_cardAnimation.Begin();
		}

		public void Voice()
		{
			Application.AppMediaPlayer.PlaySound("words/" + _value);
		}

		public void CancelAnimations()
		{
			if (_cardAnimation != null)
			{
				Destroy(_cardAnimation);
			}
		}
	}
}
