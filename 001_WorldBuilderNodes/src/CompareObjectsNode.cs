/*
 * Defines a graph node that reports whether its two GameObject inputs refer to the same object, by
 * comparing the Guid each input returns from GetGameObjectId. Nothing is computed on flow:
 * RunAction only calls Run. The comparison happens inside IsEqual each time the boolean output is
 * read. Both constructors build the same five ports through MakeIO, either with fresh ids and
 * INVALID_GUID connections or with the ids and connections stored in a node file entry.
 */
using System;
using UnityEngine.UIElements;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class CompareObjectsNode : NodeBase
    {
        InputBase m_AInput;
        InputBase m_BInput;

        OutputBase m_BoolOutput;
        
        public static new string NODE_GUID => "e6ddc5a8-4edc-4f35-9961-183fe5f3320d";
        public static new string NODE_CLASS_NAME => "Is Identical (objA, objB)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public CompareObjectsNode(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Saved entries are read by position: Inputs 0 to 2 are flow, a and b, and Outputs 0 and 1
        /// are flow and result. This is the order MakeIO adds them, and the entry must hold at
        /// least that many of each or the indexing throws.
        /// </summary>
        public CompareObjectsNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry)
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
            Guid aInputId, Guid aInputRef,
            Guid bInputId, Guid bInputRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid boolOutputId, Guid boolOutputRef)
        {
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);
            
            m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "a", VarType.GameObject, SYMBOL_CIRCLE_FILLED);
            m_AInput.OutputReference = aInputRef;
            Inputs.Add(m_AInput);

            m_BInput = new InputBase(NodeTree, nodeInstanceGuid, bInputId, "b", VarType.GameObject, SYMBOL_CIRCLE_FILLED);
            m_BInput.OutputReference = bInputRef;
            Inputs.Add(m_BInput);
            
            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);
            
            // IsEqual is passed as the getter, so each read of the output compares the inputs'
            // current ids rather than a value stored at run time.
            m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, boolOutputId, IsEqual, false, "Boolean");
            m_BoolOutput.DisplayName = "result";
            m_BoolOutput.InputReference = boolOutputRef;
            Outputs.Add(m_BoolOutput);
        }

        /// <summary>
        /// There is no state to update here; the flow simply continues.
        /// </summary>
        public void RunAction()
        {
            Run();
        }

        /// <summary>
        /// Equality is decided by id alone: the inputs count as identical when they yield the same
        /// Guid.
        /// </summary>
        bool IsEqual()
        {
            Guid aGuid = m_AInput.GetGameObjectId();
            Guid bGuid = m_BInput.GetGameObjectId();
        
            return aGuid == bGuid;
        }
    }
}
