/*
 * Animates this object's uniform scale along _ScaleCurve for _timeScale seconds, either restarting
 * over and over (Loop), running one pass (Once) or doing nothing (None). OnEnable records the sign
 * of each local scale axis and calls SetUpTranformations, which sets the start time and the curve
 * step. Update then calls UpdateScale every frame, and it reads RealTime.time or Time.time
 * depending on ignoreTimeScl_Scale. _OnStartScale is retriggered when a pass first runs and
 * _OnFinishScale each time a loop wraps, while a finished Once pass can switch the whole object
 * off.
 */
#region Using dirs

using UnityEngine; 

#endregion

public class AnimTransformations : MonoBehaviour {
	

	#region Trans_variables
	
	/// <summary>
	/// Defaults to None, so nothing animates until a mode is chosen in the Inspector.
	/// </summary>
	[SerializeField] private _Type _ScaleType = _Type.None;

	enum _Type {
		Loop,
		Once,
		None
	};
	
	/// <summary>
	/// Setting the duration also recomputes the curve step, so 4 seconds gives 0.25 per second, but
	/// the current pass keeps its start time.
	/// </summary>
	public float TimeScale {
			get { return _timeScale; }
			set { 
				_timeScale = value;
				_incrScale = 1.0f/_timeScale;
			} 
	}
	
	/// <summary>
	/// Uses the UILabel fetched in OnEnable, so it works only after the component has been enabled.
	/// </summary>
	public string PhaseLabel {
		get { return _PhaseText.text; }
		set { _PhaseText.text = value; }
	}
	
	
	public AnimationCurve CurveAnimScale {
		get { return _ScaleCurve; }
		set { _ScaleCurve = value; }
	}
	
	[SerializeField] private  float						_FinalScale;
	[SerializeField] private  AnimationCurve 			_ScaleCurve;
	[SerializeField] private float 						_timeScale;
	[SerializeField] 
	public  bool										ignoreTimeScl_Scale = true;
	[SerializeField] private GameObject 				_OnStartScale;
	[SerializeField] private GameObject 				_OnFinishScale;
	[SerializeField] private bool 						_ShutDownOnFinish;

	/// <summary>
	/// Axis signs are taken in OnEnable and reapplied every frame, so a mirrored object stays
	/// mirrored while it scales.
	/// </summary>
	private float _fScaleSignX;
	private float _fScaleSignY;
	private float _fScaleSignZ;
	
	private bool	_ONCESclFinish;
	private bool	_ONCEPosFinish;
	private bool	_ONCERotFinish;
	private bool	_SclStart;
	private bool	_PosStart;
	private bool	_RotStart;
	
	private UILabel			_PhaseText;
	private float 			_fromScale;
	private float 			_fromPos;
	private float 			_fromRot;
	private float 			_incrScale;
	private float 			_incrPos;
	private float 			_incrRot;
	private float			_FinalPos;
	private float 			_baseY;
	
	#endregion

	#region unity
	
	public void OnEnable () {
		
		_fScaleSignX = transform.localScale.x < 0 ? -1.0f : 1.0f;
		_fScaleSignY = transform.localScale.y < 0 ? -1.0f : 1.0f;
		_fScaleSignZ = transform.localScale.z < 0 ? -1.0f : 1.0f;
		
		SetUpTranformations ();
		
		_PhaseText = gameObject.GetComponent<UILabel>();
		

	}
	
	// Update is called once per frame
	public void Update () {
			UpdateScale();
		
	}
	#endregion

	#region Methods
	
	public void ResetTransformations () {
		SetUpTranformations ();
	}
	
