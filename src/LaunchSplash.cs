/*
 * Runs the splash: a black sprite fades out, then fades back in after _fadeON_Launch seconds.
 * After _SceneLoad_LaunchStart seconds the main scene starts loading additively, and a click
 * starts both at once. When loading finishes, the intro root object is destroyed.
 */
using UnityEngine;
using RalreVio;
using Framework;
using Framework.Utils;

public class LaunchSplash : MonoBehaviour
{	
	[SerializeField] private float _fadeOFF_Speed;
	[SerializeField] private float _fadeON_Speed;
	[SerializeField] private float _fadeON_Launch;
	[SerializeField] private float _SceneLoad_LaunchStart;


	private Color  _fadeOFF_Color = new Color(0, 0,  0,0.0f);
	private Color  _fadeON_Color = new Color(0, 0,  0,1.0f);
	private AsyncOperation _loading;
	private bool Play_ON;
	private bool _alreadyBeginLoad;
	private float Tf_Fade;
	private float Tf_Load;
	public UISprite _Fade;
	public GameObject Loading;


	public void Start(){
		_alreadyBeginLoad = false;
		Play_ON = false;
		Loading.SetActive(false);

		Tf_Fade = Time.time + _fadeON_Launch;
		Tf_Load = Time.time + _SceneLoad_LaunchStart;
	}


	public void Update () {
		 if(Play_ON){
			// Lerping by a fixed fraction each frame eases the color: a speed of 5 closes 5% of
			// the remaining gap per frame, so the length of the fade depends on frame rate.
			float speed = _fadeON_Speed/100;
           	_Fade.color = Color.Lerp (_Fade.color, _fadeON_Color, speed);
		}else{
			if (_Fade.color != _fadeOFF_Color){
				float speed = _fadeOFF_Speed/100;
            	_Fade.color = Color.Lerp (_Fade.color, _fadeOFF_Color, speed);
			}
		}

		if (_loading != null && _loading.isDone) {
			GameObject toDelete = GameObject.Find("SCR_SceneIntro");
			if(toDelete != null){
				Destroy(toDelete);		
			}	
		}

		// _alreadyBeginLoad stops both timers once a load has started, whether a timer or a click
		// started it.
		if (Time.time >=Tf_Fade && !_alreadyBeginLoad) {
			FadeOn();
		}

		if (Time.time >= Tf_Load && !_alreadyBeginLoad) {
			LaunchMainScene();
		}

		if(Input.GetMouseButtonDown(0)){
			if(!_alreadyBeginLoad){
				Debug.Log ("SKIP!!!!");
				Skip_Intro();
			}
		}
	}

	public void FadeOn () {
		Play_ON = true;	
	}

	public void LaunchMainScene(){
		RenderSettings.fog = false;
		
		_alreadyBeginLoad = true;
		_loading = Application.LoadLevelAdditiveAsync("Game3PShootout con menus");
		Loading.SetActive(true);
	}

	private void Skip_Intro(){
		if(!_alreadyBeginLoad){
			_alreadyBeginLoad = true;
			
			FadeOn();
			LaunchMainScene ();
		}
	}
}
