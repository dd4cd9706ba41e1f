/*
 * Plays a fracture animation on the board, shows its child pieces and hides three linked objects,
 * and can put everything back to the intact state. Fracture turns the pieces on, the collider off
 * and the three objects off. Reiniciar and ReiniciarCoroutine reverse those steps, and the
 * coroutine first waits one clip length. Both rewind the clip by zeroing its speed and
 * normalizedTime.
 */
using UnityEngine;
using System.Collections;

public class BoardFracture : MonoBehaviour
{
	public GameObject ObjectToDestroy1;
	public GameObject ObjectToDestroy2;
	public GameObject ObjectToDestroy3;
	
	void Start ()
	{
	}
	
	
	private void Fracture ()
	{
		// Speed is set back to 1 because both reset paths leave the clip frozen at speed 0.
		animation["BoardFracture"].speed = 1;
		gameObject.animation.Play("BoardFracture");
		// Clamp holds the clip's last frame once it ends, so the broken pose stays visible until a
		// reset.
		gameObject.animation.wrapMode = WrapMode.Clamp;
		foreach (Transform child in transform) {
			child.gameObject.SetActive (true);
		}
		collider.enabled = false;
		ObjectToDestroy1.gameObject.SetActive (false);
		ObjectToDestroy2.gameObject.SetActive (false);
		ObjectToDestroy3.gameObject.SetActive (false);

	}
	
	IEnumerator ReiniciarCoroutine ()
	{
		// Waiting the clip's length lets the fracture play out fully before the board is restored.
		yield return new WaitForSeconds (animation["BoardFracture"].length);
		animation["BoardFracture"].speed = 0;
		animation["BoardFracture"].normalizedTime = 0;
		foreach (Transform child in transform) {
			child.gameObject.SetActive (false);
		}
		collider.enabled = true;
		ObjectToDestroy1.gameObject.SetActive (true);
		ObjectToDestroy2.gameObject.SetActive (true);
		ObjectToDestroy3.gameObject.SetActive (true);

	}
	
	private void Reiniciar ()
	{
		animation["BoardFracture"].speed = 0;
		animation["BoardFracture"].normalizedTime = 0;
		foreach (Transform child in transform) {
			child.gameObject.SetActive (false);
		}
		collider.enabled = true;
		ObjectToDestroy1.gameObject.SetActive (true);
		ObjectToDestroy2.gameObject.SetActive (true);
		ObjectToDestroy3.gameObject.SetActive (true);
	}
}
