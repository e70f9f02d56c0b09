/*
 * Base component for interactive objects: it caches the BoxCollider in Awake, toggles interaction
 * through that collider, exposes the local scale and position, and stops every Storyboard
 * component on the object. Subclasses that override Awake must call the base method, or the
 * collider stays null and the interaction property fails.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Input
{
    public class PlayableMonoBehaviour : MonoBehaviour
    {

        #region Props
        private BoxCollider _boxCollider;

        public bool IsUserInteractionEnabled
        {
            // Interaction is the collider's enabled flag, so disabling it stops hits on this
            // object.
            get { return _boxCollider.enabled; }
            set { _boxCollider.enabled = value; }
        }

        public BoxCollider BoxCollider
        {
            get { return _boxCollider; }
        }

        public Vector3     Scale
        {
            set { this.gameObject.transform.localScale = value; }
            get { return this.gameObject.transform.localScale; }
        }

        public Vector3 Position
        {
            set { this.gameObject.transform.localPosition = value; }
            get { return this.gameObject.transform.localPosition; }
        }

        #endregion

        #region Public Methods

        public void StopAllAnimations() 
        {
            // Covers every Storyboard component on this game object, but none on its children.
            var storyboards = this.gameObject.GetComponents<Storyboard>();
            foreach (var storyboard in storyboards)
            {
                storyboard.Stop();
            }   
        }
        #endregion

        public virtual void Awake()
        {
            _boxCollider = this.gameObject.GetComponent<BoxCollider>();
        }

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }
    }
}
