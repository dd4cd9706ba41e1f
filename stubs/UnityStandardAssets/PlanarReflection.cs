// Stands in for PlanarReflection, the Unity standard-assets script that renders the floor's mirror image
// seen from a camera. Nothing renders here: it holds the camera it reflects, which a screen may hand it by message.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
    public Camera MainCamera;

    void ChangeCameraReflex(Camera camera) { MainCamera = camera; }
}
