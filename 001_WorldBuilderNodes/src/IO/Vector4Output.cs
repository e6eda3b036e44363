/*
 * Exposes a four-component vector as a node output with a text form from StringOutput. Its value
 * comes from a caller-supplied delegate or, by default, from a connected linked input before the
 * locally stored vector. Text edits reach that stored vector through ParseValue, which the
 * constructor puts in the base class's parse hook, and the Type is set to Vector4.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

namespace WorldBuilder.Nodes.IO
{
    public class Vector4Output : StringOutput
    {
        private Vector4 m_Vector4Value;

        /// <summary>
        /// Setting stores the vector and refreshes the text field when present, while reading
        /// always calls the delegate.
        /// </summary>
        public Vector4 Vector4Value
        {
            get { return GetVector4Value(); }
            set
            {
                m_Vector4Value = value;
                if (m_TextField != null)
                    m_TextField.value = m_Vector4Value.ToString();
            }
        }

        private System.Func<Vector4> GetVector4Value;

        /// <summary>
        /// Uses the linked input only when a link exists and its connection is valid; otherwise it
        /// returns the stored vector.
        /// </summary>
        private Vector4 InternalGetVector4Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);

                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetVector4();
                }
            }

            return m_Vector4Value;
        }

        public Vector4Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid,
            System.Func<Vector4> getValue = null, bool canEdit = false) : base(nodeTree, ownerGuid, outputGuid,
            null, canEdit)
        {
            if (getValue != null)
            {
                GetVector4Value = getValue;
            }
            else
            {
                GetVector4Value = InternalGetVector4Value;
            }

            // Gives the stored vector an initial value from whichever getter was chosen.
            m_Vector4Value = GetVector4Value();
            Type = NodeFactory.VarType.Vector4;
            m_ParseValue = ParseValue;
        }

        /// <summary>
        /// Example: "(0, 1, 2.5, 1)" has its parentheses stripped, splits into four space-trimmed
        /// fields and becomes (0, 1, 2.5, 1). A count other than four, or any field that fails to
        /// parse, returns false without touching the vector.
        /// </summary>
        private bool ParseValue(string valueString)
        {
            StringValue = valueString.Trim('(', ')');
            string[] fields = StringValue.Split(',');
            if (fields.Length != 4) return false;

            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim(' ');
            }

            var current = CultureInfo.CurrentCulture;
            // The invariant culture makes '.' the decimal separator for TryParse. The finally
            // block puts the previous culture back even when a field fails.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            float x, y, z, w;
            try
            {
                if (!float.TryParse(fields[0], out x)) return false;
                if (!float.TryParse(fields[1], out y)) return false;
                if (!float.TryParse(fields[2], out z)) return false;
                if (!float.TryParse(fields[3], out w)) return false;
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }

            m_Vector4Value = new Vector4(x, y, z, w);
            return true;
        }
    }
}
