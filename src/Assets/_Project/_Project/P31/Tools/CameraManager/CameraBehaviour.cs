/*
 * Base for camera components that compute a pose each frame. CameraManager calls Reset when it
 * activates one, then on each enabled Update with no take playing it passes GetCurrentSettings
 * into ApplySettings. CameraSettings snapshots a camera's transform, clip planes and field of
 * view, and the static overloads copy the same values for any camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public abstract class CameraBehaviour : MonoBehaviour 
{
    /// <summary>
    /// Position and rotation are world-space values; being a struct, each snapshot is copied on
    /// assignment.
    /// </summary>
    public struct CameraSettings
    {
        public Vector3 _v3Position;
        public Quaternion _qRotation;
        public float _near;
        public float _far;
        public float _FOV;
    }

    public string CameraBehaviourName;
    public bool UseOnStart;

    public CameraSettings GetSettings()
    {
        CameraSettings settings = new CameraSettings();
        settings._near = camera.nearClipPlane;
        settings._far = camera.farClipPlane;
        settings._FOV = camera.fieldOfView;
        settings._v3Position = camera.transform.position;
        settings._qRotation = camera.transform.rotation;

        return settings;
    }
    public void ApplySettings(CameraSettings settings)
    {
        camera.nearClipPlane = settings._near;
        camera.farClipPlane = settings._far;
        camera.fieldOfView = settings._FOV;
        camera.transform.position = settings._v3Position;
        camera.transform.rotation = settings._qRotation;
    }
    
    public static CameraSettings GetSettings(Camera camera)
    {
        CameraSettings settings = new CameraSettings();
        settings._near = camera.nearClipPlane;
        settings._far = camera.farClipPlane;
        settings._FOV = camera.fieldOfView;
        settings._v3Position = camera.transform.position;
        settings._qRotation = camera.transform.rotation;

        return settings;
    }
    public static void ApplySettings(Camera camera, CameraSettings settings)
    {
        camera.nearClipPlane = settings._near;
        camera.farClipPlane = settings._far;
        camera.fieldOfView = settings._FOV;
        camera.transform.position = settings._v3Position;
        camera.transform.rotation = settings._qRotation;
    }

    /// <summary>
    /// fIncSeconds is wall-clock time since CameraManager's previous Update, so it ignores
    /// Time.timeScale and is 0 on the first frame.
    /// </summary>
    public abstract CameraSettings GetCurrentSettings(float fIncSeconds);
    public abstract void Reset();
}
