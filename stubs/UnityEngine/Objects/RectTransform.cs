// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    // The rect follows the parent's rect through the anchors; localPosition sits at the anchor point plus anchoredPosition.
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { var a = anchoredPosition; m_SizeDelta = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return m_Pivot; } set { var a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }

        private Rect parentRect
        {
            get { return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        public Rect rect
        {
            get
            {
                var parentSize = parentRect.size;
                var size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, parentSize);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // Point in the parent's space that anchoredPosition is measured from.
        private Vector2 anchorReference
        {
            get
            {
                var p = parentRect;
                var anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return p.position + Vector2.Scale(anchor, p.size);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - anchorReference; }
            set
            {
                var reference = anchorReference;
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        // The rect gets the size along the axis; sizeDelta is the part the anchors' share of the parent leaves.
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var share = Vector2.Scale(m_AnchorMax - m_AnchorMin, parentRect.size);
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size - share.x, m_SizeDelta.y) : new Vector2(m_SizeDelta.x, size - share.y);
        }
    }
}
