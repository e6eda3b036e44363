/*
 * Gives a scene object its mesh filter and renderer, plus a mesh collider and rigidbody depending
 * on its visual object type, and after deserialization rebuilds those, applies a referenced
 * material and sets up XR behaviour. With LoadShallowAssets set, Grabbable objects become XR grab
 * interactables, SolidAndTeleport objects become teleportation areas and Ghost objects lose
 * collision; otherwise any rigidbody is removed. For Grabbable objects with fly back on, Update
 * records the resting transform once the rigidbody is still, and FlyBackCoroutine moves the object
 * back to it after it is moved or released.
 */
using Newtonsoft.Json;
using Daltavio.DataStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;

namespace WorldBuilder.Core.Components
{
    public class VisualObjectData : DataComponentBase
    {
        [JsonIgnore]
        public string AssetGuid => m_AssetGuid;
        /// <summary>
        /// Serialized asset id string. GetAssetReferences adds it even when it is empty.
        /// </summary>
        [JsonProperty("AssetGuid")]
        private string m_AssetGuid = "";

        [JsonProperty("MaterialGuid")]
        private string m_MaterialGuid = "";

        /// <summary>
        /// Written from m_ObjectType just before serialization and parsed back with Enum.Parse in
        /// AfterDeserialization, which throws when the string names no VisualObjectTypes member,
        /// the empty default included.
        /// </summary>
        [JsonProperty("VisualObjectType")]
        private string m_VisualObjectType = "";

        /// <summary>
        /// Stays null until SetExposedChildrenIndexPaths assigns it.
        /// </summary>
        [JsonProperty("ExposedChildrenIndexPaths")]
        private List<int[]> m_ExposedChildrenIndexPaths = null;

        [JsonProperty("FlyBack")]
        private bool m_FlyBack;

        /// <summary>
        /// Seconds to wait, counted with Time.deltaTime, between the object coming to rest and the
        /// return movement starting.
        /// </summary>
        [JsonProperty("FlyBackDelay")]
        private float m_FlyBackDelay;
        /// <summary>
        /// Duration of the return movement in seconds. It is serialized under the key
        /// TimeToFlyBack, not FlyBackTime.
        /// </summary>
        [JsonProperty("TimeToFlyBack")]
        private float m_FlyBackTime;

        [JsonIgnore] private VisualObjectTypes m_ObjectType;
        [JsonIgnore]
        public VisualObjectTypes ObjectType => m_ObjectType;

        [JsonIgnore]
        private MeshFilter m_Filter;

        [JsonIgnore]
        private MeshRenderer m_Renderer;
        public MeshRenderer Renderer => m_Renderer;

        [JsonIgnore]
        private Collider m_Collider;

        [JsonIgnore]
        private Rigidbody m_Rigidbody;

        [JsonIgnore]
        public List<int[]> ExposedChildrenIndexPaths => m_ExposedChildrenIndexPaths;

        [JsonIgnore] private Coroutine m_FlyBackCoroutine;
        [JsonIgnore]
        public bool FlyBack => m_FlyBack;
        [JsonIgnore]
        public float FlyBackDelay => m_FlyBackDelay;
        [JsonIgnore]
        public float FlyBackTime => m_FlyBackTime;

        /// <summary>
        /// Resting transform captured once by Update and used by FlyBackCoroutine as the target.
        /// m_TransformSaved keeps the capture from repeating.
        /// </summary>
        [JsonIgnore]
        private Vector3 m_OriginalPosition = Vector3.zero;
        [JsonIgnore]
        private Vector3 m_OriginalRotation = Vector3.zero;
        [JsonIgnore]
        private Vector3 m_OriginalScale = Vector3.zero;
        [JsonIgnore]
        private bool m_TransformSaved;

