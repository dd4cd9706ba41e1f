/*
 * GenerateSpectatorObjects builds one object per visible seat of the render groups, plus a pool of
 * flash objects sized by the groups' flash sources. DeleteSpectatorObjects tears both down and
 * resets every effect. The Start and Stop calls only set timers; Update advances those timers each
 * frame and then places each spectator at its seat plus a wave lift and a jump lift. The lists run
 * in parallel: spectator, seat and wave phase share an index, as do each flash and its timer.
 */
using UnityEngine;
using System.Collections.Generic;

// The crowd: spectators placed on the seats of the SpectatorRenderGroups, wearing the local team's shirt,
// with camera flashes, a wave running around the stands and jumps of excitement.
public class SpectatorsStadium : MonoBehaviour {

    public enum FlashMode
    {
        LowFrequency,
        HiFrequency
    }

    public SpectatorRenderGroup[] RenderGroups;
    public GameObject SpectatorPrefab;
    public Material[] ShirtMaterials;           // one per team crowd type (Team.PublicType)
    public GameObject FlashPrefab;
    public float FlashesPerSecondLow = 2.0f;
    public float FlashesPerSecondHi = 10.0f;
    public float FlashDuration = 0.1f;
    public float WaveHeight = 0.5f;
    public float WaveWidth = 0.15f;             // part of the stands raised at once by the wave
    public float ExcitementJumpHeight = 0.3f;
    public float ExcitementJumpFrequency = 2.0f;

    /// <summary>
    /// Used only when the objects are generated, so a later change has no effect until they are
    /// regenerated; an index outside ShirtMaterials leaves the prefab's own material.
    /// </summary>
    private int _nLocalShirtIndex;
    private List<GameObject> _listSpectators = new List<GameObject>();
    private List<Vector3> _listSeats = new List<Vector3>();
    /// <summary>
    /// Angle of each seat around this object, as a fraction of a full turn in [0, 1).
    /// </summary>
    private List<float> _listWavePhases = new List<float>();
    private List<GameObject> _listFlashes = new List<GameObject>();
    private List<float> _listFlashTimers = new List<float>();

    private bool _bFlashing;
    private FlashMode _flashMode;
    private float _fNextFlashTimer;

    private float _fWaveTimer;
    /// <summary>
    /// Zero means no wave is running.
    /// </summary>
    private float _fWaveDuration;

    /// <summary>
    /// Negative means no excitement; StartExcitement sets it to 0.
    /// </summary>
    private float _fExcitementTimer = -1.0f;
    private float _fExcitementIn;
    private float _fExcitementHold;
    private float _fExcitementOut;

    public int LocalShirtIndex
    {
        set { _nLocalShirtIndex = value; }
    }

    public void GenerateSpectatorObjects(bool bNewSeats)
    {
        // Old objects are destroyed first, so the parallel lists start empty and stay aligned.
        DeleteSpectatorObjects();

        int nFlashes = 0;
        for (int nGroup = 0; nGroup < RenderGroups.Length; ++nGroup)
        {
            SpectatorRenderGroup group = RenderGroups[nGroup];
            if (bNewSeats)
            {
                // A new random seed gives a new seating; without bNewSeats the groups' current
                // layout is reused.
                group.OverrideSeed = Random.Range(1, int.MaxValue);
                group.GenerateSpectators();
            }
            for (int i = 0; i < group.GetVisibleSpectatorCount(); ++i)
            {
                SpectatorRenderGroup.SpectatorInfo info = group.GetVisibleSpectatorInfo(i);
                GameObject goSpectator = Instantiate(SpectatorPrefab, info._v3Position, info._qRotation) as GameObject;
                goSpectator.transform.parent = transform;
                if (ShirtMaterials != null && _nLocalShirtIndex >= 0 && _nLocalShirtIndex < ShirtMaterials.Length)
                {
                    goSpectator.renderer.material = ShirtMaterials[_nLocalShirtIndex];
                }
                Vector3 v3FromCenter = info._v3Position - transform.position;
                _listSpectators.Add(goSpectator);
                _listSeats.Add(info._v3Position);
                // Atan2 gives -π..π, dividing by a full turn gives -0.5..0.5, and Repeat folds
                // that into [0, 1): a seat straight along +z from the center gets 0.25, and one
                // along -x gets 0.5.
                _listWavePhases.Add(Mathf.Repeat(Mathf.Atan2(v3FromCenter.z, v3FromCenter.x) / (Mathf.PI * 2), 1.0f));
            }
            // The flash pool size is the total of the groups' flash sources, which caps how many
            // flashes can be lit at once.
            nFlashes += group.NumFlashSources;
        }

        for (int i = 0; i < nFlashes; ++i)
        {
            GameObject goFlash = Instantiate(FlashPrefab, transform.position, Quaternion.identity) as GameObject;
            goFlash.transform.parent = transform;
            // Flashes start hidden; Update activates them on demand.
            goFlash.SetActive(false);
            _listFlashes.Add(goFlash);
            _listFlashTimers.Add(0.0f);
        }
    }

