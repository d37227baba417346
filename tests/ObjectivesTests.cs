using System.IO;
using Xunit;

namespace Tests
{
	public class ObjectivesTests
	{
		const string Osd = "UI Root/OSD/", Panel = Osd + "ObjectivesContainer/ObjectivesPanel/", Button = Osd + "ObjectivesContainer/ObjectiveButton(Clone)";
		const string Reward = Panel + "ObjectiveRewardButton", Tutorial = "UI Root/TutorialOverlay/";

		/// <summary>A ship from a hand-made profile (the parts inside Profile), intro over; the game makes the rest.</summary>
		static Play Ship(string profile, string data = null)
		{
			data ??= Play.NewFolder();
			File.WriteAllText(Path.Combine(data, "profile.xml"), "<Profile>" + profile + "<introEnabled>false</introEnabled></Profile>");
			Play play = new Play(data);
			play.Board();
			play.Do("wait 3");
			return play;
		}

		static string Objectives(string finished, string active)
		{
			return "<finishedObjectives>" + Ints(finished) + "</finishedObjectives><activeObjectives>" + Ints(active) + "</activeObjectives>";
		}

		static string Ints(string list)
		{
			string xml = "";
			foreach (string n in list.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) xml += "<int>" + n + "</int>";
			return xml;
		}

		/// <summary>The sprite name of a UI object, or "" while it is hidden.</summary>
		static string Sprite(Play play, string path)
		{
			dynamic sprite = play.Component(path, "UISprite");
			return sprite.gameObject.activeInHierarchy ? sprite.spriteName : "";
		}

		/// <summary>Quits a first run, edits the saved ship (each pattern replaced by the text after it), and starts again on the same saves.</summary>
		static Play Rebuilt(Play first, params string[] edits)
		{
			first.Do("quit");
			string layout = Path.Combine(first.Data, "ship_layout.xml");
			for (int i = 0; i < edits.Length; i += 2)
				File.WriteAllText(layout, System.Text.RegularExpressions.Regex.Replace(first.Read("ship_layout.xml"), edits[i], edits[i + 1]));
			Play play = new Play(first.Data, first.Cloud);
			play.Board();
			play.Do("wait 3");
			return play;
		}

		/// <summary>Plays the open minefield until a coin is found, then banks it.</summary>
		static string BankACoin(Play play)
		{
			const string Field = "UI Root/StarcoinMinefieldScreen/";
			for (int i = 1; ; i++)
			{
				play.Do("click " + Field + "ConfirmSprite/StartButton", "click " + Field + "BoardSprite/TileButton(Clone)#" + i, "wait 0.5");
				if (play.Show().Contains("1/50 coins found")) return play.Do("click " + Field + "CollectButton", "wait 1", "show");
				play.Do("click UI Root/GenericPopup/OKButton", "wait 1");
			}
		}

		static int Coins(Play play)
		{
			return int.Parse(System.Text.RegularExpressions.Regex.Match(play.Show(), "CoinsLabel: (\\d+)").Groups[1].Value);
		}

		/// <summary>The saved tutorialsSeen flag of that tip, "true" or "false", once the profile's save (at most every 5 s) has run.</summary>
		static string TipSeen(Play play, int tip)
		{
			play.Do("wait 6");
			string seen = play.Read("profile.xml").Split("<tutorialsSeen>")[1];
			return System.Text.RegularExpressions.Regex.Matches(seen, "<boolean>(\\w+)</boolean>")[tip].Groups[1].Value;
		}

		/// <summary>Edits for Rebuilt: a structure tile and a room on it (extra: more RoomData, e.g. construction) added to the saved ship.</summary>
		static string[] RoomOnNewTile(int col, int row, string room, string extra = "")
		{
			string tile = string.Format(System.Globalization.CultureInfo.InvariantCulture, "<TileData><tilePos><x>{0}</x><y>{1}</y><z>1</z></tilePos><gridCol>{2}</gridCol><gridRow>{3}</gridRow></TileData>",
				1.28f * (col + row), 0.96f * (col - row), col, row);
			return new[] { "</structureTiles>", tile + "</structureTiles>", "</rooms>", "<RoomData><gridCol>" + col + "</gridCol><gridRow>" + row + "</gridRow><roomID>" + room + "</roomID>" + extra + "</RoomData></rooms>" };
		}

