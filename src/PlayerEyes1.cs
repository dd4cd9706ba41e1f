using UnityEngine;

public class PlayerEyes1 : MonoBehaviour
{
	public int rowNumber;			// Zero Indexed Row To Use For Animation
	public int colNumber;			// Zero Indexed Column To Use For Animation
			 					
	public int colCount = 4;	 	// Total Columns Of Cells on Material
	public int rowCount = 4;	 	// Total Rows Of Cells On Material
	public int totalCells = 4;	 	// Total Number Of Cells To Animate
	public int fps = 10;		 	// Frame Rate
	public int resetnth = 10;

	private int index;

	// Update is called once per frame
	void LateUpdate ()
	{
		SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps, resetnth);
	}

	void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps, int resetnth)
	{
		// Calculate index
		int counter = (int)(Time.time * fps); // Repeat when exhausting all cells
		// Counter cycles from 0 to resetnth-1, and values past the last cell show cell 0. With fps
		// 10, resetnth 10 and totalCells 4, cells 0-3 play and then cell 0 holds for six frames. A
		// resetnth of zero throws.
		counter = counter % resetnth; // Repeat
		

		if (counter <= totalCells - 1){
			index = counter;
		} else {
			index = 0;
		}

		Debug.Log (" Counter: " + counter + " Index: " + index);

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
		// Rows count down from the top of the texture: with rowCount 4, row 0 gives an offset of
		// 0.75.
		float offsetY = 1.0f - size.y - (vIndex + rowNumber) * size.y;
		Vector2 offset = new Vector2(offsetX,offsetY);
		
		renderer.materials[1].SetTextureOffset ("_MainTex", offset);
	}
}