	 private void UpdateScale ()	{

		// Both branches run the same logic, one on RealTime.time and one on Time.time, so a change
		// to one must be made to the other as well.
		if (ignoreTimeScl_Scale) {
				switch (_ScaleType) {
				case _Type.Loop :
						// Each axis is curve(elapsed * _incrScale) * _FinalScale * sign. With
						// _timeScale 2, _FinalScale 3 and 1 second elapsed, the curve is read at
						// 0.5; a curve value of 0.5 there gives a scale of 1.5, or -1.5 on a
						// mirrored axis.
						if (RealTime.time < _fromScale + _timeScale) {
							
							if(_OnStartScale!=null){
								// _SclStart is cleared only in SetUpTranformations, so in Loop
								// mode the start object fires on the first pass and not on each
								// wrap.
								if(!_SclStart){			
									_OnStartScale.SetActive(false);
									_OnStartScale.SetActive(true);	
									_SclStart = true;
								}
							}
							
							gameObject.transform.localScale = new Vector3(_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignX,
						                                              	_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignY,
																		_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignZ) ;
						} else {
							// On the wrapping frame the pass restarts from now, and the scale is
							// left as it was last set.
							_fromScale = RealTime.time;	
							if (_OnFinishScale != null) {
									_OnFinishScale.SetActive(false);
									_OnFinishScale.SetActive(true);	
							}
						}
				break;
				case _Type.Once:
						if (RealTime.time < _fromScale  + _timeScale) {
							if(_OnStartScale!=null){
								if(!_SclStart){			
									_OnStartScale.SetActive(false);
									_OnStartScale.SetActive(true);	
									_SclStart = true;
								}
							}
							
							gameObject.transform.localScale =  new Vector3(_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignX,
						                                              	_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignY,
																		_ScaleCurve.Evaluate (( RealTime.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignZ) ;
						}else{
							// A finished Once pass keeps its last sampled scale, and the object is
							// switched off only when _ShutDownOnFinish is set.
							if(_ShutDownOnFinish)
								gameObject.SetActive(false);
						}
				break;
				case _Type.None:
				break;
				}
		}else if (!ignoreTimeScl_Scale){
				switch (_ScaleType) {
				case _Type.Loop :
						if (Time.time < _fromScale  + _timeScale) {
							
							if(_OnStartScale!=null){
								if(!_SclStart){			
									_OnStartScale.SetActive(false);
									_OnStartScale.SetActive(true);	
									_SclStart = true;
								}
							}
							
							gameObject.transform.localScale = new Vector3(_ScaleCurve.Evaluate ((  Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignX,
						                                              	_ScaleCurve.Evaluate (( Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignY,
																		_ScaleCurve.Evaluate (( Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignZ) ;
						} else {
							_fromScale =  Time.time;	
							if (_OnFinishScale != null) {
									_OnFinishScale.SetActive(false);
									_OnFinishScale.SetActive(true);	
							}
						}
				break;
				case _Type.Once:
						if ( Time.time < _fromScale  + _timeScale) {
							if(_OnStartScale!=null){
								if(!_SclStart){			
									_OnStartScale.SetActive(false);
									_OnStartScale.SetActive(true);	
									_SclStart = true;
								}
							}
							
							gameObject.transform.localScale =  new Vector3(_ScaleCurve.Evaluate ((  Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignX,
						                                              	_ScaleCurve.Evaluate (( Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignY,
																		_ScaleCurve.Evaluate (( Time.time -  _fromScale) * _incrScale) * _FinalScale * _fScaleSignZ) ;
						}else{
							if(_ShutDownOnFinish)
								gameObject.SetActive(false);
						}
				break;
				case _Type.None:
				break;
				}
		} 
	}
 
 	private void UpdateRotation () {
 	
 	}
 	
	/// <summary>
	/// Sets the start time from whichever clock ignoreTimeScl_Scale selects, so switching clocks
	/// later needs this to run again. A _timeScale of zero makes the step infinite and makes every
	/// pass end at once.
	/// </summary>
	private void SetUpTranformations () {
		

		if (ignoreTimeScl_Scale) {
			_fromScale = RealTime.time;
			_incrScale = 1.0f / _timeScale;
		 } else {
			_fromScale =  Time.time;
			_incrScale = 1.0f / _timeScale;
		} 
		
		_ONCESclFinish = false;
		_ONCEPosFinish = false;
		_ONCERotFinish = false;
		_SclStart = false;
		_PosStart = false;
		_RotStart = false;

	}
	#endregion
}
