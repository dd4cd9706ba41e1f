/*
 * Each time this camera renders, it replaces the global fog switch with FogEnabled, then restores
 * the saved switch and applies linear fog in _FogColor.
 */
using UnityEngine;

public class CameraFogRender : MonoBehaviour {

	[SerializeField]private Color _FogColor;

	public bool FogEnabled = true;

	void OnPreRender ()
	{
		FogState = RenderSettings.fog;
		RenderSettings.fog = FogEnabled;
	}

	void OnPostRender ()
	{
		RenderSettings.fog = FogState;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogDensity = 0.05f;
		RenderSettings.fogColor = _FogColor;
	}

	private bool FogState;
}