		/// <summary>Taps a person, Assign, then the room; waits for the panel to go.</summary>
		static void Assign(Play play, string person, string room)
		{
			play.Do("tap " + person, "wait 1", "click UI Root/PersonOverlay/AssignButton", "tap " + room, "wait 3");
		}

		/// <summary>Saved active objectives come back as buttons with their task icons; a completed one has a tick.</summary>
		[Fact]
		public void ActiveObjectivesShowAsButtonsWithTicks()
		{
			Play play = Ship(Objectives("", "1 2 19"));
			string shown = play.Show();
			Assert.Contains("button " + Button + "#3\n", shown);
			Assert.Equal(new[] { "shopCatRoom", "staffTask", "navTask" }, new[] { Sprite(play, Button + "/TaskSprite"), Sprite(play, Button + "#2/TaskSprite"), Sprite(play, Button + "#3/TaskSprite") });
			Assert.Equal("tickIcon", Sprite(play, Button + "/StarSprite"));
			Assert.Equal("newIcon", Sprite(play, Button + "#2/StarSprite"));
			Assert.DoesNotContain("Exception", play.Log);
		}

		/// <summary>A button opens the panel with subject and text, "Collect" or "How?"; the same button again closes it.</summary>
		[Fact]
		public void ObjectivePanelShowsTheObjectiveAndClosesOnSecondClick()
		{
			Play play = Ship(Objectives("", "1 2"));
			string done = play.Do("click " + Button, "show");
			Assert.Contains("ObjectiveHeader: Connect the Bridge\n", done);
			Assert.Contains("ObjectiveRewardButton/Label: Collect\n", done);
			string open = play.Do("click " + Button + "#2", "show");
			Assert.Contains("ObjectiveHeader: Bridge Crew\n", open);
			Assert.Contains("ObjectiveLabel: Someone has to steer.", open);
			Assert.Contains("ObjectiveRewardButton/Label: How?\n", open);
			Assert.DoesNotContain("ObjectiveHeader", play.Do("click " + Button + "#2", "show"));
		}

		/// <summary>Collect pays and saves the coins, finishes the objective, fills the free slots and slides in shop and settings.</summary>
		[Fact]
		public void CollectPaysAndBringsTheNextObjectives()
		{
			Play play = Ship(Objectives("", "1 -1 -1"));
			Assert.DoesNotContain("ShopButton", play.Show());
			play.Do("click " + Button, "click " + Reward);
			string shown = play.WaitFor("CoinsLabel: 550");
			Assert.Contains("CoinsLabel: 550\n", shown);
			Assert.Contains("button " + Osd + "ShopButton\n", shown);
			Assert.Contains("button " + Osd + "SettingsButton\n", shown);
			Assert.Contains("button " + Button + "#2\n", shown);
			Assert.DoesNotContain("button " + Button + "#3\n", shown);
			Assert.Contains("ObjectiveHeader: Engine Room\n", play.Do("click " + Button + "#2", "show"));
			string profile = play.Read("profile.xml");
			Assert.Contains("<totalCoins>550</totalCoins>", profile);
			Assert.Contains("<finishedObjectives>\n    <int>1</int>\n  </finishedObjectives>", profile);
			Assert.Contains("<activeObjectives>\n    <int>2</int>\n    <int>3</int>\n    <int>-1</int>", profile);
		}

		/// <summary>"How?" on an unfinished objective shows the tip for its first criterion; Close hides it.</summary>
		[Fact]
		public void HowShowsTheTipForTheFirstCriterion()
		{
			Play play = Ship(Objectives("1 2 3", "5 8 4"));
			string tip = play.Do("click " + Button, "click " + Reward, "wait 1", "show");
			Assert.Contains("TutorialOverlay/HeaderLabel: Placing Rooms\n", tip);
			Assert.DoesNotContain("ObjectiveHeader", tip);
			Assert.DoesNotContain("TutorialOverlay", play.Do("click " + Tutorial + "CloseButton", "wait 1", "show"));
			Assert.Contains("TutorialOverlay/HeaderLabel: Population\n", play.Do("click " + Button + "#2", "click " + Reward, "wait 1", "show"));
			Assert.Equal("true", TipSeen(play, 4));		// PLACING_ROOMS
		}

