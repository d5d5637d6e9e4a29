/*
 * Plays a sprite-sheet flipbook by picking a grid cell from elapsed time each frame and writing
 * the _MainTex offset and scale on the renderer's material.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/ArtAsset/XAnimTextureUV")]
public class XAnimTextureUV : MonoBehaviour {
	
	public int rowNumber; 
	public int colNumber; 
	public int colCount = 4; 
	public int rowCount = 4;
	
	public int totalCells = 4; 
	public int fps = 10;
	
	public Vector2 offset;
	
	// Update is called once per frame
	protected void Update () {
		SetSpriteAnimation(colCount,rowCount,rowNumber,colNumber,totalCells,fps);
	}
	
	protected void SetSpriteAnimation(int colCount ,int rowCount ,int rowNumber ,int colNumber,int totalCells,int fps)
	{
		
		// For example, with fps 10 and totalCells 4, Time.time 1.25 gives frame 12, and 12 % 4 is
		// cell 0.
		int index = (int)(Time.time * fps);
		index = index % totalCells;
		
		Vector2 size = new Vector2(1.0f / colCount, 1.0f / rowCount); 
		
		int u = index % colCount; 
		int v = index / colCount; 
		
		// V is flipped because texture V runs upward, so row 0 is the top row of the sheet.
		offset = new Vector2((u+colNumber)*size.x, 1.0f - size.y - (v+rowNumber)*size.y); 
		
		renderer.material.SetTextureOffset ("_MainTex", offset); 
		renderer.material.SetTextureScale ("_MainTex", size); 
	}
}
