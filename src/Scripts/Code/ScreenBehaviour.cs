/*
 * Serves as the base for Landerex screens. Each Update raycasts through the LanderexInputManager
 * on CurrentLayer and calls OnRaycastEnter or OnRaycastExit when the hit object changes. While the
 * screen is enabled, its left and right input events are forwarded to overridable handlers, which
 * do nothing here.
 */
using UnityEngine;

public class LanderexScreenBehaviour : Framework.GUI.ScreenBehaviour 
{
	[SerializeField]
	private LanderexInputManager _landerexInput;

	protected LanderexInputManager LanderexInput { get { return _landerexInput; } }

	private int _currentLayer;
	protected int CurrentLayer
	{
		get { return _currentLayer; }
		set { _currentLayer = value; }
	}

	private Transform _currentHit;
	protected Transform CurrentHit
	{
		get { return _currentHit; }
	}

	public override void SetupScreen()
	{
		base.SetupScreen ();
		gameObject.SetActive (true);
	}

	public override void Start()
	{
		base.Start ();

		// The initial layer comes from the input manager, and subclasses may change it later
		// through CurrentLayer.
		_currentLayer = _landerexInput.Layer_Landerex;
	}

	public override void Update()
	{
		base.Update ();

		CheckHit ();
	}

	
	public override void OnEnable()
	{
		base.OnEnable ();

		// Unsubscribing before subscribing keeps a single handler when OnEnable runs twice without
		// OnDisable.
		_landerexInput.OnLeftInputEvent -= OnLeftInput;
		_landerexInput.OnLeftInputEvent += OnLeftInput;
		_landerexInput.OnRightInputEvent -= OnRightInput;
		_landerexInput.OnRightInputEvent += OnRightInput;
	}

	public override void OnDisable()
	{
		base.OnDisable ();

		_landerexInput.OnLeftInputEvent -= OnLeftInput;
		_landerexInput.OnRightInputEvent -= OnRightInput;
	}

	protected virtual void OnRaycastEnter(Transform transform)
	{
		LanderexVisualComponent visualComponent = transform.GetComponent<LanderexVisualComponent> ();

		if (visualComponent != null) 
		{
			visualComponent.OnEnterVisual();
		}
	}

	protected virtual void OnRaycastExit(Transform transform)
	{
		LanderexVisualComponent visualComponent = transform.GetComponent<LanderexVisualComponent> ();
		
		if (visualComponent != null) 
		{
			visualComponent.OnExitVisual();
		}
	}

	protected virtual void OnLeftInput(bool isDown)
    {

	}

	protected virtual void OnRightInput(bool isDown)
	{

	}

	/// <summary>
	/// For example, hitting A, then B, then nothing gives enter A, then exit A and enter B, then
	/// exit B. A repeated hit on the same object fires nothing.
	/// </summary>
	private void CheckHit()
	{
		Transform hit = _landerexInput.LaunchRaycast (_currentLayer);

		if (hit != null) 
		{
			if(hit != _currentHit)
			{
				if(_currentHit != null)
				{
					OnRaycastExit(_currentHit);
				}

				_currentHit = hit;

				OnRaycastEnter(_currentHit);
			}
		} 
		else
		{
			if(_currentHit != null)
			{
				OnRaycastExit(_currentHit);
				_currentHit = null;
			}
		}
	}
}
