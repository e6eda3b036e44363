/*
 * Checks the asset layer: the AssetDatabase singleton, its add, remove and search rules, one-time
 * loading of an Asset through its load process, the JSON round trip of AssetMetaData and reading
 * zip entries. Metadata comes from hand-written JSON using its stored field names, and each asset
 * gets a MaterialLoad, so no asset files are needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Plugins;
using Xunit;

namespace WorldBuilder.Tests
{
    public class AssetTests : SceneTest
    {
        /// <summary>
        /// Has no members; each instance is only a distinct reference, so two Provider objects
        /// count as different providers when a search filters by provider.
        /// </summary>
        private class Provider : IAssetsProvider
        {
        }

        /// <summary>
        /// Joins strings into JSON, so name and creator must hold no quote or backslash, and extra
        /// is pasted before the closing brace and must begin with a comma.
        /// </summary>
        private static AssetMetaData MetaData(Guid id, AssetTypes type, string name, string creator, string extra = "")
        {
            return JsonConvert.DeserializeObject<AssetMetaData>("{\"m_IdString\":\"" + id + "\",\"m_AssetType\":" + (int)type
                + ",\"m_Name\":\"" + name + "\",\"m_Origin\":{\"m_Creator\":\"" + creator + "\"}" + extra + "}");
        }

        private static Asset MakeAsset(string name, AssetTypes type = AssetTypes.Material, string creator = "Studio", IAssetsProvider provider = null, Guid? id = null)
        {
            // Uses a random Guid unless id is given, and a separate MaterialLoad per asset, so run
            // counts never mix between assets.
            return new Asset(MetaData(id ?? Guid.NewGuid(), type, name, creator), provider, new MaterialLoad(), "");
        }

        /// <summary>
        /// Only the first database to wake becomes instance; destroying the other changes nothing,
        /// and destroying the instance leaves Instance null.
        /// </summary>
        [Fact]
        public void FirstDatabaseToWakeIsInstanceUntilDestroyed()
        {
            var first = Make().AddComponent<AssetDatabase>();
            var second = Make().AddComponent<AssetDatabase>();
            Assert.Same(first, AssetDatabase.Instance);

            UnityEngine.Object.Destroy(second);
            Assert.Same(first, AssetDatabase.Instance);
            UnityEngine.Object.Destroy(first);
            Assert.Null(AssetDatabase.Instance);
        }

        [Fact]
        public void AddSkipsNullRepeatsAndTakenGuidsAndMarksDirty()
        {
            var database = Make().AddComponent<AssetDatabase>();
            var asset = MakeAsset("Red");
            var sameGuid = MakeAsset("Blue", id: asset.MetaData.Id);

            // A null asset is skipped without setting the dirty flag.
            database.AddAsset(null);
            Assert.False(database.IsDirty());
            database.AddAsset(asset);
            // The repeated instance and the other asset that reuses its Guid are both skipped: one
            // material remains, and the Guid still finds the first asset.
            database.AddAsset(asset);
            database.AddAsset(sameGuid);
            Assert.True(database.IsDirty());
            Assert.Single(database.Search(new List<AssetTypes> { AssetTypes.Material }));
            Assert.Same(asset, database.Search(asset.MetaData.Id));

            // The flag is cleared first, so the next assertion shows that removal itself marks the
            // database dirty.
            database.SetIsDirty(false);
            database.RemoveAsset(asset);
            Assert.True(database.IsDirty());
            Assert.Null(database.Search(asset.MetaData.Id));
        }

        [Fact]
        public void SearchFiltersByTypeTermAndProvider()
        {
            var database = Make().AddComponent<AssetDatabase>();
            var mine = new Provider();
            database.AddAsset(MakeAsset("Red Paint", creator: "North Studio", provider: mine));
            database.AddAsset(MakeAsset("Blue Paint", creator: "South", provider: new Provider()));
            database.AddAsset(MakeAsset("Red Chair", AssetTypes.Model, "North Studio", mine));

            var materials = new List<AssetTypes> { AssetTypes.Material };
            Assert.Equal(2, database.Search(materials).Count);
            // The term is matched without regard to case: RED finds Red Paint among the two
            // materials, while the chair is dropped as a model.
            Assert.Equal("Red Paint", Assert.Single(database.Search(materials, "RED")).MetaData.Name);
            // OriginCreator matches the creator instead, so north finds Red Paint through North
            // Studio although its name lacks the term; South does not match.
            Assert.Equal("Red Paint", Assert.Single(database.Search(materials, "north", null, IAssetDatabase.SearchOptions.OriginCreator)).MetaData.Name);
            // Providers are compared by reference: the two assets holding mine are found, while
            // Blue Paint's separate Provider is left out.
            Assert.Equal(2, database.Search(new List<AssetTypes> { AssetTypes.Material, AssetTypes.Model }, null, new List<IAssetsProvider> { mine }).Count);
        }

        [Fact]
        public void LoadRunsOnceAndStoresTheObject()
        {
            var process = new MaterialLoad();
            var asset = new Asset(MetaData(Guid.NewGuid(), AssetTypes.Material, "Red", "Studio"), null, process, "");
            int loadedEvents = 0;
            asset.OnAssetLoaded += loaded => loadedEvents++;

            asset.Load();
            asset.Load();

            Assert.True(asset.IsLoaded);
            Assert.Equal("Red", ((Material)asset.GetObject()).name);
            Assert.Equal(1, process.Runs);
            Assert.Equal(1, loadedEvents);
        }

        /// <summary>
        /// MaterialLoad sets LoadedObject even when it returns false, yet GetObject gives null and
        /// no event fires, so a failed result is dropped; the second Load does not retry.
        /// </summary>
        [Fact]
        public void FailedLoadStoresNothingAndIsNotRetried()
        {
            var process = new MaterialLoad { Succeeds = false };
            var asset = new Asset(MetaData(Guid.NewGuid(), AssetTypes.Material, "Red", "Studio"), null, process, "");
            bool loaded = false;
            asset.OnAssetLoaded += a => loaded = true;

            asset.Load();
            asset.Load();

            Assert.False(asset.IsLoaded);
            Assert.Null(asset.GetObject());
            Assert.False(loaded);
            Assert.Equal(1, process.Runs);
        }

        [Fact]
        public void MetaDataRestoresFromJsonAndSavesIconAndThumbnailsAgain()
        {
            var id = Guid.NewGuid();
            // The two arrays differ in their last byte, so a swapped icon and thumbnail would fail
            // the check.
            var icon = Convert.ToBase64String(new byte[] { 137, 80, 78, 71, 1 });
            var thumbnail = Convert.ToBase64String(new byte[] { 137, 80, 78, 71, 2 });
            var metaData = MetaData(id, AssetTypes.Text, "Sign", "North",
                ",\"m_IconRaw\":\"" + icon + "\",\"m_ThumbnailsSerialized\":[\"" + thumbnail + "\"],\"m_ThumbnailTypesSerialized\":[0]");

            Assert.Equal(id, metaData.Id);
            Assert.Equal(AssetTypes.Text, metaData.AssetType);
            Assert.Equal("Sign", metaData.Name);
            Assert.Equal("North", metaData.Origin.Creator);

            // Reading the result back as a dictionary checks the saved field names as well as the
            // values; the thumbnail list arrives as a JArray because the values are typed object.
            var saved = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(metaData));
            Assert.Equal(id.ToString(), saved["m_IdString"]);
            Assert.Equal(icon, saved["m_IconRaw"]);
            Assert.Equal(thumbnail, ((Newtonsoft.Json.Linq.JArray)saved["m_ThumbnailsSerialized"])[0].ToString());
        }

        [Fact]
        public void ZipEntryIsReadAndAMissingOneGivesNull()
        {
            var path = Path.GetTempFileName();
            // GetTempFileName creates an empty file, and ZipFile.Open in Create mode refuses an
            // existing one.
            File.Delete(path);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("meta.json").Open(), new UTF8Encoding(false)))
            {
                // The writer adds no byte order mark, so the entry holds exactly the UTF-8 text,
                // and the é checks non-ASCII decoding.
                writer.Write("{\"name\":\"Café\"}");
            }

            try
            {
                Assert.Equal("{\"name\":\"Café\"}", AssetFileHandler.DecodeString(AssetFileHandler.GetDataFromZipFile(path, "meta.json")));
                byte[] missing = null;
                // A missing entry gives null plus a console message, which is collected here.
                string log = CaptureConsole(() => missing = AssetFileHandler.GetDataFromZipFile(path, "model.obj"));
                Assert.Null(missing);
                Assert.Contains("'model.obj' not found", log);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
