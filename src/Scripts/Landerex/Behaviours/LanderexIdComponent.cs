/*
 * Serialized tag that gives a GameObject a string id and marks it as either a team or a player.
 */
using UnityEngine;

public class LanderexIdComponent : MonoBehaviour 
{
    [SerializeField]
    private string _id;

    [SerializeField]
    private Type _type;

    public string Id { get { return _id; } }

    public Type TypeId { get { return _type; } }
    public enum Type { Team, Player }
}
