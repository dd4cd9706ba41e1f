/*
 * A ScreenBehaviour subclass whose Awake only runs the base setup and which declares four button
 * click handlers.
 */
namespace RalreVio
{
	public class Screen_TrainingBehaviour : Framework.GUI.ScreenBehaviour
	{
		public Screen_TrainingBehaviour()
		{
		}
		public override void Awake()
		{
			base.Awake();
		}

	    void OnClickTwentyoneButton(UnityEngine.GameObject go)
	    {
	    }

		void OnClickTriplesButton(UnityEngine.GameObject go)
	    {
	    }

	    void OnClickLastPossesionButton(UnityEngine.GameObject go)
	    {
	    }

	    void OnClickMatesButton(UnityEngine.GameObject go)
	    {
	    }
	}
}