		/// <summary>A new profile shows the intro; Continue steps it, zooming in ends it with the objectives tip, saved as done.</summary>
		[Fact]
		public void IntroStepsAndEndsWhenZoomingIn()
		{
			Play play = new Play();
			play.Board();
			string intro = play.Do("wait 3", "show");
			Assert.Contains("IntroOverlay/TextPanel/MainLabel: It is time to forget about Earth.", intro);
			Assert.DoesNotContain(Button, intro);
			Assert.Contains("MainLabel: You are responsible", play.Do("click UI Root/IntroOverlay/TextPanel/ContinueButton", "show"));
			string zoom = play.Do("click UI Root/IntroOverlay/TextPanel/ContinueButton", "show");
			Assert.Contains("ZoomLabel: Pinch to zoom", zoom);
			Assert.DoesNotContain("ContinueButton", zoom);
			string after = play.Do("pinch 400", "wait 2", "show");
			Assert.DoesNotContain("IntroOverlay", after);
			Assert.Contains("TutorialOverlay/HeaderLabel: Getting Started\n", after);
			Assert.Contains("button " + Button + "\n", after);
			play.Do("wait 6");		// the profile saves at most every 5 s
			Assert.Contains("<introEnabled>false</introEnabled>", play.Read("profile.xml"));
		}

		/// <summary>A tip shows once and is saved as seen; Close hides it; with tutorials off in the settings none shows.</summary>
		[Fact]
		public void TutorialsShowOnceAndNotWhenDisabled()
		{
			const string Navigate = "click UI Root/RoomOverlay/RoomButton(Clone)#2", CloseNav = "click UI Root/NavigationOverlay/CloseButton";
			Play play = Ship(Objectives("1 2", "4 3 -1"));
			string tip = play.Do("tap RoomBridge(Clone)", "click " + Tutorial + "CloseButton", "wait 1", Navigate, "wait 1", "show");
			Assert.Contains("TutorialOverlay/HeaderLabel: Navigation\n", tip);
			Assert.DoesNotContain("TutorialOverlay", play.Do("click " + Tutorial + "CloseButton", "wait 1", "show"));
			Assert.DoesNotContain("TutorialOverlay", play.Do(CloseNav, "wait 1", "tap RoomBridge(Clone)", Navigate, "wait 1", "show"));
			Assert.Equal("true", TipSeen(play, 8));		// NAVIGATION

			Play off = new Play();
			off.WaitFor("Connection successful");
			off.Do("click UI Root/LoadingScreen/SettingsButton", "click UI Root/SettingsScreen/BoxSprite/TutorialCheckbox", "click UI Root/SettingsScreen/CloseButton", "wait 1");
			Assert.Contains("<tutorialsEnabled>false</tutorialsEnabled>", off.Read("settings.xml"));
			off.Do("click UI Root/LoadingScreen/RadarButton", "wait 3", "click UI Root/IntroOverlay/TextPanel/ContinueButton", "click UI Root/IntroOverlay/TextPanel/ContinueButton", "pinch 400", "wait 2");
			Assert.DoesNotContain("TutorialOverlay", off.Do("tap RoomBridge(Clone)", "wait 1", Navigate, "wait 1", "show"));
		}

		/// <summary>The date label shows the game year and month since the save was made (two real hours a year).</summary>
		[Fact]
		public void DateLabelShowsGameYearAndMonth()
		{
			string data = Play.NewFolder(), cloud = Play.NewFolder();
			string made = System.DateTimeOffset.Now.AddMinutes(-215).ToString("o");
			File.WriteAllText(Path.Combine(cloud, "SaveObject.42.json"), "{\"CreatedAt\":\"" + made + "\",\"UpdatedAt\":\"" + made + "\",\"Values\":{}}");
			File.WriteAllText(Path.Combine(data, "profile.xml"), "<Profile><introEnabled>false</introEnabled><parseObjectID>42</parseObjectID></Profile>");
			Play play = new Play(data, cloud);
			play.Board();
			Assert.Contains("TimeLabel: 3001 Oct\n", play.Do("wait 3", "show"));
		}

