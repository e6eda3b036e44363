/*
 * Defines a graph node that linearly interpolates between two Vector3 inputs by a factor t and
 * exposes the point as a Vector3 output. MakeIO creates six ports in a fixed order: flow in, V3a,
 * V3b, t, flow out and result. Both constructors feed it, either with fresh ids and INVALID_GUID
 * connections or with the values from a saved node entry. On flow, RunAction clamps t to the range
 * 0 to 1, blends the two vectors into m_Result and calls Run. The output returns m_Result through
 * a lambda.
 */
using System;
using UnityEngine.UIElements;
using UnityEngine;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class LerpVector3 : NodeBase
    {
        InputBase m_AVector3;
        InputBase m_BVector3;
        InputBase m_Scalar;

        Vector3Output m_ScaledOutput3;
        /// <summary>
        /// Holds the last interpolated point; it keeps its old value when a run skips the
        /// calculation.
        /// </summary>
        Vector3 m_Result;

        public static new string NODE_GUID => "f8d24fc2-2ebd-426a-8a89-cf235d2a4f13";
        public static new string NODE_CLASS_NAME => "Lerp(V3a,V3b,t)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public LerpVector3(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Entries are indexed by position: Inputs 0 to 3 are flow, V3a, V3b and t, and Outputs 0
        /// and 1 are flow and result, matching the Add order in MakeIO. The entry must hold at
        /// least four inputs and two outputs.
        /// </summary>
        public LerpVector3(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry)
                : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
                nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        void MakeIO(Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,
            Guid aVectorId, Guid aVectorRef,
            Guid bVectorId, Guid bVectorRef,
            Guid scalarId, Guid scalarRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid resultOutput3Id, Guid resultOutput3Ref)
        {
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_AVector3 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "V3a", VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_AVector3.OutputReference = aVectorRef;
            Inputs.Add(m_AVector3);

            m_BVector3 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "V3b", VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_BVector3.OutputReference = bVectorRef;
            Inputs.Add(m_BVector3);
            
            m_Scalar = new InputBase(NodeTree, nodeInstanceGuid, scalarId, "t", VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_Scalar.OutputReference = scalarRef;
            Inputs.Add(m_Scalar);

            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);

            // The output reads m_Result at call time, so it reflects the most recent run.
            m_ScaledOutput3 = new Vector3Output(NodeTree, nodeInstanceGuid, resultOutput3Id, () => m_Result, false);
            m_ScaledOutput3.InputReference = resultOutput3Ref;
            m_ScaledOutput3.DisplayName = "V3";
            Outputs.Add(m_ScaledOutput3);
        }

        public void RunAction()
        {
            // When the two vector inputs report different Type values, the node calls Run without
            // touching m_Result, so the flow still continues but the output shows the previous
            // point.
            if(m_AVector3.Type != m_BVector3.Type)
            {
                Run();
                return;
            }

            // Clamping keeps the result on the segment: t = 1.5 becomes 1 and gives V3b exactly,
            // while t = -0.2 becomes 0 and gives V3a.
            float t = Math.Clamp(m_Scalar.GetFloat(), 0.0f, 1.0f);

            Vector3 a3 = m_AVector3.GetVector3();
            Vector3 b3 = m_BVector3.GetVector3();

            // Worked case: a=(0,0,0), b=(10,20,0) and t=0.25 give a+(b-a)*t = (2.5,5,0).
            m_Result = Vector3.Lerp(a3, b3, t);
            Run();
        }
    }
}
