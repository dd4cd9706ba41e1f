// Stands in for PlanarReflection, the Unity standard-assets script that renders the floor's mirror image
// seen from a camera. Nothing renders here: it holds the camera it reflects and the layers it shows, which a screen may hand it by message.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
    public Camera MainCamera;

    public LayerMask ReflectLayers = -1;

    void ChangeCameraReflex(Camera camera) { MainCamera = camera; }
    void ChangeLayerReflex(LayerMask layers) { ReflectLayers = layers; }
}
