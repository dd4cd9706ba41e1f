/*
 * Attaches a trail to the ball: Start spawns the prefab under the ball with its renderer off and
 * records the trail's original time. StartEffect re-parents the trail at the ball and turns it on,
 * while StopEffect detaches it so it stays behind. ResetEffect wipes the trail by setting its time
 * to zero, and a later Update restores the recorded time.
 */
using UnityEngine;
using RalreVio;

/// <summary>
/// Trails manager and launcher class.
/// </summary>
public class BallTrailsEffect : BallEffect {
	public GameObject TrailPrefab;

	private GameObject _trailObject;
	private TrailRenderer _trailEffect;
	private bool _reseting;
	/// <summary>
	/// Original trail length in seconds, restored after a reset.
	/// </summary>
	private float _trailTime;

	private void Start ()
	{
		_trailObject = Instantiate (TrailPrefab, transform.position, transform.rotation) as GameObject;
		_trailEffect = _trailObject.GetComponent<TrailRenderer>();
        _trailObject.transform.position = transform.position;
        _trailObject.transform.parent = transform;
        _trailEffect.enabled = false;
		_trailTime = _trailEffect.time;
	}

    void Update()
    {
        // Restores the length on the next Update after ResetEffect, once the zero time has dropped
        // the old trail points.
        if (_reseting && _trailEffect != null)
        {
            _reseting = false;
            _trailEffect.time = _trailTime;
        }
    }

	public override bool IsEffectEnabled () {
		return _trailEffect.enabled;
	}

	public override void SetEffectEnabled (bool bEnabled)
	{
		if( _trailEffect != null )
        {
            _trailEffect.enabled = bEnabled;
        }
	}

	public override void ResetEffect ()
	{
		if (_trailEffect != null)
        {
            _trailEffect.time = 0.0f;
        }
		_reseting = true;
	}

	public override void StartEffect ()
	{
	    if (_trailObject != null)
        {
            _trailObject.transform.position = transform.position;
            _trailObject.transform.parent = transform;
        }
	    if (_trailEffect != null)
        {
             _trailEffect.enabled = true;
        }
    } 

	public override void StopEffect()
	{
	    if (_trailObject != null)
        {
            // Detaching leaves the trail where it is in the world while the ball moves on; the
            // renderer stays enabled.
            _trailObject.transform.parent = null;
        }
	}
}
