using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>Loading screen, cloud save, settings, credits, reset, music, back key, pause.</summary>
	public class SessionTests
	{
		const string Loading = "UI Root/LoadingScreen/", Settings = "UI Root/SettingsScreen/", Popup = "UI Root/GenericPopup/";

		/// <summary>A cloud folder that cannot be made: a path under a regular file.</summary>
		static string Unreachable()
		{
			string file = Path.Combine(Play.NewFolder(), "file");
			File.WriteAllText(file, "");
			return Path.Combine(file, "cloud");
		}

		/// <summary>A first run that reaches the ship and quits, then a profile edited to the given coins with the intro done and an objective finished (the HUD shows settings).</summary>
		static Play ShipWithCoins(int coins)
		{
			Play first = new Play();
			first.Board();
			first.Do("wait 6", "quit");
			string profile = first.Read("profile.xml").Replace("<totalCoins>500<", "<totalCoins>" + coins + "<")
				.Replace("<finishedObjectives />", "<finishedObjectives><int>0</int></finishedObjectives>").Replace("<introEnabled>true<", "<introEnabled>false<");
			File.WriteAllText(Path.Combine(first.Data, "profile.xml"), profile);
			Play play = new Play(first.Data, first.Cloud);
			play.Board();
			return play;
		}

		[Fact]
		public void OfflineStartNeedsASavedProfile()
		{
			Play play = new Play(cloud: Unreachable());
			string shown = play.WaitFor("Connection failed");
			Assert.Contains("LoadingLabel: Connection failed / You must be online to start a new game", shown);
			Assert.Contains("button " + Loading + "RadarButton (disabled)", shown);
			Assert.Contains("button " + Loading + "LoadingPanel/ReconnectButton\n", shown);

			string data = Play.NewFolder();
			File.WriteAllText(Path.Combine(data, "profile.xml"), "<Profile><parseObjectID>abc123</parseObjectID></Profile>");
			Play saved = new Play(data, Unreachable());
			shown = saved.WaitFor("Connection failed");
			Assert.Contains("LoadingLabel: Connection failed / Touch above to play offline or retry", shown);
			Assert.Contains("button " + Loading + "RadarButton\n", shown);
		}

		/// <summary>Reconnect tries the cloud again: still failing while offline, then a new save object once it is reachable.</summary>
		[Fact]
		public void ReconnectTriesTheCloudAgain()
		{
			string cloud = Unreachable();
			Play play = new Play(cloud: cloud);
			play.WaitFor("Connection failed");
			play.Do("click " + Loading + "LoadingPanel/ReconnectButton", "wait 0.5");
			Assert.Contains("LoadingLabel: Connecting...", play.Show());
			Assert.Contains("Connection failed / You must be online", play.WaitFor("Connection failed", 15));

			File.Delete(Path.GetDirectoryName(cloud));
			Directory.CreateDirectory(cloud);
			play.Do("click " + Loading + "LoadingPanel/ReconnectButton");
			Assert.Contains("Connection successful / Touch above to play", play.WaitFor("Connection successful", 15));
			play.Do("wait 6");
			string id = Path.GetFileName(Assert.Single(Directory.GetFiles(cloud))).Split('.')[1];
			Assert.Contains("<parseObjectID>" + id + "</parseObjectID>", play.Read("profile.xml"));
		}

		/// <summary>Sliders and toggle are saved on close and shown again on the next run's open; music at 0 stops the next track.</summary>
		[Fact]
		public void SettingsAreSavedAndShownAgain()
		{
			Play play = new Play();
			play.WaitFor("Connection successful");
			play.Do("click " + Loading + "SettingsButton", "set " + Settings + "BoxSprite/MusicSlider 0", "set " + Settings + "BoxSprite/SFXSlider 0.7",
				"click " + Settings + "BoxSprite/TutorialCheckbox", "wait 11", "click " + Settings + "CloseButton", "wait 1", "quit");
			Assert.DoesNotContain("Music: play track", play.Log);
			string saved = play.Read("settings.xml");
			Assert.Contains("<musicVolume>0</musicVolume>", saved);
			Assert.Contains("<sfxVolume>0.7</sfxVolume>", saved);
			Assert.Contains("<tutorialsEnabled>false</tutorialsEnabled>", saved);

			Play next = new Play(play.Data, play.Cloud);
			next.WaitFor("Connection successful");
			next.Do("click " + Loading + "SettingsButton", "wait 1", "click " + Settings + "CloseButton", "wait 1");
			Assert.Equal(saved, next.Read("settings.xml"));
		}

		/// <summary>Save files cut short (the app killed while writing them) give way to a new game's, saved anew.</summary>
		[Fact]
		public void CutSaveFilesStartANewGame()
		{
			Play first = new Play();
			first.Board();
			first.Do("wait 6", "quit");
			string[] files = { "profile.xml", "ship_layout.xml", "characters.xml", "settings.xml" };
			foreach (string file in files)
				File.WriteAllText(Path.Combine(first.Data, file), first.Read(file).Substring(0, 100));
			Play play = new Play(first.Data, first.Cloud);
			string ship = play.Board();
			Assert.Contains("CoinsLabel: 500", ship);
			Assert.Contains("world Person(Clone)#3\n", ship);
			Assert.DoesNotContain("Exception", play.Log);
			play.Do("wait 6", "quit");
			foreach (string file in files)
				Assert.EndsWith(">", play.Read(file).Trim());
		}

		[Fact]
		public void CreditsLinksPrintTheirAddresses()
		{
			Play play = new Play();
			play.Do("click " + Loading + "SettingsButton", "click " + Settings + "CreditsButton", "wait 1");
			Assert.Contains("button UI Root/CreditsScreen/StargazingButton", play.Show());
			string printed = play.Do("click UI Root/CreditsScreen/MeWebButton", "click UI Root/CreditsScreen/MeTwitterButton",
				"click UI Root/CreditsScreen/DanWebButton", "click UI Root/CreditsScreen/StargazingButton");
			Assert.Equal(4, Regex.Matches(printed, "OpenURL \\S+://").Count);
			play.Do("click UI Root/CreditsScreen/CloseButton", "wait 1");
			Assert.DoesNotContain("CreditsScreen", play.Show());
		}

		/// <summary>Closing the confirm popup changes nothing; confirming deletes the cloud object and the next ship starts anew.</summary>
		[Fact]
		public void ResetDataStartsANewShip()
		{
			Play play = ShipWithCoins(1234);
			Assert.Contains("CoinsLabel: 1234", play.Show());
			string oldObject = Assert.Single(Directory.GetFiles(play.Cloud)), oldCrew = play.Read("characters.xml");
			play.Do("click UI Root/OSD/SettingsButton", "click " + Settings + "ResetDataButton");
			Assert.Contains("TextLabel: All game progress will be lost. Proceed?", play.Show());
			play.Do("click " + Popup + "CloseButton", "wait 1");
			Assert.DoesNotContain("GenericPopup", play.Show());
			Assert.True(File.Exists(oldObject));
			Assert.Contains("<totalCoins>1234<", play.Read("profile.xml"));

			play.Do("click " + Settings + "ResetDataButton", "click " + Popup + "OKButton");
			Assert.Contains("Connection successful", play.WaitFor("Connection successful", 15));
			Assert.False(File.Exists(oldObject));
			string ship = play.Board();
			Assert.Contains("CoinsLabel: 500", ship);
			Assert.Contains("world Person(Clone)#3\n", ship);
			Assert.DoesNotContain("world Person(Clone)#4\n", ship);
			Assert.NotEqual(oldCrew, play.Read("characters.xml"));
		}

		/// <summary>A transition, then a track when it ends; a saved music volume of 0 plays nothing.</summary>
		[Fact]
		public void MusicPlaysInTurnAtTheSavedVolume()
		{
			Play play = new Play();
			play.Do("wait 11");
			Assert.Matches("Music: play transition 0\n(.*\n)*Music: play track \\d", play.Log.Replace("\r", ""));

			string data = Play.NewFolder();
			File.WriteAllText(Path.Combine(data, "settings.xml"), "<SettingsData><musicVolume>0</musicVolume></SettingsData>");
			Play quiet = new Play(data);
			quiet.Do("wait 2");
			Assert.DoesNotContain("Music:", quiet.Log);
		}

		/// <summary>Escape asks before exiting, closes an open popup instead, and Exit ends the run.</summary>
		[Fact]
		public void BackKeyAsksBeforeExit()
		{
			Play play = new Play();
			play.WaitFor("Connection successful");
			play.Do("click " + Loading + "SettingsButton", "click " + Settings + "ResetDataButton", "key Escape", "wait 1");
			Assert.DoesNotContain("GenericPopup", play.Show());
			play.Do("click " + Settings + "CloseButton", "click " + Loading + "RadarButton");
			play.WaitFor("CoinsLabel");
			play.Do("key Escape");
			Assert.Contains("TextLabel: Really exit the game?", play.Show());
			play.Do("key Escape", "wait 1");
			Assert.DoesNotContain("GenericPopup", play.Show());
			play.Do("key Escape", "click " + Popup + "OKButton");
			Assert.True(play.Ended);
		}

		/// <summary>A pause writes ship, crew and profile; a resume passes scene 0 straight back to the ship.</summary>
		[Fact]
		public void PauseSavesAndResumeGoesStraightBack()
		{
			Play play = new Play();
			play.Board();
			foreach (string file in new[] { "profile.xml", "ship_layout.xml", "characters.xml" })
				File.Delete(Path.Combine(play.Data, file));
			play.Do("pause");
			Assert.True(File.Exists(Path.Combine(play.Data, "profile.xml")) && File.Exists(Path.Combine(play.Data, "ship_layout.xml")));
			play.Do("wait 6");
			Assert.True(File.Exists(Path.Combine(play.Data, "characters.xml")));

			play.Do("resume");
			Assert.Contains("LoadingLabel", play.Show());
			play.Do("wait 1");
			Assert.Contains("CoinsLabel: 500", play.Show());
			Assert.Contains("ship data loaded", play.Log);
		}

		/// <summary>A restart with the same folders loads the same cloud object; the coins spent on a revival, the stasis room at work
		/// and the crew come back.</summary>
		[Fact]
		public void RestartKeepsTheSaveObjectCoinsRoomsAndCrew()
		{
			Play play = ShipWithCoins(500);
			play.Do("tap RoomStasis(Clone)", "click UI Root/RoomOverlay/RoomButton(Clone)#2", "click UI Root/StasisOverlay/ReviveButton", "wait 6", "quit");
			Assert.Contains("CoinsLabel: 470", play.Show());
			string crew = play.Read("characters.xml");
			string id = ((dynamic)play.Static("SaveManager", "ProfileData")).parseObjectID;

			Play next = new Play(play.Data, play.Cloud);
			string ship = next.Board();
			Assert.Contains("load parse cloud data in object " + id, next.Log);
			Assert.Single(Directory.GetFiles(next.Cloud));
			Assert.Contains("CoinsLabel: 470", ship);
			Assert.Contains("label UI Root/OSD/BuildProgress(Clone)/Thumb/Label: 1m", ship);
			foreach (string room in new[] { "RoomBridge", "RoomSleeping", "RoomStasis", "RoomEngine" })
				Assert.Contains("world " + room + "(Clone)\n", ship);
			MatchCollection names = Regex.Matches(crew, "<forename>.*?</forename>");
			Assert.Equal(3, names.Count);
			foreach (Match name in names)
				Assert.Contains(name.Value, next.Read("characters.xml"));
		}
	}
}
