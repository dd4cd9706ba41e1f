/*
 * Scrolls a texture that stacks NumBanners strips vertically so each strip holds for IdleDuration
 * and then slides to the next over TransitionDuration, wrapping to the first after the last.
 * TimeOffset shifts the cycle so several banners can run out of step.
 */
using UnityEngine;

public class BannerVertical : MonoBehaviour
{
	public int		StartBannerIndex;
	public float	TimeOffset;
	
	public float TransitionDuration = 1.0f;
	public float IdleDuration = 10.0f;
	
	public int TexHeight = 1024;
	public int BannerHeight = 128;
	public int NumBanners = 8;
	
	private Material _material;
	
	// Use this for initialization
	private void Awake()
	{
		if ( renderer )
		{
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
		// With the defaults, one cycle lasts 11 s; the transition takes its last second.
		float t		= Mathf.Repeat( TimeOffset + Time.time, IdleDuration + TransitionDuration );
		
		float TransitionT = Mathf.Clamp01( (t - IdleDuration) / TransitionDuration );
		
		// Counts whole cycles since start, wrapping at NumBanners: at 25 s with defaults, floor(25
		// / 11) = 2 and 2 % 8 = 2.
		int BannerIndex = Mathf.FloorToInt( (TimeOffset + Time.time) / (IdleDuration + TransitionDuration) ) % (NumBanners);
		
		float BannerPixHeightNormalized = (float) BannerHeight / (float) TexHeight;
		
		float OffsetTransition = 0.0f;
		
		if ( TransitionT > 0.0f )
		{
			OffsetTransition = (TransitionT) * BannerPixHeightNormalized;
		}
		
		// With defaults, one strip is 128 / 1024 = 0.125; halfway through the slide after banner
		// 2, OffsetV = 1 - (0.25 + 0.0625) = 0.6875.
		float OffsetV = 1.0f - ( BannerIndex * BannerPixHeightNormalized + OffsetTransition );
		
		_material.SetTextureOffset("_MainTex", new Vector2(_material.GetTextureOffset("_MainTex").x, OffsetV));
	}
}
