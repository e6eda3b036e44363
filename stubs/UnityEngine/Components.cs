// Stand-in for the Unity engine (UnityEngine): physics, mesh and rendering components that only
// hold their values.
using System;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;

        /// <summary>
        /// Reading the velocity of a destroyed rigidbody throws, as the engine's does.
        /// </summary>
        public Vector3 velocity { get => m_Destroyed ? throw new InvalidOperationException("The Rigidbody has been destroyed.") : m_Velocity; set => m_Velocity = value; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        /// <summary>
        /// A copy of the material slots on get, as the engine gives.
        /// </summary>
        public Material[] materials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    /// <summary>
    /// Keeps the image bytes as they are; nothing is decoded.
    /// </summary>
    public class Texture2D : Object
    {
        private byte[] m_Data;

        public Texture2D(int width, int height)
        {
        }

        public bool LoadImage(byte[] data)
        {
            m_Data = data;
            return true;
        }

        public byte[] EncodeToPNG() => m_Data;
    }
}
