// Stand-in for the Unity engine's Transform: local values kept, world values computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform trsfParent;
        private readonly List<Transform> lChildren = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return trsfParent; }
            set
            {
                // The world position and rotation stay, as in Unity.
                Vector3 vPos = position;
                Quaternion qRot = rotation;
                bool bWasActive = gameObject.activeInHierarchy;
                // localScale is left unchanged, so the world scale follows the new parent; Unity's
                // parent setter also changes localScale to keep the world scale.
                SetParentRaw(value);
                position = vPos;
                rotation = qRot;
                PlayerLoop.ActiveChanged(gameObject, bWasActive);
            }
        }

        internal void SetParentRaw(Transform _trsfParent)
        {
            if (trsfParent != null) trsfParent.lChildren.Remove(this);
            trsfParent = _trsfParent;
            if (trsfParent != null) trsfParent.lChildren.Add(this);
        }

        public int childCount { get { return lChildren.Count; } }

        public Transform GetChild(int _i)
        {
            return lChildren[_i];
        }

        public IEnumerator GetEnumerator()
        {
            return lChildren.ToArray().GetEnumerator();
        }

        public Vector3 lossyScale
        {
            get { return trsfParent == null ? localScale : Vector3.Scale(trsfParent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return trsfParent == null ? localPosition : trsfParent.TransformPoint(localPosition); }
            set { localPosition = trsfParent == null ? value : trsfParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return trsfParent == null ? localRotation : trsfParent.rotation * localRotation; }
            set { localRotation = trsfParent == null ? value : Quaternion.Inverse(trsfParent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 _v)
        {
            return position + rotation * Vector3.Scale(lossyScale, _v);
        }

        public Vector3 InverseTransformPoint(Vector3 _v)
        {
            Vector3 vLocal = Quaternion.Inverse(rotation) * (_v - position);
            Vector3 vScale = lossyScale;
            return new Vector3(Div(vLocal.x, vScale.x), Div(vLocal.y, vScale.y), Div(vLocal.z, vScale.z));
        }

        private static float Div(float _a, float _b)
        {
            return _b == 0 ? 0 : _a / _b;
        }
    }
}
