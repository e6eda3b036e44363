using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WorldBuilder.AssetManagment;
using Xunit;

// The engine stand-in and the singletons hold static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Counts its runs and gives a Material named after the asset, or fails.
    /// </summary>
    public class MaterialLoad : LoadAssetProcessBase
    {
        public int Runs;
        public bool Succeeds = true;

        protected override bool Execute()
        {
            Runs++;
            LoadedObject = new Material { name = m_Asset.MetaData.Name };
            return Succeeds;
        }
    }

    /// <summary>
    /// Destroys the objects a test made, so that none is left for the next test to find.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        private readonly List<GameObject> m_Made = new List<GameObject>();

        protected GameObject Make(string name = "")
        {
            var gameObject = new GameObject(name);
            m_Made.Add(gameObject);
            return gameObject;
        }

        protected static string CaptureConsole(Action action)
        {
            var original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }

        public void Dispose()
        {
            foreach (var gameObject in m_Made) UnityEngine.Object.Destroy(gameObject);
        }
    }
}
