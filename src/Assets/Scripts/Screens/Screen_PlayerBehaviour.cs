/*
 * Screen behaviour that adds nothing beyond the base Awake.
 */
using UnityEngine;
using RalreVio;
using Framework.GUI;
using Framework.Utils;
using Framework.GUI.ScreenActions;


public class Screen_PlayerBehaviour :ScreenBehaviour 
{
	
	public override void Awake()
	{
		base.Awake();
	}
	
}
