// Stand-in for the Unity engine's Transform and RectTransform: a parent/child hierarchy with local
// and world position and rotation (scale is kept but does not affect positions).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentField;
        private Vector3 localPositionField;
        private Quaternion localRotationField = Quaternion.identity;

        public Vector3 localScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPositionField; }
            set { localPositionField = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationField; }
            set { localRotationField = value; }
        }

        public Vector3 position
        {
            // Parents' localScale is ignored here, while Unity scales the local offset by each
            // parent's scale.
            get { return parentField == null ? localPositionField : parentField.position + parentField.rotation * localPositionField; }
            set { localPositionField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (parentField != null)
                parentField.children.Remove(this);
            parentField = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.scene = newParent.gameObject.scene;
            }
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }

        internal virtual void CopyPose(Transform from)
        {
            localPositionField = from.localPositionField;
            localRotationField = from.localRotationField;
            localScale = from.localScale;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This field is kept apart from localPosition here, while in Unity setting one moves the
        /// other.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The rect is always centred on sizeDelta here, while Unity also derives it from the
        /// anchors, the parent's size and the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyPose(Transform from)
        {
            base.CopyPose(from);
            if (from is RectTransform r)
            {
                anchoredPosition = r.anchoredPosition;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
