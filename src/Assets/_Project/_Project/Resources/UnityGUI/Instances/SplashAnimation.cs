/*
 * Starts loading a scene additively in the background and, once the load reports done, destroys
 * the splash camera and splash screen objects found by name.
 */
using UnityEngine;
using RalreVio;
using System;
using System.Collections;


public class SplashAnimation : MonoBehaviour {

	private AsyncOperation _loading;


	public IEnumerator Start()
	{
		_loading = Application.LoadLevelAdditiveAsync("Game3PShootout con menus");
		yield return _loading;
		
	}

	public void Update()
	{
		// When preload has been finished
		if ( (_loading == null) || (_loading.isDone) )
		{
			{		


				// Checked every frame; Find ignores inactive objects.
				GameObject camera2D = GameObject.Find("Camera_2D");
				if (camera2D != null)
				{					
					UnityEngine.Object.Destroy(camera2D);
				}
					
				GameObject splashScreen = GameObject.Find ("SCR_Splash");
				if (splashScreen != null)
				{
					UnityEngine.Object.Destroy(splashScreen);
				}
			}
		}
	}

}