		/// <summary>The minefield's reward popup: Close pays nothing (the minefield test collects).</summary>
		[Fact]
		public void RewardPopupClosePaysNothing()
		{
			Play play = Rebuilt(Ship(Objectives("1 2 5 6", "7 -1 -1") + Saves.AllTipsSeen), "ROOM_STASIS", "ROOM_MINE");
			play.Do("tap RoomMine(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1");
			Assert.Contains("RewardPopup/RewardLabel: x 1\n", BankACoin(play));
			int coins = Coins(play);
			Assert.DoesNotContain("RewardPopup", play.Do("click UI Root/RewardPopup/CloseButton", "wait 1", "show"));
			Assert.Equal(coins, Coins(play));
		}

		/// <summary>Crew assigned and navigation opened complete their objectives and tick their buttons; others stay open.</summary>
		[Fact]
		public void PlayCompletesTheObjectivesItsEventsName()
		{
			Play play = Ship(Objectives("1", "2 4 3") + Saves.AllTipsSeen);
			play.Do("tap Person(Clone)", "click UI Root/PersonOverlay/AssignButton", "tap RoomBridge(Clone)", "wait 20");
			Assert.Equal(new[] { "tickIcon", "newIcon", "newIcon" }, new[] { Sprite(play, Button + "/StarSprite"), Sprite(play, Button + "#2/StarSprite"), Sprite(play, Button + "#3/StarSprite") });
			play.Do("click UI Root/PersonOverlay/CloseButton", "tap RoomBridge(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1");
			Assert.Equal("tickIcon", Sprite(play, Button + "#2/StarSprite"));
			Assert.Equal("newIcon", Sprite(play, Button + "#3/StarSprite"));
			Assert.Contains("ObjectiveRewardButton/Label: How?", play.Do("click UI Root/NavigationOverlay/CloseButton", "wait 1", "click " + Button + "#3", "show"));
		}

		/// <summary>A revived colonist brings the population to 4: grade 2 with its popup, rank and population shown and saved.</summary>
		[Fact]
		public void PopulationOfFourRaisesTheShipGrade()
		{
			Play first = Ship(Objectives("1 2 3", "8 -1 -1") + Saves.AllTipsSeen);
			Assert.DoesNotContain("RankLabel", first.Do("tap RoomStasis(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1", "click UI Root/StasisOverlay/ReviveButton", "wait 6", "show"));
			Play play = Rebuilt(first, "<productionTime>[^<]*</productionTime>\\s*<inProduction>true", "<productionTime>2000-01-01T00:00:00</productionTime><inProduction>true");
			string shown = play.Show();
			Assert.Contains("GenericPopup/HeaderLabel: New Grade Achieved\n", shown);
			Assert.Contains("RankSprite/RankLabel: 2\n", shown);
			Assert.Contains("RankSprite/TargetsLabel: Population: 4\n", shown);
			Assert.Equal(145, (int)play.Component(Osd + "RankSprite/ProgressSprite", "UISprite").width);
			Assert.Contains("<populationGrade>1</populationGrade>", play.Read("profile.xml"));
			Assert.Equal("tickIcon", Sprite(play, Button + "/StarSprite"));
		}

