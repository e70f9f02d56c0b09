// Stand-in for the Unity engine (headless): Transform (hierarchy, local/world position, Euler rotation, scale).
using System;
using System.Collections.Generic;
using M = System.Numerics.Matrix4x4;
using V = System.Numerics.Vector3;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Vector3 _localEuler;
        private Vector3 _localScale = Vector3.one;

        protected Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(Wrap(_localEuler.x), Wrap(_localEuler.y), Wrap(_localEuler.z)); }
            set { _localEuler = value; }
        }

        public Vector3 eulerAngles
        {
            get
            {
                // Rotation is kept as Euler angles, not a quaternion, and a world angle is just
                // the parent's angles added to the local ones. This matches Unity only when every
                // rotation in the chain is about the same axis, for example z alone in 2D; mixed
                // axes give other values than Unity's quaternion composition.
                var e = ReferenceEquals(_parent, null) ? _localEuler : _localEuler + _parent.eulerAngles;
                return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
            }
            set { _localEuler = ReferenceEquals(_parent, null) ? value : value - _parent.eulerAngles; }
        }

        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Scales are multiplied axis by axis, ignoring any rotation; Unity derives lossyScale from
        /// the world matrix, so a rotated parent with uneven scale can give other values there.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(_parent, null))
                {
                    return _localScale;
                }
                var p = _parent.lossyScale;
                return new Vector3(_localScale.x * p.x, _localScale.y * p.y, _localScale.z * p.z);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (ReferenceEquals(value, _parent))
                {
                    return;
                }
                Vector3 worldPosition = position, worldEuler = eulerAngles, worldScale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                Attach(value);
                position = worldPosition;
                eulerAngles = worldEuler;
                if (!ReferenceEquals(value, null))
                {
                    var p = value.lossyScale;
                    _localScale = new Vector3(Divide(worldScale.x, p.x), Divide(worldScale.y, p.y), Divide(worldScale.z, p.z));
                }
                else
                {
                    _localScale = worldScale;
                }
                if (wasActive != gameObject.activeInHierarchy)
                {
                    Engine.ActivationChanged(gameObject, !wasActive);
                }
            }
        }

        public Transform root { get { return ReferenceEquals(_parent, null) ? this : _parent.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Translate(Vector3 translation)
        {
            var d = V.TransformNormal(ToV(translation), WorldRotation());
            position = position + FromV(d);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return FromV(V.Transform(ToV(point), LocalToWorld()));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            M inverse;
            if (!M.Invert(LocalToWorld(), out inverse))
            {
                return point - position;
            }
            return FromV(V.Transform(ToV(point), inverse));
        }

        internal void Attach(Transform newParent)
        {
            if (ReferenceEquals(_parent, null))
            {
                Engine.roots.Remove(this);
            }
            else
            {
                _parent.children.Remove(this);
            }
            _parent = newParent;
            if (ReferenceEquals(newParent, null))
            {
                Engine.roots.Add(this);
            }
            else
            {
                newParent.children.Add(this);
            }
        }

        internal void CopyLocal(Transform source, Transform newParent)
        {
            Attach(newParent);
            _localPosition = source._localPosition;
            _localEuler = source._localEuler;
            _localScale = source._localScale;
        }

        private M LocalRotation()
        {
            const float toRad = (float)(Math.PI / 180.0);
            return M.CreateRotationZ(_localEuler.z * toRad) * M.CreateRotationX(_localEuler.x * toRad) * M.CreateRotationY(_localEuler.y * toRad);
        }

        private M WorldRotation()
        {
            return ReferenceEquals(_parent, null) ? LocalRotation() : LocalRotation() * _parent.WorldRotation();
        }

        private M LocalToWorld()
        {
            var local = M.CreateScale(ToV(_localScale)) * LocalRotation() * M.CreateTranslation(ToV(_localPosition));
            return ReferenceEquals(_parent, null) ? local : local * _parent.LocalToWorld();
        }

        private static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle < 0)
            {
                angle += 360f;
            }
            return angle >= 360f ? 0f : angle;
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        private static V ToV(Vector3 v)
        {
            return new V(v.x, v.y, v.z);
        }

        private static Vector3 FromV(V v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }
}
