using System;
using System.Text;
using Xunit;

namespace Tests
{
	/// <summary>Navigation, probes, research and the starcoin minefield, played on a ship set up by hand-made save files.</summary>
	public class NavigationTests
	{
		const string Nav = "UI Root/NavigationOverlay/", Radar = Nav + "RadarSprite/TargetButton", Osd = "UI Root/OSD/";
		const string Lab = "<RoomData><gridCol>3</gridCol><gridRow>1</gridRow><roomID>ROOM_LAB</roomID>{0}</RoomData>";
		const string Mine = "<RoomData><gridCol>3</gridCol><gridRow>-2</gridRow><roomID>ROOM_MINE</roomID></RoomData>";

		/// <summary>The bridge's room action: five of six known objects with their ranges and colours, the no-engineer notice, close.</summary>
		[Fact]
		public void NavigationScreenShowsTargetsAndCloses()
		{
			Play play = Ship(Objects("3 0", "0 -8", "15 0", "-25 0", "0 -2", "1 -1"), jobs: "NAVIGATOR", engineLinked: false);
			string nav = OpenNavigation(play);
			foreach (string range in new[] { "1/Label: 3.0", "2/Label: 8.", "3/Label: 15", "4/Label: >20", "5/Label: 2." })
				Assert.Contains("TargetButton" + range, nav);
			Assert.Equal(5, Play.Count(nav, "button " + Radar));
			Assert.Equal(Color(play, "green"), Sprite(play, Radar + "1").color);
			Assert.Equal(Color(play, "yellow"), Sprite(play, Radar + "2").color);
			Assert.Equal(Color(play, "red"), Sprite(play, Radar + "3").color);
			Assert.Contains("TurnLeftButton (disabled)", nav);
			Assert.Contains("NoEngineerContainer/Label: Staff the engine room to turn the ship", nav);

			play.Do("click " + Nav + "CloseButton", "wait 1");
			Assert.DoesNotContain("NavigationOverlay", play.Show());
		}

		/// <summary>Holding a turn button with the engine room staffed turns the ship: saved bearing, rotated radar.</summary>
		[Fact]
		public void TurnButtonTurnsTheShipAndSavesTheBearing()
		{
			Play play = Ship(Objects("3 0"));
			play.Do("wait 15");
			Assert.Contains("button " + Nav + "TurnLeftButton\n", OpenNavigation(play));
			Assert.InRange((float)Position(play, Radar + "1").y, -10f, 10f);

			play.Do("hold " + Nav + "TurnLeftButton 2", "wait 6");
			Assert.Matches("<shipBearing>-(1|0.99)", play.Read("profile.xml"));
			Assert.True((float)Position(play, Radar + "1").y < -25f);
		}

		/// <summary>A target click without a navigator on the bridge asks for one; with one, a far object is out of range.</summary>
		[Fact]
		public void ProbeNeedsANavigatorAndRange()
		{
			Play play = Ship(Objects("0 9"), jobs: "ENGINEER");
			OpenNavigation(play);
			play.Do("click " + Radar + "1");
			Assert.Contains("HeaderLabel: Navigator Required", play.Show());

			play = Ship(Objects("0 9"));
			play.Do("wait 15");
			OpenNavigation(play);
			play.Do("click " + Radar + "1");
			string far = play.Show();
			Assert.Contains("ProbePopup/TextLabel: This object is currently too far away to deploy a probe to. /  / Please approach within 5.0 AU", far);
			Assert.DoesNotContain("ProbePopup/OKButton", far);
		}

		/// <summary>Deploying a probe to an object in range: icon, saved probe, the objective; a second ask finds it in transit; reopened, one icon.</summary>
		[Fact]
		public void DeployProbeSavesItAndShowsTheIcon()
		{
			Play play = Ship(Objects("3 1"), Objective(19));
			play.Do("wait 15");
			OpenNavigation(play);
			play.Do("click " + Radar + "1");
			Assert.Contains("ProbePopup/TextLabel: This object is now within range of our probes.", play.Show());

			play.Do("click " + Nav + "ProbePopup/OKButton", "wait 1");
			Assert.True(play.Find(Nav + "RadarSprite/ProbeSprite(Clone)").activeSelf);
			Assert.Matches("<probeObjects>\\s*<ProbeObject>\\s*<id>0</id>", play.Read("profile.xml"));
			play.Do("click " + Radar + "1");
			Assert.Contains("HeaderLabel: Probe in Transit", play.Show());
			play.Do("click UI Root/GenericPopup/OKButton", "click " + Nav + "CloseButton", "wait 1");
			CollectObjective(play, 575);
			OpenNavigation(play);
			Assert.True(play.Find(Nav + "RadarSprite/ProbeSprite(Clone)").activeSelf);
			Assert.ThrowsAny<Exception>(() => play.Find(Nav + "RadarSprite/ProbeSprite(Clone)#2"));
		}

