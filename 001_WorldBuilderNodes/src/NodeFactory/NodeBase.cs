using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;

namespace NodeFactory
{
    /// <summary>
    /// A node of a NodeTree, and its view: a node adds its own controls to itself.
    /// </summary>
    public abstract class NodeBase : VisualElement
    {
        public const string SYMBOL_FLOW = "\u25B6";
        public const string SYMBOL_CIRCLE_FILLED = "\u25CF";

        /// <summary>
        /// Each node class hides these with its own; NodeTree finds a saved node's class by its
        /// NODE_GUID.
        /// </summary>
        public static string NODE_GUID => NodeTree.INVALID_GUID.ToString();
        public static string NODE_CLASS_NAME => "";
        public abstract Guid NodeClassGuid { get; }
        public abstract string NodeClassName { get; }

        public NodeTree NodeTree { get; }
        public Guid NodeInstanceGuid { get; }
        public List<InputBase> Inputs { get; } = new List<InputBase>();
        public List<OutputBase> Outputs { get; } = new List<OutputBase>();

        protected NodeBase(NodeTree nodeTree, Guid nodeInstanceGuid)
        {
            NodeTree = nodeTree;
            NodeInstanceGuid = nodeInstanceGuid;
            nodeTree.AddNode(this);
        }

        /// <summary>
        /// Passes flow on: each Flow output linked to an input runs that input's RunAction.
        /// </summary>
        public void Run()
        {
            foreach (var output in Outputs)
            {
                if (output.Type != VarType.Flow) continue;
                NodeTree.FindInput(output.InputReference)?.RunAction?.Invoke();
            }
        }
    }
}
