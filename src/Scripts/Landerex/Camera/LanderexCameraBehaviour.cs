/*
 * Rotates a camera rig every frame to the manager's device orientation plus a stored offset, so
 * the rig keeps its own heading while it follows device motion. LookAt turns the rig horizontally
 * toward a target and recomputes the yaw offset by subtracting the manager's current yaw. Without
 * that subtraction, the next Update would add the device yaw twice.
 */
using UnityEngine;
using Framework.Utils;

public class LanderexCameraBehaviour : MonoBehaviour 
{
    [SerializeField]
    private PlanarReflection _floorReflection;

    [SerializeField]
    private Transform _targetLookAt;

    private Transform  _transform;
    /// <summary>
    /// Static, so it is shared by every instance of this component; the last instance to run Awake
    /// or LookAt sets the offset for all of them.
    /// </summary>
    private static Vector3 _initialOrientation;

    public void LookAt(Transform targetLookAt)
    {
        if (targetLookAt != null)
        {
            Vector3 lookPosition = targetLookAt.position ;
            // Moves the target to the camera's height so that only the yaw turns toward it; a
            // target below the camera does not tilt it down.
            lookPosition.y = _transform.position.y;

            _transform.LookAt(lookPosition);
            _initialOrientation.y = _transform.localRotation.eulerAngles.y - SingletonComponent<LanderexCameraManager>.Instance.Orientation.y;
        }
        else
        {
            _initialOrientation.y = _transform.localRotation.eulerAngles.y - SingletonComponent<LanderexCameraManager>.Instance.Orientation.y;
        }   
    }

    void Awake()
    {
        _transform = transform;

        _initialOrientation = _transform.localRotation.eulerAngles;
    }	
	
	void Update () 
	{
        _transform.localRotation = new Quaternion { eulerAngles = SingletonComponent<LanderexCameraManager>.Instance.Orientation + _initialOrientation };
    }

    void OnEnable()
    {
        // LookAt reads the manager's orientation, so the manager must exist before it is called.
        if (SingletonComponent<LanderexCameraManager>.Instance != null)
        {
            if (_floorReflection != null)
            {
                _floorReflection.MainCamera = GetComponentInChildren<Camera>();
            }
            LookAt(_targetLookAt);
        }
    }
}
