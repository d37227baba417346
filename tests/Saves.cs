// Test helper: hand-made save files, written as the game's XmlSerializer writes them.
using System;
using System.Text;

namespace Tests
{
	public static class Saves
	{
		/// <summary>A saved ship: the new-game column of structure tiles (col 0, rows -5..4) and its four rooms, plus extras.</summary>
		public static string Layout(string tiles = "", string decks = "", string rooms = "")
		{
			StringBuilder column = new StringBuilder();
			for (int row = -5; row <= 4; row++) column.Append(Tile(0, row));
			return "<ShipLayout><structureTiles>" + column + tiles + "</structureTiles><deckTiles>" + decks + "</deckTiles><rooms>"
				+ Room("NUM_TILE_TYPES", 0, 4) + Room("ROOM_SLEEPING", 0, 1) + Room("ROOM_STASIS", 0, -3) + Room("ROOM_ENGINE", 0, -5) + rooms + "</rooms></ShipLayout>";
		}

		public static string Tile(int col, int row) => FormattableString.Invariant(
			$"<TileData><tilePos><x>{1.28f * (col + row)}</x><y>{0.96f * (col - row)}</y><z>1</z></tilePos><gridCol>{col}</gridCol><gridRow>{row}</gridRow></TileData>");

		/// <summary>A room; started (when given) is when its construction began.</summary>
		public static string Room(string id, int col, int row, DateTime? started = null, string extra = "") =>
			$"<RoomData><gridCol>{col}</gridCol><gridRow>{row}</gridRow><roomID>{id}</roomID>" + (started.HasValue
				? $"<constructionTime>{started.Value:o}</constructionTime><underConstruction>true</underConstruction>" : "") + extra + "</RoomData>";
	}
}
