/*
 * Screen behaviour that only activates its GameObject on setup and otherwise defers to the base.
 */
using UnityEngine;
using RalreVio;
using Framework.GUI;
using Framework.Utils;
using Framework.Audio;

public class Screen_3PGameBehaviour : ScreenBehaviour
{
	public override void SetupScreen()
	{
		base.SetupScreen();
		
		gameObject.SetActive(true);
	}
	
	public override void Awake()
	{
		base.Awake();
	}
}
