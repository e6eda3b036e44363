// Stand-in for the Unity engine (UnityEngine.Transform): stored values only; a parent does not
// move its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;
        private Vector3 m_Position;
        private Vector3 m_EulerAngles;
        private Vector3 m_LocalScale = new Vector3(1, 1, 1);

        /// <summary>
        /// True after position, eulerAngles or localScale is set, until someone clears it.
        /// </summary>
        public bool hasChanged { get; set; } = true;

        public Vector3 position
        {
            get { return m_Position; }
            set { m_Position = value; hasChanged = true; }
        }

        public Vector3 eulerAngles
        {
            get { return m_EulerAngles; }
            set { m_EulerAngles = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; hasChanged = true; }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// How a host builds a hierarchy.
        /// </summary>
        public void SetParent(Transform parent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
        }

        public IEnumerator GetEnumerator() => m_Children.GetEnumerator();
    }
}
