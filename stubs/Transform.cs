// Stand-in for the Unity engine: transforms, rect transforms and the camera's projection (plain, no rendering).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal virtual void CopyInto(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Normalized(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (m_Parent == newParent)
            {
                return;
            }
            for (Transform p = newParent; p != null; p = p.m_Parent)
            {
                if (p == this)
                {
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Engine.ChangeActivity(gameObject, () =>
            {
                if (m_Parent != null)
                {
                    m_Parent.m_Children.Remove(this);
                }
                m_Parent = newParent;
                if (newParent != null)
                {
                    newParent.m_Children.Add(this);
                }
                if (worldPositionStays)
                {
                    position = worldPosition;
                    rotation = worldRotation;
                    Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                    m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                }
            });
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        private static Quaternion Normalized(Quaternion q)
        {
            float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-12f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
            return new Vector3(Divide(v.x, m_LocalScale.x), Divide(v.y, m_LocalScale.y), Divide(v.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        internal Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal override void CopyInto(Transform other)
        {
            base.CopyInto(other);
            if (other is RectTransform rt)
            {
                rt.m_SizeDelta = m_SizeDelta;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }
    }

    public class Camera : Behaviour
    {
        internal float m_FieldOfView = 60f;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        internal float nearClipPlane { get; set; } = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        private float HalfHeight(float depth)
        {
            return (float)System.Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        private static float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformDirection(p - transform.position);
            float h = HalfHeight(local.z);
            if (Mathf.Abs(h) < 1e-12f)
            {
                return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
            }
            // The point is mapped across the whole Screen using the Screen's aspect ratio, unlike
            // Unity, which uses the camera's own pixel rect and aspect. The two give the same
            // numbers only while the camera's viewport covers the full screen.
            float sx = (local.x / (h * Aspect) + 1f) * 0.5f * Screen.width;
            float sy = (local.y / h + 1f) * 0.5f * Screen.height;
            return new Vector3(sx, sy, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight(s.z);
            Vector3 local = new Vector3((s.x / Screen.width * 2f - 1f) * h * Aspect, (s.y / Screen.height * 2f - 1f) * h, s.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
