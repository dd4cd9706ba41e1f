using UnityEngine;

namespace RalreVio
{
    /// <summary>
    /// Base for ball effect components. Each subclass keeps its own enabled flag and decides what
    /// Reset, Start and Stop do.
    /// </summary>
    public abstract class BallEffect : MonoBehaviour
    {
        /// <summary>
        /// Check if the effect is enabled
        /// </summary>
        public abstract bool IsEffectEnabled();

        /// <summary>
        /// Enables or disables the effect
        /// </summary>
        public abstract void SetEffectEnabled(bool bEnabled);

        /// <summary>
        /// Reset values
        /// </summary>
        public abstract void ResetEffect();

        /// <summary>
        /// Starts the effect
        /// </summary>
        public abstract void StartEffect();

        /// <summary>
        /// Stops the effect
        /// </summary>
        public abstract void StopEffect();
    }
}
