/*
 * Lays seats out in a straight line from the row's origin along its right axis, SeatSeparation
 * apart, going left or right.
 */
using UnityEngine;

public class SpectatorRow : MonoBehaviour {
    public enum GenerationDirection
    {
        Left,
        Right
    };

    public int NumSeats;
    public float SeatSeparation;
    public GenerationDirection Direction;

    public int RowIndex;
    
    public Vector3 GetSeatPosition(int nIndex)
    {
        if (Direction == GenerationDirection.Left)
        {
            // With separation 0.5, seat 4 toward Left is 2 units against transform.right; seat 0
            // is always at the origin.
            return transform.position - transform.right * SeatSeparation * nIndex;
        }

        return transform.position + transform.right * SeatSeparation * nIndex;
    }

    public Quaternion GetSeatRotation(int nIndex)
    {
        // Every seat shares the row's rotation; the index is not used.
        return transform.rotation;
    }
}
