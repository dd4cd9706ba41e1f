using UnityEngine;

public class PlayerEyes : MonoBehaviour {
    public int colCount = 8;
    public int rowCount = 8;
    public int rowNumber = 7;
    public int colNumber;
    public int totalCells = 4;
    public int fps = 15;
    public int materialId = 1;
 
 	// Wastong way of changing the sprite animation to texture atlasing
    void Start ()
    {
        // The range of frames is re-rolled every 2 s, first after 1 to 2 s. The integer range
        // gives 10 to 49.
        InvokeRepeating("GenerateRandom", Random.Range(1f, 2f), 2f);
    }
 
    void Update ()
    {
        SetSpriteAnimation(colCount,rowCount,rowNumber,colNumber,totalCells,fps, resetnth);
    }

    int counter;
    int index;
    int resetnth = 10;

    void GenerateRandom()
    {
        resetnth = Random.Range(10, 50);
    }
    
    void SetSpriteAnimation(int colCount ,int rowCount ,int rowNumber ,int colNumber , int totalCells , int fps, int resetnth)
    {
        //Update Index
        counter = (int)(Time.time * fps);

        // Frames advance at fps and wrap every resetnth frames. Only the first totalCells frames
        // step through cells. For example, 15 fps with resetnth 30 gives a 2 s cycle: about 0.27 s
        // of animation, then cell 0 holds.
        counter = counter % resetnth;
        if (counter <= totalCells-1) index = counter;
        else index = 0;
 
        //Size of every cell 
        float size = 1.0f / colCount;
        Vector2 s = new Vector2(size, 1.0f / rowCount);
        
        //split into horizontal and vertical index
        var uIndex = index % colCount;
        var vIndex = index / colCount;
 
        //build offset
        //v coordinate is the bottom of the image in opengl so we need to invert.
        float offsetX = (uIndex + colNumber) * s.x;
        // For example, rowCount 8, rowNumber 7 and vIndex 0 give 0.875 - 0.875 = 0, which is the
        // bottom row of the atlas.
        float offsetY = (1.0f - s.y) - (vIndex + rowNumber) * s.y;
        Vector2 offset = new Vector2(offsetX, offsetY);
 
        // The renderer needs more than materialId materials.
        renderer.materials[materialId].SetTextureOffset("_MainTex", offset);
    }
 
    
}
