/*
 * Plays one new game from the loading screen onto the starting ship, then a minute of play and a
 * quit, checking the labels, the four rooms, the crew count and the saves both in the data folder
 * and in the cloud folder.
 */
using System.IO;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		/// <summary>A new player: connect, play, see the starting ship, run a minute, quit with the saves written.</summary>
		[Fact]
		public void NewGameStartsOnTheShipAndSaves()
		{
			Play play = new Play();
			Assert.Contains("LoadingLabel: Connecting...", play.Show());
			string loading = play.WaitFor("Connection successful");
			Assert.Contains("LoadingLabel: Connection successful / Touch above to play", loading);
			Assert.Contains("button UI Root/LoadingScreen/RadarButton\n", loading);

			play.Do("click UI Root/LoadingScreen/RadarButton");
			string ship = play.WaitFor("CoinsLabel");
			Assert.Contains("CoinsLabel: 500", ship);
			Assert.Contains("TimeLabel: 3000 Jan", ship);
			foreach (string room in new[] { "RoomBridge", "RoomSleeping", "RoomStasis", "RoomEngine" })
				Assert.Contains("world " + room + "(Clone)\n", ship);
			// Person(Clone)#3 present and #4 absent together pin the starting crew at exactly
			// three.
			Assert.Contains("world Person(Clone)#3\n", ship);
			Assert.DoesNotContain("world Person(Clone)#4\n", ship);

			play.Do("wait 60", "quit");
			Assert.True(play.Ended);
			Assert.DoesNotContain("Exception", play.Log);
			foreach (string file in new[] { "profile.xml", "ship_layout.xml", "characters.xml", "settings.xml" })
				Assert.True(File.Exists(Path.Combine(play.Data, file)), file);
			// A new game leaves exactly one object in the cloud folder.
			Assert.Single(Directory.GetFiles(play.Cloud));
		}
	}
}
