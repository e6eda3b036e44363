/*
 * Checks the node graph: outputs and nodes register with a NodeTree, and Connect links an output
 * to an input only when the types fit. Calling RunAction on a node's input 0 runs that node and
 * whatever its flow output leads to; in these tests flow ports sit at index 0 and values from
 * index 1. Further tests cover the dropdown that picks an operation, saving and reloading a tree
 * through NodeFile, and the text field that parses typed vectors.
 */
using System;
using System.IO;
using System.Linq;
using NodeFactory;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;
using Xunit;

namespace WorldBuilder.Tests
{
    public class NodeGraphTests : SceneTest
    {
        /// <summary>
        /// Fixed GUIDs mean a second tree rebuilt with Constants has outputs with the ids that the
        /// saved links point to.
        /// </summary>
        private static readonly Guid A = new Guid("00000000-0000-0000-0000-00000000000a");
        private static readonly Guid B = new Guid("00000000-0000-0000-0000-00000000000b");
        private static readonly Guid T = new Guid("00000000-0000-0000-0000-00000000000c");

        private static Vector3Output Vector(NodeTree tree, Guid id, Vector3 value)
        {
            // Built with no getter and then given a stored value, the same form whose TextField
            // child edits the value in the last test.
            var output = new Vector3Output(tree, Guid.Empty, id, null, true);
            output.Vector3Value = value;
            return output;
        }

        /// <summary>
        /// The host's constants, (1,2,3), (4,5,6) and t = 1.5, with the same GUIDs in any tree.
        /// </summary>
        private static void Constants(NodeTree tree)
        {
            Vector(tree, A, new Vector3(1, 2, 3));
            Vector(tree, B, new Vector3(4, 5, 6));
            new FloatOutput(tree, Guid.Empty, T, () => 1.5f);
        }

        /// <summary>
        /// add(a, b) flows into lerp(add, b, t) and into compare(t, t).
        /// </summary>
        private static (AddVector3Node, LerpVector3) AddThenLerp(NodeTree tree)
        {
            // Links A and B into the add; the add's flow output into the lerp's flow input and its
            // sum into the lerp's start; A into the end and T into t; then the lerp's flow into
            // the compare, whose value inputs stay unlinked.
            Constants(tree);
            var add = new AddVector3Node(tree, Guid.NewGuid());
            var lerp = new LerpVector3(tree, Guid.NewGuid());
            var compare = new CompareFloatNode(tree, Guid.NewGuid());
            Assert.True(tree.Connect(tree.FindOutput(A), add.Inputs[1]));
            Assert.True(tree.Connect(tree.FindOutput(B), add.Inputs[2]));
            Assert.True(tree.Connect(add.Outputs[0], lerp.Inputs[0]));
            Assert.True(tree.Connect(add.Outputs[1], lerp.Inputs[1]));
            Assert.True(tree.Connect(tree.FindOutput(A), lerp.Inputs[2]));
            Assert.True(tree.Connect(tree.FindOutput(T), lerp.Inputs[3]));
            Assert.True(tree.Connect(lerp.Outputs[0], compare.Inputs[0]));
            return (add, lerp);
        }

        [Fact]
        public void FlowAddsThenLerpsWithClampedT()
        {
            var tree = new NodeTree();
            var (add, lerp) = AddThenLerp(tree);

            // The sum is (1,2,3) + (4,5,6) = (5,7,9). Lerp from (5,7,9) to (1,2,3) with t 1.5
            // clamped to 1 gives (1,2,3); unclamped it would give (5,7,9) + (-4,-5,-6) × 1.5 =
            // (-1,-0.5,0).
            add.Inputs[0].RunAction();

            Assert.Equal(new Vector3(5, 7, 9), ((Vector3Output)add.Outputs[1]).Vector3Value);
            Assert.Equal(new Vector3(1, 2, 3), ((Vector3Output)lerp.Outputs[1]).Vector3Value);
        }

        [Fact]
        public void ColorOutputLinksIntoLerpVector4AndFloatIntoVector3IsRefused()
        {
            var tree = new NodeTree();
            var color = new Vector4Output(tree, Guid.Empty, Guid.NewGuid(), () => new Vector4(2, 2, 2, 2)) { Type = VarType.Color };
            var t = new FloatOutput(tree, Guid.Empty, Guid.NewGuid(), () => -0.5f);
            var lerp = new LerpVector4(tree, Guid.NewGuid());
            var add = new AddVector3Node(tree, Guid.NewGuid());

            // A Color-typed Vector4 output is accepted by both Vector4 lerp inputs; both ends are
            // the same color, so the result is (2,2,2,2) whatever t is.
            Assert.True(tree.Connect(color, lerp.Inputs[1]));
            Assert.True(tree.Connect(color, lerp.Inputs[2]));
            Assert.True(tree.Connect(t, lerp.Inputs[3]));
            // A float into a Vector3 input is refused and leaves the input with no link.
            Assert.False(tree.Connect(t, add.Inputs[1]));
            Assert.Equal(NodeTree.INVALID_GUID, add.Inputs[1].OutputReference);

            lerp.Inputs[0].RunAction();
            Assert.Equal(new Vector4(2, 2, 2, 2), ((Vector4Output)lerp.Outputs[1]).Vector4Value);
        }

