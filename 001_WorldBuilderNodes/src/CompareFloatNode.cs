/*
 * Defines a graph node that compares two float inputs with an operator picked from a dropdown and
 * exposes the outcome as a boolean output. MakeIO sets the starting operator and builds the
 * dropdown, whose change callback writes the chosen text straight into m_Operation. It then
 * creates the flow-in, x, y, flow-out and result ports. The constructor starts the node at ">"
 * with fresh port ids and INVALID_GUID connections. RunAction, bound to the flow input, reads both
 * floats, matches m_Operation against the operator strings, stores the bool and calls Run.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class CompareFloatNode : NodeBase
    {
        InputBase m_AInput;
        InputBase m_BInput;

        OutputBase m_BoolOutput;

        string m_Operation = "";
        bool m_Result = false;

        DropdownField m_OperationDropdown;
        /// <summary>
        /// Dropdown choices. These strings must match the case labels in RunAction exactly, since
        /// the selected text is what the switch compares.
        /// </summary>
        List<string> m_ComparisonList = new List<string>{ "<", ">", "<=", ">=", "==" };
        
        public static new string NODE_GUID => "f91e2624-745c-4ac5-bc99-3c9429bf8d1a";
        public static new string NODE_CLASS_NAME => "Compare(x,y)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public CompareFloatNode(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, ">", Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        void MakeIO(Guid nodeInstanceGuid, string operation,
            Guid flowInputId, Guid flowInputRef,
            Guid aInputId, Guid aInputRef,
            Guid bInputId, Guid bInputRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid boolOutputId, Guid boolOutputRef)
        {
            m_Operation = operation;
            // The dropdown opens on the index of the stored operator; for ">" that is index 1.
            m_OperationDropdown = new DropdownField(m_ComparisonList, m_ComparisonList.IndexOf(m_Operation));
            // The operator changes as soon as the user picks a new entry, so the next run uses it
            // with no other step.
            m_OperationDropdown.RegisterValueChangedCallback(evt => m_Operation = evt.newValue);
            Add(m_OperationDropdown);
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);
            
            m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "x", VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_AInput.OutputReference = aInputRef;
            Inputs.Add(m_AInput);

            m_BInput = new InputBase(NodeTree, nodeInstanceGuid, bInputId, "y", VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_BInput.OutputReference = bInputRef;
            Inputs.Add(m_BInput);
            
            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);
            
            // The output reads m_Result at call time, so it reports the last run's outcome, and
            // false before any run.
            m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, boolOutputId, () => m_Result, false, "Boolean");
            m_BoolOutput.DisplayName = "result";
            m_BoolOutput.InputReference = boolOutputRef;
            Outputs.Add(m_BoolOutput);
        }

        public void RunAction()
        {
            float a = m_AInput.GetFloat();
            float b = m_BInput.GetFloat();
            // An operator that matches no case leaves m_Result unchanged from the previous run.
            switch(m_Operation)
            {
                // With x=2 and y=3, "<" and "<=" give true, while ">", ">=" and "==" give false.
                case "<":
                    m_Result = a < b;
                    break;
                case "<=":
                    m_Result = a <= b;
                    break;
                case "==":
                    // Exact comparison with no tolerance, so two floats that differ in any bit
                    // give false.
                    m_Result = a == b;
                    break;
                case ">=":
                    m_Result = a >= b;
                    break;
                case ">":
                    m_Result = a > b;
                    break;
            }
            // Run is called after m_Result is set, so anything reading the result output
            // afterwards sees this comparison.
            Run();
        }
    }
}
