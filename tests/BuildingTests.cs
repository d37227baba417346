using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>Building the ship: loading it, buying, placing, moving and salvaging rooms and tiles, icons, income, camera.</summary>
	public class BuildingTests
	{
		const string Shop = "click UI Root/OSD/ShopButton", Rooms = "click UI Root/ShopScreen/CategoriesContainer/CategoryButton1",
			Tiles = "click UI Root/ShopScreen/CategoriesContainer/CategoryButton2", Item = "click UI Root/ShopScreen/ScrollMenuPanel/ItemButton(Clone)",
			OK = "click UI Root/RoomOverlay/RoomButton(Clone)", Second = "click UI Root/RoomOverlay/RoomButton(Clone)#2";

		/// <summary>A player past the first objective (shop shown, intro and tutorials done) with the given ship, on board.</summary>
		static Play Aboard(string layout, int coins = 5000)
		{
			Play first = new Play();
			first.WaitFor("Connection successful");
			first.Do("quit");
			string profile = Path.Combine(first.Data, "profile.xml");
			File.WriteAllText(profile, first.Read("profile.xml").Replace("<finishedObjectives />", "<finishedObjectives><int>1</int></finishedObjectives>")
				.Replace("<introEnabled>true", "<introEnabled>false").Replace("<totalCoins>500<", "<totalCoins>" + coins + "<").Replace(">false</boolean>", ">true</boolean>"));
			File.WriteAllText(Path.Combine(first.Data, "ship_layout.xml"), layout);
			Play play = new Play(first.Data, first.Cloud);
			play.Board();
			return play;
		}

		static string Saved(Play play) { play.Do("wait 6"); return play.Read("ship_layout.xml"); }


		[Fact]
		public void ShipLoadsTilesDeckRoomsAndResumesConstruction()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0), Saves.Tile(0, -1), Saves.Room("ROOM_CLASS", 3, 0, DateTime.Now)));
			string ship = play.Show();
			Assert.Equal(11, Play.Count(ship, "world TileStructure(Clone)"));
			Assert.Contains("world TileDeck(Clone)\n", ship);
			foreach (string room in new[] { "RoomBridge", "RoomSleeping", "RoomStasis", "RoomEngine", "RoomClass" })
				Assert.Contains("world " + room + "(Clone)\n", ship);
			Assert.Matches(@"BuildProgress\(Clone\)/Thumb/Label: 4m 5\ds", ship);
			Assert.DoesNotContain("world TileFringe", ship);		// the fringe shows only while building
			// the deck between quarters and stasis opens a door to the stasis room above it; its right side stays walled
			Assert.False(play.Find("TileDeck(Clone)/wallTop").activeSelf);
			Assert.True(play.Find("TileDeck(Clone)/wallRight").activeSelf);
		}

		[Fact]
		public void BuyAndPlaceRoomChargesAndSavesItUnderConstruction()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0)));
			string preview = play.Do(Shop, Rooms, Item + "#3", "show");		// sleeping quarters, 100
			Assert.Contains("world RoomSleeping(Clone)#2\n", preview);
			Assert.Contains("button UI Root/RoomOverlay/RoomButton(Clone) (disabled)\n", preview);	// on the ship's own quarters: red
			string refused = play.Do("tap Person(Clone)", "show");		// people are out of reach while a room is in hand
			Assert.StartsWith("not tappable: Person(Clone)\n", refused);
			Assert.DoesNotContain("PersonOverlay", refused);
			string moved = play.Do("tap TileStructure(Clone)#11", "show");
			Assert.Contains("button UI Root/RoomOverlay/RoomButton(Clone)\n", moved);
			string placed = play.Do(OK, "show");
			Assert.Contains("CoinCostLabel: 100", placed);
			Assert.Contains("BuildProgress(Clone)/Thumb/Label: 1m 39s", placed);
			Assert.Contains("CoinsLabel: 4900", play.WaitFor("CoinsLabel: 4900"));
			Assert.Contains("<gridCol>3</gridCol>\n      <gridRow>0</gridRow>\n      <roomID>ROOM_SLEEPING</roomID>", Saved(play));
			Assert.Contains("<underConstruction>true</underConstruction>", Saved(play));
		}

		[Fact]
		public void ShopCancelLockedAndUnaffordableRoomsChargeNothing()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0)), 150);
			Assert.Contains("Alert/Label: Higher ship grade required", play.Do(Shop, Rooms, Item + "#4", "show"));	// the mine needs grade 2
			Assert.Contains("Alert/Label: More starcoins required", play.Do(Item, "show"));		// the bridge costs 200
			string cancelled = play.Do(Item + "#3", "tap TileStructure(Clone)#11", Second, "wait 1", "show");
			Assert.DoesNotContain("RoomSleeping(Clone)#2", cancelled);
			Assert.Contains("CoinsLabel: 150", cancelled);
			Assert.Equal(4, Play.Count(Saved(play), "<RoomData>"));
		}

		[Fact]
		public void MoveRoomByDraggingOntoStructureTiles()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, -4)));
			play.Do("tap RoomStasis(Clone)", "drag RoomStasis(Clone) TileStructure(Clone)#11", OK, "wait 1");
			Assert.Contains("CoinsLabel: 5000", play.Show());
			Assert.Contains("<gridCol>3</gridCol>\n      <gridRow>-4</gridRow>\n      <roomID>ROOM_STASIS</roomID>", Saved(play));
			// the engine's floor (0,-5) no longer leads onto the stasis room's old floor (0,-4)
			Assert.True(play.Component("TileStructure(Clone)", "TileBehaviour").Neighbours[1] == null);
		}

		/// <summary>A new engine may stand in the rows of other rooms when far from them; it opens the door of the deck tile below its right end.</summary>
		[Fact]
		public void NewEngineFarFromOtherRoomsOpensTheDeckBelow()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(10, 2) + Saves.Tile(11, 3), Saves.Tile(11, 3)));
			Assert.True(play.Find("TileDeck(Clone)/wallTop").activeSelf);
			string engine = play.Do(Shop, Rooms, Item + "#2", "tap TileStructure(Clone)#11", "wait 0.5", "show");	// in the quarters' rows, eight columns away
			Assert.Contains("button UI Root/RoomOverlay/RoomButton(Clone)\n", engine);
			play.Do(OK, "wait 1");
			Assert.False(play.Find("TileDeck(Clone)/wallTop").activeSelf);
		}

		[Fact]
		public void ConstructionFinishesInPlayAndAtLoad()
		{
			DateTime started = DateTime.Now.AddSeconds(-296);		// a classroom takes 300 s; the lab's time is long past
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0) + Saves.Tile(3, -4), "", Saves.Room("ROOM_CLASS", 3, 0, started) + Saves.Room("ROOM_LAB", 3, -4, started.AddHours(-1))));
			Assert.Equal(1, Play.Count(play.Show(), "BuildProgress(Clone)/Thumb/Label"));
			Assert.Equal(1, Play.Count(Saved(play), "<underConstruction>true"));		// the lab finished at load
			System.Threading.Thread.Sleep(started.AddSeconds(300.5) - DateTime.Now);
			string done = play.Do("wait 1", "show");
			Assert.DoesNotContain("BuildProgress", done);
			Assert.DoesNotContain("TutorialOverlay", done);		// the mining tutorial was seen already
		}

		[Fact]
		public void SalvageRoomRefundsThreeQuartersAndDropsIt()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0), "", Saves.Room("ROOM_CLASS", 3, 0)));
			string popup = play.Do("tap RoomClass(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "show");
			Assert.Contains("refund you 225 Starcoins", popup);
			string after = play.Do("click UI Root/GenericPopup/OKButton", "wait 3", "show");
			Assert.Contains("CoinsLabel: 5225", after);
			Assert.DoesNotContain("RoomClass", after);
			Assert.DoesNotContain("ROOM_CLASS", Saved(play));
		}

		[Fact]
		public void BuyStructureTileOnTheFringe()
		{
			Play play = Aboard(Saves.Layout());
			int fringe = Play.Count(play.Do(Shop, Tiles, Item, "show"), "world TileFringe(Clone)");
			Assert.NotEqual(0, fringe);
			play.Do(OK, Second, "wait 1");		// OK buys one and offers the next; Cancel stops
			string ship = play.Show();
			Assert.Contains("CoinsLabel: 4980", ship);		// twice the ten tiles
			Assert.Equal(11, Play.Count(ship, "world TileStructure(Clone)"));
			Assert.Equal(11, Play.Count(Saved(play), "<TileData>"));
			// it took the fringe cell (1,0) under the quarters, and its ring added (2,0)
			Assert.Equal(fringe, Play.Count(play.Do(Shop, Tiles, Item, "show"), "world TileFringe(Clone)"));
		}

		[Fact]
		public void BuyDeckTileConnectsTheEngine()
		{
			Play play = Aboard(Saves.Layout());
			Assert.True(play.Find("RoomEngine(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);
			play.Do(Shop, Tiles, Item + "#2", "tap TileStructure(Clone)#5", OK, Second, "wait 1");	// between quarters and stasis
			string ship = play.Show();
			Assert.Contains("CoinsLabel: 4990", ship);
			Assert.Contains("world TileDeck(Clone)\n", ship);
			Assert.False(play.Find("RoomEngine(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);
			Assert.Contains("<deckTiles>\n    <TileData>", Saved(play));
			// salvaged (a deck tile is selected with nothing else in hand), it leaves bare hull: the engine is cut off again
			play.Do("tap TileDeck(Clone)", Second, "click UI Root/GenericPopup/OKButton", "wait 1", "tap RoomStasis(Clone)", OK, "wait 1");
			Assert.True(play.Find("RoomEngine(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);
		}

		/// <summary>A deck tile bought while the view is centred on a deck tile starts there, refused.</summary>
		[Fact]
		public void BuyDeckTileOnADeckTileIsRefused()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(4, 0) + Saves.Tile(3, -1), Saves.Tile(3, -1)));
			string bought = play.Do("drag TileStructure(Clone)#11 RoomSleeping(Clone)", "wait 1", Shop, Tiles, Item + "#2", "wait 0.5", "show");	// the view pans onto (3,-1)
			Assert.Contains("button UI Root/RoomOverlay/RoomButton(Clone) (disabled)\n", bought);
		}

		/// <summary>A deck tile moved is saved at its new cell only; one salvaged is saved no more.</summary>
		[Fact]
		public void MovedOrSalvagedDeckTileIsSavedAsItStands()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 0), Saves.Tile(0, -1)));
			play.Do("tap RoomStasis(Clone)", "tap TileDeck(Clone)", "tap TileStructure(Clone)#11", "wait 0.5", OK, "wait 1");
			string decks = Regex.Match(Saved(play), "<deckTiles>.*</deckTiles>", RegexOptions.Singleline).Value;
			Assert.Equal(1, Play.Count(decks, "<TileData>"));
			Assert.Contains("<gridCol>3</gridCol>", decks);
			Assert.True(play.Find("RoomEngine(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);	// the deck left (0,-1) between quarters and stasis
			play.Do("tap RoomStasis(Clone)", "tap TileDeck(Clone)", Second, "click UI Root/GenericPopup/OKButton");
			Assert.Contains("<deckTiles />", Saved(play));
		}

		[Fact]
		public void RoomStateIconsShowUnstaffedAndDisconnected()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 1) + Saves.Tile(3, -4), "", Saves.Room("ROOM_CLASS", 3, 1) + Saves.Room("ROOM_CLUB", 3, -4)));
			play.Do("wait 1");
			Assert.True(play.Find("RoomClass(Clone)/UnstaffedRoomIcon(Clone)").activeSelf);		// beside the quarters, nobody teaches
			Assert.False(play.Find("RoomClass(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);
			Assert.True(play.Find("RoomClub(Clone)/DisconnectedRoomsIcon(Clone)").activeSelf);		// no way from the quarters
			Assert.False(play.Find("RoomClub(Clone)/UnstaffedRoomIcon(Clone)").activeSelf);
		}

		[Fact]
		public void CameraPansAndZoomsUnlessAScreenBlocks()
		{
			Play play = Aboard(Saves.Layout());
			dynamic cam = play.Static("UnityEngine.Camera", "main");
			float x = cam.transform.position.x, size = cam.orthographicSize;
			play.Do("drag Background RoomEngine(Clone)", "wait 1");
			Assert.NotEqual(x, (float)cam.transform.position.x);
			play.Do("pinch 400", "wait 1");
			Assert.True(cam.orthographicSize < size && cam.orthographicSize >= 4f);
			play.Do("pinch -150", "pinch -150", "pinch -150", "pinch -150", "pinch -150", "wait 1");
			Assert.Equal(12f, (float)cam.orthographicSize);
			x = cam.transform.position.x;
			play.Do(Shop, "drag Background RoomBridge(Clone)", "pinch 400", "wait 1");
			Assert.Equal(x, (float)cam.transform.position.x);
			Assert.Equal(12f, (float)cam.orthographicSize);
		}

		[Fact]
		public void StaffedMineFillsAndItsAlertPays()
		{
			Play play = Aboard(Saves.Layout(Saves.Tile(3, 1), "", Saves.Room("ROOM_MINE", 3, 1, null, "<resourcesHeld>9</resourcesHeld>")));
			play.Do("tap Person(Clone)", "click UI Root/PersonOverlay/AssignButton", "tap RoomMine(Clone)");
			Assert.Contains("button UI Root/OSD/CollectAlert(Clone)\n", play.WaitFor("CollectAlert", 60));
			play.Do("click UI Root/OSD/CollectAlert(Clone)");
			Assert.Contains("CoinsLabel: 5010", play.WaitFor("CoinsLabel: 5010"));
		}
	}
}
