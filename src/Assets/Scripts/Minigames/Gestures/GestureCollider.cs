/*
 * Marks each box collider a Gesture creates with its owning gesture and its index along the
 * spline; SortByColliderIndex orders them ascending.
 */
using UnityEngine;

public class GestureCollider : MonoBehaviour
{
	[HideInInspector]
	public Gesture ParentGesture;
	
	[HideInInspector]
	public int ColliderIndex;
	
	[HideInInspector]
	public bool IsOutOfBoundsCollider;
	
	public static int SortByColliderIndex(GestureCollider gcA, GestureCollider gcB)
	{
		return gcA.ColliderIndex.CompareTo(gcB.ColliderIndex);
	}
}
