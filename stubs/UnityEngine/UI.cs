// Stand-in for the Unity engine's events and UI toolkit (UnityEngine.Events, UnityEngine.UIElements):
// elements hold their children and values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private Action<T0> m_Listeners;

        public void AddListener(Action<T0> call) => m_Listeners += call;
        public void Invoke(T0 arg0) => m_Listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        private readonly List<VisualElement> m_Children = new List<VisualElement>();

        public void Add(VisualElement child) => m_Children.Add(child);
        public IEnumerable<VisualElement> Children() => m_Children;
    }

    public class ChangeEvent<T>
    {
        public T newValue { get; }

        public ChangeEvent(T newValue)
        {
            this.newValue = newValue;
        }
    }

    /// <summary>
    /// Setting value to something new fires the value-changed callbacks.
    /// </summary>
    public class BaseField<T> : VisualElement
    {
        private T m_Value;
        private Action<ChangeEvent<T>> m_Callbacks;

        public T value
        {
            get { return m_Value; }
            set
            {
                if (Equals(m_Value, value)) return;
                m_Value = value;
                m_Callbacks?.Invoke(new ChangeEvent<T>(value));
            }
        }

        public void RegisterValueChangedCallback(Action<ChangeEvent<T>> callback) => m_Callbacks += callback;
    }

    public class TextField : BaseField<string>
    {
    }

    public class DropdownField : BaseField<string>
    {
        /// <summary>
        /// This stub keeps no choices list and only sets value when defaultIndex is in range;
        /// Unity's DropdownField stores the choices in its choices property.
        /// </summary>
        public DropdownField(List<string> choices, int defaultIndex)
        {
            if (defaultIndex >= 0 && defaultIndex < choices.Count) value = choices[defaultIndex];
        }
    }
}
