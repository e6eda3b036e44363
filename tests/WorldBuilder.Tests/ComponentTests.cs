/*
 * Checks what VisualObjectData sets up after deserialization for each object type, with and
 * without shallow loading. Further tests cover its saved JSON and asset references, fly-back after
 * release, exposed child paths, TextData's language table and the CommandSystemBase singleton.
 * Restore builds each model as a root with one child and fills the component from JSON before
 * setup runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Commands;
using WorldBuilder.Core.Components;
using Xunit;

namespace WorldBuilder.Tests
{
    public class ComponentTests : SceneTest
    {
        /// <summary>
        /// Fixed GUIDs let the saved JSON and the reference list be compared with known strings;
        /// MaterialGuid must match the asset added to the database.
        /// </summary>
        private const string ModelGuid = "9a8b7c6d-1111-4222-8333-444455556666";
        private const string MaterialGuid = "3f2b8c1e-5d4a-4e6f-9a7b-1c2d3e4f5a6b";

        private class CommandSystem : CommandSystemBase
        {
        }

        /// <summary>
        /// A model with a child, as a loaded model gives, restored from saved JSON as the loading
        /// code does.
        /// </summary>
        private VisualObjectData Restore(string type, bool shallow, string extra = "")
        {
            // The root gets one material, a Rigidbody and a MeshCollider; the child gets two
            // materials and a collider with a mesh, so setup must reach children.
            var root = Make("Model");
            root.AddComponent<MeshRenderer>().materials = new[] { new Material() };
            root.AddComponent<Rigidbody>();
            root.AddComponent<MeshCollider>();
            var child = Make("Child");
            child.transform.SetParent(root.transform);
            child.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
            child.AddComponent<MeshCollider>().sharedMesh = new Mesh();

            var data = root.AddComponent<VisualObjectData>();
            // PopulateObject fills the existing component; extra is pasted before the closing
            // brace and must begin with a comma.
            JsonConvert.PopulateObject("{\"AssetGuid\":\"" + ModelGuid + "\",\"VisualObjectType\":\"" + type + "\"" + extra + "}", data);
            // Set after the JSON, so the JSON cannot override it, and before AfterDeserialization,
            // whose setup depends on it.
            data.LoadShallowAssets = shallow;
            data.AfterDeserialization();
            return data;
        }

        [Fact]
        public void GrabbableGetsPhysicsXrAndTheMaterialAndSavesOnlyItsData()
        {
            var database = Make().AddComponent<AssetDatabase>();
            var metaData = JsonConvert.DeserializeObject<AssetMetaData>("{\"m_IdString\":\"" + MaterialGuid + "\",\"m_AssetType\":1,\"m_Name\":\"Red\"}");
            database.AddAsset(new Asset(metaData, null, new MaterialLoad(), ""));

            var data = Restore("Grabbable", true, ",\"MaterialGuid\":\"" + MaterialGuid + "\",\"FlyBack\":true,\"FlyBackDelay\":0.25");
            var child = data.transform.GetChild(0);

            Assert.Equal(VisualObjectTypes.Grabbable, data.ObjectType);
            Assert.True(data.TryGetComponent(out Rigidbody _));
            Assert.True(child.GetComponent<MeshCollider>().convex);
            // interactionLayers is a bit mask: 1 << 28 is 268435456, the bit for layer 28, which
            // the root and the child both take.
            Assert.Equal(1 << 28, data.GetComponent<XRGrabInteractable>().interactionLayers);
            Assert.Equal(28, data.gameObject.layer);
            Assert.Equal(28, child.gameObject.layer);
            Assert.All(data.GetComponentsInChildren<Renderer>().SelectMany(renderer => renderer.materials), material => Assert.Equal("Red", material.name));
            Assert.Equal(new List<string> { ModelGuid, MaterialGuid }, data.GetAssetReferences());

            var saved = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(data));
            // Equal compares the keys in order, so only these seven fields are saved, in this
            // order; TimeToFlyBack is saved even though the JSON never set it.
            Assert.Equal(new[] { "AssetGuid", "MaterialGuid", "VisualObjectType", "ExposedChildrenIndexPaths", "FlyBack", "FlyBackDelay", "TimeToFlyBack" }, saved.Keys);
            Assert.Equal("Grabbable", saved["VisualObjectType"]);
            // Json.NET reads fractional numbers back as double, hence 0.25 rather than a float.
            Assert.Equal(0.25, saved["FlyBackDelay"]);
        }

        [Fact]
        public void GhostTeleportAndNonXrLoadsSetUpTheirOwnParts()
        {
            var provider = Make().AddComponent<TeleportationProvider>();

            var ghost = Restore("Ghost", true);
            // A Ghost ends with neither the Rigidbody nor the MeshCollider that Restore put on the
            // root.
            Assert.False(ghost.TryGetComponent(out Rigidbody _));
            Assert.False(ghost.TryGetComponent(out MeshCollider _));

            var solid = Restore("SolidAndTeleport", true);
            Assert.Same(provider, solid.GetComponent<TeleportationArea>().teleportationProvider);
            Assert.False(solid.TryGetComponent(out XRGrabInteractable _));

            var placed = Restore("Grabbable", false, ",\"FlyBack\":true");
            // Without shallow loading, even a Grabbable loses the root's Rigidbody and gets no
            // XRGrabInteractable.
            Assert.False(placed.TryGetComponent(out Rigidbody _));
            Assert.False(placed.TryGetComponent(out XRGrabInteractable _));
            EngineLoop.RunFrame(0.1f);
        }

        [Fact]
        public void ExposedChildPathsGoToTheObjectIdentifier()
        {
            var data = Restore("Ghost", false);
            var identifier = data.gameObject.AddComponent<ObjectIdentifierData>();

            // Each path is a list of child indexes from the root; the paths reach the identifier
            // as lists, in the same order.
            data.SetExposedChildrenIndexPaths(new List<int[]> { new[] { 0 }, new[] { 0, 2 } });

            Assert.Equal(new[] { new List<int> { 0 }, new List<int> { 0, 2 } }, identifier.ExposedChildPaths);
        }

        /// <summary>
        /// Timing with 0.1 s frames: the object falls at y 5, then rests with zero velocity at (1,
        /// 0, 0), which becomes its home. Counting from release, four frames (0.4 s) pass the 0.2 s
        /// delay while the body is kinematic in flight. Six more frames reach 1.0 s, past 0.2 + 0.5
        /// = 0.7 s, so the object is home, unrotated, with physics and the collider back on.
        /// </summary>
        [Fact]
        public void ReleasedGrabbableFliesBackToWhereItSettled()
        {
            var data = Restore("Grabbable", true, ",\"FlyBack\":true,\"FlyBackDelay\":0.2,\"TimeToFlyBack\":0.5");
            var body = data.GetComponent<Rigidbody>();
            var grab = data.GetComponent<XRGrabInteractable>();
            body.velocity = new Vector3(0, -1, 0);
            data.transform.position = new Vector3(1, 5, 0);
            EngineLoop.RunFrame(0.1f);
            body.velocity = Vector3.zero;
            data.transform.position = new Vector3(1, 0, 0);
            EngineLoop.RunFrame(0.1f);

            grab.selectEntered.Invoke(grab);
            data.transform.position = new Vector3(3, 2, 1);
            data.transform.eulerAngles = new Vector3(0, 90, 0);
            grab.selectExited.Invoke(grab);
            for (int i = 0; i < 4; i++) EngineLoop.RunFrame(0.1f);
            Assert.True(body.isKinematic);
            for (int i = 0; i < 6; i++) EngineLoop.RunFrame(0.1f);

            Assert.Equal(new Vector3(1, 0, 0), data.transform.position);
            Assert.Equal(Vector3.zero, data.transform.eulerAngles);
            Assert.False(body.isKinematic);
            Assert.True(data.GetComponent<MeshCollider>().enabled);
        }

        [Fact]
        public void TextTableGivesTheSystemLanguageWithFallbacks()
        {
            var original = CultureInfo.CurrentUICulture;
            // The table picks its column from CurrentUICulture; the finally restores the culture
            // for the other tests.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                var table = new TextData();
                // The header is key, notes, then one column per language. hello has French, so
                // Bonjour; bye has an empty French cell and falls back to English; none has both
                // cells empty and gives the key itself.
                table.AssignValue("key,notes,english,french\nhello,greeting,Hello,Bonjour\nbye,,Goodbye,\nnone,,,\n");
                Assert.Equal("Bonjour", table.GetText("hello"));
                Assert.Equal("Goodbye", table.GetText("bye"));
                Assert.Equal("none", table.GetText("none"));

                var plain = new TextData();
                // Text that is not a table is returned whole for any key, comma included.
                plain.AssignValue("Welcome, traveller");
                Assert.Equal("Welcome, traveller", plain.GetText("anything"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = original;
            }
        }

        [Fact]
        public void FirstCommandSystemToWakeIsInstanceUntilDestroyed()
        {
            var first = Make().AddComponent<CommandSystem>();
            var second = Make().AddComponent<CommandSystem>();
            Assert.Same(first, CommandSystemBase.Instance);

            // Destroying the instance leaves Instance null even though the second system still
            // exists; the second is not promoted.
            UnityEngine.Object.Destroy(first);
            Assert.Null(CommandSystemBase.Instance);
            UnityEngine.Object.Destroy(second);
        }
    }
}