        [Fact]
        public void UnlinkedInputsGiveDefaults()
        {
            var tree = new NodeTree();
            var add = new AddVector3Node(tree, Guid.NewGuid());
            var compare = new CompareObjectsNode(tree, Guid.NewGuid());

            // Unlinked Vector3 inputs read as zero, and an unlinked object input reads as
            // Guid.Empty.
            add.Inputs[0].RunAction();

            Assert.False(add.Inputs[1].HasValidConnection());
            Assert.Equal(Vector3.zero, ((Vector3Output)add.Outputs[1]).Vector3Value);
            Assert.Equal(Guid.Empty, compare.Inputs[1].GetGameObjectId());
        }

        [Fact]
        public void CompareObjectsIsTrueOnlyForTheSameObjectGuid()
        {
            var tree = new NodeTree();
            var id = Guid.NewGuid().ToString();
            var first = new StringOutput(tree, Guid.Empty, Guid.NewGuid(), () => id) { Type = VarType.GameObject };
            var second = new StringOutput(tree, Guid.Empty, Guid.NewGuid(), () => id) { Type = VarType.GameObject };
            var compare = new CompareObjectsNode(tree, Guid.NewGuid());
            var result = (BoolOutput)compare.Outputs[1];

            Assert.True(tree.Connect(first, compare.Inputs[1]));
            Assert.True(tree.Connect(second, compare.Inputs[2]));
            // No RunAction is called; BoolValue is read straight after connecting two outputs that
            // give the same id.
            Assert.True(result.BoolValue);

            var third = new StringOutput(tree, Guid.Empty, Guid.NewGuid(), () => Guid.NewGuid().ToString()) { Type = VarType.GameObject };
            // Connecting a third output to input 2 replaces the second one's link, and the ids now
            // differ.
            tree.Connect(third, compare.Inputs[2]);
            Assert.False(result.BoolValue);
        }

        [Fact]
        public void ChosenOperationIsApplied()
        {
            var tree = new NodeTree();
            var two = new FloatOutput(tree, Guid.Empty, Guid.NewGuid(), () => 2f);
            var three = new FloatOutput(tree, Guid.Empty, Guid.NewGuid(), () => 3f);
            var compare = new CompareFloatNode(tree, Guid.NewGuid());
            tree.Connect(two, compare.Inputs[1]);
            tree.Connect(three, compare.Inputs[2]);
            var one = new FloatOutput(tree, Guid.Empty, Guid.NewGuid(), () => 1f);
            var math = new MathFunction1Node(tree, Guid.NewGuid());
            tree.Connect(one, math.Inputs[1]);

            compare.Inputs[0].RunAction();
            // With the default operation, 2 against 3 gives false; choosing < in the dropdown
            // makes it true on the next run.
            Assert.False(((BoolOutput)compare.Outputs[1]).BoolValue);
            compare.Children().OfType<DropdownField>().Single().value = "<";
            compare.Inputs[0].RunAction();
            Assert.True(((BoolOutput)compare.Outputs[1]).BoolValue);

            // deg asin of 1 is asin(1) = π/2 radians, which is 90 degrees; the 3 makes the
            // comparison to three decimal places.
            math.Children().OfType<DropdownField>().Single().value = "deg asin";
            math.Inputs[0].RunAction();
            Assert.Equal(90f, ((FloatOutput)math.Outputs[1]).FloatValue, 3);
        }

        [Fact]
        public void SavedGraphReloadsFromJsonAndComputesTheSame()
        {
            var tree = new NodeTree();
            AddThenLerp(tree);
            var path = Path.GetTempFileName();
            tree.Save().WriteToFile(path);

            var loaded = new NodeTree();
            Constants(loaded);
            // The loaded tree already holds the constants with the same GUIDs, so the restored
            // links find them. CompareFloatNode is logged and skipped, leaving the add and the
            // lerp, which compute (1,2,3) as before.
            string log = CaptureConsole(() => loaded.Load(NodeFile.ReadFromFile(path)));
            File.Delete(path);
            loaded.Nodes.OfType<AddVector3Node>().Single().Inputs[0].RunAction();

            Assert.Contains("CompareFloatNode has no loading constructor", log);
            Assert.Equal(2, loaded.Nodes.Count);
            Assert.Equal(new Vector3(1, 2, 3), ((Vector3Output)loaded.Nodes.OfType<LerpVector3>().Single().Outputs[1]).Vector3Value);
        }

        [Fact]
        public void TypedTextSetsTheVectorThroughItsOwnParser()
        {
            var tree = new NodeTree();
            var vector3 = new Vector3Output(tree, Guid.Empty, Guid.NewGuid(), null, true);
            var vector4 = new Vector4Output(tree, Guid.Empty, Guid.NewGuid(), null, true);
            var field3 = vector3.Children().OfType<TextField>().Single();

            // A parenthesised, comma-separated triple is accepted; two components or a non-number
            // are rejected, and the last good value stays.
            field3.value = "(1.5, 2, 3)";
            Assert.Equal(new Vector3(1.5f, 2, 3), vector3.Vector3Value);
            field3.value = "1, 2";
            Assert.Equal(new Vector3(1.5f, 2, 3), vector3.Vector3Value);
            field3.value = "(1, x, 3)";
            Assert.Equal(new Vector3(1.5f, 2, 3), vector3.Vector3Value);

            vector4.Children().OfType<TextField>().Single().value = "(1, 2, 3, 4.25)";
            Assert.Equal(new Vector4(1, 2, 3, 4.25f), vector4.Vector4Value);
        }
    }
}