		/// <summary>A probe sent before a pause and resume, or a restart, still takes its object off the radar and the save when it returns.</summary>
		[Fact]
		public void ProbeReloadedOnTheWayStillTakesItsObject()
		{
			foreach (bool restart in new[] { false, true })
			{
				Play play = Ship(Objects("0.5 0"));
				play.Do("wait 15");
				OpenNavigation(play);
				play.Do("click " + Radar + "1", "click " + Nav + "ProbePopup/OKButton", "wait 1");
				if (restart) { play.Do("quit"); play = new Play(play.Data, play.Cloud); play.Board(); }
				else play.Do("pause", "resume", "wait 1");
				Assert.Contains("Probe Returned", play.WaitFor("Probe Returned", 30));
				play.Do("click UI Root/RewardPopup/CollectButton", "wait 6");
				Assert.DoesNotContain("<x>0.5</x>", play.Read("profile.xml"));
			}
		}

		/// <summary>Time away moves ship and probes on at load; returning probes start research in a free lab, else pay 50.</summary>
		[Fact]
		public void ReturningProbesStartResearchOrPay()
		{
			string probes = "<positionalDataLastSavedTime>" + Time(-40) + "</positionalDataLastSavedTime><probeObjects>"
				+ Probe(0, "0 8", "LIFE_PLANT") + Probe(1, "0 11", "ASTEROID_IRON") + "</probeObjects>";
			Play play = Ship(probes, rooms: string.Format(Lab, ""), jobs: "ENGINEER");
			dynamic profile = play.Static("SaveManager", "ProfileData");
			Assert.InRange((float)profile.shipPosition.y, 0.9f, 1.2f);
			Assert.True(profile.probeObjects[0].isReturning);
			Assert.InRange((float)profile.probeObjects[0].galaxyPosition.y, 7.5f, 8f);

			Assert.Contains("TextLabel: Our probe has retrieved an organic sample.", play.WaitFor("New Research Specimen Found", 40));
			play.Do("click UI Root/GenericPopup/OKButton");
			string reward = play.WaitFor("Probe Returned", 30);
			Assert.Contains("RewardPopup/RewardLabel: x 50", reward);
			play.Do("click UI Root/RewardPopup/CollectButton", "wait 1");
			Coins(play, 550);
			Assert.Empty(profile.probeObjects);
		}

		/// <summary>The backdrop tint rolled after more than two hours away is kept when the game is started again soon after.</summary>
		[Fact]
		public void RolledBackdropTintStaysOnRelaunch()
		{
			Play play;
			do play = Ship("<lastNebulaCheck>" + Time(-3 * 3600) + "</lastNebulaCheck>");
			while (Tint(play) == play.Component("Background", "SpaceBehaviour").colours[0].ToString());
			string tint = Tint(play);
			play.Do("wait 6", "quit");
			play = new Play(play.Data, play.Cloud);
			play.Board();
			Assert.Equal(tint, Tint(play));
		}

		/// <summary>The lab's finished research: a new item is shown and saved; the fifteenth pays the collection reward.</summary>
		[Fact]
		public void FinishedResearchShowsTheDiscovery()
		{
			Play play = Ship("", Researched(14), string.Format(Lab, Research("LIFE_BEAST")), "RESEARCHER");
			play.WaitFor("CollectAlert(Clone)");
			play.Do("click " + Osd + "CollectAlert(Clone)", "wait 1");
			string found = play.Show();
			Assert.Contains("DiscoveryPopup/ItemNameLabel: An Animal Specimen", found);
			Assert.Contains("DiscoveryPopup/DescLabel: We can confirm the latest discovery was of the remains of a small animal", found);
			Assert.Equal("lifeBeast", Sprite(play, "UI Root/DiscoveryPopup/ItemSprite").spriteName);
			Assert.Equal(15, Play.Count(play.Read("profile.xml"), "<boolean>true</boolean>") - 12);

			play.Do("click UI Root/DiscoveryPopup/CloseButton", "wait 1");
			string complete = play.Show();
			Assert.Contains("HeaderLabel: Research Collection Complete", complete);
			Assert.Contains("RewardLabel: x 1000", complete);
			play.Do("click UI Root/RewardPopup/CollectButton", "wait 1");
			Coins(play, 1500);
		}

