/*
 * Discards the assigned render texture's contents every frame, if one is set.
 */
using UnityEngine;

public class DiscardTextureContents : MonoBehaviour {
	
	public RenderTexture renderTexture;
	
	private void Update() {
		if (renderTexture != null) {
			renderTexture.DiscardContents ();
		}
	}
}
