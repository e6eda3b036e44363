/*
 * A float output port with no display name. InputBase.GetFloat reads FloatValue, which calls
 * getValue on every read rather than caching a value.
 */
using System;
using NodeFactory;

namespace WorldBuilder.Nodes.IO
{
    public class FloatOutput : OutputBase
    {
        private Func<float> m_GetValue;

        public float FloatValue => m_GetValue();

        public FloatOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<float> getValue, bool canEdit = false)
            : base(nodeTree, ownerGuid, outputGuid, "", VarType.Float, NodeBase.SYMBOL_CIRCLE_FILLED)
        {
            m_GetValue = getValue;
        }
    }
}
