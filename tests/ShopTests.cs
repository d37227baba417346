using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class ShopTests
	{
		const string Shop = "UI Root/ShopScreen/", Categories = Shop + "CategoriesContainer/", Blocker = "button UI Root/BlockerPanel\n";
		const float Frame = 1 / 30f;		// boarding looks at every frame: the interstitial's blocker shows for three

		/// <summary>A data folder whose profile has the first objective done (so the shop button shows)
		/// and its last interstitial the given minutes ago.</summary>
		static string Profile(double adMinutesAgo)
		{
			string data = Play.NewFolder();
			File.WriteAllText(Path.Combine(data, "profile.xml"), "<Profile><finishedObjectives><int>1</int></finishedObjectives><introEnabled>false</introEnabled><lastAdSeen>"
				+ DateTime.Now.AddMinutes(-adMinutesAgo).ToString("o") + "</lastAdSeen></Profile>");
			return data;
		}

		/// <summary>A value in the saved profile.</summary>
		static string Saved(Play play, string tag)
		{
			string xml = play.Read("profile.xml");
			int start = xml.IndexOf("<" + tag + ">") + tag.Length + 2;
			return xml.Substring(start, xml.IndexOf("</" + tag + ">") - start);
		}

		static DateTime LastAdSeen(Play play) { return DateTime.Parse(Saved(play, "lastAdSeen")); }

		/// <summary>The shop lists its categories and coins; ROOMS holds eight rooms, TILES two tiles; back and close.</summary>
		[Fact]
		public void ShopListsRoomsAndTilesAndCloses()
		{
			Play play = new Play(Profile(1));
			play.Board();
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
		}

		/// <summary>Opens the shop's UPGRADE category.</summary>
		static void OpenUpgrade(Play play)
		{
			string box = play.Do("click UI Root/OSD/ShopButton", "wait 0.5", "click " + Categories + "CategoryButton3", "show");
			Assert.Contains("button " + Shop + "UpgradeBox/UpgradeButton\n", box);
			Assert.DoesNotContain(Shop + "CoinsLabel", box);
		}

		/// <summary>The store stand-in answers unpaid: no popup, the upgrade stays on offer, ads are still checked, the cloud save
		/// says not premium. Once a test marks the upgrade paid for, buying it shows "Upgrade Complete", hides the offer, stops ads.</summary>
		[Fact]
		public void UpgradeStaysUnpaidUntilATestMarksItPaid()
		{
			Play play = new Play(Profile(1));
			play.Board();
			foreach (bool paid in new[] { false, true })
			{
				OpenUpgrade(play);
				if (paid) play.Static("Soomla.StoreInventory", "SetOwnedForTest", "premium_upgrade", true);
				Assert.Equal(paid, play.Do("click " + Shop + "UpgradeBox/UpgradeButton", "wait 1", "show").Contains("label UI Root/GenericPopup/HeaderLabel: Upgrade Complete\n"));
				string shop = play.Do("click UI Root/GenericPopup/OKButton", "wait 1", "click " + Shop + "BackButton", "show");
				Assert.Contains(Categories + "CategoryButton1", shop);
				Assert.Equal(paid, !shop.Contains(Categories + "CategoryButton3"));
				play.Do("pause", "resume", "wait 12");
				Assert.Contains("\"premium\":" + (paid ? "true" : "false"), File.ReadAllText(Directory.GetFiles(play.Cloud)[0]));
				Assert.Equal(paid, play.Log.Contains("CHARTBOOST: do NOT show interstitial to Premium user"));
			}
		}

		/// <summary>A cached video shows its button; watching it raises the blocker, then pays 20 coins and saves when it was seen.</summary>
		[Fact]
		public void RewardedVideoPaysCoins()
		{
			Play play = new Play(Profile(1));
			play.Board();
			string seen = Saved(play, "lastVideoSeen");
			Assert.Contains("button " + Categories + "VideoAdButton\n", play.Do("click UI Root/OSD/ShopButton", "wait 6", "show"));
			Assert.Contains(Blocker, play.Do("click " + Categories + "VideoAdButton", "show"));
			Assert.DoesNotContain(Blocker, play.Do("wait 0.5", "show"));
			Assert.Contains("OSD/CurrencyPanel/CoinsLabel: 520\n", play.Do("wait 3", "show"));
			Assert.Equal("520", Saved(play, "totalCoins"));
			Assert.NotEqual(seen, Saved(play, "lastVideoSeen"));
		}

		/// <summary>Loading the ship two minutes or more after the last interstitial shows one under the blocker and saves when.</summary>
		[Fact]
		public void InterstitialShowsOnBoardingUnderTheBlocker()
		{
			Play play = new Play(Profile(3));
			Assert.Contains(Blocker, play.Board(Frame));
			Assert.DoesNotContain(Blocker, play.Do("wait 0.5", "show"));
			play.Do("wait 6"); // the profile saves at most every 5 s
			Assert.Contains("CHARTBOOST: show interstitial", play.Log);
			Assert.True(LastAdSeen(play) > DateTime.Now.AddMinutes(-1));
		}

		/// <summary>No interstitial on the loading screen, nor within two minutes of the last (premium: see the upgrade test).</summary>
		[Fact]
		public void InterstitialSkipsLoadingScreenAndRecentAd()
		{
			Play loading = new Play(Profile(3));
			loading.WaitFor("Connection successful");
			loading.Do("pause", "resume");
			Assert.DoesNotContain("show interstitial", loading.Log);

			Play recent = new Play(Profile(1));
			Assert.DoesNotContain(Blocker, recent.Board(Frame));
			recent.Do("wait 6");
			Assert.DoesNotContain("CHARTBOOST: show interstitial", recent.Log);
			Assert.True(LastAdSeen(recent) < DateTime.Now.AddSeconds(-50));
		}
	}
}
