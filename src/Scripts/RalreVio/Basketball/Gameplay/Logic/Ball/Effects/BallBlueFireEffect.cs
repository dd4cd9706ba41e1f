/*
 * Attaches a particle effect to the ball. Start spawns the prefab, parents it to the ball and
 * leaves it stopped, with emission off and no particles. StartEffect and StopEffect switch
 * emission and playback together, and ResetEffect clears live particles without stopping them.
 */
using UnityEngine;
using RalreVio;

/// <summary>
/// Launches a cold fire effect on the basketball ball.
/// </summary>
public class BallBlueFireEffect : BallEffect {
	public GameObject ParticlePrefab;

	private GameObject _fireObject;
	private ParticleSystem _fireEffect;

	private void Start ()
	{
		_fireObject = Instantiate (ParticlePrefab, transform.position, transform.rotation) as GameObject;
		_fireEffect = _fireObject.GetComponent<ParticleSystem>();
        _fireObject.transform.position = transform.position;
		_fireObject.transform.parent = transform;
		_fireEffect.Stop();
        _fireEffect.enableEmission = false;
        _fireEffect.Clear();
    }

	public override bool IsEffectEnabled () {
		// A component that is enabled but not started reports false.
		return enabled && _fireEffect.enableEmission;
	}

	public override void SetEffectEnabled (bool bEnabled)
	{
		// Only toggles this component; the particle system keeps its emission and playback as they
		// were.
		enabled = bEnabled;
	}

	public override void ResetEffect ()
	{
        _fireEffect.Clear();
	}

	public override void StartEffect ()
	{
		_fireEffect.enableEmission = true;
        _fireEffect.Play();
    }

    public override void StopEffect()
    {
        _fireEffect.enableEmission = false;
        _fireEffect.Stop();
    }
}
