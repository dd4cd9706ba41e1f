using UnityEngine;
using System;

/// <summary>
/// Steps a sprite-sheet animation on the renderer's second material on every physics tick.
/// </summary>
public class PlayerEyesFixedUpdate : MonoBehaviour
{
	public int rowNumber;			// Zero Indexed Row To Use For Animation
	public int colNumber;			// Zero Indexed Column To Use For Animation
	
	public int colCount = 4;	 	// Total Columns Of Cells on Material
	public int rowCount = 4;	 	// Total Rows Of Cells On Material
	public int totalCells = 4;	 	// Total Number Of Cells To Animate
	public float speed = 1f;
	public int resetnth = 100;

	private int counter;
	private int index;
	private float step;

	
	// Update is called once per frame
	void FixedUpdate ()
	{
		SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, speed, resetnth);

	}

	void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, float speed, int resetnth)
	{
		// Calculate index
		step += speed;
		// step carries the fractional remainder. With speed 0.25, the frame advances once every
		// four ticks.
		index += (int)step;
		
		counter += (int)step;
		step -= (int)step;

		// After totalCells frames the index stays at 0 until counter wraps at resetnth. With
		// totalCells 4 and resetnth 100, cells 1 to 3 play, then cell 0 holds for about 96 steps.
		if (counter >= totalCells) {
			index = 0;
		}

		if ( counter >= resetnth) {
			counter = 0;
		}

		Debug.Log (" DeltaTime: " + Time.fixedDeltaTime + " FixedDeltaTime: " + Time.fixedDeltaTime + " Counter: " + counter + " Index: " + index);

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
		// With 4 rows, row 0 gives an offset of 0.75 and row 3 gives 0.
		float offsetY = 1.0f - size.y - (vIndex + rowNumber) * size.y;
		Vector2 offset = new Vector2(offsetX,offsetY);
		
		// The renderer needs at least two materials.
		renderer.materials[1].SetTextureOffset ("_MainTex", offset);
	}
}
