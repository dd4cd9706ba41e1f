/*
 * Base for components that react to being entered and exited as visuals.
 */
using UnityEngine;

public abstract class LanderexVisualComponent : MonoBehaviour
{
    public abstract void OnEnterVisual();

    public abstract void OnExitVisual();

}
