/*
 * Exposes a three-component vector as a node output that also has a text form from StringOutput.
 * Reads go through a delegate: one the caller supplies, or a fallback that prefers a connected
 * linked input over the locally stored vector. Edited text is parsed back into that stored vector
 * by ParseValue, which the constructor puts in the base class's parse hook.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

namespace WorldBuilder.Nodes.IO
{
    public class Vector3Output : StringOutput
    {
        private Vector3 m_Vector3Value;

        /// <summary>
        /// The setter stores the value and mirrors it into the text field if one exists, but the
        /// getter always answers through the delegate.
        /// </summary>
        public Vector3 Vector3Value
        {
            get { return GetVector3Value(); }
            set
            {
                m_Vector3Value = value;
                if (m_TextField != null)
                    m_TextField.value = m_Vector3Value.ToString();
            }
        }

        private System.Func<Vector3> GetVector3Value;

        /// <summary>
        /// Falls back to the stored vector when no input is linked or the link has no valid
        /// connection.
        /// </summary>
        private Vector3 InternalGetVector3Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);

                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetVector3();
                }
            }

            return m_Vector3Value;
        }

        public Vector3Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid,
            System.Func<Vector3> getValue = null, bool canEdit = false) : base(nodeTree, ownerGuid, outputGuid,
            null, canEdit)
        {
            if (getValue != null)
            {
                GetVector3Value = getValue;
            }
            else
            {
                GetVector3Value = InternalGetVector3Value;
            }

            // Seeds the stored vector from the chosen getter.
            m_Vector3Value = GetVector3Value();
            Type = NodeFactory.VarType.Vector3;
            m_ParseValue = ParseValue;
        }

        /// <summary>
        /// Example: "(1.5, 2, -3)" loses its parentheses and splits into three space-trimmed
        /// fields, giving (1.5, 2, -3). Any other field count returns false and leaves the vector
        /// unchanged.
        /// </summary>
        private bool ParseValue(string valueString)
        {
            StringValue = valueString.Trim('(', ')');
            string[] fields = StringValue.Split(',');
            if (fields.Length != 3) return false;

            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim(' ');
            }

            var current = CultureInfo.CurrentCulture;
            // float.TryParse uses the current culture, so the invariant culture is swapped in to
            // make '.' the decimal separator. The finally block restores it even on an early
            // return.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            float x, y, z;
            try
            {
                if (!float.TryParse(fields[0], out x)) return false;
                if (!float.TryParse(fields[1], out y)) return false;
                if (!float.TryParse(fields[2], out z)) return false;
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }

            m_Vector3Value = new Vector3(x, y, z);
            return true;
        }
    }
}
