/*
 * Defines a graph node that applies a one-argument math function, chosen from a dropdown, to a
 * float input and exposes the answer as a float output. MakeIO stores the starting operation and
 * builds the dropdown over m_FunctionList, with a callback that writes the picked text into
 * m_Operation. It then creates the flow-in, x, flow-out and result ports. RunAction, bound to the
 * flow input, reads x, dispatches on the operation string to a Mathf call, stores m_Result and
 * calls Run. The result output reads m_Result through a lambda, so it shows the last run's value.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using UnityEngine;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class MathFunction1Node : NodeBase
    {
        InputBase m_AInput;
        OutputBase m_FloatOutput;

        string m_Operation = "";
        float m_Result = 0.0f;

        DropdownField m_OperationDropdown;
        /// <summary>
        /// Each entry is both the dropdown label and the switch key in RunAction, so renaming one
        /// without its case label leaves that choice matching nothing. The "rad" entries take or
        /// return radians; the "deg" entries take or return degrees.
        /// </summary>
        List<string> m_FunctionList =
            new List<string> {
                "rad sin",
                "rad cos",
                "rad tan",
                "rad asin",
                "rad acos",
                "rad atan",
                "deg sin",
                "deg cos",
                "deg tan",
                "deg asin",
                "deg acos",
                "deg atan",
                "deg to rad",
                "rad to deg",
                "log10",
                "ln",
                "* PI",
                "Abs"
            };
        
        public static new string NODE_GUID => "af2d9796-e005-485d-b410-06c7db434f09";
        public static new string NODE_CLASS_NAME => "f(x)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public MathFunction1Node(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            // New nodes get fresh port ids and INVALID_GUID connections for all four ports.
            MakeIO(nodeInstanceGuid, ">", Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        void MakeIO(Guid nodeInstanceGuid, string operation,
            Guid flowInputId, Guid flowInputRef,
            Guid aInputId, Guid aInputRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid floatOutputId, Guid floatOutputRef)
        {
            m_Operation = operation;
            // The initial selection is the position of the stored operation in m_FunctionList.
            m_OperationDropdown = new DropdownField(m_FunctionList, m_FunctionList.IndexOf(m_Operation));
            // The chosen label replaces m_Operation at once, so the next flow uses the new
            // function with no other step.
            m_OperationDropdown.RegisterValueChangedCallback(evt => m_Operation = evt.newValue);
            Add(m_OperationDropdown);
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);
            
            m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "x", VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_AInput.OutputReference = aInputRef;
            Inputs.Add(m_AInput);

            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);
            
            // Each call of this getter returns the current m_Result rather than a value captured
            // here.
            m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, floatOutputId, () => m_Result, false);
            m_FloatOutput.DisplayName = "result";
            m_FloatOutput.InputReference = floatOutputRef;
            Outputs.Add(m_FloatOutput);
        }

        public void RunAction()
        {
            // x is read once, before the switch, so every branch works on the same value.
            float x = m_AInput.GetFloat();
            try
            {
                // An operation that matches no case leaves m_Result at its previous value.
                switch(m_Operation)
                {
                    // The radian forms pass x straight through: "rad sin" of π/2 gives 1, and "rad
                    // atan" of 1 gives about 0.785, which is π/4.
                    case "rad sin":
                        m_Result = Mathf.Sin(x);
                        break;
                    case "rad cos":
                        m_Result = Mathf.Cos(x);
                        break;
                    case "rad tan":
                        m_Result = Mathf.Tan(x);
                        break;
                    case "rad asin":
                        m_Result = Mathf.Asin(x);
                        break;
                    case "rad acos":
                        m_Result = Mathf.Acos(x);
                        break;
                    case "rad atan":
                        m_Result = Mathf.Atan(x);
                        break;

                    // Mathf.Deg2Rad converts degrees to radians. For example, "deg sin" of 90 gives
                    // sin(π/2) = 1. The inverse functions take a ratio and give degrees through
                    // Mathf.Rad2Deg, so "deg asin" of 1 gives 90.
                    case "deg sin":
                        m_Result = Mathf.Sin(Mathf.Deg2Rad * x);
                        break;
                    case "deg cos":
                        m_Result = Mathf.Cos(Mathf.Deg2Rad * x);
                        break;
                    case "deg tan":
                        m_Result = Mathf.Tan(Mathf.Deg2Rad * x);
                        break;
                    case "deg asin":
                        m_Result = Mathf.Rad2Deg * Mathf.Asin(x);
                        break;
                    case "deg acos":
                        m_Result = Mathf.Rad2Deg * Mathf.Acos(x);
                        break;
                    case "deg atan":
                        m_Result = Mathf.Rad2Deg * Mathf.Atan(x);
                        break;
                    case "deg to rad":
                        m_Result = Mathf.Deg2Rad * x;
                        break;
                    case "rad to deg":
                        // For example, "rad to deg" of π gives 180.
                        m_Result = Mathf.Rad2Deg * x;
                        break;

                    case "log10":
                        // Base-10 logarithm: 1000 gives 3 and 0.01 gives -2.
                        m_Result = Mathf.Log10(x);
                        break;
                    case "ln":
                        // Mathf.Log with a single argument is the natural logarithm, so e gives
                        // about 1.
                        m_Result = Mathf.Log(x);
                        break;
                    case "* PI":
                        // For example, "* PI" of 2 gives about 6.2831855.
                        m_Result = Mathf.PI * x;
                        break;
                    case "Abs":
                        // For example, "Abs" of -3.5 gives 3.5.
                        m_Result = Mathf.Abs(x);
                        break;
                }
            }
            catch(Exception e)
            {
                // Any exception raised inside the switch is logged and the result reset to 0. The
                // flow still continues through Run below.
                Debug.LogError(e.Message);
                m_Result = 0.0f;
            }
            
            // Reached on both the normal and the failure path, with m_Result already set for this
            // run.
            Run();
        }
    }
}
