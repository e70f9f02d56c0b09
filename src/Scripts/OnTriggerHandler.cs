/*
 * Forwards Unity's 3D and 2D trigger-enter callbacks on this object to the assignable TriggerEnter
 * and TriggerEnter2D delegates, doing nothing when no delegate is set.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class OnTriggerHandler : MonoBehaviour
    {
        public Action<Collider> TriggerEnter;
        public Action<Collider2D> TriggerEnter2D;

        private void OnTriggerEnter(Collider other)
        {
            if (TriggerEnter != null)
            {
                TriggerEnter(other);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (TriggerEnter2D != null)
            {
                TriggerEnter2D(other);
            }
        }
    }
}
