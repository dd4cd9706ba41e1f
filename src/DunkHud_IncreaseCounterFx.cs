/*
 * Plays a counter effect that starts on _Bar, scales along _ScaleCurve and rises along _PosCurve
 * for _time seconds, then bursts _ShootParticles at its position. OnEnable places the object and
 * records the base height and the rise distance. Update drives scale and height from
 * RealTime.time, and it runs only while igTimeScale is true, a scale curve exists and _time is
 * non-zero. The position pass and the Once scale pass share the _from clock, while Loop scaling
 * keeps its own _scaleFrom.
 */
#region Using dirs

using UnityEngine; 

#endregion

public class DunkHud_IncreaseCounterFx : MonoBehaviour {
	

	#region Trans_variables
	
	/// <summary>
	/// With no initializer this defaults to Loop, the enum's first member, unless it is set in the
	/// Inspector.
	/// </summary>
	[SerializeField] private _Type _ScaleType;
	[SerializeField] private _Type _PosType = _Type.Once;
	[HideInInspector] public  bool         igTimeScale = true;
	

	enum _Type {
		Loop,
		Once,
		None
	};
	
	
	public float Tiempo {
			get { return _time; }
			set { 
				_time = value;
				_incr = 1.0f/_time;
			} 
	}
	
	
	public AnimationCurve CurveAnimScale {
		get { return _ScaleCurve; }
		set { _ScaleCurve = value; }
	}
	
	[SerializeField] private  float				_FinalScale;
	[SerializeField] private  AnimationCurve 	_ScaleCurve;
	[SerializeField] private  AnimationCurve 	_PosCurve;
	[SerializeField] private  float 			_time;
	[SerializeField] private  Transform			_Dst;
	[SerializeField] private  GameObject					_Bar;
	[SerializeField] private  GameObject					_ShootParticles;

	private float 			_from;
	private float 			_scaleFrom;
	private float 			_incr;
	private float			_FinalPos;
	private float 			_baseY;
	
	#endregion

	#region unity
	
	public void OnEnable () {
		 _ShootParticles.SetActive(false);
		// The start times are refreshed only when igTimeScale is true, which matches Update doing
		// nothing otherwise.
		if(igTimeScale){
			_from = RealTime.time;
			_scaleFrom = RealTime.time;
		}
		
		gameObject.transform.position = _Bar.transform.position;
		_baseY = _Bar.transform.position.y;
		_incr = 1.0f/_time;
		Vector3 _Diff = _Dst.position - gameObject.transform.position;
		// The rise height is the straight-line distance from the bar to _Dst, not just its
		// vertical part.
		_FinalPos = _Diff.magnitude;
		_ShootParticles.SetActive(false);
	}

	public void Update () {
		if (_ScaleCurve != null && _time != 0.0f && igTimeScale == true) {
			switch (_ScaleType) {
			case _Type.Loop :
					if (RealTime.time < _scaleFrom + _time) {
						gameObject.transform.localScale = new Vector3(_ScaleCurve.Evaluate (( RealTime.time -  _scaleFrom) * _incr) * _FinalScale,
						                                              _ScaleCurve.Evaluate (( RealTime.time -  _scaleFrom) * _incr) * _FinalScale,
						                                              _ScaleCurve.Evaluate (( RealTime.time -  _scaleFrom) * _incr) * _FinalScale) ;
					} else {
						_scaleFrom = RealTime.time;	
					}
			break;
			case _Type.Once:
					if (RealTime.time < _from + _time) {
						gameObject.transform.localScale = new Vector3(_ScaleCurve.Evaluate (( RealTime.time -  _from) * _incr) * _FinalScale,
						                                              _ScaleCurve.Evaluate (( RealTime.time -  _from) * _incr) * _FinalScale,
						                                              _ScaleCurve.Evaluate (( RealTime.time -  _from) * _incr) * _FinalScale);
					}else{
						gameObject.SetActive(false);
					}
			break;
			case _Type.None:
			break;
			}
			
			switch (_PosType) {
			case _Type.Loop :
					if (RealTime.time < _from + _time) {
						// Only y moves, and height is _baseY + curve(elapsed / _time) * _FinalPos.
						// With a distance of 4 units and a curve value of 0.5, the object sits 2
						// units above the bar.
						gameObject.transform.position = new Vector3(gameObject.transform.position.x,
																	_baseY+ _PosCurve.Evaluate((RealTime.time - _from)*_incr) * _FinalPos,gameObject.transform.position.z);
					}else{
						_from= RealTime.time;
						_ShootParticles.transform.position = gameObject.transform.position;
						// Switching the particles off and then on restarts them at the new
						// position each time a pass ends.
						_ShootParticles.SetActive(false);
						_ShootParticles.SetActive(true);			
					}
					break;
			case _Type.Once:
					if (RealTime.time < _from + _time) {
						gameObject.transform.position = new Vector3(gameObject.transform.position.x,
																	_baseY+ _PosCurve.Evaluate((RealTime.time - _from)*_incr) * _FinalPos,
																	gameObject.transform.position.z);
					}else{
						_ShootParticles.transform.position = gameObject.transform.position;
						_ShootParticles.SetActive(false);
						_ShootParticles.SetActive(true);
						// Disabling ends the effect, and the next OnEnable starts it again from
						// the bar.
						gameObject.SetActive(false);
					}
					break;
			case _Type.None:
					break;
			}
		}
	}
	#endregion
}
