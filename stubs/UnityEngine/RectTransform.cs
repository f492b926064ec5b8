// Stands in for the Unity engine: the transform of a UI element, placed by anchors, pivot and size.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 anchoredValue;
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + anchoredValue.x, reference.y + anchoredValue.y, base.localPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                anchoredValue = new Vector2(value.x - reference.x, value.y - reference.y);
                base.localPosition = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredValue; }
            set { anchoredValue = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredValue.x, anchoredValue.y, base.localPosition.z); }
            set
            {
                anchoredValue = new Vector2(value.x, value.y);
                base.localPosition = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = parentTransform is RectTransform p ? p.rect.size : Vector2.zero;
                float width = sizeDeltaValue.x + parentSize.x * (anchorMaxValue.x - anchorMinValue.x);
                float height = sizeDeltaValue.y + parentSize.y * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * width, -pivotValue.y * height, width, height);
            }
        }

        /// <summary>
        /// A null array or one shorter than four throws here; Unity logs an error and returns
        /// without filling it.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        // Where the anchors put the pivot in the parent's space, before anchoredPosition moves it.
        private Vector2 AnchorReference()
        {
            if (!(parentTransform is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(
                r.x + r.width * Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x),
                r.y + r.height * Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
        }

        internal override void CopyLocalValues(Transform from)
        {
            base.CopyLocalValues(from);
            if (!(from is RectTransform r)) return;
            anchoredValue = r.anchoredValue;
            anchorMinValue = r.anchorMinValue;
            anchorMaxValue = r.anchorMaxValue;
            pivotValue = r.pivotValue;
            sizeDeltaValue = r.sizeDeltaValue;
        }
    }
}
