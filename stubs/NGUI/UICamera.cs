// Stand-in for NGUI's UICamera, which turns touches into the messages OnPress(bool), OnClick, OnDrag(Vector2)... sent to the
// touched object. Here whoever touches (the start program, the tests) sends those messages to the object itself and sets
// lastTouchPosition, the screen position of the touch, first.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Vector2 lastTouchPosition = Vector2.zero;
}
