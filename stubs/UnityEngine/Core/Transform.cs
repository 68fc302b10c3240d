// Stand-in for Unity's UnityEngine.Transform and UnityEngine.RectTransform: the hierarchy (parent, children,
// sibling order, Find by path) and the placement, with world values computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal List<Transform> ChildList = new List<Transform>();

        [SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        protected Transform()
        {
        }

        internal void CopyPlacementFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        /// <summary>Moves parent and children links over to the transform that replaces this one.</summary>
        internal void HandOverHierarchy(Transform replacement)
        {
            replacement.parentValue = parentValue;
            if (parentValue != null)
            {
                int index = parentValue.ChildList.IndexOf(this);
                parentValue.ChildList[index] = replacement;
            }
            replacement.ChildList = ChildList;
            foreach (Transform child in ChildList)
            {
                child.parentValue = replacement;
            }
            ChildList = new List<Transform>();
            parentValue = null;
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null)
                {
                    t = t.parentValue;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return ChildList.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= ChildList.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return ChildList[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentValue))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentValue)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot parent a transform under itself.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int oldScene = root.gameObject.SceneHandle;

            if (parentValue != null)
            {
                parentValue.ChildList.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.ChildList.Add(this);
            }
            else
            {
                gameObject.SceneHandle = oldScene;
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }

            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Lifecycle.Activate(gameObject);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.Deactivate(gameObject);
            }
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in new List<Transform>(ChildList))
            {
                child.SetParent(null, true);
            }
        }

        /// <summary>Finds a descendant by a path of child names ("Frame", "Panel/ImgPower"), inactive ones included.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.ChildList)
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
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public int GetSiblingIndex()
        {
            // Gives 0 for any root transform; Unity gives its index among the root objects of its
            // scene.
            return parentValue == null ? 0 : parentValue.ChildList.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is here, while Unity reorders it among its scene's
            // root objects.
            if (parentValue == null)
            {
                return;
            }
            List<Transform> siblings = parentValue.ChildList;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot of the children, so children added or removed during a foreach
            // are not seen; Unity's enumerator reads the live children by index.
            return new List<Transform>(ChildList).GetEnumerator();
        }

        public bool hasChanged { get; set; }

        // ---- placement ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? m_LocalPosition : parentValue.TransformPoint(m_LocalPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? m_LocalRotation : parentValue.rotation * m_LocalRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? m_LocalScale : Vector3.Scale(parentValue.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// <summary>
        /// Read-only here, as is up; in Unity both can be set to turn the transform.
        /// </summary>
        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, point) + m_LocalPosition;
            return parentValue == null ? p : parentValue.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition = Vector2.zero;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            // Kept apart from localPosition in this stub, so setting it moves nothing and
            // position, TransformPoint and GetWorldCorners ignore it; in Unity anchoredPosition
            // and localPosition are linked through the anchors and pivot.
            set { m_AnchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, localPosition.z); }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                Vector3 p = localPosition;
                localPosition = new Vector3(p.x, p.y, value.z);
            }
        }

        /// <summary>The size of the parent rect (the screen for a root).</summary>
        private Vector2 ParentSize
        {
            get
            {
                RectTransform p = parent as RectTransform;
                if (p != null)
                {
                    Rect r = p.rect;
                    return new Vector2(r.width, r.height);
                }
                return new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - new Vector2(m_SizeDelta.x * m_Pivot.x, m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += new Vector2(offset.x * (1f - m_Pivot.x), offset.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + new Vector2(m_SizeDelta.x * (1f - m_Pivot.x), m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize;
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta.x = size - (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x;
            }
            else
            {
                m_SizeDelta.y = size - (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
