// Stand-in for Unity's Transform: parent and children, world and local placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            // Multiplies local scales axis by axis up the chain and ignores rotation; Unity
            // derives lossyScale from the world matrix, so a rotated child under a non-uniformly
            // scaled parent gets a different value there.
            get { return parentValue == null ? localScaleValue : Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Transform parent
        {
            get { return parentValue; }
            set
            {
                Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
                SetParentRaw(value);
                position = p; rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScaleValue = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                gameObject.Activate();
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = value;
            if (value != null)
            {
                value.children.Add(this);
                if (value.gameObject.inScene && !gameObject.inScene) Engine.AddToScene(gameObject);
            }
        }

        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.gameObject.name == part && !c.destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        internal bool PathEndsWith(string path)
        {
            string[] parts = path.Split('/');
            Transform t = this;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentValue)
                if (t == null || t.gameObject.name != parts[i]) return false;
            return true;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotationValue * Scale(localScaleValue, p) + localPositionValue;
            return parentValue == null ? v : parentValue.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotationValue) * (v - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    }
}
