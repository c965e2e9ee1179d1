// Stand-in for UnityEngine's Transform and RectTransform. Every transform here is a RectTransform;
// a position is the sum of the anchored positions up to the root.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform Parent;
        internal readonly List<Transform> Children = new List<Transform>();
        [SerializeField] private Vector2 _anchoredPosition;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;

        public Transform parent => Parent;

        public int childCount => Children.Count;
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }

        public Vector3 position
        {
            get => Parent is null ? (Vector3)_anchoredPosition : Parent.position + (Vector3)_anchoredPosition;
            set => _anchoredPosition = Parent is null ? (Vector2)value : (Vector2)(value - Parent.position);
        }

        internal Vector2 AnchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }

        public Transform GetChild(int index) => Children[index];

        /// <summary>
        /// Local values are kept either way. Moving under an inactive parent, or out of one, runs
        /// OnDisable or OnEnable as in Unity.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(Parent, parent)) return;
            GameObject owner = gameObject;
            bool before = owner.activeInHierarchy;
            Link(parent);
            Engine.ActivationChanged(owner, before);
        }

        internal void Link(Transform parent)
        {
            if (Parent is null) Engine.Roots.Remove(gameObject);
            else Parent.Children.Remove(this);
            Parent = parent;
            if (parent is null) Engine.Roots.Add(gameObject);
            else parent.Children.Add(this);
        }

        public int GetSiblingIndex() => Parent is null ? Engine.Roots.IndexOf(gameObject) : Parent.Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (Parent is null) return;
            Parent.Children.Remove(this);
            Parent.Children.Insert(Mathf.Clamp(index, 0, Parent.Children.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get => AnchoredPosition; set => AnchoredPosition = value; }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        /// <summary>
        /// No layout runs here, so the rect's size is sizeDelta, placed around the pivot.
        /// </summary>
        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
    }
}
