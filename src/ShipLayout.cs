using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the ship's tiles and rooms; Initialise must run before Reset, which assumes the lists
/// exist.
/// </summary>
public class ShipLayout {
	public List<TileData> structureTiles;
	public List<TileData> deckTiles;
	public List<RoomData> rooms;

	public ShipLayout() {} //default

	//create a new layout for a new game
	public void Initialise() {
		structureTiles = new List<TileData>();
		rooms = new List<RoomData>();
		deckTiles = new List<TileData>();

		float tileWidth = 2.56f;
		float tileHeight = 1.92f;

		//create the default structure tiles
		for (int row=-5; row<=4; row++) {
			int colCount = 1;
			// With colCount 1 the loop runs for column 0 only, so there are ten tiles in rows
			// -5..4.
			for (int col=-colCount/2; col<=colCount/2; col++) {
				TileData newStructure = new TileData();
				// Isometric placement: for col 0, row 4 maps to x 5.12, y -3.84.
				newStructure.tilePos = new Vector3(tileWidth*0.5f*(col+row), tileHeight*0.5f*(col-row), 1.0f);
				newStructure.gridCol = col;
				newStructure.gridRow = row;
				structureTiles.Add(newStructure);
			}
		}

		//add in initial rooms (cockpit/sleeping/stasis/engine: other rooms can't be purchased yet (except for cockpit))
		//this should really be more used by the shopmanager
		RoomData cockpit = new RoomData();
		cockpit.roomID = ShopManager.ShopID.ROOM_BRIDGE;
		cockpit.gridCol = 0;
		cockpit.gridRow = 4;
		rooms.Add(cockpit);

		RoomData sleeping = new RoomData();
		sleeping.roomID = ShopManager.ShopID.ROOM_SLEEPING;
		sleeping.gridCol = 0;
		sleeping.gridRow = 1;
		rooms.Add(sleeping);

		RoomData stasis = new RoomData();
		stasis.roomID = ShopManager.ShopID.ROOM_STASIS;
		stasis.gridCol = 0;
		stasis.gridRow = -3;
		rooms.Add(stasis);

		RoomData engine = new RoomData();
		engine.roomID = ShopManager.ShopID.ROOM_ENGINE;
		engine.gridCol = 0;
		engine.gridRow = -5;
		rooms.Add(engine);
	}

	public void Reset() {
		structureTiles.Clear();
		deckTiles.Clear();
		rooms.Clear();
	}

	/// <summary>
	/// Removes only the first room at that position; nothing happens if none matches.
	/// </summary>
	public void RemoveRoomAtGridPos(int col, int row) {
		foreach (RoomData rd in rooms) {
			if (rd.gridCol == col && rd.gridRow == row) {
				//whether upper or lower
				rooms.Remove(rd);
				// Changing the list invalidates the foreach enumerator, so the loop must stop
				// here.
				break; //since once removed cannot do subsequent comparisons
			}
		}
	}

	public bool GetIsDeckTileAtGridPos(int col, int row) {
		//just a convenience function for later readability
		foreach (TileData td in deckTiles) {
			if (td.gridCol == col && td.gridRow == row) {
				return true;
			}
		}
		return false;
	}
}
