/*
 * Runs one trace-along-a-curve gesture. The player drags a finger or the mouse along a spline and
 * is scored by how many evenly spaced trigger colliders are hit in index order. Def, Spline,
 * Camera2D and InputGestures must be set before LoadData runs. LoadData builds the colliders, a
 * one-column mask texture with a texel per collider, three particle systems and an optional random
 * flip/rotation variant, then resets the state. Update samples the input each frame, applies the
 * ordering rules, animates the fail and perfect fills and uploads the mask. When the stroke ends
 * it reports the result through ShowGestureEndEffect, and 0.9 s later through OnGestureFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using RalreVio;
using Framework.Utils;

using Framework.Audio;

public class Gesture : MonoBehaviour
{
	/// <summary>
	/// Physics layer that the input raycasts test against.
	/// </summary>
	const string LAYER_GESTURE = "Gestures";
	
	/// <summary>
	/// Also sets the length of each half of the opening bounce, and how long OK particles keep
	/// emitting after the last new hit.
	/// </summary>
	const float EMIT_OK_PARTICLES_STOPTIME = 0.1f;
	const float DURATION_INITIAL_SCALE = 0.2f;
	const float DURATION_PERFECT_FILL = 0.3f;
	const float DURATION_FAIL_FILL = 0.2f;
	/// <summary>
	/// Seconds from the end of the stroke to OnGestureFinished; it also serves as the starting
	/// scale of the opening bounce.
	/// </summary>
	const float DURATION_SPLINE_END = 0.9f;
	
	public enum GestureResult
	{
		Fail = 0,
		Ok,
		Perfect
	}
	
	public delegate void DelegateOnGestureEndEffect(Gesture gesture);
	public delegate void DelegateOnGestureFinished(Gesture gesture);
	
	/// <summary>
	/// A queued stretch of fail fill: its start and end as fractions (0..1) of the spline, the
	/// collider index range, and _fT, the point the animation has reached.
	/// </summary>
	class SubSpline
	{
		public float _fTStart;
		public float _fTEnd;
		public float _fT;
		public int _nIndexStart;
		public int _nIndexFinish;
		public Color32 _color;
	}
	
	public DelegateOnGestureEndEffect OnGestureEndEffect;
	public DelegateOnGestureFinished OnGestureFinished;
	
	public CatmullPath Spline;
	public GameObject CurveObject;
	public MeshFilter CurveMeshObject;
	public MeshFilter CurveMeshFrame;
	
	public GameObject PrefabParticlesOK;
	public GameObject PrefabParticlesFail;
	public GameObject PrefabParticlesPerfect;

	[HideInInspector]
	public Camera Camera2D;
	
	bool _bDataLoaded;

	List<GestureCollider> _listColliders;
	Texture2D _texProgress;
	/// <summary>
	/// One entry per texel, with entry n standing for collider n; entries beyond the collider count
	/// stay empty.
	/// </summary>
	Color32[] _aProgressColors;

	GestureDef _gestureDef;
	public GestureDef Def { get { return _gestureDef; } set { _gestureDef = value; } }

	InputGestureMinigame _inputGestures;
	public InputGestureMinigame InputGestures { get { return _inputGestures; } set { _inputGestures = value; } }
	
	bool _bFlipH;
	public bool FlipH { get { return _bFlipH; } }
	bool _bFlipV;
	public bool FlipV { get { return _bFlipV; } }
	float _fRot;
	public float Rot { get { return _fRot; } }

	public MeshFilter MeshFilterObject { get { return CurveMeshObject.GetComponent<MeshFilter>(); } }
	public MeshFilter MeshFilterFrame { get { return CurveMeshFrame.GetComponent<MeshFilter>(); } }
	
	/// <summary>
	/// Base scale after any variant flip; the opening bounce multiplies it.
	/// </summary>
	Vector3 _v3Scale;
	
	bool _bStarted;
	bool _bGestureStopped;
	bool _bFinished;
	Vector3 _v3LastPressWorldPos;
	/// <summary>
	/// Highest collider index accepted so far, or -1 before the first hit. Only higher indices are
	/// accepted, so a stroke cannot move backwards.
	/// </summary>
	int _nLastColliderIndex;
	/// <summary>
	/// Colliders credited, including those granted by the start and end tolerances; it equals the
	/// collider count for a Perfect result.
	/// </summary>
	int _nCorrectHits;
	List<SubSpline> _listPendingSplineSegmentsFail;
	
	/// <summary>
	/// Each state sets a different single channel in the mask: red for empty, green for OK, blue
	/// for fail, alpha for perfect.
	/// </summary>
	Color32 COLOR_EMPTY = new Color32(255, 0, 0, 0);
	Color32 COLOR_OK = new Color32(0, 255, 0, 0);
	Color32 COLOR_FAIL = new Color32(0, 0, 255, 0);
	Color32 COLOR_PERFECT = new Color32(0, 0, 0, 255);
	
	float _fTimeSinceEnable;
	float _fTimeGesture;
	float _fEndTimer;
	float _fPerfectTimer;
	
	GameObject _goParticlesOK;
	GameObject _goParticlesFail;
	GameObject _goParticlesPerfect;
	
	ParticleSystem _particlesOK;
	ParticleSystem _particlesFail;
	ParticleSystem _particlesPerfect;

	void Awake()
	{
	}
	
	// Use this for initialization
	void OnEnable()
	{
		// Restarts the opening bounce each time the object is enabled.
		_fTimeSinceEnable = 0f;
	}
	
	void OnDisable()
	{
		// Resetting on disable makes a re-enabled gesture start from a clean state.
		if (_bDataLoaded == false)
			return;
		
		ResetGesture();
	}
	
	void Update()
	{
		if (_bDataLoaded == false)
			return;
		
		// While Time.timeScale is zero the step is zero, which freezes every timer, animation and
		// particle system here.
		float fIncSeconds = Mathf.Approximately(Time.timeScale, 0f) ? 0f : RealTime.deltaTime;
		
		_fTimeSinceEnable += fIncSeconds;
		// Opening bounce: the scale goes from 0.9 to 1.2 over the first 0.1 s, then eases from 1.2
		// back to 1 by 0.2 s.
		if (_fTimeSinceEnable < DURATION_INITIAL_SCALE)
		{
			float fScale = 1f;
			float fScaleOrigin = DURATION_SPLINE_END;
			float fScaleOriginBounce = 1.2f;
			if (_fTimeSinceEnable < EMIT_OK_PARTICLES_STOPTIME)
			{
				float fT = _fTimeSinceEnable/EMIT_OK_PARTICLES_STOPTIME;
				fScale = Mathf.Lerp( fScaleOrigin, fScaleOriginBounce, Mathf.Sin(fT*Mathf.PI*0.5f) );
			}
			else
			{
				float fT = (_fTimeSinceEnable - EMIT_OK_PARTICLES_STOPTIME)/EMIT_OK_PARTICLES_STOPTIME;
				fScale = Mathf.Lerp( 1f, fScaleOriginBounce, Mathf.Sin((1f-fT)*Mathf.PI*0.5f) );
			}
			CurveObject.transform.localScale = _v3Scale*fScale;
		}
		else
			CurveObject.transform.localScale = _v3Scale;
		
		// The particles are simulated by hand with the same step, so they pause along with the
		// gesture.
		UpdateParticles(_particlesFail, fIncSeconds);
		UpdateParticles(_particlesOK, fIncSeconds);
		UpdateParticles(_particlesPerfect, fIncSeconds);
		
		Vector3 v3ScreenPosition = Vector3.zero;
		bool bPressing = false;
		// A press counts only while InputGestures reports down; touch is checked before the mouse.
		if (Input.touchCount > 0 && InputGestures.IsDown == true)
		{
			bPressing = true;
			v3ScreenPosition = Input.GetTouch(0).position;
		}
		else if (Input.GetMouseButton(0) && InputGestures.IsDown == true)
		{
			bPressing = true;
			v3ScreenPosition = Input.mousePosition;
		}
		if (_bStarted == true && _bGestureStopped == false)
			_fTimeGesture += fIncSeconds;
		
		// After the stroke stops with every collider credited, a perfect fill sweeps the spline
		// over 0.3 s with the perfect particles riding along it, and the sound plays once as
		// emission turns on. After that the whole strip is set to perfect.
		if (_bGestureStopped == true && _bFinished == false)
		{
			if (_nCorrectHits == _listColliders.Count)
			{
				_fPerfectTimer += fIncSeconds;
				if (_fPerfectTimer > DURATION_PERFECT_FILL)
				{
					FillWithPerfect(0, _listColliders.Count-1);
					_particlesPerfect.enableEmission = false;
				}
				else
				{
					float fT = _fPerfectTimer/DURATION_PERFECT_FILL;
					Vector3 v3SplinePos = Vector3.zero;
					Vector3 v3SplineDir = Vector3.zero;
					if (Spline.EvaluateUsingDistance(fT*Spline.GetPathLength(), out v3SplinePos, out v3SplineDir) == true)
					{
						_goParticlesPerfect.transform.position = v3SplinePos;
						_goParticlesPerfect.transform.rotation = Quaternion.LookRotation(-v3SplineDir, transform.forward);
						// For example, with 11 colliders at fT 0.5 this fills colliders 0 through
						// 5.
						FillWithPerfect(0, Mathf.RoundToInt(fT*(_listColliders.Count-1)));
					}
					if (_particlesPerfect.enableEmission == false){
						AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndGesturePerfect, GlobalParams._sndChannelGameFX, false);
						_particlesPerfect.enableEmission = true;
					}
				}
			}
			_fEndTimer += fIncSeconds;
		}
		
		if (_fEmitOKStopTimer > 0)
			_fEmitOKStopTimer -= fIncSeconds;
		
		if (bPressing == true && _bGestureStopped == false && _bFinished == false)
		{
			Vector3 v3WorldPos = Camera2D.ScreenToWorldPoint(v3ScreenPosition);
			
			int nStepNb = 0;
			_particlesOK.transform.position = new Vector3(v3WorldPos.x, v3WorldPos.y, CurveObject.transform.position.z);
			if (_bStarted == false)
			{
				_v3LastPressWorldPos = v3WorldPos;
				nStepNb = 1;
			}
			else
			{
				// Samples the path from the last pointer position to the current one every half
				// collider size, so fast drags do not skip colliders. A distance of 3 with
				// ColliderSize 2 gives 3 samples at t 0, 0.5 and 1. The first press samples only
				// the current point.
				nStepNb = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(v3WorldPos, _v3LastPressWorldPos)/(Def.ColliderSize/2f)));
			}
				
			List<GestureCollider> listCollidersPressed = new List<GestureCollider>();
			bool bNoColliderFound = true;
			for (int n = 0;n < nStepNb;n++)
			{
				float fT = (nStepNb == 1 ? 1f : (float)n/(float)(nStepNb-1));
				Ray ray = new Ray(Vector3.Lerp(_v3LastPressWorldPos, v3WorldPos, fT), Camera2D.transform.forward);
				int nLayerMask = 1 << LayerMask.NameToLayer(LAYER_GESTURE);
				RaycastHit[] aHits = Physics.RaycastAll(ray, 1000f, nLayerMask);
				foreach(RaycastHit rh in aHits)
				{
					GestureCollider gc = rh.collider.gameObject.GetComponent<GestureCollider>();
					if (gc != null)
					{
						bNoColliderFound = false;
						
						// A collider is taken at most once per frame, and only when its index is
						// above the last accepted one.
						if (listCollidersPressed.Contains(gc) == false && _nLastColliderIndex < gc.ColliderIndex)
						{
							_particlesOK.transform.rotation = Quaternion.LookRotation(-gc.transform.up, transform.forward);
							listCollidersPressed.Add(gc);
						}
					}
				}
			}
			
			if (listCollidersPressed.Count > 0)
			{
				_fEmitOKStopTimer = EMIT_OK_PARTICLES_STOPTIME;
				// Sorting makes hits in one frame be handled in ascending order, so
				// _nLastColliderIndex only climbs.
				listCollidersPressed.Sort(GestureCollider.SortByColliderIndex);
				foreach(GestureCollider gc in listCollidersPressed)
				{
					// First hit: below StartTolerance the skipped colliders count as traced, so
					// StartTolerance 3 with a first hit at index 2 credits 3. Otherwise the
					// skipped colliders are queued as fail and only this hit counts.
					if (_nLastColliderIndex == -1)
					{
						if (gc.ColliderIndex < Def.StartTolerance)
						{
							FillWithOK(0, gc.ColliderIndex-1);
							_nCorrectHits = gc.ColliderIndex + 1;
						}
						else
						{
							FillWithFail(0, gc.ColliderIndex-1);
							_nCorrectHits = 1;
						}
					}
					else
					{
						// On later hits a gap queues the skipped range as fail without crediting
						// it; each accepted collider adds one.
						if (gc.ColliderIndex != _nLastColliderIndex+1)
						{
							FillWithFail(_nLastColliderIndex+1, gc.ColliderIndex-1);
						}
						else
						{
							FillWithOK(gc.ColliderIndex, gc.ColliderIndex);
						}
						_nCorrectHits++;
					}
					FillWithOK(gc.ColliderIndex, gc.ColliderIndex);
					_nLastColliderIndex = gc.ColliderIndex;
				}
			}
			else if (bNoColliderFound == true && _nLastColliderIndex >= _listColliders.Count - Def.EndTolerance)
			{
				FillWithOK(_nLastColliderIndex, _listColliders.Count-1);
				_bGestureStopped = true;
				_nCorrectHits += _listColliders.Count-1-_nLastColliderIndex;
				ShowGestureEndEffect(GetGestureResult());
			}
			
			_bStarted = true;
			_v3LastPressWorldPos = v3WorldPos;
		}
		else if (_bStarted == true && _bGestureStopped == false)
		{
			_bGestureStopped = true;
			if (_nLastColliderIndex >= _listColliders.Count - Def.EndTolerance)
			{
				FillWithOK(_nLastColliderIndex+1, _listColliders.Count-1);
				_nCorrectHits += _listColliders.Count-1-_nLastColliderIndex;
			}
			else
			{
				FillWithFail(_nLastColliderIndex+1, _listColliders.Count-1);
			}
			
			ShowGestureEndEffect(GetGestureResult());
		}
		
		// Fail fill moves along the normalized spline at a rate of 1 per 0.2 s, so sweeping the
		// whole spline takes 0.2 s.
		float fTLogic = fIncSeconds / DURATION_FAIL_FILL;
		
		_particlesFail.enableEmission = (_listPendingSplineSegmentsFail.Count > 0);
		// Only the first unfinished segment animates each frame. A finished segment passes its
		// leftover progress to the next one, and the index stays put because RemoveAt shifts the
		// list.
		for(int nSpline = 0;nSpline < _listPendingSplineSegmentsFail.Count;)
		{
			SubSpline ss = _listPendingSplineSegmentsFail[nSpline];
			int nIndexStart = ss._nIndexStart;
			int nIndexEnd = ss._nIndexFinish;
			float fT = ss._fT + fTLogic;
			if (fT < ss._fTEnd)
			{
				// While a segment is animating, the fill reaches the collider nearest the current
				// fraction.
				nIndexEnd = Mathf.RoundToInt(fT * (_listColliders.Count-1));
			}
			else
			{
				fTLogic = fT - ss._fTEnd;
			}
			for(int n = nIndexStart;n <= nIndexEnd;n++)
			{
				if (_aProgressColors != null && n >= 0 && n < _aProgressColors.Length)
					_aProgressColors[n] = COLOR_FAIL;
			}
			if (fT < ss._fTEnd)
			{
				Vector3 v3SplinePos = Vector3.zero;
				Vector3 v3SplineDir = Vector3.zero;
				if (Spline.EvaluateUsingDistance(fT*Spline.GetPathLength(), out v3SplinePos, out v3SplineDir) == true)
				{
					_goParticlesFail.transform.position = v3SplinePos;
					_goParticlesFail.transform.rotation = Quaternion.LookRotation(-v3SplineDir, transform.forward);
				}
			
				ss._fT = fT;
				
				break;
			}
			else
			{
				_listPendingSplineSegmentsFail.RemoveAt(nSpline);
			}
		}
		
		_particlesOK.enableEmission = (_fEmitOKStopTimer > 0);
		
		// The mask is uploaded every frame, including the fills made directly by FillWithOK and
		// FillWithPerfect.
		_texProgress.SetPixels32(_aProgressColors);
		_texProgress.Apply();
		
		// Fires once, 0.9 s after the stroke stops.
		if (_bFinished == false && _fEndTimer > DURATION_SPLINE_END)
		{
			_bFinished = true;
			if (OnGestureFinished != null)
				OnGestureFinished(this);
		}
	}
	
	float _fEmitOKStopTimer;
	
	/**
	 * Methods
	 */
	 
	public void LoadData()
	{
		// Colliders are spaced evenly by distance along the spline; a single collider sits at the
		// midpoint.
		_listColliders = new List<GestureCollider>();
		int nNb = Def.ColliderNb;
		for (int n = 0; n < nNb; n++)
		{
			float fT = (nNb == 1 ? 0.5f : (float)n/(float)(nNb-1));
			
			GameObject goCollider = new GameObject("Collider " + (n+1));
			BoxCollider bc = goCollider.AddComponent<BoxCollider>();
			GestureCollider gc = goCollider.AddComponent<GestureCollider>();
			// Colliders take the gesture's layer, so the raycasts on LAYER_GESTURE hit them only
			// when the gesture is on that layer.
			goCollider.transform.parent = transform;
			goCollider.layer = gameObject.layer;
			bc.size = new Vector3(Def.ColliderSize, Def.ColliderSize, Def.ColliderSize);
			
			Vector3 v3SplinePos, v3SplineDir;
			Spline.EvaluateUsingDistance(Spline.GetPathLength()*fT, out v3SplinePos, out v3SplineDir);
			
			bc.transform.position = v3SplinePos;
			// The collider's up axis follows the spline direction; Update aims the OK particles
			// along its negated up axis.
			bc.transform.rotation = Quaternion.LookRotation(transform.forward, v3SplineDir);
			
			gc.ColliderIndex = n;
			gc.ParentGesture = this;

			_listColliders.Add(gc);
		}
		
		// The height is rounded up to a power of two, so 20 colliders give 32 texels; bilinear
		// filtering blends neighbouring states.
		_texProgress = new Texture2D(1, MathUtils.NextLargestPowerOfTwo(nNb));
		_texProgress.filterMode = FilterMode.Bilinear;
		_aProgressColors = new Color32[_texProgress.height];

		_goParticlesOK = Instantiate(PrefabParticlesOK) as GameObject;
		_goParticlesFail = Instantiate(PrefabParticlesFail) as GameObject;
		_goParticlesPerfect = Instantiate(PrefabParticlesPerfect) as GameObject;
		
		_goParticlesOK.layer = gameObject.layer;
		_goParticlesFail.layer = gameObject.layer;
		_goParticlesPerfect.layer = gameObject.layer;
		
		_particlesOK = _goParticlesOK.GetComponent<ParticleSystem>();
		_particlesFail = _goParticlesFail.GetComponent<ParticleSystem>();
		_particlesPerfect = _goParticlesPerfect.GetComponent<ParticleSystem>();
		
		_goParticlesOK.SetActive(true);
		_goParticlesFail.SetActive(true);
		_goParticlesPerfect.SetActive(true);
		
		_particlesOK.enableEmission = false;
		_particlesFail.enableEmission = false;
		_particlesPerfect.enableEmission = false;
		
		CurveMeshObject.renderer.materials[0].SetTexture("_MaskTex", _texProgress);
		
		_bFlipH = false;
		_bFlipV = false;
		_fRot = 0f;
		_v3Scale = CurveObject.transform.localScale;
		if ( Def.Variants != null && Def.Variants.Count>0 ) {
			// The integer Random.Range leaves out its maximum, so idx runs from 0 to Count. 0
			// keeps the original shape and any other value picks Variants[idx-1]; with two
			// variants, each of the three outcomes has a 1/3 chance.
			int idx = UnityEngine.Random.Range(0, Def.Variants.Count+1);
			if( idx>0 ) {
				idx--;
				Vector3 v3NewScale = CurveObject.transform.localScale;
				Vector3 v3Rot = CurveObject.transform.eulerAngles;
				if (Def.Variants[idx].FlipH == true)
				{
					v3NewScale.x *= -1f;
					_bFlipH = true;
				}
				if (Def.Variants[idx].FlipV == true)
				{
					v3NewScale.y *= -1f;
					_bFlipV = true;
				}
				v3Rot.z = Def.Variants[idx].Rot;
				_fRot = Def.Variants[idx].Rot;
				CurveObject.transform.localScale = v3NewScale;
				CurveObject.transform.rotation = Quaternion.Euler(v3Rot);
				_v3Scale = v3NewScale;
			}
		}
		
		// The flag must be set first, because ResetGesture returns early without it.
		_bDataLoaded = true;
		ResetGesture();
	}
	
	/// <summary>
	/// Undoes LoadData. Afterwards Update and OnDisable do nothing until LoadData runs again.
	/// </summary>
	public void FreeData()
	{
		if (_bDataLoaded == false)
			return;
		
		Destroy(_texProgress);
		
		Destroy(_goParticlesOK);
		Destroy(_goParticlesFail);
		Destroy(_goParticlesPerfect);
		
		_listColliders.Clear();
		
		_bDataLoaded = false;
	}
	
	/// <summary>
	/// Perfect needs every collider credited. Ok needs CompletionValue times 100 to reach
	/// MinCompletedPercentageOK, so 15 of 20 gives 75.
	/// </summary>
	public GestureResult GetGestureResult()
	{
		Debug.Log("Porcentaje de acierto: " + CompletionValue());
		
		if ( _nCorrectHits == _listColliders.Count)
			return GestureResult.Perfect;
		else if (CompletionValue()*100 >= Def.MinCompletedPercentageOK )
			return GestureResult.Ok;
		
		return GestureResult.Fail;
	}
	
	/// <summary>
	/// Finds GestureFeedbackParticles under the parent, sends it the message for the result with
	/// the spline, then raises OnGestureEndEffect.
	/// </summary>
	public void ShowGestureEndEffect(GestureResult result)
	{
		GameObject goParticlesFeedback = GameObjectUtils.SearchForChildByGameObject(gameObject.transform.parent.gameObject, "GestureFeedbackParticles");
		switch (result)
		{
			case GestureResult.Fail:
				goParticlesFeedback.SendMessage("LaunchGlowsFails",Spline);
			break;
			case GestureResult.Ok:
				goParticlesFeedback.SendMessage("LaunchGlowsOK",Spline);
			break;
			case GestureResult.Perfect:
				goParticlesFeedback.SendMessage("LaunchGlowsPerfect",Spline);
			break;
		}
		if (OnGestureEndEffect != null)
			OnGestureEndEffect(this);
	}
	
	/// <summary>
	/// Fraction of colliders credited; it is 0 before any hit.
	/// </summary>
	public float CompletionValue()
	{
		return ((float)_nCorrectHits/(float)_listColliders.Count);
	}
	
	/**
	 * Private Methods
	 */
	 
	void ResetGesture()
	{
		if (_bDataLoaded == false)
			return;
			
		if (_aProgressColors != null)
		{
			for (int n = 0;n < _aProgressColors.Length;n++)
				_aProgressColors[n] = COLOR_EMPTY;
		}
		
		_texProgress.SetPixels32(_aProgressColors);
		_texProgress.Apply();
		
		// Drops any fail animations still queued from the previous attempt.
		_listPendingSplineSegmentsFail = new List<SubSpline>();
		
		_nLastColliderIndex = -1;
		_nCorrectHits = 0;
		
		_bStarted = false;
		_bGestureStopped = false;
		_bFinished = false;
		_fTimeGesture = 0f;
		_fEndTimer = 0f;
		_fPerfectTimer = 0f;
		
		// Unity's object test skips particle objects that were never created or have been
		// destroyed.
		if (_goParticlesOK)
		{
			_goParticlesOK.SetActive(true);
			_particlesOK.Clear();
			_particlesOK.enableEmission = false;
		}
		
		if (_goParticlesFail)
		{
			_goParticlesFail.SetActive(true);
			_particlesFail.Clear();
			_particlesFail.enableEmission = false;
		}
		
		if (_goParticlesPerfect)
		{
			_goParticlesPerfect.SetActive(true);
			_particlesPerfect.Clear();
			_particlesPerfect.enableEmission = false;
		}
	}
	
	/// <summary>
	/// Clamps to the texel range and colors the texels at once, unlike FillWithFail.
	/// </summary>
	void FillWithOK(int nIndexStart, int nIndexEnd)
	{
		if (_aProgressColors == null)
			return;
		
		if (nIndexStart < 0)
			nIndexStart = 0;
		if (nIndexEnd > _aProgressColors.Length-1)
			nIndexEnd = _aProgressColors.Length-1;
		
		for (int n = nIndexStart;n <= nIndexEnd;n++)
			_aProgressColors[n] = COLOR_OK;
	}
	
	/// <summary>
	/// Does not color anything now; it queues a segment for Update to animate. The fractions come
	/// from indices, so with 11 colliders the range 2..4 becomes 0.2..0.4.
	/// </summary>
	void FillWithFail(int nIndexStart, int nIndexEnd)
	{
		if (_aProgressColors == null)
			return;
		
		if (nIndexStart < 0)
			nIndexStart = 0;
		if (nIndexEnd > _aProgressColors.Length-1)
			nIndexEnd = _aProgressColors.Length-1;
			
		SubSpline ss = new SubSpline();
		ss._color = COLOR_FAIL;
		ss._fTStart = nIndexStart/((float)_listColliders.Count - 1f);
		ss._fTEnd = nIndexEnd/((float)_listColliders.Count - 1f);
		ss._fT = ss._fTStart;
		ss._nIndexStart = nIndexStart;
		ss._nIndexFinish = nIndexEnd;
		_listPendingSplineSegmentsFail.Add(ss);
		
	}
	
	/// <summary>
	/// Same clamping as FillWithOK, but writes the perfect color.
	/// </summary>
	void FillWithPerfect(int nIndexStart, int nIndexEnd)
	{
		if (_aProgressColors == null)
			return;
		
		if (nIndexStart < 0)
			nIndexStart = 0;
		if (nIndexEnd > _aProgressColors.Length-1)
			nIndexEnd = _aProgressColors.Length-1;
		
		for (int n = nIndexStart;n <= nIndexEnd;n++)
			_aProgressColors[n] = COLOR_PERFECT;
	}

	void UpdateParticles(ParticleSystem psystem, float fIncSeconds)
	{
		psystem.Simulate(fIncSeconds, true, false); // restart: false
	}
	
}
