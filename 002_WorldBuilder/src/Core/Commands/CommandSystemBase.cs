using UnityEngine;

namespace WorldBuilder.Core.Commands
{
    /// <summary>
    /// A class that manages commands and can be used as a singleton
    /// </summary>
    public abstract class CommandSystemBase : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake wins; later ones leave this untouched.
        /// </summary>
        public static CommandSystemBase Instance { get; private set; }

        /// <summary>
        /// Unity method assign instance singleton
        /// </summary>
        private void Awake()
        {
            // Assign instance if none
            if (Instance == null) Instance = this;
        }

        /// <summary>
        /// Unity method - clear instance singleton
        /// </summary>
        private void OnDestroy()
        {
            // Clean up instance if it's this one
            if (Instance == this) Instance = null;
        }
    }
}