        /// <summary>
        /// Unity method
        /// </summary>
        private void Awake()
        {
            // Necessary components
            m_Filter = this.AddOrGetComponent<MeshFilter>();
            m_Renderer = this.AddOrGetComponent<MeshRenderer>();
            // m_ObjectType holds whatever value the field has when Awake runs;
            // AfterDeserialization repeats these steps after the real type is parsed.
            if(m_ObjectType != VisualObjectTypes.Ghost) m_Collider = this.AddOrGetComponent<MeshCollider>();


            // Rigidbody
            if (m_ObjectType == VisualObjectTypes.Grabbable)
            {
                // Only grabbable objects get a rigidbody; Update skips fly back without one, and
                // the fly-back coroutine reads m_Rigidbody without a null check.
                m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
            }
        }

        /// <summary>
        /// Returns early unless fly back is on and a rigidbody exists, so only Grabbable objects
        /// with fly back reach the checks below.
        /// </summary>
        private void Update()
        {
            // Don't run this if it's not fly back, or if there is no rigidbody to watch
            if (!m_FlyBack || m_Rigidbody == null)
            {
                return;
            }

            // First, we capture the initial position, rotation and scale after the simulation has 'settled' if we haven't already
            if (!m_TransformSaved)
            {
                // Don't capture these parameters if the object is still moving
                if (m_Rigidbody.velocity.sqrMagnitude > 0 || m_Rigidbody.angularVelocity.sqrMagnitude > 0)
                {
                    // Any nonzero linear or angular velocity counts as moving, so the transform is
                    // saved only on a frame where both are exactly zero.
                    return;
                }

                m_OriginalPosition = transform.position;
                m_OriginalRotation = transform.eulerAngles;
                m_OriginalScale = transform.localScale;

                m_TransformSaved = true;
            }

            // Second, run the fly back coroutine once
            if (m_FlyBackCoroutine == null)
            {
                // If we detect movement, we can start the fly back process
                if (m_Rigidbody.velocity.sqrMagnitude > 0 || m_Rigidbody.angularVelocity.sqrMagnitude > 0)
                {
                    m_FlyBackCoroutine = StartCoroutine(FlyBackCoroutine());
                }
            }
        }

        public void SetGuid(Guid guid)
        {
            m_AssetGuid = guid.ToString();
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            m_VisualObjectType = m_ObjectType.ToString();
        }

        /// <summary>
        /// The asset id is always listed and the material id only when set, so an object with no
        /// material returns one entry.
        /// </summary>
        public override List<string> GetAssetReferences()
        {
            List<string> assetReferences = new List<string>();
            assetReferences.Add(m_AssetGuid);
            if (!string.IsNullOrEmpty(m_MaterialGuid)) assetReferences.Add(m_MaterialGuid);

            return assetReferences;
        }

        /// <summary>
        /// The type must be parsed before the collider and rigidbody steps, since both depend on
        /// it. The material and XR setup then work on those components.
        /// </summary>
        public override void AfterDeserialization()
        {
            // Set asset values
            m_Filter = this.AddOrGetComponent<MeshFilter>();
            m_Renderer = this.AddOrGetComponent<MeshRenderer>();

            m_ObjectType = Enum.Parse<VisualObjectTypes>(m_VisualObjectType);
            if (m_ObjectType != VisualObjectTypes.Ghost)
            {
                m_Collider = this.AddOrGetComponent<MeshCollider>();
            }

            
            if (m_ObjectType == VisualObjectTypes.Grabbable)
            {
                m_Rigidbody = this.AddOrGetComponent<Rigidbody>();
            }

            // Material
            if (!string.IsNullOrEmpty(m_MaterialGuid))
            {
                // Guid.Parse throws if the stored material string is malformed.
                ChangeMaterial(Guid.Parse(m_MaterialGuid));
            }

            // XR Handling
            if (LoadShallowAssets)
            {
                // Hopper setup uses the parsed object type and m_FlyBack, so both must already be
                // set here.
                HandleHopperAssets();
            }
            else
            {
                HandleWorldBuilderAssets();
            }


        }

        public void SetExposedChildrenIndexPaths(List<int[]> indexPaths)
        {
            m_ExposedChildrenIndexPaths = indexPaths;

            ObjectIdentifierData data = GetComponent<ObjectIdentifierData>();
            foreach (var path in indexPaths) data.AddExposedChildPath(path.ToList());
        }

