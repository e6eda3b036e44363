/*
 * A boolean output port. The base registers it in the tree under outputGuid, and each BoolValue
 * read calls getValue again, so readers see its current result.
 */
using System;
using NodeFactory;

namespace WorldBuilder.Nodes.IO
{
    public class BoolOutput : OutputBase
    {
        private Func<bool> m_GetValue;

        public bool BoolValue => m_GetValue();

        public BoolOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<bool> getValue, bool canEdit, string name)
            : base(nodeTree, ownerGuid, outputGuid, name, VarType.Bool, NodeBase.SYMBOL_CIRCLE_FILLED)
        {
            m_GetValue = getValue;
        }
    }
}
