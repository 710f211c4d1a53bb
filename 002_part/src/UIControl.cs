using UnityEngine;

namespace Completion
{
    /// <summary>
    /// RectTransform helpers, callable as UIControl.X(rect, v) or rect.X(v).
    /// </summary>
    public static class UIControl
    {
        public static void SetAnchoredPos(this RectTransform _rect, Vector2 _pos)
        {
            _rect.anchoredPosition = _pos;
        }

        public static void SetRectTransformSize(this RectTransform _rect, Vector2 _size)
        {
            _rect.sizeDelta = _size;
        }
    }
}