        private void HandleWorldBuilderAssets()
        {
            // Destroy the rigidbody
            if (TryGetComponent(out Rigidbody rigidBody))
            {
                Destroy(rigidBody);
                // Clearing the field makes Update return early, so fly back never runs in this
                // mode.
                m_Rigidbody = null;
            }
        }

        private void HandleHopperAssets()
        {
            // Ghost signifies that we don't need collision for the object
            if (m_ObjectType == VisualObjectTypes.Ghost)
            {
                // Destroy the rigidbody
                if (TryGetComponent(out Rigidbody rigidBody))
                {
                    // Ghost objects end up with neither a rigidbody nor a mesh collider on this
                    // GameObject.
                    Destroy(rigidBody);
                }

                // Destroy the mesh colliders
                if (TryGetComponent(out MeshCollider collider))
                {
                    Destroy(collider);
                }
            }
            // Grabbable objects
            else if (m_ObjectType == VisualObjectTypes.Grabbable)
            {
                m_Rigidbody = this.AddOrGetComponent<Rigidbody>();


                // Unity requires mesh colliders on a non-kinematic rigidbody to be convex. This
                // includes child colliders, and colliders without a mesh are left unchanged.
                var colliders = transform.GetComponentsInChildren<MeshCollider>();
                foreach(var c in colliders) {
                    if(c.sharedMesh != null) c.convex = true;
                }

                // Interactable
                var interactable = this.AddOrGetComponent<XRGrabInteractable>();

                // Set layers so we can interact with them
                gameObject.layer = 28;
                
                // Mask with only bit 28 set, so the interactable answers to that one interaction
                // layer.
                interactable.interactionLayers = 1 << 28;

                interactable.useDynamicAttach = true;
                interactable.matchAttachPosition = true;
                interactable.matchAttachRotation = true;
                interactable.snapToColliderVolume = true;
                interactable.reinitializeDynamicAttachEverySingleGrab = true;

                // Set all children to the same layer as well
                int childCount = transform.childCount;
                // Only direct children are moved to layer 28; deeper descendants keep their
                // layers.
                for(int i = 0; i < childCount; i++) {
                    transform.GetChild(i).gameObject.layer = 28;
                }

                // Fly back toggle
                if (m_FlyBack)
                {
                    // The listeners are added only when fly back is on at setup time. Each call of
                    // HandleHopperAssets adds another pair.
                    interactable.selectEntered.AddListener((evt) => OnSelectEntered());
                    interactable.selectExited.AddListener((evt) => OnSelectExited());
                }
                else return;
            }
            else if(m_ObjectType == VisualObjectTypes.SolidAndTeleport)
            {
                var area = this.AddOrGetComponent<TeleportationArea>();
                area.teleportationProvider = FindObjectOfType<TeleportationProvider>();
                // Mask with only bit 31 set, so only that interaction layer can teleport onto this
                // area.
                area.interactionLayers = 1 << 31;
                area.matchDirectionalInput = true;
            }
        }

        /// <summary>
        /// Clears rigidbody constraints when grabbed, and stops any pending or running fly back so
        /// the object is not pulled away while held.
        /// </summary>
        private void OnSelectEntered()
        {
            // Kill any velocity and free up constraints
            m_Rigidbody.constraints = RigidbodyConstraints.None;

            // Kill the fly back coroutine if it is still active
            if (m_FlyBackCoroutine == null) return;

            StopCoroutine(m_FlyBackCoroutine);
            m_FlyBackCoroutine = null;
        }

        private void OnSelectExited()
        {
            // Start the fly back coroutine so that we can check for velocity after it exits
            m_FlyBackCoroutine = StartCoroutine(FlyBackCoroutine());
        }

        private void SetLayerWithChildren(Transform root, int layer)
        {
            // Set this one
            root.gameObject.layer = layer;

            // Get children and set it for them too
            foreach(Transform child in root)
            {
                SetLayerWithChildren(child, layer);
            }
        }

