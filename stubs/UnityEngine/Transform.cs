// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, plus position, rotation,
// scale and the rect values kept as plain numbers (no layout, no world-space maths).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            GameObject g = gameObject;
            bool was = g.activeInHierarchy;
            string scene = g.Root.scene;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
            else g.scene = scene;
            if (was != g.activeInHierarchy) g.Propagate(!was);
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        /// <summary>
        /// Adds the translation straight to position, whereas Unity's default Translate moves along
        /// the object's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;
    }

    // Pivot and anchors are taken as centred, so offsets follow from anchoredPosition and sizeDelta.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; }
        public Vector3 anchoredPosition3D { get; set; }

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition3D.x - sizeDelta.x / 2, anchoredPosition3D.y - sizeDelta.y / 2);
            set => Move(value.x - offsetMin.x, value.y - offsetMin.y, -1);
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition3D.x + sizeDelta.x / 2, anchoredPosition3D.y + sizeDelta.y / 2);
            set => Move(value.x - offsetMax.x, value.y - offsetMax.y, 1);
        }

        // Moves one edge by (dx, dy), keeping the opposite edge where it is.
        void Move(float dx, float dy, int side)
        {
            sizeDelta = new Vector2(sizeDelta.x + side * dx, sizeDelta.y + side * dy);
            anchoredPosition3D = new Vector3(anchoredPosition3D.x + dx / 2, anchoredPosition3D.y + dy / 2, anchoredPosition3D.z);
        }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }
}
