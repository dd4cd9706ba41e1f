/*
 * Asks the shared CameraManager singleton to activate a named behaviour on a given camera,
 * optionally removing the current take and fading in, then finishes in the same frame. If any
 * parameter is unset, the action ends without doing anything. If the manager is absent, it only
 * logs a message.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Enables a camera behaviour (CameraBehaviour component of a camera)")]
	public class ActionEnableCameraBehaviour : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		[Tooltip("The camera that has the CameraBehaviour")]
		public FsmGameObject Camera;

		[Tooltip("The behaviour name to enable")]
		public FsmString BehaviourName;

		[Tooltip("Remove the active camera take if currently playing?")]
		public FsmBool RemoveCameraTake;

		[Tooltip("Do a fade in to the take?")]
		public FsmBool FadeIn;
		
		[Tooltip("Fade in duration in seconds")]
		public FsmFloat FadeInDuration;
		
		[Tooltip("Fade in color")]
		public FsmColor ColorFadeIn;

		public override void Reset()
		{
			Camera = null;
			BehaviourName = null;
			RemoveCameraTake = null;
			FadeIn = null;
			FadeInDuration = null;
			ColorFadeIn = null;
		}

		public override void OnEnter()
		{
			if(Camera == null || BehaviourName == null || RemoveCameraTake == null)
			{
				Finish();
				return;
			}

			if(FadeIn == null || FadeInDuration == null || ColorFadeIn == null)
			{
				Finish();
				return;
			}

			if(Framework.Utils.SingletonComponent<CameraManager>.Instance != null)
			{
				Debug.Log ("Enable " + BehaviourName.Value);
				// The fade colour is passed before the duration, which differs from the order of
				// the fields above.
				Framework.Utils.SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour
				(
					Camera.Value.GetComponent<Camera>(), 
					BehaviourName.Value, 
					RemoveCameraTake.Value, 
					FadeIn.Value, 
					ColorFadeIn.Value, 
					FadeInDuration.Value
				);
			}
			else
			{
				Debug.Log("ActionEnableCameraBehaviour.OnEnter(): CameraManager is null when enabling behaviour " + BehaviourName.Value + "!");
			}

			Finish();
		}

		/// <summary>
		/// OnEnter finishes on every path, so this only ends the action if it gets updated anyway.
		/// </summary>
		public override void OnUpdate()
		{
			Finish();
		}
	}
}
