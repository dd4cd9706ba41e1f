/*
 * Starts a named camera take through the CameraManager singleton, passing it the exit and fade
 * flags, colours and durations. OnEnter checks that every parameter and the camera object are set
 * before calling ActivateCameraTake. The action then either finishes at once or stays active, in
 * which case OnUpdate polls IsCameraTakeFinished each frame with the same camera and take name.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CALRIRIA")]
	[Tooltip("Plays a camera take (CameraTake component of a camera)")]
	public class ActionPlayCameraTake : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Camera))]
		[Tooltip("The camera that has the CameraTake")]
		public FsmGameObject Camera;

		[Tooltip("The take name to play")]
		public FsmString TakeName;

		[Tooltip("If false, action will finish immediately. Otherwise it will wait until the take finished")]
		public FsmBool WaitUntilFinished;

		[Tooltip("Does not exit the camera take. We use this when having the last take of a game session, otherwise it would render a last trash frame before exiting")]
		public FsmBool DontExitTake;

		[Tooltip("Do a fade out from the previous camera state?")]
		public FsmBool FadeOutPrevious;

		[Tooltip("Do a fade in to the take?")]
		public FsmBool FadeIn;

		[Tooltip("Take does fade out at the end?")]
		public FsmBool FadeOut;

		[Tooltip("Next camera state does fade in when the take has finished?")]
		public FsmBool FadeInNext;

		[Tooltip("Fade in duration in seconds")]
		public FsmFloat FadeInDuration;

		[Tooltip("Fade out duration in seconds")]
		public FsmFloat FadeOutDuration;

		[Tooltip("Fade in color")]
		public FsmColor ColorFadeIn;

		[Tooltip("Fade out color")]
		public FsmColor ColorFadeOut;

		public override void Reset()
		{
			Camera = null;
			TakeName = null;
			WaitUntilFinished = null;
			DontExitTake = null;
			FadeOutPrevious = null;
			FadeIn = null;
			FadeOut = null;
			FadeInNext = null;
			FadeInDuration = null;
			FadeOutDuration = null;
			ColorFadeIn = null;
			ColorFadeOut = null;
		}

		public override void OnEnter()
		{
			if(Camera == null || TakeName == null || WaitUntilFinished == null)
			{
				Finish();
				return;
			}

			// All nine exit and fade parameters must be set; any missing one ends the action
			// without starting the take.
			if(DontExitTake == null || FadeOutPrevious == null || FadeIn == null || FadeOut == null || FadeInNext == null || 
			   FadeInDuration == null || FadeOutDuration == null || ColorFadeIn == null || ColorFadeOut == null)
			{
				Finish();
				return;
			}

			if(Camera.Value == null)
			{
				Finish();
				return;
			}

			// Without a manager the take is not started, yet with WaitUntilFinished true the
			// action keeps running, because OnUpdate only sends its event when the manager exists
			// and reports the take finished.
			if(Framework.Utils.SingletonComponent<CameraManager>.Instance != null)
			{
				Framework.Utils.SingletonComponent<CameraManager>.Instance.ActivateCameraTake
				(
					Camera.Value.GetComponent<Camera>(), 
					TakeName.Value, 
					DontExitTake.Value, 
					FadeOutPrevious.Value,
					FadeIn.Value, 
					FadeOut.Value, 
					FadeInNext.Value, 
					ColorFadeIn.Value, 
					ColorFadeOut.Value,
					FadeInDuration.Value, 
					FadeOutDuration.Value
				);
			}

			// With waiting enabled the action stays active and hands over to OnUpdate.
			if(WaitUntilFinished.Value == false)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if(WaitUntilFinished.Value)
			{
				if(Framework.Utils.SingletonComponent<CameraManager>.Instance != null)
				{
					if(Framework.Utils.SingletonComponent<CameraManager>.Instance.IsCameraTakeFinished(Camera.Value.GetComponent<Camera>(), TakeName.Value))
					{
						// Sends the FINISHED event by name rather than calling Finish; this check
						// repeats every frame until the state changes.
						Fsm.Event("FINISHED");
					}
				}
			}
			else
			{
				Finish();
			}
		}
	}
}
