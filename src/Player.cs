/*
 * Holds a player's prefab and material names, filled from the JSON keys Prefab, Material, Velocity
 * and Throwpct. Serializing writes nothing and reports success.
 */
using Framework.IO;

public class Player : IJSONSerializer
{
	private string _prefab;
	private string _material;
	private float _throwStats;
	private float _velocity;
	
	public Player()
	{
	}
	
	public string PrefabName
	{
		get 
		{ 
			return _prefab;
		}
	}
	
	public string Material
	{
		get
		{
			return _material;
		}
	}
	
	public void OnJSONSerialize(JSONNode json, out JSONSerializerResult result)
	{
		result = JSONSerializerResult.Success;
	}

	public void ONJSONDeserialize(JSONNode json, out JSONSerializerResult result)
	{
		// The result is set to Success before any key is read, and nothing below changes it.
		result = JSONSerializerResult.Success;
		_prefab = (string)json["Prefab"];
		_material = (string)json["Material"];		
		_velocity = json["Velocity"].AsFloat;
		_throwStats = json["Throwpct"].AsFloat;
	}
}
