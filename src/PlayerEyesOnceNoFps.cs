using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the sprite sheet once each time the object is enabled, showing one cell every delay1
/// seconds. fps is not used.
/// </summary>
public class PlayerEyesOnceNoFps : MonoBehaviour {
	public int rowNumber;			// Zero Indexed Row To Use For Animation
	public int colNumber;			// Zero Indexed Column To Use For Animation
	
	public int colCount = 4;	 	// Total Columns Of Cells on Material
	public int rowCount = 4;	 	// Total Rows Of Cells On Material
	public int totalCells = 4;	 	// Total Number Of Cells To Animate
	public int fps = 10;		 	// Frame Rate
	public float delay1 = 1; // Delay

	private int counter;
	
	// OnEnable is called each time the object is enabled
	void OnEnable ()
	{
		// The counter field is never written, so every enable starts again from cell 0.
		StartCoroutine(SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps, delay1, counter));

	}
	
	IEnumerator SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps, float delay1, int counter)
	{
		// Calculate index
		int index = counter; 
		// With totalCells 4, a counter of 4 wraps back to cell 0.
		index = index % totalCells; // Repeat when exhausting all cells
		
		// Size of every cell
		float sizeX = 1.0f / colCount;
		float sizeY = 1.0f / rowCount;
		Vector2 size = new Vector2(sizeX,sizeY);
		
		// split into horizontal and vertical index
		int uIndex = index % colCount;
		int vIndex = index / colCount;
		
		// build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		float offsetX = (uIndex + colNumber) * size.x;
		float offsetY = 1.0f - size.y - (vIndex + rowNumber) * size.y;
		Vector2 offset = new Vector2(offsetX,offsetY);
		
		renderer.materials[1].SetTextureOffset ("_MainTex", offset);
		
		// Each step starts the next as a new coroutine rather than looping. Counters 0 to 4 give
		// cells 0, 1, 2, 3, 0, and then the chain ends.
		if (counter < 4) {
			counter = counter + 1;
			yield return new WaitForSeconds(delay1);
			StartCoroutine (SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps, delay1, counter));
		} else {
			StopCoroutine("SetSpriteAnimation");
		}
 
		
	}
}
