/*
 * Drives a background camera for the menus. Each frame it pauses itself while a match is running
 * or any of the three menu panels is open; otherwise it enables itself and wanders between
 * randomly chosen _CameraPoints. After arriving it waits _LockPositionTime seconds, picks a new
 * point, slides there through MoveCamera and keeps facing _CameraTargetRotation. Pause and Play
 * also toggle the filter, the main menu camera and the player stats panel, and the
 * PlanarReflection points at this camera only while this camera renders.
 */
using System;
using RalreVio;
using UnityEngine;

/// <summary>
/// Manages the background camera of the menus.
/// 
/// RULES:
/// GAME RUNNING, SET TACTICS, MAIN MENU or SELECT PLAYER = camera is OFF
/// otherwise = camera is ON and moves between random points
/// </summary>
public class Camera_MenuBCK : MonoBehaviour {

	/// <summary>
	/// The enum _ result feedback.
	/// </summary>
	public enum _ResultFeedback  {
		Regular,
		Bien,
		Muy_Bien,
		Perfecto
	};

	// Use this for initialization
	private void OnEnable () {
		_Camera = gameObject.GetComponent<Camera>();
		// Starting at a random point with _LastPositionTime set to now means the first move waits
		// a full _LockPositionTime.
		GameObject first = SetPoint();
		_Filter.SetActive(true);
		gameObject.transform.position = first.transform.position;
		transform.LookAt(_CameraTargetRotation);
		Moving = false;
		_LastPositionTime = Time.time;
		_PlayerStats.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update () {
		
		// Without a current game, only the menu panels decide between Play and Pause.
		if(BasketballGame.GetCurrentGame() != null) {
			if (BasketballGame.GetCurrentGame().IsGameRunning() || _Tactics.activeSelf || _MainMenu.activeSelf || _SelectPlayer.activeSelf) {
				Pause();	


			}
			if (!BasketballGame.GetCurrentGame().IsGameRunning() && !_Tactics.activeSelf && !_MainMenu.activeSelf && !_SelectPlayer.activeSelf) {
				Play();
				if (Time.time >= _LastPositionTime + _LockPositionTime && !Moving) {
					GameObject nextPosition = SetPoint();
					// A repeat of the current target is not assigned and Moving stays false, so
					// the next frame simply draws again.
					if(_CameraTargetPosition == nextPosition.transform) {
						nextPosition = SetPoint();
					} else {
						_CameraTargetPosition = nextPosition.transform;
						Moving = true;
						print("MOVING");
					}				
				}
				if (Moving) {
					MoveCamera();
					RotateCamera();
				}			
			}
 		} else if(!_Tactics.activeSelf && !_MainMenu.activeSelf && !_SelectPlayer.activeSelf){
			Play();
			if (Time.time >= _LastPositionTime + _LockPositionTime && !Moving) {
				GameObject nextPosition = SetPoint();
				if(_CameraTargetPosition == nextPosition.transform) {
					nextPosition = SetPoint();
				} else {
					_CameraTargetPosition = nextPosition.transform;
					Moving = true;
					print("MOVING");
				}				
			}
			if (Moving) {
				MoveCamera();
				RotateCamera();
			}	

		}else if(_Tactics.activeSelf || _MainMenu.activeSelf || _SelectPlayer.activeSelf) {
			Pause();
		}

	}
	
	/// <summary>
	/// The reflection's camera is swapped in before culling and restored after rendering, so the
	/// reflection renders for this camera and then gets back the camera it had.
	/// </summary>
	private void OnPreCull ()
	{
		_ReflectionCameraStored = _Reflection.MainCamera;
		_Reflection.MainCamera = gameObject.camera;
	}
	
	private void OnPostRender ()
	{
		_Reflection.MainCamera = _ReflectionCameraStored;
	}
	
	private void Pause () {
		if (_Filter.activeSelf == true) {
			_Filter.SetActive(false);
		}
		if (_Camera.enabled == true) {
			_Camera.enabled = false;
		}
		
		// While paused, the main menu camera shows for both the main menu and the select player
		// panel, and the stats panel shows only for select player.
		if (_MainMenu.activeSelf == true) {
			_PlayerStats.SetActive(false);
			_MainMenuCamera.SetActive(true);
		} else  if (_SelectPlayer.activeSelf == true) {
			_PlayerStats.SetActive(true);
			_MainMenuCamera.SetActive(true);
		}else {
			_MainMenuCamera.SetActive(false);
			_PlayerStats.SetActive(false);
		}
	}
	
	private void Play () {
		if (_Filter.activeSelf == false) {
			_Filter.SetActive(true);
		}
		if (_Camera.enabled == false) {
			_Camera.enabled = true;
		}
		if (_MainMenu.activeSelf == false && _SelectPlayer.activeSelf == false) {
			_MainMenuCamera.SetActive(false);
		}else {
			_MainMenuCamera.SetActive(true);
		}
	}

	private GameObject SetPoint() {
		int length = _CameraPoints.Length;
		int index = UnityEngine.Random.Range(0, length);
		return _CameraPoints[index];
	}
	
	private void MoveCamera () {
		Vector3 m = _CameraTargetPosition.position - gameObject.transform.position;
		if (m.magnitude > _Epsilon) {
			// Lerping by deltaTime * _CameraSpeed covers a fixed share of the remaining gap each
			// frame: at speed 2 and 0.02 s frames that is 4%. The camera therefore eases in and
			// counts as arrived only once it is within _Epsilon.
			transform.position = Vector3.Lerp(gameObject.transform.position, _CameraTargetPosition.position, Time.deltaTime * _CameraSpeed);
		} else if (m.magnitude <= _Epsilon) {
			Moving = false;
			print("STOP moving");
			// The arrival time starts the wait before the next point is chosen.
			_LastPositionTime = Time.time;
		}
	}
	
	private void RotateCamera () {
		transform.LookAt(_CameraTargetRotation);
	}
	
	[SerializeField] private GameObject[]					_CameraPoints;
	[SerializeField] private GameObject						_Filter;
	[SerializeField] private GameObject						_Tactics;
	[SerializeField] private GameObject						_MainMenu;
	[SerializeField] private GameObject						_SelectPlayer;
	[SerializeField] private Transform						_CameraTargetRotation;
	[SerializeField] private float 							_LockPositionTime;
	[SerializeField] private float 							_CameraSpeed;
	[SerializeField] private float							_Epsilon;
	[SerializeField] private PlanarReflection				_Reflection;
	[SerializeField] private GameObject						_MainMenuCamera;
	[SerializeField] private GameObject						_PlayerStats;

	private bool											Moving;
	private Transform										_CameraTargetPosition;
	private float 											_LastPositionTime;
	private Camera											_Camera;
	private Camera											_ReflectionCameraStored;
}