		/// <summary>A deck tile to the engine and an engineer, a club finishing construction and its performer, then a job for the last
		/// idle colonist complete "Engine Room", "Music Club" and "Idle Hands" (which came in because someone was unemployed).</summary>
		[Fact]
		public void BuildingAndStaffingCompleteTheirObjectives()
		{
			System.DateTime started = System.DateTime.Now.AddSeconds(-190);		// a club takes 200 s
			Play play = Rebuilt(Ship(Objectives("1 2 4 5 6 7 8", "3 10 -1") + Saves.AllTipsSeen),
				RoomOnNewTile(3, 1, "ROOM_CLUB", "<constructionTime>" + started.ToString("o") + "</constructionTime><underConstruction>true</underConstruction>"));
			Assert.Contains("ObjectiveHeader: Idle Hands\n", play.Do("click " + Button + "#3", "show"));		// seen now: no star
			play.Do("click " + Button + "#3");
			System.Threading.Thread.Sleep(started.AddSeconds(200.5) - System.DateTime.Now);
			play.Do("wait 1", "click UI Root/OSD/ShopButton", "click UI Root/ShopScreen/CategoriesContainer/CategoryButton2", "click UI Root/ShopScreen/ScrollMenuPanel/ItemButton(Clone)#2",
				"tap TileStructure(Clone)#5", "click UI Root/RoomOverlay/RoomButton(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1");
			Assert.DoesNotContain("BuildProgress", play.Show());
			Assign(play, "Person(Clone)", "RoomEngine(Clone)");
			Assign(play, "Person(Clone)#2", "RoomClub(Clone)");
			play.Do("wait 20");
			Assert.Equal(new[] { "tickIcon", "tickIcon", "" }, new[] { Sprite(play, Button + "/StarSprite"), Sprite(play, Button + "#2/StarSprite"), Sprite(play, Button + "#3/StarSprite") });
			Assign(play, "Person(Clone)#3", "RoomBridge(Clone)");
			play.Do("wait 20");
			Assert.Equal("tickIcon", Sprite(play, Button + "#3/StarSprite"));
		}

		/// <summary>The ship grade reached in play brings "Laboratory" only when a collect frees a slot; a researcher completes it.
		/// "Probe Network" needs a second probe out at the same time.</summary>
		[Fact]
		public void GradeBringsTheLabAndTwoProbesCompleteTheNetwork()
		{
			string space = "<spaceObjects><SpaceObject><galaxyPosition><x>3</x><y>1</y></galaxyPosition></SpaceObject><SpaceObject><galaxyPosition><x>1</x><y>3</y></galaxyPosition></SpaceObject></spaceObjects>";
			Play first = Ship(Objectives("2 3 4 5 6 7 8 9 10 11 12 13 14 15 16 17 19", "1 -1 -1") + Saves.AllTipsSeen + space + "<firstProbeDeployed>true</firstProbeDeployed>");
			first.Do("tap RoomStasis(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1", "click UI Root/StasisOverlay/ReviveButton", "wait 6");
			System.DateTime started = System.DateTime.Now.AddSeconds(-95);		// the revive resumes as 100 s
			string[] edits = RoomOnNewTile(3, 1, "ROOM_LAB");
			Play play = Rebuilt(first, edits[0], edits[1], edits[2], edits[3], "<productionTime>[^<]*</productionTime>\\s*<inProduction>true",
				"<productionTime>" + started.ToString("o") + "</productionTime><inProduction>true");
			Assert.DoesNotContain("New Grade", play.Show());
			System.Threading.Thread.Sleep(started.AddSeconds(100.5) - System.DateTime.Now);
			play.WaitFor("New Grade Achieved");
			Assert.DoesNotContain(Button + "#3", play.Do("click UI Root/GenericPopup/OKButton", "wait 1", "show"));
			play.Do("click " + Button, "click " + Reward, "wait 3");
			Assert.Contains("ObjectiveHeader: Laboratory\n", play.Do("click " + Button + "#2", "show"));
			play.Do("click " + Button + "#2");
			Assign(play, "Person(Clone)", "RoomLab(Clone)");
			Assign(play, "Person(Clone)#2", "RoomBridge(Clone)");
			play.Do("wait 20");
			Assert.Equal("tickIcon", Sprite(play, Button + "#2/StarSprite"));

			const string Nav = "UI Root/NavigationOverlay/";
			play.Do("tap RoomBridge(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1", "click " + Nav + "RadarSprite/TargetButton1", "click " + Nav + "ProbePopup/OKButton", "wait 1");
			Assert.NotEqual("tickIcon", Sprite(play, Button + "/StarSprite"));
			play.Do("click " + Nav + "RadarSprite/TargetButton2", "click " + Nav + "ProbePopup/OKButton", "wait 1");
			Assert.Equal("tickIcon", Sprite(play, Button + "/StarSprite"));
		}
	}
}
