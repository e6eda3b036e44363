/*
 * Defines a graph node that adds two Vector3 inputs when flow reaches it and exposes the sum as a
 * Vector3 output. Both constructors go through MakeIO, which builds the flow-in, two vector
 * inputs, flow-out and result ports. The new-node path gives each port a fresh id and an
 * INVALID_GUID connection, while the load path reuses the ids and connections stored in a node
 * file entry. When the flow input fires, RunAction reads both vectors, stores the sum in m_Result
 * and then calls Run. The result output reads m_Result through a lambda, so it returns whatever
 * the last run stored.
 */
using System;
using UnityEngine.UIElements;
using UnityEngine;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class AddVector3Node : NodeBase
    {
        InputBase m_AVector3;
        InputBase m_BVector3;

        Vector3Output m_ResultOutput;
        /// <summary>
        /// Last computed sum; stays the default zero vector until RunAction has run once.
        /// </summary>
        Vector3 m_Result;

        public static new string NODE_GUID => "56b22f10-c34f-43c6-be58-452dd9315592";
        public static new string NODE_CLASS_NAME => "(x,y,z)+(x,y,z)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public AddVector3Node(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Rebuilds a saved node. The entry's ports are read by position: Inputs 0 to 2 are flow, x
        /// and y, and Outputs 0 and 1 are flow and result. This matches the order MakeIO adds them,
        /// so that order must not change, and the entry must hold at least that many ports or the
        /// indexing throws.
        /// </summary>
        public AddVector3Node(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry)
                : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        void MakeIO(Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,
            Guid aVectorId, Guid aVectorRef,
            Guid bVectorId, Guid bVectorRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid resultOutputId, Guid resultOutputRef)
        {
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // Binding RunAction to the flow port is what makes this node compute when flow
            // arrives.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_AVector3 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "x", VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_AVector3.OutputReference = aVectorRef;
            Inputs.Add(m_AVector3);

            m_BVector3 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "y", VarType.Vector3, SYMBOL_CIRCLE_FILLED);
            m_BVector3.OutputReference = bVectorRef;
            Inputs.Add(m_BVector3);
            
            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);
            
            // The getter reads m_Result each time it is called rather than capturing the value
            // now.
            m_ResultOutput = new Vector3Output(NodeTree, nodeInstanceGuid, resultOutputId, () => m_Result, false);
            m_ResultOutput.InputReference = resultOutputRef;
            m_ResultOutput.DisplayName = "result";
            Outputs.Add(m_ResultOutput);
        }

        public void RunAction()
        {
            Vector3 x = m_AVector3.GetVector3();
            Vector3 y = m_BVector3.GetVector3();

            // For example, (1,2,3)+(4,5,6) stores (5,7,9). It is set before Run so that any read
            // through the result output after it sees the new sum.
            m_Result = x + y;
            Run();
        }
    }
}
