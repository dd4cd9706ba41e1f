/*
 * Gives this object's renderer, or its particle system's renderer, a private copy of its material
 * with a chosen render queue, and destroys that copy with the object.
 */
using UnityEngine;

public class SetRenderQueueFX : MonoBehaviour {
    Material mMat;
    public int renderQueue = 3000;

    void Start () {
        Renderer FXRenderer = renderer;
        if (FXRenderer == null)
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps != null)
            {
                FXRenderer = ps.renderer;
            }
        }

        if (FXRenderer != null)
        {
            // Cloning keeps the render queue change off the shared material that other objects may
            // still use.
            mMat = new Material(FXRenderer.sharedMaterial);
            mMat.renderQueue = renderQueue;
            FXRenderer.material = mMat;
        }
    }

    void OnDestroy() {
        // The copy made in Start belongs to this component.
        if(mMat != null) Destroy(mMat);   
    }
}
