using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Worldbuilder.Nodes.FileIO
{
    /// <summary>
    /// A saved node graph, one entry a node, written to and read from a JSON file.
    /// </summary>
    public class NodeFile
    {
        public List<NodeFileEntry> Entries { get; set; } = new List<NodeFileEntry>();

        public void WriteToFile(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public static NodeFile ReadFromFile(string path)
        {
            return JsonConvert.DeserializeObject<NodeFile>(File.ReadAllText(path));
        }
    }

    /// <summary>
    /// One node: its instance GUID, its class's NODE_GUID, and its ports in the order the node
    /// adds them.
    /// </summary>
    public class NodeFileEntry
    {
        public Guid Identity { get; set; }
        public Guid NodeClassGuid { get; set; }
        public List<NodeFilePortEntry> Inputs { get; set; } = new List<NodeFilePortEntry>();
        public List<NodeFilePortEntry> Outputs { get; set; } = new List<NodeFilePortEntry>();
    }

    /// <summary>
    /// One port and the GUID of the port it is linked to.
    /// </summary>
    public class NodeFilePortEntry
    {
        public Guid Identity { get; set; }
        public Guid ConnectionGuid { get; set; }
    }
}
