/*
 * Main screen behaviour whose setup runs the base setup and then activates its GameObject; Awake
 * and Update only call the base versions.
 */
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class ScreenMainForm : ScreenBehaviour
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Update()
	{
		base.Update();
	}
}
