using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>Dates, private time, pregnancy and birth, school and growing up, on a hand-made ship: the starting
	/// column plus a club, a private room and a class room beside it. Game time follows the real clock (one game
	/// year is two real hours), so each stage is saved as begun just short of its end.</summary>
	public class FamilyTests
	{
		const string Overlay = "label UI Root/PersonOverlay/CharacterContainer/";

		/// <summary>Dating, at full compatibility, turns into a partnership after a quarter game year (30 real minutes).</summary>
		[Fact]
		public void DatingCoupleBecomesPartners()
		{
			Play play = Ship(11, Adult(0, "Adam", "Smith", true, 36, "DATING", 1, Minutes(30)), Adult(1, "Eve", "Jones", false, 30, "DATING", 0, Minutes(30)));
			play.Do("tap Person(Clone)", "wait 0.5");
			Assert.Contains(Overlay + "StatusPanel/RelationshipLabel: Dating: Eve Jones", play.Show());
			Assert.Contains(Overlay + "StatusPanel/RelationshipLabel: Partner: Eve Jones", play.WaitFor("Partner: Eve", 1200));
			play.Do("wait 6");
			Assert.Equal(2, Regex.Matches(play.Read("characters.xml"), "<relationship>PARTNER<").Count);
		}

		/// <summary>The club's Dating action: adults listed, the performer on stage can't be picked, a poor match keeps
		/// OK disabled, a good one arranges the date; with no performer the venue says so.</summary>
		[Fact]
		public void ClubArrangesADate()
		{
			Play play = Ship(11, Adult(0, "Adam", "Smith", true, 36), Adult(1, "Eve", "Jones", false, 30), Adult(2, "Bob", "Hill", true, 40),
				Adult(3, "Pat", "Doe", true, 40, job: "PERFORMER"), Child(4, "Kim", 10));
			play.Do("wait 30");
			string shown = Dialog(play, "RoomClub(Clone)", "Dating");
			const string list = "UI Root/DateOverlay/ListContainer/";
			string[] names = { "Adam Smith", "Eve Jones", "Bob Hill", "Pat Doe" };
			for (int i = 0; i < names.Length; i++)
				Assert.Contains(list + "ScrollView1/Item1Button(Clone)" + (i == 0 ? "" : "#" + (i + 1)) + "/ItemLabel: " + names[i], shown);
			Assert.DoesNotContain("Kim", shown);
			Assert.Contains(list + "Info1Label: Age: 36", shown);

			play.Do("click " + list + "ScrollView2/Item2Button(Clone)#4");
			Assert.Contains(list + "Character2Label: Adam Smith", play.Show());
			play.Do("click " + list + "ScrollView2/Item2Button(Clone)#3");
			shown = play.Show();
			Assert.Contains("label UI Root/DateOverlay/Heart/Label: 0%", shown);
			Assert.Contains("button UI Root/DateOverlay/OKButton (disabled)", shown);
			play.Do("click " + list + "ScrollView2/Item2Button(Clone)#2");
			shown = play.Show();
			Assert.Contains(list + "Info2Label: Age: 30", shown);
			Assert.Contains("label UI Root/DateOverlay/Heart/Label: 100%", shown);
			play.Do("click UI Root/DateOverlay/OKButton", "wait 6", "click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			shown = play.Show();
			Assert.DoesNotContain("DateOverlay", shown);
			Assert.Contains("ObjectiveRewardButton/Label: Collect", shown);
			string saved = play.Read("characters.xml");
			Assert.Contains("<relationship>DATING</relationship>\n      <partnerID>1</partnerID>", saved.Replace("\r", ""));
			Assert.Contains("<relationship>DATING</relationship>\n      <partnerID>0</partnerID>", saved.Replace("\r", ""));

			play = Ship(11, Adult(0, "Adam", "Smith", true, 36), Adult(1, "Eve", "Jones", false, 30));
			Assert.Contains("DateOverlay/UnstaffedPanel/Label: There is currently no show playing at this venue", Dialog(play, "RoomClub(Clone)", "Dating"));
		}

		/// <summary>The performer leaves the stage while a good match is picked: the list gives way to the notice and OK is disabled.</summary>
		[Fact]
		public void DateCannotBeArrangedOnceTheShowEnds()
		{
			Play play = Ship(11, Adult(0, "Adam", "Smith", true, 36), Adult(1, "Eve", "Jones", false, 30), Adult(2, "Pat", "Doe", true, 40, job: "PERFORMER"));
			play.Do("wait 30");
			Dialog(play, "RoomClub(Clone)", "Dating");
			play.Do("click UI Root/DateOverlay/ListContainer/ScrollView2/Item2Button(Clone)#2");
			Assert.Contains("button UI Root/DateOverlay/OKButton\n", play.Show());
			string shown = play.WaitFor("no show playing", 600);
			Assert.Contains("DateOverlay/UnstaffedPanel/Label: There is currently no show playing at this venue", shown);
			Assert.Contains("button UI Root/DateOverlay/OKButton (disabled)", shown);
		}

		/// <summary>The private room's Booking lists couples; OK sends them there, and the woman comes back pregnant.</summary>
		[Fact]
		public void PrivateTimeLeadsToPregnancy()
		{
			Play play = Ship(14, Adult(0, "Adam", "Smith", true, 36, "PARTNER", 1), Adult(1, "Eve", "Jones", false, 30, "PARTNER", 0), Adult(2, "Bob", "Hill", true, 40));
			string shown = Dialog(play, "RoomPrivate(Clone)", "Booking");
			Assert.Contains("label UI Root/PrivateTimeOverlay/ScrollView/ItemButton(Clone)/ItemLabel: Adam and Eve\n", shown);
			Assert.DoesNotContain("ItemButton(Clone)#2", shown);
			play.Do("click UI Root/PrivateTimeOverlay/OKButton", "wait 10");
			Assert.Contains("PrivateTimeOverlay/UnavailableLabel: This room is already in use", Dialog(play, "RoomPrivate(Clone)", "Booking"));
			play.Do("click UI Root/PrivateTimeOverlay/CloseButton", "wait 1", "click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			Assert.Contains("ObjectiveRewardButton/Label: Collect", play.Show());
			play.Do("wait 300");
			Assert.Contains("<relationship>PREGNANT</relationship>", play.Read("characters.xml"));
		}

		/// <summary>Maternity clothes until the baby comes (three quarters of a game year), then the baby is carried and
		/// BABY_BORN completes "Little One".</summary>
		[Fact]
		public void PregnancyEndsWithABaby()
		{
			Play play = Ship(15, Adult(0, "Adam", "Smith", true, 36, "PARTNER", 1), Adult(1, "Eve", "Jones", false, 30, "PREGNANT", 0, Minutes(90)));
			Assert.Equal("clothesPregnant", Sprite(play, "Person(Clone)#2/clothes"));
			play.Do("click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			Assert.Contains("ObjectiveRewardButton/Label: How?", play.Show());
			play.Do("click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			for (int i = 0; i < 1200 && Sprite(play, "Person(Clone)#2/clothes") == "clothesPregnant"; i++) play.Do("wait 1");
			Assert.Equal("clothesUnemployed", Sprite(play, "Person(Clone)#2/clothes"));
			play.Do("click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			Assert.Contains("ObjectiveRewardButton/Label: Collect", play.Show());
			Assert.True(((dynamic)play.Find("Person(Clone)#2/baby")).activeSelf);
		}

		/// <summary>Four game years after the baby arrives a child is born with the family surname, goes to the quarters
		/// and is saved.</summary>
		[Fact]
		public void ChildIsBornToTheFamily()
		{
			Play play = Ship(15, Adult(0, "Bob", "Hill", true, 36, "PARTNER", 1), Adult(1, "Ann", "Moss", false, 30, "WITH_BABY", 0, Minutes(480)));
			Assert.DoesNotContain("Child(Clone)", play.Show());
			Assert.Contains("world Child(Clone)\n", play.WaitFor("Child(Clone)", 1200));
			play.Do("tap Child(Clone)", "wait 0.5");
			string shown = play.WaitFor("Status: Sleeping", 60);
			Assert.Matches(Overlay + "NameLabel: \\w+ Hill\n", shown);
			Assert.Contains(Overlay + "AgeLabel: Age: 4\n", shown);
			Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Sleeping", shown);
			Assert.Equal(2, Regex.Matches(play.Read("characters.xml"), "<surname>Hill<").Count);
			Assert.DoesNotContain("Exception", play.Log);
		}

		/// <summary>Two children born in one frame, both baby stages having ended while the game was closed, both go to the quarters.</summary>
		[Fact]
		public void TwoNewbornsInOneFrameBothGoToTheQuarters()
		{
			Play play = Ship(15, Adult(0, "Bob", "Hill", true, 36, "PARTNER", 1), Adult(1, "Ann", "Moss", false, 30, "WITH_BABY", 0, Minutes(490)),
				Adult(2, "Tom", "Cole", true, 36, "PARTNER", 3), Adult(3, "Sue", "Park", false, 30, "WITH_BABY", 2, Minutes(490)));
			foreach (string child in new[] { "Child(Clone)", "Child(Clone)#2" })
			{
				play.Do("tap " + child, "wait 0.5");
				Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Sleeping", play.WaitFor("Status: Sleeping", 60));
			}
		}

		/// <summary>A newborn saved on its way to the quarters resumes its day when the game is closed at once and played again
		/// a minute later, while it would be at school.</summary>
		[Fact]
		public void NewbornResumesItsDayOnTheNextRun()
		{
			Play play = Ship(15, Adult(0, "Bob", "Hill", true, 36, "PARTNER", 1), Adult(1, "Ann", "Moss", false, 30, "WITH_BABY", 0, Minutes(480)));
			play.WaitFor("Child(Clone)", 1200);
			string path = Path.Combine(play.Data, "characters.xml");
			File.WriteAllText(path, Regex.Replace(play.Read("characters.xml"), "<(lastWokeTime|lastSavedTime)>(.*?)<", m => $"<{m.Groups[1]}>{Saves.Time(DateTime.Parse(m.Groups[2].Value).AddMinutes(-1))}<"));
			play = new Play(play.Data, play.Cloud);
			play.Board();
			play.Do("wait 3", "tap Child(Clone)", "wait 0.5");
			Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Idle", play.Show());
			Assert.Contains(": resume studying", play.Log);
			Assert.DoesNotContain("Exception", play.Log);
		}

		/// <summary>A child studies while the class room has its teacher (CHILD_START_LESSON completes "School Day"),
		/// collects an aptitude at the study cap, and goes back to the quarters once the teacher is assigned elsewhere.</summary>
		[Fact]
		public void ChildStudiesWithATeacher()
		{
			Play play = Ship(17, Adult(0, "Tess", "Smith", false, 36, job: "TEACHER"), Child(1, "Kim", 10, 289.99f));
			play.Do("wait 30", "tap Child(Clone)", "wait 0.5");
			Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Studying", play.Show());
			play.Do("click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)");
			Assert.Contains("ObjectiveRewardButton/Label: Collect", play.Show());
			play.Do("click UI Root/OSD/ObjectivesContainer/ObjectiveButton(Clone)", "click UI Root/OSD/CollectAlert(Clone)", "wait 0.5");
			Assert.Contains("label UI Root/OSD/CollectAlert(Clone)/Label: Attribute / Increase", play.Show());
			play.Do("wait 6");
			Assert.DoesNotContain("CollectAlert", play.Show());		// study starts again from nothing
			Assert.Contains("<aptitudes>\n        <int>5</int>\n        <int>5</int>\n        <int>5</int>", Saved(play, "Tess"));
			Assert.DoesNotContain("<aptitudes>\n        <int>5</int>\n        <int>5</int>\n        <int>5</int>", Saved(play, "Kim"));

			play.Do("tap Person(Clone)", "wait 0.5", "click UI Root/PersonOverlay/AssignButton", "tap RoomEngine(Clone)", "wait 1", "tap Child(Clone)", "wait 0.5");
			Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Walking", play.Show());
			Assert.Contains(Overlay + "StatusPanel/StatusLabel: Status: Sleeping", play.WaitFor("Status: Sleeping", 60));
		}

		/// <summary>A child turning 16 becomes an adult in place, keeping name and data, and can be given a job.</summary>
		[Fact]
		public void ChildGrowsUpAndTakesAJob()
		{
			Play play = Ship(11, Adult(0, "Tess", "Smith", false, 36), Child(1, "Kim", 16 - 20 / 7200.0));
			Assert.Contains("world Child(Clone)\n", play.Show());
			string shown = play.WaitFor("Person(Clone)#2", 1200);
			Assert.DoesNotContain("Child(Clone)", shown);
			play.Do("tap Person(Clone)#2", "wait 0.5");
			shown = play.Show();
			Assert.Contains(Overlay + "NameLabel: Kim Lee", shown);
			Assert.Contains(Overlay + "AgeLabel: Age: 16", shown);
			play.Do("click UI Root/PersonOverlay/AssignButton", "tap RoomEngine(Clone)", "wait 30", "tap Person(Clone)#2", "wait 0.5");
			Assert.Contains(Overlay + "StatusPanel/JobLabel: Job: Engineer", play.Show());
			play.Do("wait 6");
			Assert.Contains("<job>ENGINEER</job>", Saved(play, "Kim"));
			Assert.Contains("<surname>Lee</surname>", Saved(play, "Kim"));
		}

		// ---- set-up ----

		/// <summary>Writes the crew, the ship and a profile with that objective active (those before it done), then plays.</summary>
		static Play Ship(int objective, params string[] crew)
		{
			string done = "";
			for (int i = 1; i < objective; i++) done += "<int>" + i + "</int>";
			return Play.Aboard("<Profile><introEnabled>false</introEnabled><populationGrade>9</populationGrade>" + Saves.AllTipsSeen
				+ "<finishedObjectives>" + done + "</finishedObjectives><activeObjectives><int>" + objective + "</int><int>-1</int><int>-1</int></activeObjectives></Profile>",
				Saves.Layout(Saves.Tile(3, 1) + Saves.Tile(3, -3) + Saves.Tile(3, 4) + Saves.Tile(3, -1),
				Saves.Tile(0, -1) + Saves.Tile(3, -1), Saves.Room("ROOM_CLUB", 3, 1) + Saves.Room("ROOM_PRIVATE", 3, -3) + Saves.Room("ROOM_CLASS", 3, 4)),
				Saves.Characters(crew));
		}

		/// <summary>A stage begun that many real minutes ago, less a few seconds for the start to load.</summary>
		static DateTime Minutes(double minutes) { return DateTime.Now.AddMinutes(-minutes).AddSeconds(10); }

		static string Adult(int id, string forename, string surname, bool male, double age, string relationship = "SINGLE", int partner = -1,
			DateTime? stage = null, string job = "UNEMPLOYED")
		{
			return Saves.Character(id, forename, surname, male, age, job, relationship, partner, stage);
		}

		static string Child(int id, string forename, double age, float study = 0) { return Saves.Character(id, forename, "Lee", false, age, study: study); }

		// ---- reading the screen and the saves ----

		/// <summary>Taps the room, clicks its action button with that label, and returns what shows.</summary>
		static string Dialog(Play play, string room, string action)
		{
			play.Do("tap " + room, "wait 0.5");
			Match button = Regex.Match(play.Show(), "label (UI Root/RoomOverlay/[^\n]+)/Label: " + action + "\n");
			Assert.True(button.Success, action);
			play.Do("click " + button.Groups[1].Value, "wait 1");
			return play.Show();
		}

		static string Sprite(Play play, string path) { return play.Component(path, "UnityEngine.SpriteRenderer").sprite.name; }

		/// <summary>One character's saved entry, with plain line ends.</summary>
		static string Saved(Play play, string forename)
		{
			string xml = play.Read("characters.xml").Replace("\r", "");
			int start = xml.IndexOf("<forename>" + forename + "<");
			return xml.Substring(start, xml.IndexOf("</CharacterData>", start) - start);
		}
	}
}
