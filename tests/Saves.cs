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

		/// <summary>A profile's tutorialsSeen with all twelve tips seen.</summary>
		public static readonly string AllTipsSeen = "<tutorialsSeen>" + string.Concat(System.Linq.Enumerable.Repeat("<boolean>true</boolean>", 12)) + "</tutorialsSeen>";

		/// <summary>A saved crew (characters.xml) of the given characters, saved now.</summary>
		public static string Characters(params string[] crew)
		{
			return "<Characters><characterList>" + string.Concat(crew) + "</characterList><lastSavedTime>" + Time(DateTime.Now) + "</lastSavedTime></Characters>";
		}

		/// <summary>A character as CharacterData saves it; age in game years (two real hours each); stage: when its relationship stage began (now when not given).</summary>
		public static string Character(int id, string forename, string surname, bool male, double age, string job = "UNEMPLOYED", string relationship = "SINGLE",
			int partner = -1, DateTime? stage = null, float study = 0)
		{
			DateTime now = DateTime.Now;
			string floats = "", ints = "";
			for (int i = 0; i < 6; i++) { floats += "<float>0</float>"; ints += "<int>0</int>"; }
			return FormattableString.Invariant($@"<CharacterData><id>{id}</id><forename>{forename}</forename><surname>{surname}</surname>
<birthDate>{Time(now.AddHours(-2 * age))}</birthDate><isMale>{(male ? "true" : "false")}</isMale><hairColour><r>1</r><g>0</g><b>0</b><a>1</a></hairColour>
<hairStyle>1</hairStyle><skinLightness>0.8</skinLightness><job>{job}</job><jobExperience><float>{study}</float>{floats}</jobExperience>
<jobRank><int>0</int>{ints}</jobRank><wasOnDate>false</wasOnDate><relationship>{relationship}</relationship><partnerID>{partner}</partnerID>
<relationshipStageStartedTime>{Time(stage ?? now)}</relationshipStageStartedTime><agePregnancyLastChecked>0</agePregnancyLastChecked>
<ageAttributesLastUpdated>{(int)age}</ageAttributesLastUpdated><sexuality>{(male ? 0 : 1)}</sexuality><mood>0</mood><lastWokeTime>{Time(now)}</lastWokeTime>
<atStasis>false</atStasis><aptitudes><int>5</int><int>5</int><int>5</int><int>5</int><int>18</int></aptitudes></CharacterData>");
		}

		public static string Time(DateTime t) { return t.ToString("o"); }

		/// <summary>A room; started (when given) is when its construction began.</summary>
		public static string Room(string id, int col, int row, DateTime? started = null, string extra = "") =>
			$"<RoomData><gridCol>{col}</gridCol><gridRow>{row}</gridRow><roomID>{id}</roomID>" + (started.HasValue
				? $"<constructionTime>{started.Value:o}</constructionTime><underConstruction>true</underConstruction>" : "") + extra + "</RoomData>";
	}
}
