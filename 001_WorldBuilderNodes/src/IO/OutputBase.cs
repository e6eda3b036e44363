using System;
using UnityEngine.UIElements;
using NodeFactory;

namespace WorldBuilder.Nodes.IO
{
    /// <summary>
    /// A node's output port, and its view.
    /// </summary>
    public class OutputBase : VisualElement
    {
        protected NodeTree m_NodeTree;

        public Guid Identity { get; }
        public string DisplayName { get; set; }
        public VarType Type { get; set; }
        /// <summary>
        /// The input this output is linked to.
        /// </summary>
        public Guid InputReference { get; set; } = NodeTree.INVALID_GUID;
        /// <summary>
        /// An input whose value this output passes on; INVALID_GUID unless set.
        /// </summary>
        public Guid LinkedInputReference { get; set; } = NodeTree.INVALID_GUID;

        public OutputBase(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName, VarType type, string symbol)
        {
            m_NodeTree = nodeTree;
            Identity = outputGuid;
            DisplayName = displayName;
            Type = type;
            nodeTree.AddOutput(this);
        }
    }
}
