// Stand-in for the Unity engine, written for this project: Transform (hierarchy and real TRS math: world = parent x local).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        internal Affine LocalToWorld
        {
            get
            {
                Affine local = Affine.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentTransform == null ? local : Affine.Multiply(parentTransform.LocalToWorld, local);
            }
        }

        internal Quaternion WorldRotation
        {
            get
            {
                return parentTransform == null ? localRotationValue
                    : Quaternion.Multiply(parentTransform.WorldRotation, localRotationValue);
            }
            set
            {
                localRotationValue = parentTransform == null ? value
                    : Quaternion.Multiply(Quaternion.Inverse(parentTransform.WorldRotation), value);
            }
        }

        // Component-wise product of the scales up the hierarchy (Unity's lossyScale without skew).
        internal Vector3 LossyScale
        {
            get
            {
                Vector3 s = localScaleValue;
                for (Transform p = parentTransform; p != null; p = p.parentTransform)
                {
                    s = new Vector3(s.x * p.localScaleValue.x, s.y * p.localScaleValue.y, s.z * p.localScaleValue.z);
                }
                return s;
            }
        }

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Vector3 position
        {
            get { return LocalToWorld.MultiplyPoint(Vector3.zero); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.LocalToWorld.Inverse().MultiplyPoint(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        // Degrees, each in [0, 360).
        public Vector3 eulerAngles
        {
            get { return WorldRotation.ToEuler(); }
            set { WorldRotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.ToEuler(); }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        // Assigning keeps the world position, rotation and scale, as in Unity.
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParentKeepWorld(value); }
        }

        internal void SetParentKeepWorld(Transform newParent)
        {
            if ((object)newParent == parentTransform) return;
            Vector3 worldPos = position;
            Quaternion worldRot = WorldRotation;
            Vector3 worldScale = LossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                localPositionValue = newParent.LocalToWorld.Inverse().MultiplyPoint(worldPos);
                localRotationValue = Quaternion.Multiply(Quaternion.Inverse(newParent.WorldRotation), worldRot);
                Vector3 ps = newParent.LossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            else
            {
                localPositionValue = worldPos;
                localRotationValue = worldRot;
                localScaleValue = worldScale;
            }
            // moving under an inactive (or out of an inactive) parent switches the object, as in Unity
            Scene.Refresh(gameObject);
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        // Attaches without changing local values (used when cloning).
        internal void AttachLocal(Transform newParent)
        {
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        internal void Detach()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = null;
        }

        public Vector3 TransformPoint(Vector3 position) { return LocalToWorld.MultiplyPoint(position); }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 position) { return LocalToWorld.Inverse().MultiplyPoint(position); }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public int childCount { get { return children.Count; } }

        // Direct child by name.
        public Transform Find(string name)
        {
            if (name == null) return null;
            // Only an exact name of a direct child matches here, whereas Unity's Transform.Find
            // also takes a path such as "a/b" and walks down through several levels of children.
            foreach (Transform c in children)
            {
                if (c.IsAlive && c.name == name) return c;
            }
            return null;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Enumerates the direct children (a snapshot, so the loop body may re-parent them).
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
