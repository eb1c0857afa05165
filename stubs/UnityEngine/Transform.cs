// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        // World values, cached until this transform or a parent changes.
        bool worldValid;
        Vector3 axisX;
        Vector3 axisY;
        Vector3 axisZ;
        Vector3 worldPos;
        Quaternion worldRot;
        Vector3 worldScale;

        internal Transform()
        {
        }

        void Changed()
        {
            if (!worldValid)
            {
                return;
            }
            worldValid = false;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Changed();
            }
        }

        void UpdateWorld()
        {
            if (worldValid)
            {
                return;
            }
            Vector3 x = localRot * new Vector3(localScl.x, 0f, 0f);
            Vector3 y = localRot * new Vector3(0f, localScl.y, 0f);
            Vector3 z = localRot * new Vector3(0f, 0f, localScl.z);
            if (parentTransform == null)
            {
                axisX = x;
                axisY = y;
                axisZ = z;
                worldPos = localPos;
                worldRot = localRot;
                worldScale = localScl;
            }
            else
            {
                Transform p = parentTransform;
                p.UpdateWorld();
                axisX = p.ApplyLinear(x);
                axisY = p.ApplyLinear(y);
                axisZ = p.ApplyLinear(z);
                worldPos = p.ApplyLinear(localPos) + p.worldPos;
                worldRot = p.worldRot * localRot;
                worldScale = Vector3.Scale(p.worldScale, localScl);
            }
            worldValid = true;
        }

        Vector3 ApplyLinear(Vector3 v) => axisX * v.x + axisY * v.y + axisZ * v.z;

        public Vector3 localPosition
        {
            get { return localPos; }
            set
            {
                localPos = value;
                Changed();
            }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set
            {
                localRot = value;
                Changed();
            }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set
            {
                localScl = value;
                Changed();
            }
        }

        public Vector3 position
        {
            get
            {
                UpdateWorld();
                return worldPos;
            }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get
            {
                UpdateWorld();
                return worldRot;
            }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// World scale here is just the component-wise product of the parents' and the local
        /// scales, ignoring rotation. Unity's lossyScale instead approximates the scale of the
        /// rotated world matrix, so the two differ under a rotated, unevenly scaled parent.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                UpdateWorld();
                return worldScale;
            }
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            UpdateWorld();
            return ApplyLinear(point) + worldPos;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
        }

        static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if ((object)newParent == parentTransform)
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.parentTransform)
            {
                if (t != (object)this)
                {
                    continue;
                }
                Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            worldValid = true;
            Changed();
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                Engine.ActivationChanged(gameObject, nowActive);
            }
        }

        // Child by name (inactive ones too); "a/b" walks down a path.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t?.children.Find(child => child.gameObject.name == part);
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        /// <summary>
        /// An index out of range throws List's ArgumentOutOfRangeException in this stub, whereas
        /// Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // For the cloner: the same local values under the given parent, without lifecycle calls.
        internal void CopyLocalFrom(Transform source, Transform newParent)
        {
            localPos = source.localPos;
            localRot = source.localRot;
            localScl = source.localScl;
            parentTransform = newParent;
            newParent?.children.Add(this);
            worldValid = true;
            Changed();
        }
    }
}
