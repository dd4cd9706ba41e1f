/*
 * Each frame, places this object DistanceFromPlayer behind the player on the line from the rim
 * through the player. It is then shifted sideways by AddX and up by AddY.
 */
using UnityEngine;

public class LanderexCameraPositioning3P : MonoBehaviour {
    public Transform Player;
    public Transform Rim;
    public float DistanceFromPlayer;
    public float AddX;
    public float AddY;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 rimToPlayer = (Rim.position - Player.position).normalized;
        Vector3 perp = Vector3.Cross(Vector3.up, rimToPlayer);
        transform.position = Player.transform.position + perp * AddX + Vector3.up * AddY + rimToPlayer * -DistanceFromPlayer;


    }
}
