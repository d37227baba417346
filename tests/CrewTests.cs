using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>The crew: routine, selection, info panel, jobs, promotion, stasis, death, customisation.</summary>
	public class CrewTests
	{
		const string Panel = "UI Root/PersonOverlay/", Status = "CharacterContainer/StatusPanel/";

		/// <summary>Loaded crew (an adult navigator and a hand-made child) are put in beds, time away credits experience, and the navigator walks to the bridge and works.</summary>
		[Fact]
		public void CrewLoadInBedsAndLiveTheirRoutine()
		{
			Play first = NewShip();
			EditCharacter(first, 0, x => x.Replace("<job>UNEMPLOYED</job>", "<job>NAVIGATOR</job>"));
			string crew = first.Read("characters.xml");
			string child = Regex.Matches(crew, "<CharacterData>.*?</CharacterData>", RegexOptions.Singleline)[2].Value;
			child = Regex.Replace(Regex.Replace(Regex.Replace(child, "<id>\\d+</id>", "<id>7</id>"), "<birthDate>.*?</birthDate>", "<birthDate>" + Ago(10) + "</birthDate>"),
				"<ageAttributesLastUpdated>\\d+", "<ageAttributesLastUpdated>5");		// a child of five
			crew = crew.Replace("</characterList>", child + "</characterList>");
			File.WriteAllText(Path.Combine(first.Data, "characters.xml"), Regex.Replace(crew, "<lastSavedTime>.*?</lastSavedTime>", "<lastSavedTime>" + Ago(2) + "</lastSavedTime>"));

			Play play = Board(new Play(first.Data, first.Cloud));
			string shown = play.Show();
			Assert.Contains("world Child(Clone)\n", shown);
			Assert.Contains("world Person(Clone)#3\n", shown);
			Assert.Matches("<job>NAVIGATOR</job>\\s*<jobExperience>\\s*<float>0</float>\\s*<float>[1-9]", Saved(play));
			play.Do("click UI Root/GenericPopup/OKButton", "tap Person(Clone)", "wait 1");
			Assert.Contains("JobLabel: Job: Navigator", play.Show());
			Assert.Contains("StatusLabel: Status: Navigating", play.WaitFor("Navigating", 30));
			Assert.DoesNotContain("Exception", play.Log);
		}

		/// <summary>A new crew saved before anyone has entered a room (the app closed just after the ship first shows) is put to bed
		/// when the next run falls in their sleep.</summary>
		[Fact]
		public void NewCrewClosedAtOnceSleepsOnTheNextRun()
		{
			Play first = new Play();
			first.Board();
			Assert.DoesNotContain("<lastTile>", first.Read("characters.xml"));
			Assert.Equal(3, Regex.Matches(first.Read("characters.xml"), "<ageAttributesLastUpdated>(18|19|20)<").Count);		// aged up to their age (18 to 20), no further
			for (int i = 0; i < 3; i++) EditCharacter(first, i, x => Regex.Replace(x, "<lastWokeTime>.*?</lastWokeTime>", "<lastWokeTime>" + Ago(0.085) + "</lastWokeTime>"));
			Play play = Board(new Play(first.Data, first.Cloud));
			play.Do("tap Person(Clone)", "wait 1");
			Assert.Contains("StatusLabel: Status: Sleeping", play.Show());
			Assert.DoesNotContain("Exception", play.Log);
		}

		/// <summary>A tap shows the info panel with its status lines; the tabs show personality and job lines; close or a tap on space hides it.</summary>
		[Fact]
		public void SelectingAPersonShowsTheInfoPanel()
		{
			Play play = Board(new Play());
			play.Do("tap Person(Clone)", "wait 1");
			string shown = play.Show();
			foreach (string line in new[] { "NameLabel: ", Status + "JobLabel: Job: Unemployed", Status + "StatusLabel: Status: ", "AgeLabel: Age: ",
				Status + "ConditionLabel: Condition: ", Status + "RelationshipLabel: Currently single", Status + "MoodLabel: Mood: Normal" })
				Assert.Contains(line, shown);

			play.Do("click " + Panel + "CharacterContainer/PersonalityTabButton");
			Assert.Contains("PersonalityPanel/DreamJobLabel: Dream job: ", play.Show());
			play.Do("click " + Panel + "CharacterContainer/JobTabButton");
			shown = play.Show();
			Assert.Matches("JobPanel/BestJobLabel: .*suited as ", shown);
			Assert.DoesNotContain("Ex-", shown);		// nothing done before: no former job
			Assert.Contains("ExperienceLabel: No current position\n", shown);

			play.Do("click " + Panel + "CloseButton");
			Assert.DoesNotContain("PersonOverlay", play.Show());
			play.Do("tap Person(Clone)#2", "wait 1");
			Assert.Contains("PersonOverlay", play.Show());
			play.Do("tap Background", "wait 1");
			Assert.DoesNotContain("PersonOverlay", play.Show());
		}

		/// <summary>An idle colonist looking for recreation walks to the club joined to the ship, not to one that no path reaches.</summary>
		[Fact]
		public void IdleColonistGoesToTheClubItCanReach()
		{
			Play play = Ship(Saves.Layout(Saves.Tile(9, 1) + Saves.Tile(3, 1) + Saves.Tile(3, -1), Saves.Tile(0, -1) + Saves.Tile(3, -1),
				Saves.Room("ROOM_CLUB", 9, 1) + Saves.Room("ROOM_CLUB", 3, 1)), Saves.Character(0, "Adam", "Smith", true, 36));
			play.Do("wait 30");
			Assert.Contains("Adam enter room ROOM_CLUB", play.Log);
		}

		/// <summary>Assign, tap the bridge: the person walks there and navigates, and the job is saved.</summary>
		[Fact]
		public void AssigningAJobSendsThePersonToWork()
		{
			Play play = Board(new Play());
			play.Do("pinch 400", "wait 3", "click UI Root/TutorialOverlay/CloseButton", "wait 1");
			play.Do("tap Person(Clone)", "wait 1", "click " + Panel + "AssignButton", "wait 1");
			Assert.Contains(Panel + "AssignButton (disabled)", play.Show());
			play.Do("tap RoomBridge(Clone)", "wait 1");
			Assert.DoesNotContain("PersonOverlay", play.Show());
			play.Do("wait 10", "tap Person(Clone)", "wait 1");
			string shown = play.Show();
			Assert.Contains("JobLabel: Job: Navigator", shown);
			Assert.Contains("StatusLabel: Status: Navigating", shown);
			Assert.Contains("<job>NAVIGATOR</job>", Saved(play));
		}

		/// <summary>A navigator one step short of promotion works, the alert comes up, a click shows "Promotion" and the rank is saved.</summary>
		[Fact]
		public void PromotionRaisesTheRank()
		{
			Play first = NewShip();
			EditCharacter(first, 0, x => Regex.Replace(x.Replace("<job>UNEMPLOYED</job>", "<job>NAVIGATOR</job>"), "(<jobExperience>\\s*<float>0</float>\\s*<float>)0", "${1}289.9"));
			Play play = Board(new Play(first.Data, first.Cloud));
			play.WaitFor("CollectAlert(Clone)", 60);
			play.Do("click UI Root/OSD/CollectAlert(Clone)");
			Assert.Contains("CollectAlert(Clone)/Label: Promotion", play.Show());
			Assert.Matches("<jobRank>\\s*<int>0</int>\\s*<int>1</int>", Saved(play));
			play.Do("wait 3", "tap Person(Clone)", "wait 1", "click " + Panel + "CharacterContainer/JobTabButton");
			string shown = play.Show();
			Assert.Contains("ExperienceLabel: Senior Navigator", shown);
			Assert.DoesNotContain("Ex-", shown);
		}

		/// <summary>Revive costs 10 a adult, charges and starts the bar; when it has run (time passed between runs) the colonist walks out and is saved.
		/// Without the coins the button is disabled.</summary>
		[Fact]
		public void RevivingAColonistFromStasis()
		{
			Play play = Board(new Play());
			play.Do("tap RoomStasis(Clone)", "wait 1", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 2");
			string shown = play.Show();
			Assert.Contains("StasisOverlay/CostLabel: 30", shown);
			string name = Regex.Match(shown, "ReviveButton/NameLabel: (.*)\n").Groups[1].Value;
			play.Do("click UI Root/StasisOverlay/ReviveButton", "wait 1");
			shown = play.Show();
			Assert.Contains("CoinsLabel: 470", shown);
			Assert.Contains("BuildProgress(Clone)/Thumb/Label: 1m 29s", shown);
			play.Do("pause", "quit");
			string ship = play.Read("ship_layout.xml");
			Assert.Contains("<inProduction>true</inProduction>", ship);
			File.WriteAllText(Path.Combine(play.Data, "ship_layout.xml"), Regex.Replace(ship, "<productionTime>[^0][^<]*</productionTime>", "<productionTime>" + Ago(0.1) + "</productionTime>"));
			string profile = Path.Combine(play.Data, "profile.xml");
			File.WriteAllText(profile, play.Read("profile.xml").Replace("<totalCoins>470</totalCoins>", "<totalCoins>35</totalCoins>"));

			play = Board(new Play(play.Data, play.Cloud));
			Assert.Contains("world Person(Clone)#4\n", play.WaitFor("Population: 4"));
			play.Do("click UI Root/GenericPopup/OKButton", "wait 10", "tap Person(Clone)#4", "wait 1");
			shown = play.Show();
			Assert.Contains("NameLabel: " + name, shown);
			Assert.Contains("StatusLabel: Status: Idle", shown);		// out of stasis, standing in the stasis room
			Assert.Contains(name.Split(' ')[0] + " enter room ROOM_STASIS", play.Log);
			Assert.Contains("<forename>" + name.Split(' ')[0] + "</forename>", Saved(play));
			Assert.DoesNotContain("Exception", play.Log);

			play.Do("click " + Panel + "CloseButton", "tap RoomStasis(Clone)", "wait 1", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "wait 1");
			shown = play.Show();
			Assert.Contains("StasisOverlay/CostLabel: 40", shown);
			Assert.Contains("StasisOverlay/ReviveButton (disabled)", shown);
		}

		/// <summary>A revive that ends between runs: the colonist walks from the stasis room to the quarters, not to the club on the way;
		/// with the quarters put away they come out into the stasis room and are saved.</summary>
		[Fact]
		public void RevivedColonistGoesToTheQuarters()
		{
			foreach (bool quarters in new[] { true, false })
			{
				string layout = Saves.Layout(Saves.Tile(3, 1) + Saves.Tile(3, -1), Saves.Tile(0, -1) + Saves.Tile(3, -1), Saves.Room("ROOM_CLUB", 3, 1));
				if (!quarters) layout = layout.Replace(Saves.Room("ROOM_SLEEPING", 0, 1), "");
				string held = Saves.Character(5, "Ida", "Wren", false, 20).Replace("CharacterData>", "holdingCharacter>");
				Play play = Ship(layout.Replace(Saves.Room("ROOM_STASIS", 0, -3), Saves.Room("ROOM_STASIS", 0, -3, extra: "<productionTime>" + Ago(0.1) + "</productionTime><inProduction>true</inProduction>" + held)));
				play.Do("wait 10");
				Assert.Contains("<forename>Ida</forename>", play.Read("characters.xml"));
				Assert.DoesNotContain("Exception", play.Log);
				if (quarters) Assert.Matches("Ida enter room ROOM_STASIS[\\s\\S]*Ida enter room ROOM_SLEEPING", play.Log);
			}
		}

		/// <summary>A very old colonist dies in the time away: removed and saved, the partner single, a marker left, and the obituary shown.</summary>
		[Fact]
		public void AnOldColonistDiesWhileAway()
		{
			Play first = NewShip();
			EditCharacter(first, 0, x => Regex.Replace(Regex.Replace(Regex.Replace(x, "<birthDate>.*?</birthDate>", "<birthDate>" + Ago(600) + "</birthDate>"),
				"<lastWokeTime>.*?</lastWokeTime>", "<lastWokeTime>" + Ago(2) + "</lastWokeTime>"), "(<aptitudes>(\\s*<int>\\d+</int>){4}\\s*<int>)\\d+", "${1}0")
				.Replace("<relationship>SINGLE</relationship>", "<relationship>PARTNER</relationship>").Replace("<partnerID>-1</partnerID>", "<partnerID>1</partnerID>"));
			EditCharacter(first, 1, x => x.Replace("<relationship>SINGLE</relationship>", "<relationship>PARTNER</relationship>").Replace("<partnerID>-1</partnerID>", "<partnerID>0</partnerID>"));
			string old = Regex.Match(first.Read("characters.xml"), "<forename>(.*?)</forename>\\s*<surname>(.*?)</surname>").Result("$1 $2");

			Play play = Board(new Play(first.Data, first.Cloud));
			string shown = play.Show();
			Assert.Contains("GenericPopup/HeaderLabel: Obituaries", shown);
			Assert.Contains("passed away: /  / " + old, shown);
			Assert.DoesNotContain("world Person(Clone)#3", shown);
			Assert.NotNull(play.Static("UnityEngine.GameObject", "Find", "DeathMarker(Clone)"));
			string crew = Saved(play);
			Assert.DoesNotMatch("<forename>" + old.Split(' ')[0] + "</forename>\\s*<surname>" + old.Split(' ')[1], crew);
			Assert.DoesNotContain("<relationship>PARTNER</relationship>", crew);
			Assert.Equal(2, Regex.Matches(crew, "<partnerID>-1</partnerID>").Count);
		}

		/// <summary>Customising previews the hair style; Apply without the upgrade offers it and goes to the shop's upgrade page; with it owned the change is applied and saved.</summary>
		[Fact]
		public void CustomisingAColonist()
		{
			Play play = Board(new Play());
			string box = "UI Root/CustomisationScreen/BoxSprite/";
			play.Do("tap Person(Clone)", "wait 1", "click " + Panel + "CustomiseButton", "wait 1");
			string before = Regex.Match(play.Show(), "HairStyleLabel: (.*)\n").Groups[1].Value;
			play.Do("set " + box + "ForenameInput Zed", "set " + box + "SkinSlider 0", "click " + box + "HairStyleNextButton", "click " + box + "ColourPickerSprite");
			Assert.NotEqual(before, Regex.Match(play.Show(), "HairStyleLabel: (.*)\n").Groups[1].Value);
			play.Do("click UI Root/CustomisationScreen/ApplyButton");
			Assert.Contains("GenericPopup/HeaderLabel: Upgrade to Premium", play.Show());
			play.Do("click UI Root/GenericPopup/OKButton", "wait 1");
			Assert.Contains("UI Root/ShopScreen/UpgradeBox/UpgradeButton", play.Show());
			Assert.DoesNotContain("Zed", play.Show());

			play.Static("Soomla.StoreInventory", "SetOwnedForTest", "premium_upgrade", true);
			play.Do("click UI Root/ShopScreen/CloseButton", "wait 1", "click " + Panel + "CustomiseButton", "wait 1",
				"set " + box + "ForenameInput Zed", "set " + box + "SkinSlider 0", "click UI Root/CustomisationScreen/ApplyButton", "wait 1");
			Assert.Contains("NameLabel: Zed ", play.Show());
			string crew = Saved(play);
			Assert.Contains("<forename>Zed</forename>", crew);
			Assert.Contains("<skinLightness>0.5</skinLightness>", crew);
		}

		// ---- helpers ----

		/// <summary>Connects, plays and reads through the first two intro pages (the third lets the ship be used).</summary>
		static Play Board(Play play)
		{
			play.Board();
			if (play.Show().Contains("ContinueButton"))
				play.Do("click UI Root/IntroOverlay/TextPanel/ContinueButton", "click UI Root/IntroOverlay/TextPanel/ContinueButton", "wait 1");
			return play;
		}

		/// <summary>A first run that makes and saves a new ship, ended so that its saves can be edited before the next run.</summary>
		static Play NewShip()
		{
			Play first = Board(new Play());
			first.Do("pause", "wait 6", "quit");
			return first;
		}

		/// <summary>Plays a hand-made ship and crew, intro over and every tip seen.</summary>
		static Play Ship(string layout, params string[] crew)
		{
			return Play.Aboard("<Profile><introEnabled>false</introEnabled>" + Saves.AllTipsSeen + "</Profile>", layout, Saves.Characters(crew));
		}

		static void EditCharacter(Play play, int index, Func<string, string> edit)
		{
			string path = Path.Combine(play.Data, "characters.xml");
			string xml = play.Read("characters.xml");
			Match m = Regex.Matches(xml, "<CharacterData>.*?</CharacterData>", RegexOptions.Singleline)[index];
			File.WriteAllText(path, xml.Substring(0, m.Index) + edit(m.Value) + xml.Substring(m.Index + m.Length));
		}

		/// <summary>The app sent to the background, which saves everything; the saved crew.</summary>
		static string Saved(Play play) { play.Do("pause", "wait 6"); return play.Read("characters.xml"); }

		static string Ago(double hours) { return DateTime.Now.AddHours(-hours).ToString("o"); }
	}
}
