using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Keeps the index paths of an object's exposed children.
    /// </summary>
    public class ObjectIdentifierData : MonoBehaviour
    {
        private List<List<int>> m_ExposedChildPaths = new List<List<int>>();
        public List<List<int>> ExposedChildPaths => m_ExposedChildPaths;

        public void AddExposedChildPath(List<int> path)
        {
            m_ExposedChildPaths.Add(path);
        }
    }
}
