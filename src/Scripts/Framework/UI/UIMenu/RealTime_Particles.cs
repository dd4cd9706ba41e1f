/*
 * Advances a particle system by real elapsed time and clears it while the current game is paused.
 * The first unpaused Update only records a start time. Each later unpaused frame then simulates
 * the real seconds since the previous one.
 */
using UnityEngine;
using RalreVio;

public class RealTime_Particles : MonoBehaviour {

	private ParticleSystem _goParticles;
    float T0;
    bool _firsttime;
	// Use this for initialization
	public void OnEnable() 
    {
        _goParticles = gameObject.GetComponent<ParticleSystem>();
        _firsttime = true;
        _goParticles.Stop();
        if (_goParticles.playOnAwake)
            _goParticles.Play();
	}
	
	// Update is called once per frame
	public void Update () 
    {
        if (!BasketballGame.GetCurrentGame().IsGamePaused())
        {
            if (!_firsttime)
            {
                if (_goParticles == null)
                    _goParticles = gameObject.GetComponent<ParticleSystem>();

                // Advances by the real-time gap without restarting; because T0 is not updated
                // while paused, the first step after a pause also covers the paused time.
                _goParticles.Simulate(Time.realtimeSinceStartup - T0, true, false);
                T0 = Time.realtimeSinceStartup;

            }
            else
                if (_firsttime)
                {
                    T0 = Time.realtimeSinceStartup;
                    _firsttime = false;
                }
        }
        else
            if (BasketballGame.GetCurrentGame().IsGamePaused())
            {
                if (_goParticles == null)
                    _goParticles = gameObject.GetComponent<ParticleSystem>();

                // Removes all live particles on every paused frame.
                _goParticles.Clear();
            }
	}
}
