/*
 * Sends a Unity message to a target object via SendMessage, SendMessageUpwards or
 * BroadcastMessage, with at most one argument taken from the FunctionCall's typed parameters.
 * OnEnter sends once and finishes unless EveryFrame is true; in that case OnUpdate sends again
 * each frame. DoSendMessage resolves the target again on every call, so a changed owner target is
 * picked up.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory("CALRIRIA")]
	[Tooltip("Send Message Ex")]
	public class ActionSendMessageEx : FsmStateAction
	{
		[RequiredField]
		[Tooltip("GameObject that sends the message.")]
		public FsmOwnerDefault Target;
		
		/// <summary>
		/// Picks the Unity messaging method: the object itself only, the object and its parents, or
		/// the object and its children.
		/// </summary>
		public enum MessageType
		{
			SendMessage,
			SendMessageUpwards,
			BroadcastMessage
		}
		
		[Tooltip("Where to send the message.\nSee Unity docs.")]
		public MessageType Delivery;
		
		[Tooltip("Send options.\nSee Unity docs.")]
		public SendMessageOptions Options;

		[Tooltip("Send options.\nSee Unity docs.")]
		public FsmBool EveryFrame;
		
		[RequiredField]
		public FunctionCall functionCall;
		
		public override void Reset()
		{
			Target = null;
			Delivery = MessageType.SendMessage;
			Options = SendMessageOptions.DontRequireReceiver;
			EveryFrame = null;
			functionCall = null;
		}

		public override void OnEnter()
		{
			DoSendMessage();
			
			// Finishing here keeps OnUpdate from running; otherwise the action stays active and
			// resends every frame.
			if(EveryFrame.Value == false)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			if(EveryFrame.Value == true)
			{
				DoSendMessage();
			}
		}
		
		void DoSendMessage()
		{
			var go = Fsm.GetOwnerDefaultTarget(Target);
			
			if (go == null){
				return;
			}
			
			// Stays null for "None" or for any ParameterType not listed, so the message is then
			// sent with a null argument.
			object parameter = null;

			// ParameterType is matched as an exact string; for example, "Vector3" boxes the
			// FsmVector3's value into the object argument.
			switch (functionCall.ParameterType) {
			case "None":
				break;
				
			case "bool":
				parameter = functionCall.BoolParameter.Value;
				break;
				
			case "int":
				parameter = functionCall.IntParameter.Value;
				break;
				
			case "float":
				parameter = functionCall.FloatParameter.Value;
				break;
				
			case "string":
				parameter = functionCall.StringParameter.Value;
				break;
				
			case "Vector2":
				parameter = functionCall.Vector2Parameter.Value;
				break;
				
			case "Vector3":
				parameter = functionCall.Vector3Parameter.Value;
				break;
				
			case "Rect":
				parameter = functionCall.RectParamater.Value;
				break;
				
			case "GameObject":
				parameter = functionCall.GameObjectParameter.Value;
				break;
				
			case "Material":
				parameter = functionCall.MaterialParameter.Value;
				break;
				
			case "Texture":
				parameter = functionCall.TextureParameter.Value;
				break;

			case "Color":
				parameter = functionCall.ColorParameter.Value;
				break;
				
			case "Quaternion":
				parameter = functionCall.QuaternionParameter.Value;
				break;
				
			case "Object":
				parameter = functionCall.ObjectParameter.Value;
				break;
			}
			
			// Options decides whether a message without a receiver counts as an error; Reset sets
			// it to DontRequireReceiver.
			switch (Delivery)
			{
				case MessageType.SendMessage:
				go.SendMessage(functionCall.FunctionName, parameter, Options);
				break;
				
				case MessageType.SendMessageUpwards:
				go.SendMessageUpwards(functionCall.FunctionName, parameter, Options);
				break;
				
				case MessageType.BroadcastMessage:
				go.BroadcastMessage(functionCall.FunctionName, parameter, Options);
				break;
			}
		}
	}
}