        /// <summary>
        /// Runs in four steps: wait for rest, wait the delay, move back over m_FlyBackTime, then
        /// restore physics. It reads m_Rigidbody without a null check, so it must only start on
        /// objects that have one.
        /// </summary>
        private IEnumerator FlyBackCoroutine()
        {
            // First, wait until the object stops moving
            while(m_Rigidbody.transform.hasChanged)
            {
                // Clearing hasChanged each frame makes the loop end on the first frame in which
                // nothing moved the transform.
                m_Rigidbody.transform.hasChanged = false;
                yield return new WaitForEndOfFrame();
            }

            // Second, wait for a bit before flying back
            float flyBackTimer = 0;
            while(flyBackTimer < m_FlyBackDelay)
            {
                flyBackTimer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Third, fly back over time
            if (m_Collider != null) m_Collider.enabled = false;
            // The collider is disabled and the rigidbody made kinematic so physics does not push
            // against the scripted movement.
            m_Rigidbody.isKinematic = true;
            flyBackTimer = 0;
            // The offsets are fixed at the start of the movement. Each frame removes the share
            // deltaTime / m_FlyBackTime of them.
            Vector3 flyDirection = transform.position - m_OriginalPosition;
            Vector3 rotateDirection = transform.eulerAngles - m_OriginalRotation;
            Vector3 scaleDirection = transform.localScale - m_OriginalScale;

            while (flyBackTimer < m_FlyBackTime)
            {
                flyBackTimer += Time.deltaTime;
                if (flyBackTimer >= m_FlyBackTime) 
                {
                    // Example: with m_FlyBackTime 2, an offset of (4,0,0) and 0.5 s frames, three
                    // frames move 1 unit each, then the fourth reaches 2 and sets position and
                    // rotation exactly.
                    transform.position = m_OriginalPosition;
                    transform.eulerAngles = m_OriginalRotation;
                }
                else
                {
                    float timePercentage = Time.deltaTime / m_FlyBackTime;
                    Vector3 amount = flyDirection * timePercentage;
                    Vector3 rotateAmount = rotateDirection * timePercentage;
                    Vector3 scaleAmount = scaleDirection * timePercentage;
                    
                    transform.position -= amount;
                    transform.eulerAngles -= rotateAmount;
                    transform.localScale -= scaleAmount;
                }

                yield return new WaitForEndOfFrame();
            }

            // Finally, finish by resetting the velocity and exiting the coroutine
            if (m_Collider != null) m_Collider.enabled = true;
            // Zeroed velocities stop the object from drifting off its restored spot. The null
            // field lets Update start a new fly back on the next movement.
            m_Rigidbody.velocity = Vector3.zero;
            m_Rigidbody.angularVelocity = Vector3.zero;
            m_Rigidbody.isKinematic = false;
            m_Rigidbody.transform.hasChanged = false;
            m_FlyBackCoroutine = null;
            yield return null;
        }

        public void ChangeObjectType(VisualObjectTypes objectType)
        {
            // Only the field changes; collider, rigidbody and XR components are set up by Awake
            // and AfterDeserialization.
            m_ObjectType = objectType;
        }

        public void ToggleFlyBack(bool toggle)
        {
            // Update reads this flag every frame, but the grab listeners are added only during
            // Hopper setup.
            m_FlyBack = toggle;
        }

        public void ChangeFlyBackDelay(float delay)
        {
            m_FlyBackDelay = delay;
        }

        public void ChangeFlyBackTime(float time)
        {
            m_FlyBackTime = time;
        }

        public void ChangeMaterial(Guid materialGuid)
        {
            if(materialGuid == Guid.Empty)
            {
                // Clearing the reference leaves the renderers' current materials in place.
                m_MaterialGuid = "";
                return;
            }
            m_MaterialGuid = materialGuid.ToString();

            // If no material is found, the id stays stored but the renderers are not touched.
            Material material = GetObjectFromAssetGuid<Material>(m_MaterialGuid);

            if (material != null)
            {
                Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

                foreach(var renderer in renderers)
                {
                    var materials = renderer.materials;
                    // renderer.materials returns an array copy, so every slot is filled and the
                    // array assigned back. For example, a renderer with three slots gets this
                    // material in all three.
                    for(int i = 0; i < renderer.materials.Length; i++) materials[i] = material;
                    renderer.materials = materials;
                }
            }
        }
    }

}
