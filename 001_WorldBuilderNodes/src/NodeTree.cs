/*
 * Holds one graph: nodes and ports register themselves from their own constructors, and ports then
 * find each other only by GUID through the lookup methods here. Connect writes each side's GUID
 * into the other. Save turns each node into an entry holding its ports' link GUIDs. Load finds
 * each entry's class by reflection and hands the entry to that class's loading constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using NodeFactory;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// One graph: the nodes and ports made with it, their links, and its saving to and loading from
    /// a NodeFile.
    /// </summary>
    public class NodeTree
    {
        /// <summary>
        /// The "not linked" value that ports start with and that Save writes for unlinked ports.
        /// </summary>
        public static readonly Guid INVALID_GUID = Guid.Empty;

        private List<NodeBase> m_Nodes = new List<NodeBase>();
        /// <summary>
        /// Keyed by port GUID: registering a second port with the same GUID replaces the first in
        /// lookups.
        /// </summary>
        private Dictionary<Guid, InputBase> m_Inputs = new Dictionary<Guid, InputBase>();
        private Dictionary<Guid, OutputBase> m_Outputs = new Dictionary<Guid, OutputBase>();

        public IReadOnlyList<NodeBase> Nodes => m_Nodes;

        internal void AddNode(NodeBase node) => m_Nodes.Add(node);
        internal void AddInput(InputBase input) => m_Inputs[input.Identity] = input;
        internal void AddOutput(OutputBase output) => m_Outputs[output.Identity] = output;

        public InputBase FindInput(Guid id) => m_Inputs.TryGetValue(id, out var input) ? input : null;
        public OutputBase FindOutput(Guid id) => m_Outputs.TryGetValue(id, out var output) ? output : null;

        /// <summary>
        /// Links both sides when the input's Type or CompatibleTypes takes the output's Type.
        /// </summary>
        public bool Connect(OutputBase output, InputBase input)
        {
            // For example, a Float output can go to an input whose Type is Vector3 only if that
            // input's CompatibleTypes lists Float.
            if (input.Type != output.Type && !input.CompatibleTypes.Contains(output.Type)) return false;

            output.InputReference = input.Identity;
            input.OutputReference = output.Identity;
            return true;
        }

        public NodeFile Save()
        {
            var nodeFile = new NodeFile();
            // Only ports in some node's Inputs or Outputs lists are written. A link to any other
            // port survives only as its GUID, so after loading it resolves only if a port with
            // that GUID is made in the new tree.
            foreach (var node in m_Nodes)
            {
                nodeFile.Entries.Add(new NodeFileEntry
                {
                    Identity = node.NodeInstanceGuid,
                    NodeClassGuid = node.NodeClassGuid,
                    Inputs = node.Inputs.Select(input => new NodeFilePortEntry { Identity = input.Identity, ConnectionGuid = input.OutputReference }).ToList(),
                    Outputs = node.Outputs.Select(output => new NodeFilePortEntry { Identity = output.Identity, ConnectionGuid = output.InputReference }).ToList()
                });
            }
            return nodeFile;
        }

        /// <summary>
        /// Rebuilds each entry into this tree through the loading constructor of the node class
        /// whose NODE_GUID it names. A class without one is logged and left out.
        /// </summary>
        public void Load(NodeFile nodeFile)
        {
            var nodeTypes = typeof(NodeBase).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(NodeBase)) && !type.IsAbstract).ToList();
            foreach (var entry in nodeFile.Entries)
            {
                // DeclaredOnly means a class that does not declare its own NODE_GUID never
                // matches. A null or unparsable value also fails TryParse.
                var nodeType = nodeTypes.FirstOrDefault(type => Guid.TryParse(
                    type.GetProperty("NODE_GUID", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) as string,
                    out Guid classGuid) && classGuid == entry.NodeClassGuid);
                var constructor = nodeType?.GetConstructor(new[] { typeof(NodeTree), typeof(NodeFile), typeof(NodeFileEntry) });
                if (constructor == null)
                {
                    Debug.LogWarning("Node " + entry.Identity + " left out: " + (nodeType?.Name ?? entry.NodeClassGuid.ToString()) + " has no loading constructor.");
                    continue;
                }

                // The constructor's NodeBase base adds the node to this tree. The entries are
                // rebuilt in file order.
                constructor.Invoke(new object[] { this, nodeFile, entry });
            }
        }
    }
}