		/// <summary>A repeat item pays 100; the lab's collection names the researched items and darkens the rest.</summary>
		[Fact]
		public void ResearchCollectionShowsResearchedItems()
		{
			Play play = Ship("", Researched(1, 4), string.Format(Lab, Research("ASTEROID_IRON")), "RESEARCHER");
			play.WaitFor("CollectAlert(Clone)");
			play.Do("click " + Osd + "CollectAlert(Clone)", "wait 1");
			Assert.Contains("RewardPopup/TextLabel: We have finished processing of the Iron, an item type we have researched before.", play.Show());
			play.Do("click UI Root/RewardPopup/CollectButton", "wait 1");
			Coins(play, 600);

			string collection = RoomAction(play, "RoomLab(Clone)", "Research");
			string items = "UI Root/ResearchCollection/ScrollView/CollectionContainer1/";
			Assert.Contains(items + "Item2Label: Iron", collection);
			Assert.Contains(items + "Item5Label: Gold", collection);
			Assert.DoesNotContain(items + "Item1Label", collection);
			Assert.Equal(Color(play, "black"), Sprite(play, items + "Item1Sprite").color);
			Assert.Equal(Color(play, "white"), Sprite(play, items + "Item2Sprite").color);
		}

		/// <summary>The mine's room action: start for 10, a coin, collect pays it; a mine ends it; fifty coins clear it.</summary>
		[Fact]
		public void StarcoinMinefieldPlaysToEachEnding()
		{
			Play play = Ship("", Objective(7), Mine, "MINER");
			const string Board = "UI Root/StarcoinMinefieldScreen/";
			Assert.Contains("ConfirmSprite/Label: Play the minefield for 10 starcoins?", RoomAction(play, "RoomMine(Clone)", "Minefield"));
			play.Do("click " + Board + "ConfirmSprite/StartButton");
			Coins(play, 490);
			bool[] mines = Mines(play);
			Assert.Equal(10, Array.FindAll(mines, m => m).Length);
			int coin = Array.IndexOf(mines, false) + 1;
			play.Do("click " + Board + "BoardSprite/TileButton(Clone)#" + coin, "wait 0.5");
			string found = play.Show();
			Assert.Contains("RemainingLabel: 1/50 coins found", found);
			Assert.Matches("TileButton\\(Clone\\)" + (coin > 1 ? "#" + coin : "") + "/NumberLabel: \\d\n", found);
			play.Do("click " + Board + "CollectButton");
			Assert.Contains("RewardPopup/RewardLabel: x 1", play.Show());
			play.Do("click UI Root/RewardPopup/CollectButton", "wait 1");
			Coins(play, 491);
			CollectObjective(play, 516);

			play.Do("click " + Board + "ConfirmSprite/StartButton");
			play.Do("click " + Board + "BoardSprite/TileButton(Clone)#" + (Array.IndexOf(Mines(play), true) + 1), "wait 0.5");
			Assert.Contains("GenericPopup/HeaderLabel: Game Over", play.Show());
			play.Do("click UI Root/GenericPopup/OKButton", "click " + Board + "ConfirmSprite/StartButton");
			mines = Mines(play);
			for (int i = 0; i < 60; i++)
				if (!mines[i]) play.Do("click " + Board + "BoardSprite/TileButton(Clone)#" + (i + 1), "wait 0.3");
			string cleared = play.Show();
			Assert.Contains("RewardPopup/HeaderLabel: Minefield Cleared", cleared);
			Assert.Contains("RewardPopup/RewardLabel: x 50", cleared);
		}

		// ---- setting up a ship by hand-made save files ----

		/// <summary>Starts on a ship of the four starting rooms (the engine linked to the quarters by a deck tile) plus the given rooms and crew.</summary>
		static Play Ship(string profile, string profileMore = "", string rooms = "", string jobs = "ENGINEER NAVIGATOR", bool engineLinked = true)
		{
			string[] job = jobs.Split(' ');
			string[] crew = new string[job.Length];
			for (int id = 0; id < job.Length; id++) crew[id] = Saves.Character(id, "Crew" + id, "Ship", true, 20, job[id]);
			return Play.Aboard("<Profile><introEnabled>false</introEnabled>" + Saves.AllTipsSeen + profile + profileMore + "</Profile>",
				Saves.Layout(Saves.Tile(3, 1) + Saves.Tile(3, -2), engineLinked ? Saves.Tile(0, -1) : "", rooms), Saves.Characters(crew));
		}

