/*
 * Each frame puts this object at Placement, turns its forward axis toward Camera, then pushes it
 * OffsetTowardsCamera units along that axis.
 */
using UnityEngine;

public class OffsetBillboard : MonoBehaviour
{
    public Transform Camera;
    public Transform Placement;
    public float OffsetTowardsCamera;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.position = Placement.position;
        transform.rotation = Quaternion.LookRotation((Camera.position - Placement.position).normalized);
        transform.position += (transform.forward * OffsetTowardsCamera);
    }
}
