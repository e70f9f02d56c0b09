/*
 * Holds the four side faces of a cube mounted on a table transform and reads or sets that table's
 * rotation about the Y axis. Animate snaps the current angle to the nearest multiple of 90 degrees
 * with a storyboard whose duration grows with the distance, and AnimationRan is set for the whole
 * animation. GetVisibleFace maps the rounded angle to a face. The page uses AnimationRan to ignore
 * touches during a snap and IsUnlocked to detect a finished letter.
 */
using System;
using UnityEngine;
using Assets.FenvilorLib.Unity3D.Animations;
 
namespace Assets.Scripts.Pages
{
    public class Cube3D : MonoBehaviour
    {
        public GameObject RootLayout;

        public GameObject Table;
        public bool AnimationRan;
        public float RotationSpeed = 5;
        Storyboard _cubeAnimation;

        public Camera Camera;

        public CubeFace NearFace;
        public CubeFace LeftFace;
        public CubeFace FarFace;
        public CubeFace RightFace;

        public bool IsUnlocked()
        {
            return NearFace.IsUnlocked && LeftFace.IsUnlocked && FarFace.IsUnlocked && RightFace.IsUnlocked;
        }

        private int GetAngleY()
        {
            // The angle is truncated to whole degrees before rounding; 134 gives 90 and 136 gives
            // 180.
            var degress = (int)Table.transform.localEulerAngles.y;

            if (degress < 0) degress += 360; 
            // 359 rounds to 360, which GetVisibleFace maps to the near face by its default branch.
            degress = (int)NormalizeAngle(degress, 90);
            
            return degress;
        }

        /// <summary>
        /// Rounds to the nearest multiple of normalizeBy, where CompareTo gives the sign of the
        /// remainder: 46 gives 90, 44 gives 0 and -100 gives -90.
        /// </summary>
        private float NormalizeAngle(float rotateAngle, int normalizeBy)
        {
            float remainder = rotateAngle % normalizeBy;
            var remainderAbs = Math.Abs(remainder);
            var normalizeDelta = remainderAbs < normalizeBy / 2.0 ? (-remainderAbs) : normalizeBy - remainderAbs;

            return rotateAngle + normalizeDelta * remainder.CompareTo(-remainder);
        }

        /// <summary>
        /// Replaces any running snap and animates to the nearest face at RotationSpeed milliseconds
        /// per degree; at 5, a 44-degree snap takes 220 ms.
        /// </summary>
        public void Animate(Action callback)
        {
            AnimationRan = true;
            if (_cubeAnimation != null)
            {
                Destroy(_cubeAnimation);
            }
            _cubeAnimation = gameObject.AddComponent<Storyboard>();
            var cubeTransform = Table.transform;
            var rotataitonAngle = cubeTransform.localEulerAngles.y;
            var exectAngle = NormalizeAngle(rotataitonAngle, 90);

            var duration = TimeSpan.FromMilliseconds(RotationSpeed * Mathf.Abs(exectAngle - rotataitonAngle));
            var cubeAnimation = new DoubleAnimation
            {
                Duration = duration,
                From = rotataitonAngle,
                To = exectAngle
            };
            cubeAnimation.Tick += angle =>
            {
                var eulerAngles = cubeTransform.localEulerAngles;
                eulerAngles.y = (float)angle;
                cubeTransform.localEulerAngles = eulerAngles;
            };
           
            _cubeAnimation.Children.Add(cubeAnimation);
            // The flag is cleared before the callback runs, so the callback can start further
            // rotation.
            _cubeAnimation.Completed += (sender, args) =>
            {
                AnimationRan = false;
                if(callback!=null)
                    callback();
            };
            _cubeAnimation.Begin();

        }

        public void SetAngle(float angle)
        {
            var eulerAngles = Table.transform.localEulerAngles;
            eulerAngles.y = angle;
            Table.transform.localEulerAngles = eulerAngles;
        }

        public float GetAngle()
        {
            var eulerAngles = Table.transform.localEulerAngles;
            return eulerAngles.y;
        }

        /// <summary>
        /// Maps 0, 90, 180 and 270 degrees to the near, right, far and left faces; any other value,
        /// such as 360, gives the near face.
        /// </summary>
        public CubeFace GetVisibleFace()
        {
            var angleY = GetAngleY();
            switch (angleY)
            {
                case 0:
                    return NearFace;
                case 90:
                    return RightFace;
                case 180:
                    return FarFace;
                case 270:
                    return LeftFace;
            }
            return NearFace;
        }
    }
}
