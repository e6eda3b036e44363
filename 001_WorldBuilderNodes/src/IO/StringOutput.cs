using System;
using UnityEngine.UIElements;
using NodeFactory;

namespace WorldBuilder.Nodes.IO
{
    /// <summary>
    /// A text output. With canEdit its view has a TextField, and typed text goes through
    /// m_ParseValue, which a subclass may replace with its own parser.
    /// </summary>
    public class StringOutput : OutputBase
    {
        protected TextField m_TextField;
        protected Func<string, bool> m_ParseValue;

        private Func<string> m_GetValue;
        private string m_StringValue = "";

        /// <summary>
        /// Read through the delegate when one was given, else the stored text.
        /// </summary>
        public string StringValue
        {
            get { return m_GetValue != null ? m_GetValue() : m_StringValue; }
            set { m_StringValue = value; }
        }

        public StringOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid,
            Func<string> getValue = null, bool canEdit = false)
            : base(nodeTree, ownerGuid, outputGuid, "", VarType.String, NodeBase.SYMBOL_CIRCLE_FILLED)
        {
            m_GetValue = getValue;
            m_ParseValue = text => { StringValue = text; return true; };

            if (canEdit)
            {
                m_TextField = new TextField();
                m_TextField.RegisterValueChangedCallback(evt => m_ParseValue(evt.newValue));
                Add(m_TextField);
            }
        }
    }
}
