// Stand-in for Unity's Transform and RectTransform: parent and ordered children, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentField;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            Vector3 wp = position; Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            if (p != null) { p.children.Add(this); gameObject.keep = false; gameObject.scene = p.gameObject.scene; }
            if (worldPositionStays) { position = wp; rotation = wr; }
            bool now = gameObject.activeInHierarchy;
            if (!gameObject.asset && was != now) { if (now) Engine.Activate(gameObject); else Engine.Deactivate(gameObject); }
        }
        public void SetAsLastSibling() { if (parentField != null) { parentField.children.Remove(this); parentField.children.Add(this); } }

        /// <summary>Finds a child by name or path ("a/b"), inactive ones too; where the scene would have held it, a blank placeholder is made there.</summary>
        public Transform FindChild(string path) => Engine.FindChild(this, path, true);

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.Normal(); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 lossyScale => parentField == null ? localScl : Vector3.Scale(parentField.lossyScale, localScl);

        public Vector3 position
        {
            get => parentField == null ? localPos : parentField.TransformPoint(localPos);
            set => localPos = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRot : parentField.rotation * localRot;
            set => localRot = parentField == null ? value.Normal() : (parentField.rotation.Inverse() * value).Normal();
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 s = lossyScale;
            Vector3 l = rotation.Inverse() * (w - position);
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public void Translate(Vector3 v, Space space) => position += v;
        public void Rotate(Vector3 euler) => localRotation = localRot * Quaternion.Euler(euler);
        public void LookAt(Vector3 target) { Vector3 d = target - position; if (d.magnitude > 1e-5f) rotation = Quaternion.LookRotation(d); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// anchoredPosition is just localPosition here, keeping z; Unity measures it from the
        /// anchor reference point, so in Unity the two differ unless the anchors sit at the
        /// parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }
}
