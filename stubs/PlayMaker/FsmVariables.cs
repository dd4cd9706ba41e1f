// Stand-in for PlayMaker's variables, events and parameters (HutongGames PlayMaker, outside code). An action field and
// the machine's variable of the same name share one instance, so a value set by the game is the value the action reads.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmVariable<T>
	{
		public T Value { get; set; }
	}

	public class FsmFloat : FsmVariable<float>
	{
		public static implicit operator FsmFloat(float value)
		{
			return new FsmFloat { Value = value };
		}
	}

	public class FsmString : FsmVariable<string>
	{
		public static implicit operator FsmString(string value)
		{
			return new FsmString { Value = value };
		}
	}

	/// <summary>
	/// These take no implicit conversion from a plain value in this stub, unlike PlayMaker's, so a
	/// field of these types cannot be assigned a literal.
	/// </summary>
	public class FsmBool : FsmVariable<bool> { }
	public class FsmInt : FsmVariable<int> { }
	public class FsmColor : FsmVariable<Color> { }
	public class FsmVector2 : FsmVariable<Vector2> { }
	public class FsmVector3 : FsmVariable<Vector3> { }
	public class FsmQuaternion : FsmVariable<Quaternion> { }
	public class FsmRect : FsmVariable<Rect> { }
	public class FsmGameObject : FsmVariable<GameObject> { }
	public class FsmMaterial : FsmVariable<Material> { }
	public class FsmTexture : FsmVariable<Texture> { }
	public class FsmObject : FsmVariable<Object> { }

	// A machine's variables by name; one that the machine doesn't hold yet is made when first asked for.
	public class FsmVariables
	{
		private Dictionary<string, object> _variables = new Dictionary<string, object>();

		public FsmBool GetFsmBool(string name)
		{
			return Get<FsmBool>(name);
		}

		public FsmInt GetFsmInt(string name)
		{
			return Get<FsmInt>(name);
		}

		public FsmVector3 GetFsmVector3(string name)
		{
			return Get<FsmVector3>(name);
		}

		public FsmGameObject GetFsmGameObject(string name)
		{
			return Get<FsmGameObject>(name);
		}

		private T Get<T>(string name) where T : new()
		{
			object variable;
			string key = typeof(T).Name + ":" + name;

			if (!_variables.TryGetValue(key, out variable))
			{
				variable = new T();
				_variables[key] = variable;
			}
			return (T)variable;
		}
	}

	// The game object an action works on: the one in GameObject, or the machine's own when GameObject is not given.
	public class FsmOwnerDefault
	{
		public FsmGameObject GameObject;
	}

	public class FsmEvent
	{
		public string Name;

		public FsmEvent(string name)
		{
			Name = name;
		}
	}

	// Events sent through a target go to the machine that sends them.
	public class FsmEventTarget
	{
	}

	// A method name and the typed parameter that goes with it; ParameterType names the one that is used.
	public class FunctionCall
	{
		public string FunctionName;
		public string ParameterType = "None";
		public FsmBool BoolParameter;
		public FsmInt IntParameter;
		public FsmFloat FloatParameter;
		public FsmString StringParameter;
		public FsmVector2 Vector2Parameter;
		public FsmVector3 Vector3Parameter;
		public FsmRect RectParamater;
		public FsmGameObject GameObjectParameter;
		public FsmMaterial MaterialParameter;
		public FsmTexture TextureParameter;
		public FsmColor ColorParameter;
		public FsmQuaternion QuaternionParameter;
		public FsmObject ObjectParameter;
	}
}
