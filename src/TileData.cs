/*
 * Holds one tile's world position and its grid column and row.
 */
using UnityEngine;

public class TileData {
	public Vector3 tilePos;
	public int gridCol;
	public int gridRow;

	public TileData() {
		tilePos = new Vector3();
	}
}
