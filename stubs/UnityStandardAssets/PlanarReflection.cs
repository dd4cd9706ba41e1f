// Stands in for PlanarReflection, the Unity standard-assets script that renders the floor's mirror image
// seen from a camera. Nothing renders here: it holds the camera it reflects.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
    public Camera MainCamera;
}
