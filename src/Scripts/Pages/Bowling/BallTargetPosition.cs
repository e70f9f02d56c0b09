/*
 * Holds a ball target's angle, collider and linked Answer.
 */
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
	public class BallTargetPosition : MonoBehaviour
	{
		public float BallAngle;

		public BoxCollider BoxCollider;

		public Answer Answer;
	}
}
