/*
 * Shows the result of a gesture by scattering copies of a good, bad or perfect particle prefab
 * along the gesture's spline and setting a localized feedback text. Each LaunchGlows method stores
 * the spline and the prefab. SpamParticles then destroys the previous copies and spawns new ones
 * spaced according to _ParticleDensity. Update advances every spawned system by hand using real
 * elapsed time, and disabling the component destroys all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestureParticleEnd : MonoBehaviour {
	[SerializeField] private GameObject 		_particleGood;
	[SerializeField] private GameObject 		_particleBad;
	[SerializeField] private GameObject 		_particlePerfect;
	[SerializeField] private GameObject 		_feedbackText;
	[SerializeField] private ParticleDensity 	_ParticleDensity;

	public void OnEnable () {
		_activeParticles = _particleGood;
		// The list is created here, so a launch made before the first OnEnable returns early from
		// SpamParticles.
		_ActiveParticles = new List<ParticleSystem>();
	}

	public void OnDisable () {
		for (int i = 0; i < _ActiveParticles.Count; ++i) {
			GameObject.Destroy(_ActiveParticles[i].gameObject);
		}
		_ActiveParticles.Clear();
	}
	
	private enum ParticleDensity {
		lowDensity,
		mediumDensity,
		highDensity,
		ultraDensity
	}

	public void Update () {  
    	for (int i=0; i < _ActiveParticles.Count; ++i) {
    		// Simulate with restart false advances each system by the seconds elapsed since the
    		// previous frame, measured with realtimeSinceStartup rather than scaled time.
    		_ActiveParticles[i].Simulate(Time.realtimeSinceStartup-T0, false, false);
		}
      	T0 = Time.realtimeSinceStartup;
	}
	
	public void LaunchGlowsOK (CatmullPath gestureSpline) {
		_spline = gestureSpline;
		_activeParticles = _particleGood;
		//spawn the particle
		if(_feedbackText != null){
			UILabel label = _feedbackText.GetComponent<UILabel>();
			label.text = Localization.Get("_PROGRESAS");
		}
		SpamParticles();
		Debug.Log("PARTICLE OK");
	}

	public void LaunchGlowsFails (CatmullPath gestureSpline) {
		_spline = gestureSpline;
		_activeParticles = _particleBad;
		//spawn the particle
		if(_feedbackText != null){
			UILabel label = _feedbackText.GetComponent<UILabel>();
			label.text = Localization.Get("_INUTIL");
		}
		SpamParticles();
		Debug.Log("PARTICLE FAILS");
	}
	
	public void LaunchGlowsPerfect (CatmullPath gestureSpline) {
		_spline = gestureSpline;
		_activeParticles = _particlePerfect;
		//spawn the particle
		if(_feedbackText != null){
			UILabel label = _feedbackText.GetComponent<UILabel>();
			label.text = Localization.Get("_ELPUTOAMO");
		}
		SpamParticles();
		Debug.Log("PARTICLE PERFECT");
	}
	
	private void SpamParticles () {
		//we erase all the previous particles 
		if(_ActiveParticles == null){
			return;
		}
		Vector3 Position = Vector3.zero;
		// Every density case overwrites this default.
		float _particleDistance = 0.1f;
		
		
		for (int i = 0; i < _ActiveParticles.Count; ++i) {
			GameObject.Destroy(_ActiveParticles[i].gameObject);
		}
		_ActiveParticles.Clear();
		
		switch(_ParticleDensity){
			case ParticleDensity.lowDensity:
				_particleDistance = 0.2f;
				break;
			case ParticleDensity.mediumDensity:
				_particleDistance = 0.1f;
				break;
			case ParticleDensity.highDensity:
				_particleDistance = 0.065f;
				break;
			case ParticleDensity.ultraDensity:
				_particleDistance = 0.05f;
				break;
		}
		
		
		// create the correct amount of particles
		for (float distance = 0.1f; distance < 1f; distance += _particleDistance) {
		     // space them equally on distance
		    _spline.EvaluateUsingDistance(distance * _spline.GetPathLength(), out Position);
			// Copies are placed from 10% of the path length upward in steps of _particleDistance
			// while below 100%. For example, lowDensity's 0.2 step gives the fractions 0.1, 0.3,
			// 0.5, 0.7 and 0.9, so five copies.
			_goParticles = Instantiate(_activeParticles) as GameObject;
			_goParticles.transform.parent = gameObject.transform;
			_goParticles.transform.position = Position;
			_goParticles.SetActive(true);
			_particlesProv = _goParticles.GetComponent<ParticleSystem>();
			_particlesProv.enableEmission = true;
      		_ActiveParticles.Add(_particlesProv);
		}
		// Resetting T0 makes the first simulated step start from the moment of spawning.
		T0 = Time.realtimeSinceStartup;
		if(_feedbackText != null){
			_feedbackText.SetActive(true);	
		}
	}

	private float T0;
	private CatmullPath _spline;
	private GameObject _goParticles;
	private GameObject _activeParticles;
	private ParticleSystem _particlesProv;
	private List<ParticleSystem> _ActiveParticles;
}
