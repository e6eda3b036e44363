// The start: it does the engine's part and no more. It builds the scene, runs frames and raises the
// XR grab events as the engine and its XR toolkit would, and prints what each step gave.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Plugins;
using Worldbuilder.Nodes.FileIO;

// Assets: a database holding a material asset whose metadata comes from JSON.
const string materialGuid = "3f2b8c1e-5d4a-4e6f-9a7b-1c2d3e4f5a6b";
var database = new GameObject("Assets").AddComponent<AssetDatabase>();
var metaData = JsonConvert.DeserializeObject<AssetMetaData>(
    "{\"m_IdString\":\"" + materialGuid + "\",\"m_AssetType\":1,\"m_Name\":\"Red paint\",\"m_Origin\":{\"m_Creator\":\"Studio North\"}}");
database.AddAsset(new Asset(metaData, new MaterialProvider(), new LoadMaterialProcess(), ""));
var found = database.Search(new List<AssetTypes> { AssetTypes.Material }, "north", null, IAssetDatabase.SearchOptions.OriginCreator);
Console.WriteLine("Assets: materials by creator 'north': " + string.Join(", ", found.Select(asset => asset.MetaData.Name)));

// A model with a child, restored from saved JSON as a grabbable that flies back, in that material.
var crate = new GameObject("Crate");
crate.transform.position = new Vector3(2, 0, 3);
crate.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "Default" } };
var lid = new GameObject("Lid");
lid.transform.SetParent(crate.transform);
lid.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "Default" } };
lid.AddComponent<MeshCollider>().sharedMesh = new Mesh();

var data = crate.AddComponent<VisualObjectData>();
JsonConvert.PopulateObject("{\"AssetGuid\":\"9a8b7c6d-1111-4222-8333-444455556666\",\"MaterialGuid\":\"" + materialGuid
    + "\",\"VisualObjectType\":\"Grabbable\",\"FlyBack\":true,\"FlyBackDelay\":0.2,\"TimeToFlyBack\":0.5}", data);
data.LoadShallowAssets = true;
data.AfterDeserialization();
Console.WriteLine("Object: " + data.ObjectType + " on layer " + crate.layer + ", lid layer " + lid.layer
    + ", rigidbody " + crate.TryGetComponent(out Rigidbody _) + ", lid collider convex " + lid.GetComponent<MeshCollider>().convex);
Console.WriteLine("Materials: " + string.Join(", ", crate.GetComponentsInChildren<Renderer>().Select(renderer => renderer.materials[0].name)));
Console.WriteLine("Saved again: " + JsonConvert.SerializeObject(data));

// Frames: the object settles, is grabbed, moved, released, and flies back.
for (int i = 0; i < 3; i++) EngineLoop.RunFrame(0.1f);
var grab = crate.GetComponent<XRGrabInteractable>();
grab.selectEntered.Invoke(grab);
crate.transform.position = new Vector3(2, 1.5f, 4);
grab.selectExited.Invoke(grab);
Console.WriteLine("Released at " + crate.transform.position);
int frames = 0;
while (!crate.transform.position.Equals(new Vector3(2, 0, 3)) && frames < 100)
{
    EngineLoop.RunFrame(0.1f);
    frames++;
    if (frames % 3 == 0) Console.WriteLine("  frame " + frames + ": " + crate.transform.position);
}
Console.WriteLine("Flew back to " + crate.transform.position + " after " + frames + " frames");

// Nodes: (1,2,3)+(4,5,6), then lerp from that sum to (0,0,0) by 0.5, then deg asin of 1.
var tree = new NodeTree();
var constants = MakeConstants(tree);
var add = new AddVector3Node(tree, Guid.NewGuid());
var lerp = new LerpVector3(tree, Guid.NewGuid());
var asin = new MathFunction1Node(tree, Guid.NewGuid());
asin.Children().OfType<DropdownField>().First().value = "deg asin";
tree.Connect(constants[0], add.Inputs[1]);
tree.Connect(constants[1], add.Inputs[2]);
tree.Connect(add.Outputs[0], lerp.Inputs[0]);
tree.Connect(add.Outputs[1], lerp.Inputs[1]);
tree.Connect(constants[2], lerp.Inputs[2]);
tree.Connect(constants[3], lerp.Inputs[3]);
tree.Connect(lerp.Outputs[0], asin.Inputs[0]);
tree.Connect(constants[4], asin.Inputs[1]);
add.Inputs[0].RunAction();
PrintResults("Graph run", tree);

var path = Path.Combine(Path.GetTempPath(), "example-graph.json");
tree.Save().WriteToFile(path);
var loaded = new NodeTree();
MakeConstants(loaded);
loaded.Load(NodeFile.ReadFromFile(path));
File.Delete(path);
loaded.Nodes.OfType<AddVector3Node>().First().Inputs[0].RunAction();
PrintResults("Graph reloaded from JSON and run", loaded);

// Text: a translation table read in the system language.
var text = new TextData();
text.AssignValue("key,notes,english,french\ngreeting,shown at start,Hello,Bonjour\nfarewell,,Goodbye,\n");
Console.WriteLine("Text in " + Application.systemLanguage + ": greeting = " + text.GetText("greeting") + ", farewell = " + text.GetText("farewell"));

// The host's constant outputs, made with the same GUIDs in each tree so that saved links find them.
static List<OutputBase> MakeConstants(NodeTree tree)
{
    var a = new Vector3Output(tree, Guid.Empty, new Guid("00000000-0000-0000-0000-00000000000a"), null, true);
    a.Children().OfType<TextField>().First().value = "(1, 2, 3)";
    var b = new Vector3Output(tree, Guid.Empty, new Guid("00000000-0000-0000-0000-00000000000b"), null, true);
    b.Children().OfType<TextField>().First().value = "(4, 5, 6)";
    var target = new Vector3Output(tree, Guid.Empty, new Guid("00000000-0000-0000-0000-00000000000c"));
    var t = new FloatOutput(tree, Guid.Empty, new Guid("00000000-0000-0000-0000-00000000000d"), () => 0.5f);
    var x = new FloatOutput(tree, Guid.Empty, new Guid("00000000-0000-0000-0000-00000000000e"), () => 1.0f);
    return new List<OutputBase> { a, b, target, t, x };
}

static void PrintResults(string title, NodeTree tree)
{
    Console.WriteLine(title + ":");
    foreach (var node in tree.Nodes)
    {
        var result = node.Outputs[1];
        string value = result is Vector3Output vector ? vector.Vector3Value.ToString() : ((FloatOutput)result).FloatValue.ToString("0.##");
        Console.WriteLine("  " + node.NodeClassName + " = " + value);
    }
}

/// <summary>
/// A plug-in that provides material assets.
/// </summary>
class MaterialProvider : IAssetsProvider
{
}

/// <summary>
/// Makes the material of the asset it is given.
/// </summary>
class LoadMaterialProcess : LoadAssetProcessBase
{
    protected override bool Execute()
    {
        LoadedObject = new Material { name = m_Asset.MetaData.Name };
        return true;
    }
}