    public void DeleteSpectatorObjects()
    {
        foreach (GameObject go in _listSpectators)
        {
            Destroy(go);
        }
        foreach (GameObject go in _listFlashes)
        {
            Destroy(go);
        }
        _listSpectators.Clear();
        _listSeats.Clear();
        _listWavePhases.Clear();
        _listFlashes.Clear();
        _listFlashTimers.Clear();
        // Resetting these flags stops every effect, so Update has nothing stale to run.
        _bFlashing = false;
        _fWaveDuration = 0.0f;
        _fExcitementTimer = -1.0f;
    }

    public void StartCameraFlashes(FlashMode mode)
    {
        _bFlashing = true;
        _flashMode = mode;
        // A timer of zero lets the first flash fire on the next Update.
        _fNextFlashTimer = 0.0f;
    }

    public void StopCameraFlashes()
    {
        _bFlashing = false;
    }

    public void StartWave(float fDuration)
    {
        _fWaveTimer = 0.0f;
        _fWaveDuration = fDuration;
    }

    public void StopWave()
    {
        _fWaveDuration = 0.0f;
    }

    public void StartExcitement(float fRiseTime, float fHoldTime, float fFallTime)
    {
        _fExcitementTimer = 0.0f;
        _fExcitementIn = fRiseTime;
        _fExcitementHold = fHoldTime;
        _fExcitementOut = fFallTime;
    }

    void Update()
    {
        // flashes: light up a random spectator's camera at the mode's rate, each for a short time
        for (int i = 0; i < _listFlashes.Count; ++i)
        {
            _listFlashTimers[i] -= Time.deltaTime;
            // A lit flash is hidden once its timer runs out; the timers of hidden flashes just
            // keep counting down.
            if (_listFlashTimers[i] <= 0.0f && _listFlashes[i].activeSelf)
            {
                _listFlashes[i].SetActive(false);
            }
        }
        if (_bFlashing && _listSpectators.Count > 0)
        {
            _fNextFlashTimer -= Time.deltaTime;
            // When every flash is lit, the interval timer is not reset, so the next freed flash
            // fires at once.
            int nFlash = _listFlashes.FindIndex(go => !go.activeSelf);
            if (_fNextFlashTimer <= 0.0f && nFlash >= 0)
            {
                // With the defaults the interval is 1/10 = 0.1 s in HiFrequency and 1/2 = 0.5 s in
                // LowFrequency.
                _fNextFlashTimer = 1.0f / (_flashMode == FlashMode.HiFrequency ? FlashesPerSecondHi : FlashesPerSecondLow);
                // The flash is placed one unit above a random spectator.
                _listFlashes[nFlash].transform.position = _listSpectators[Random.Range(0, _listSpectators.Count)].transform.position + Vector3.up;
                _listFlashes[nFlash].SetActive(true);
                _listFlashTimers[nFlash] = FlashDuration;
            }
        }

        // wave: a front going once round the stands over its duration
        float fWaveFront = -1.0f;
        if (_fWaveDuration > 0.0f)
        {
            _fWaveTimer += Time.deltaTime;
            fWaveFront = _fWaveTimer / _fWaveDuration;
            if (fWaveFront > 1.0f)
            {
                StopWave();
            }
        }

        // excitement: rises, holds, then falls
        float fExcitement = 0.0f;
        if (_fExcitementTimer >= 0.0f)
        {
            _fExcitementTimer += Time.deltaTime;
            float fFall = _fExcitementTimer - _fExcitementIn - _fExcitementHold;
            // Excitement is the lower of a rise ramp and a fall ramp, each clamped to 0..1, and
            // the 0.001 floor avoids dividing by a zero time. With rise 1, hold 2 and fall 1, it
            // is 0.5 at 0.5 s, 1 from 1 s to 3 s, 0.5 at 3.5 s, and it ends after 4 s.
            fExcitement = Mathf.Min(Mathf.Clamp01(_fExcitementTimer / Mathf.Max(_fExcitementIn, 0.001f)), 1.0f - Mathf.Clamp01(fFall / Mathf.Max(_fExcitementOut, 0.001f)));
            if (fFall > _fExcitementOut)
            {
                _fExcitementTimer = -1.0f;
            }
        }

        for (int i = 0; i < _listSpectators.Count; ++i)
        {
            // The lift falls off linearly with a seat's phase distance from the front: with
            // WaveWidth 0.15, a seat 0.05 away gets 1 - 0.05/0.15 ≈ 0.67, and a seat 0.15 or more
            // away gets 0.
            float fWave = fWaveFront < 0.0f ? 0.0f : Mathf.Clamp01(1.0f - Mathf.Abs(_listWavePhases[i] - fWaveFront) / WaveWidth);
            // |sin(πx)| repeats every unit of x, so an ExcitementJumpFrequency of 2 gives two
            // jumps per second; the 0.37 per-index offset puts neighbours out of step.
            float fJump = fExcitement * Mathf.Abs(Mathf.Sin((Time.time * ExcitementJumpFrequency + i * 0.37f) * Mathf.PI));
            // The position is rebuilt from the seat every frame, so the wave and jump lifts add up
            // and vanish once both are zero.
            _listSpectators[i].transform.position = _listSeats[i] + Vector3.up * (fWave * WaveHeight + fJump * ExcitementJumpHeight);
        }
    }
}
