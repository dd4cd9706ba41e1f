/*
 * Holds only an inspector-assigned array of star sprite objects.
 */
using RalreVio;
using UnityEngine;

public class TeamGrid : MonoBehaviour
{
	public GameObject[]					StarSprites;
}
