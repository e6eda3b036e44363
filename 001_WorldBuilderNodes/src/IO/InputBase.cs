using System;
using System.Collections.Generic;
using UnityEngine;
using NodeFactory;

namespace WorldBuilder.Nodes.IO
{
    /// <summary>
    /// A node's input port. It links to one output and reads its value from it; an unlinked input
    /// gives 0, zero or Guid.Empty.
    /// </summary>
    public class InputBase
    {
        protected NodeTree m_NodeTree;

        public Guid Identity { get; }
        public VarType Type { get; }
        /// <summary>
        /// Other output types this input takes besides its own Type.
        /// </summary>
        public List<VarType> CompatibleTypes { get; set; } = new List<VarType>();
        public Guid OutputReference { get; set; } = NodeTree.INVALID_GUID;
        /// <summary>
        /// Set on flow inputs; running it runs the owning node.
        /// </summary>
        public Action RunAction { get; set; }

        public InputBase(NodeTree nodeTree, Guid ownerGuid, Guid inputGuid, string displayName, VarType type, string symbol)
        {
            m_NodeTree = nodeTree;
            Identity = inputGuid;
            Type = type;
            nodeTree.AddInput(this);
        }

        private OutputBase LinkedOutput => m_NodeTree.FindOutput(OutputReference);

        public bool HasValidConnection() => LinkedOutput != null;

        public float GetFloat() => LinkedOutput is FloatOutput output ? output.FloatValue : 0.0f;

        public Vector3 GetVector3() => LinkedOutput is Vector3Output output ? output.Vector3Value : Vector3.zero;

        public Vector4 GetVector4() => LinkedOutput is Vector4Output output ? output.Vector4Value : Vector4.zero;

        /// <summary>
        /// A GameObject value is the object's GUID, held as the text of a StringOutput.
        /// </summary>
        public Guid GetGameObjectId()
        {
            return LinkedOutput is StringOutput output && Guid.TryParse(output.StringValue, out Guid id) ? id : Guid.Empty;
        }
    }
}
