using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class ShopTests
	{
		const string Shop = "UI Root/ShopScreen/", Categories = Shop + "CategoriesContainer/", Blocker = "button UI Root/BlockerPanel\n";

		/// <summary>A data folder whose profile has the first objective done (so the shop button shows)
		/// and its last interstitial the given minutes ago.</summary>
		static string Profile(double adMinutesAgo)
		{
			string data = Play.NewFolder();
			File.WriteAllText(Path.Combine(data, "profile.xml"), "<Profile><finishedObjectives><int>1</int></finishedObjectives><introEnabled>false</introEnabled><lastAdSeen>"
				+ DateTime.Now.AddMinutes(-adMinutesAgo).ToString("o") + "</lastAdSeen></Profile>");
			return data;
		}

		/// <summary>Plays from the loading screen onto the ship; returns the first screen on which the ship's HUD is up.</summary>
		static string Board(Play play)
		{
			play.WaitFor("Connection successful");
			play.Do("click UI Root/LoadingScreen/RadarButton");
			string shown = play.Show();
			for (int i = 0; i < 150 && !shown.Contains("OSD/CurrencyPanel/CoinsLabel"); i++) shown = play.Do("wait 0.0333", "show");
			return shown;
		}

		static string LastAdSeen(Play play) { return Between(File.ReadAllText(Path.Combine(play.Data, "profile.xml")), "lastAdSeen"); }

		static string Between(string xml, string tag)
		{
			int start = xml.IndexOf("<" + tag + ">") + tag.Length + 2;
			return xml.Substring(start, xml.IndexOf("</" + tag + ">") - start);
		}

		/// <summary>The shop lists its categories and coins; ROOMS holds eight rooms, TILES two tiles; back and close.</summary>
		[Fact]
		public void ShopListsRoomsAndTilesAndCloses()
		{
			Play play = new Play(Profile(1));
			Board(play);
			string shop = play.Do("click UI Root/OSD/ShopButton", "wait 0.5", "show");
			foreach (string category in new[] { "CategoryButton1/Label: Rooms", "CategoryButton2/Label: Tiles", "CategoryButton3/Label: Upgrade" })
				Assert.Contains(Categories + category, shop);
			Assert.Contains(Shop + "CoinsLabel: 500\n", shop);

			string rooms = play.Do("click " + Categories + "CategoryButton1", "show");
			Assert.Contains("ItemButton(Clone)/ItemLabel: Bridge\n", rooms);
			Assert.Contains("ItemButton(Clone)/PriceLabel: 200\n", rooms);
			Assert.Contains("ItemButton(Clone)/InfoLabel: Gives access to navigation and probe deployment\n", rooms);
			Assert.Contains("ItemButton(Clone)#3/InfoLabel: A place for everyone to get some rest\n", rooms);
			Assert.Contains("ItemButton(Clone)#4/InfoLabel: Ship grade 2 required\n", rooms);
			Assert.Contains("ItemButton(Clone)#8/ItemLabel: Research Lab\n", rooms);
			Assert.Contains("ItemButton(Clone)#8/PriceLabel: 500\n", rooms);
			Assert.DoesNotContain("ItemButton(Clone)#9", rooms);
			Assert.DoesNotContain(Categories, rooms);

			string back = play.Do("click " + Shop + "BackButton", "show");
			Assert.Contains(Categories + "CategoryButton1", back);
			Assert.DoesNotContain("ItemButton(Clone)", back);

			string tiles = play.Do("click " + Categories + "CategoryButton2", "show");
			Assert.Contains("ItemButton(Clone)/ItemLabel: Structural Tile\n", tiles);
			Assert.Contains("ItemButton(Clone)#2/ItemLabel: Deck Tile\n", tiles);
			Assert.Contains("ItemButton(Clone)#2/PriceLabel: 10\n", tiles);
			Assert.DoesNotContain("ItemButton(Clone)#3", tiles);

			Assert.DoesNotContain(Shop, play.Do("click " + Shop + "CloseButton", "wait 1", "show"));
			// the closed screen is hidden, so its list can only be looked up
			Assert.Throws<System.Reflection.TargetInvocationException>(() => play.Static("Host.Session", "Find", Shop + "ScrollMenuPanel/ItemButton(Clone)"));
		}
	}
}