		static string Research(string item) { return "<resourcesHeld>99</resourcesHeld><researchObject>" + item + "</researchObject>"; }

		static string Objects(params string[] positions)
		{
			StringBuilder sb = new StringBuilder("<spaceObjects>");
			foreach (string p in positions) sb.Append("<SpaceObject>" + Position(p) + "<researchObject>ASTEROID_WATER</researchObject></SpaceObject>");
			return sb.Append("</spaceObjects>").ToString();
		}

		/// <summary>A probe leaving the ship at (0, 0) at 0.25 a second for an object at the position.</summary>
		static string Probe(int id, string target, string item)
		{
			return "<ProbeObject><id>" + id + "</id><galaxyPosition><x>0</x><y>0</y></galaxyPosition><targetObject>" + Position(target)
				+ "<researchObject>" + item + "</researchObject></targetObject><actualProbeSpeed>0.25</actualProbeSpeed></ProbeObject>";
		}

		static string Position(string xy)
		{
			string[] p = xy.Split(' ');
			return "<galaxyPosition><x>" + p[0] + "</x><y>" + p[1] + "</y></galaxyPosition>";
		}

		/// <summary>The objectives before it finished, and it the one active objective.</summary>
		static string Objective(int id)
		{
			string done = id == 19 ? "<int>1</int><int>2</int><int>4</int>" : "<int>1</int><int>2</int><int>5</int><int>6</int>";
			return "<finishedObjectives>" + done + "</finishedObjectives><activeObjectives><int>" + id + "</int><int>-1</int><int>-1</int></activeObjectives>";
		}

		/// <summary>researchedItems: the first count items, or the given ones (ResearchObject order).</summary>
		static string Researched(params int[] items)
		{
			bool[] done = new bool[15];
			if (items.Length == 1) for (int i = 0; i < items[0]; i++) done[i] = true;
			else foreach (int i in items) done[i] = true;
			StringBuilder sb = new StringBuilder("<researchedItems>");
			foreach (bool d in done) sb.Append(d ? "<boolean>true</boolean>" : "<boolean>false</boolean>");
			return sb.Append("</researchedItems>").ToString();
		}

		static string Time(int seconds) { return DateTime.UtcNow.AddSeconds(seconds).ToString("o"); }

		// ---- playing ----

		static string RoomAction(Play play, string room, string action)
		{
			string shown = play.Do("tap " + room, "show");
			Assert.Contains("/Label: " + action, shown);
			string button = shown.Contains("RoomButton(Clone)#2/Label: " + action) ? "#2" : shown.Contains("RoomButton(Clone)#3/Label: " + action) ? "#3" : "";
			play.Do("click UI Root/RoomOverlay/RoomButton(Clone)" + button, "wait 1");
			return play.Show();
		}

		static string OpenNavigation(Play play) { return RoomAction(play, "RoomBridge(Clone)", "Navigate"); }

		/// <summary>Opens the objective panel and collects the first objective's reward, which brings the coins to the given sum.</summary>
		static void CollectObjective(Play play, int coins)
		{
			play.Do("click " + Osd + "ObjectivesContainer/ObjectiveButton(Clone)", "wait 1", "click " + Osd + "ObjectivesContainer/ObjectivesPanel/ObjectiveRewardButton");
			Coins(play, coins);
		}

		/// <summary>The coins label counts to the sum (about 100 a second).</summary>
		static void Coins(Play play, int coins) { Assert.Contains("CoinsLabel: " + coins + "\n", play.WaitFor("CoinsLabel: " + coins + "\n", 15)); }

		static bool[] Mines(Play play)
		{
			bool[] mines = new bool[60];
			for (int i = 0; i < 60; i++)
				mines[i] = play.Component("UI Root/StarcoinMinefieldScreen/BoardSprite/TileButton(Clone)#" + (i + 1), "MinefieldTile").IsMine;
			return mines;
		}

		// ---- what show cannot print: colours, sprites, positions ----

		static dynamic Sprite(Play play, string path) { return play.Component(path, "UISprite"); }

		static dynamic Position(Play play, string path) { return play.Find(path).transform.localPosition; }

		static string Tint(Play play) { return play.Component("Background", "UnityEngine.Renderer").material.color.ToString(); }

		static object Color(Play play, string name) { return play.Static("UnityEngine.Color", name); }
	}
}
