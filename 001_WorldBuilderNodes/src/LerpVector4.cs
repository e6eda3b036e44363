/*
 * Defines a graph node that linearly interpolates between two Vector4 inputs by a factor t and
 * exposes the blend as a Vector4 output. Both vector ports list Color as a compatible type
 * alongside their own Vector4 type. MakeIO adds the ports in the order flow in, V4a, V4b, t, flow
 * out and result, and both constructors depend on that order. One constructor passes fresh ids
 * with INVALID_GUID connections; the other passes the ids and connections of a saved entry. On
 * flow, RunAction clamps t, reads both values with GetVector4, stores the blend and calls Run.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using UnityEngine;
using NodeFactory;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class LerpVector4 : NodeBase
    {
        InputBase m_AVector4;
        InputBase m_BVector4;
        InputBase m_Scalar;

        Vector4Output m_ScaledOutput4;
        /// <summary>
        /// Last blended value, read by the output lambda; it is the zero vector before the first
        /// run.
        /// </summary>
        Vector4 m_Result;

        public static new string NODE_GUID => "e43bb84b-b264-480b-87b6-25ec6083d18c";
        public static new string NODE_CLASS_NAME => "Lerp(V4a,V4b,t)";
        public override Guid NodeClassGuid { get { return Guid.Parse(NODE_GUID); } }
        public override string NodeClassName { get { return NODE_CLASS_NAME; } }

        public LerpVector4(NodeTree nodeTree, Guid nodeInstanceGuid)
                : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Reads saved ports by index in MakeIO's Add order: Inputs 0 to 3 are flow, V4a, V4b and
        /// t, and Outputs 0 and 1 are flow and result. The entry must hold at least four inputs and
        /// two outputs.
        /// </summary>
        public LerpVector4(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry)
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
            Guid resultOutput4Id, Guid resultOutput4Ref)
        {
            var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_AVector4 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "V4a", VarType.Vector4, SYMBOL_CIRCLE_FILLED);
            m_AVector4.OutputReference = aVectorRef;
            // Puts Color in this port's compatible-type list next to its declared Vector4 type.
            // RunAction still reads the value through GetVector4.
            m_AVector4.CompatibleTypes = new List<VarType> { VarType.Color };
            Inputs.Add(m_AVector4);

            m_BVector4 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "V4b", VarType.Vector4, SYMBOL_CIRCLE_FILLED);
            m_BVector4.OutputReference = bVectorRef;
            m_BVector4.CompatibleTypes = new List<VarType> { VarType.Color };
            Inputs.Add(m_BVector4);
            
            m_Scalar = new InputBase(NodeTree, nodeInstanceGuid, scalarId, "t", VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_Scalar.OutputReference = scalarRef;
            Inputs.Add(m_Scalar);

            var flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", VarType.Flow, SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);

            m_ScaledOutput4 = new Vector4Output(NodeTree, nodeInstanceGuid, resultOutput4Id, () => m_Result, false);
            m_ScaledOutput4.InputReference = resultOutput4Ref;
            m_ScaledOutput4.DisplayName = "V4";
            Outputs.Add(m_ScaledOutput4);
        }

        public void RunAction()
        {
            // Clamped to 0..1, so an out-of-range factor snaps to an endpoint; for example, 2
            // gives V4b.
            float t = Math.Clamp(m_Scalar.GetFloat(), 0.0f, 1.0f);

            Vector4 a4 = m_AVector4.GetVector4();
            Vector4 b4 = m_BVector4.GetVector4();

            // Each component is blended on its own: a=(0,0,0,1), b=(1,0.5,0,1) and t=0.5 give
            // (0.5,0.25,0,1).
            m_Result = Vector4.Lerp(a4, b4, t);
            // Run comes after the store, so reads through the V4 output afterwards see this blend.
            Run();
        }
    }
}
