// Stand-in for the engine's XR interaction toolkit: components that hold their settings, and grab
// events that the host invokes on grab and release.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public class XRGrabInteractable : MonoBehaviour
    {
        public int interactionLayers { get; set; }
        public bool useDynamicAttach { get; set; }
        public bool matchAttachPosition { get; set; }
        public bool matchAttachRotation { get; set; }
        public bool snapToColliderVolume { get; set; }
        public bool reinitializeDynamicAttachEverySingleGrab { get; set; }

        public UnityEvent<XRGrabInteractable> selectEntered { get; } = new UnityEvent<XRGrabInteractable>();
        public UnityEvent<XRGrabInteractable> selectExited { get; } = new UnityEvent<XRGrabInteractable>();
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation
{
    public class TeleportationProvider : MonoBehaviour
    {
    }

    public class TeleportationArea : MonoBehaviour
    {
        public TeleportationProvider teleportationProvider { get; set; }
        public int interactionLayers { get; set; }
        public bool matchDirectionalInput { get; set; }
    }
}
