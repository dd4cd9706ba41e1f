using UnityEngine;

/// <summary>
/// Scrolls the texture horizontally at USpeed per second from UOffset, keeping the vertical offset.
/// </summary>
public class BannerHorizontal : MonoBehaviour
{
	public float USpeed;
	public float UOffset;
	
	private Material _material;
	
	// Use this for initialization
	private void Awake()
	{
		if ( renderer )
		{
			// renderer.material makes a per-object copy, so scrolling this banner leaves others
			// sharing the material untouched.
			_material = renderer.material;
		}
		else
		{
			_material = null;
		}
	}
	
	
	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
		_material.SetTextureOffset("_MainTex", new Vector2(UOffset + (Time.time * USpeed), _material.GetTextureOffset("_MainTex").y));
	}
}
