// Part of the stand-in for the Unity engine: UnityEvents, the event system types and the UI components.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> mCalls = new List<Delegate>();
        public void RemoveAllListeners() { mCalls.Clear(); }
        internal void Add(Delegate d) { if (d != null) mCalls.Add(d); }
        internal void Remove(Delegate d) { mCalls.Remove(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in mCalls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in mCalls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public Vector2 position;
        public InputButton button;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public int fontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // Measured from the text: 0.6 of the font size per character, 1.2 per line.
        public virtual float preferredWidth
        {
            // Unity measures with the font's glyphs, but this stub uses fixed ratios: a
            // 10-character line at size 14 gives 10 × 14 × 0.6 = 84 wide, and one line gives 14 ×
            // 1.2 = 16.8 high.
            get
            {
                int longest = 0;
                foreach (string l in m_Text.Split('\n')) longest = Math.Max(longest, l.Length);
                return longest * fontSize * 0.6f;
            }
        }
        public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * 1.2f; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        bool m_Interactable = true;
        SelectionState m_State = SelectionState.Normal;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                SetState(value ? SelectionState.Normal : SelectionState.Disabled);
            }
        }
        public virtual bool IsInteractable() { return m_Interactable; }

        void SetState(SelectionState s)
        {
            if (m_State == s) return;
            m_State = s;
            DoStateTransition(s, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        /// <summary>
        /// Any pointer button presses the control here, whereas Unity's Selectable reacts only to
        /// the left button. There is also no highlighted state from pointer enter in this stub.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) SetState(SelectionState.Pressed);
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsInteractable()) SetState(SelectionState.Normal);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// The click fires for any pointer button in this stub, while Unity's Button ignores all
        /// but the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public int characterLimit;
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Shadow : UIBehaviour { }

    public class Outline : Shadow { }
}
