// Scene "Ship": navigation, dating, private time, tutorial, reward, discovery, research collection,
// intro and minefield screens, built in code as the engine's scene file laid them out.
using UnityEngine;

namespace Host
{
	public static class ShipScreensB
	{
		/// <summary>
		/// ShipScene calls this after the ship and people prefabs are built and before
		/// Common.Screens. As in ShipScreensA, each helper returns the component for its UIManager
		/// field.
		/// </summary>
		public static void Build(UIManager ui, GameObject uiRoot)
		{
			ui.navOverlay = Navigation(uiRoot);
			ui.dateOverlay = Date(uiRoot);
			ui.privateTimeOverlay = PrivateTime(uiRoot);
			ui.tutorialOverlay = Tutorial(uiRoot);
			ui.rewardPopup = Reward(uiRoot);
			ui.discoveryPopup = Discovery(uiRoot);
			ui.researchCollection = Research(uiRoot);
			ui.introOverlay = Intro(uiRoot);
			ui.starcoinMinefieldScreen = Minefield(uiRoot);
		}

		/// <summary>A list entry template: sprite with a height (rows stack by it) and an ItemLabel.</summary>
		static GameObject ListItem(GameObject parent, string path)
		{
			GameObject item = Scene.Button(parent, path, null, null).gameObject;
			UISprite sprite = Scene.Add<UISprite>(item);
			// Every template made here is 300 by 40 units; 40 is the height that the summary says
			// rows stack by.
			sprite.width = 300;
			sprite.height = 40;
			Scene.Label(item, "ItemLabel", "");
			return item;
		}

		static NavigationOverlay Navigation(GameObject root)
		{
			NavigationOverlay nav = Scene.Screen<NavigationOverlay>(root, "NavigationOverlay", out GameObject screen);

			UISprite radar = Scene.Add<UISprite>(screen, "RadarSprite");
			radar.width = 256;
			radar.height = 256;
			// i runs from 1 to 5 inclusive, which gives TargetButton1 to TargetButton5 under the
			// radar sprite.
			for (int i = 1; i <= 5; i++)
			{
				GameObject target = Scene.Button(radar.gameObject, "TargetButton" + i, null, null).gameObject;
				Scene.Add<UISprite>(target);
				Scene.Add<UISprite>(target, "Sprite");
				TweenColor glow = Scene.Add<TweenColor>(target, "Sprite");
				// PingPong makes the glow's colour tween run forward and back repeatedly instead
				// of once.
				glow.style = UITweener.Style.PingPong;
				Scene.Label(target, "Label", "");
				Scene.Add<NavTargetButton>(target);
			}

			// probe icon template, cloned per probe
			GameObject probe = Scene.Child(radar.gameObject, "ProbeSprite");
			Scene.Add<UISprite>(probe).spriteName = "probe";
			Scene.Add<NavProbeIcon>(probe);
			// The probe icon is deactivated once its sprite and NavProbeIcon are in place, so the
			// template itself stays off the radar.
			probe.SetActive(false);

			Scene.Label(screen, "ShipCoordsLabel", "");

			NavTurnButton left = Scene.Add<NavTurnButton>(Scene.Button(screen, "TurnLeftButton", null, null).gameObject);
			// The two turn buttons share a turnSpeed of 0.5 and differ only by turnLeft.
			left.turnSpeed = 0.5f;
			left.turnLeft = true;
			NavTurnButton right = Scene.Add<NavTurnButton>(Scene.Button(screen, "TurnRightButton", null, null).gameObject);
			right.turnSpeed = 0.5f;
			right.turnLeft = false;

			Scene.Add<UIWidget>(screen, "NoEngineerContainer");
			// The container and its fixed message are built under the overlay. The text says the
			// engine room must be staffed to turn.
			Scene.Label(screen, "NoEngineerContainer/Label", "Staff the engine room to turn the ship");

			GameObject popupObj = Scene.Child(screen, "ProbePopup");
			ProbePopup popup = Scene.Add<ProbePopup>(popupObj);
			Scene.Label(popupObj, "TextLabel", "");
			Scene.Button(popupObj, "OKButton", popup, "OnDeployButton", "Deploy");
			Scene.Button(popupObj, "CloseButton", popup, "OnCloseButton");
			// The popup is built completely and then deactivated. Its two buttons call
			// ProbePopup's OnDeployButton and OnCloseButton.
			popupObj.SetActive(false);

			Scene.Close(nav);
			return nav;
		}

		static DateOverlay Date(GameObject root)
		{
			DateOverlay date = Scene.Screen<DateOverlay>(root, "DateOverlay", out GameObject screen);

			GameObject list = Scene.Child(screen, "ListContainer");
			Scene.Add<UIWidget>(list);
			Scene.Label(list, "Character1Label", "");
			Scene.Label(list, "Character2Label", "");
			Scene.Label(list, "Info1Label", "");
			Scene.Label(list, "Info2Label", "");
			Scene.Add<UIScrollView>(list, "ScrollView1");
			Scene.Add<UIScrollView>(list, "ScrollView2");

			// list entry templates, cloned per colonist
			GameObject item1 = ListItem(list, "ScrollView1/Item1Button");
			// listIndex ties each template to its scroll view: 1 for the template under
			// ScrollView1 and 2 for the one under ScrollView2. Both templates are then hidden.
			Scene.Add<DateListButton>(item1).listIndex = 1;
			item1.SetActive(false);
			GameObject item2 = ListItem(list, "ScrollView2/Item2Button");
			Scene.Add<DateListButton>(item2).listIndex = 2;
			item2.SetActive(false);

			Scene.Button(screen, "OKButton", date, "OnOKButton", "Arrange Date");
			Scene.Close(date);

			// The heart sprite and the unstaffed panel each carry a child label that starts empty.
			Scene.Add<UISprite>(screen, "Heart").spriteName = "heart";
			Scene.Label(screen, "Heart/Label", "");
			Scene.Add<UISprite>(screen, "UnstaffedPanel");
			Scene.Label(screen, "UnstaffedPanel/Label", "");
			return date;
		}

		static PrivateTimeOverlay PrivateTime(GameObject root)
		{
			PrivateTimeOverlay priv = Scene.Screen<PrivateTimeOverlay>(root, "PrivateTimeOverlay", out GameObject screen);

			Scene.Add<UIScrollView>(screen, "ScrollView");
			// couple entry template, cloned per couple
			GameObject item = ListItem(screen, "ScrollView/ItemButton");
			Scene.Add<UISprite>(item, "BabySprite").spriteName = "crossIcon";
			Scene.Add<CoupleListButton>(item);
			// The couple template is hidden once its baby sprite and CoupleListButton are added.
			item.SetActive(false);

			Scene.Button(screen, "OKButton", priv, "OnOKButton", "OK");
			Scene.Close(priv);
			// These two labels are the only ones on this overlay given fixed text: one for an
			// empty couple list and one for a room already in use.
			Scene.Label(screen, "NoCouplesLabel", "There are no couples on board");
			Scene.Label(screen, "UnavailableLabel", "This room is already in use");
			return priv;
		}

		static TutorialOverlay Tutorial(GameObject root)
		{
			TutorialOverlay tutorial = Scene.Screen<TutorialOverlay>(root, "TutorialOverlay", out GameObject screen);
			Scene.Label(screen, "HeaderLabel", "");
			Scene.Label(screen, "TipLabel", "");
			Scene.Add<UISprite>(screen, "BoxSprite");
			Scene.Add<UISprite>(screen, "BoxSprite/ImageSprite");
			// Close gets an OK caption here, as in the discovery popup; the other screens call it
			// without one.
			Scene.Close(tutorial, "OK");
			return tutorial;
		}

		static RewardPopup Reward(GameObject root)
		{
			RewardPopup reward = Scene.Screen<RewardPopup>(root, "RewardPopup", out GameObject screen);
			Scene.Label(screen, "HeaderLabel", "");
			Scene.Label(screen, "TextLabel", "");
			Scene.Label(screen, "RewardLabel", "");
			Scene.Button(screen, "CollectButton", reward, "OnCollectButton", "Collect");
			Scene.Close(reward);
			return reward;
		}

		static DiscoveryPopup Discovery(GameObject root)
		{
			DiscoveryPopup discovery = Scene.Screen<DiscoveryPopup>(root, "DiscoveryPopup", out GameObject screen);
			Scene.Add<UISprite>(screen, "ItemSprite");
			Scene.Label(screen, "ItemNameLabel", "");
			Scene.Label(screen, "DescLabel", "");
			Scene.Close(discovery, "OK");
			return discovery;
		}

		static ResearchCollection Research(GameObject root)
		{
			ResearchCollection research = Scene.Screen<ResearchCollection>(root, "ResearchCollection", out GameObject screen);
			Scene.Add<UIScrollView>(screen, "ScrollView");
			// three containers of five slots, in ResearchObject order
			for (int i = 0; i < 3; i++)
			{
				GameObject container = Scene.Child(screen, "ScrollView/CollectionContainer" + (i + 1));
				Scene.Add<UIWidget>(container);
				for (int j = 0; j < 5; j++)
				{
					SpaceObjectsManager.ResearchObject item = (SpaceObjectsManager.ResearchObject)(i * 5 + j);
					Scene.Add<UISprite>(container, "Item" + (j + 1) + "Sprite").spriteName = SpaceObjectsManager.GetSpriteNameForResearchObject(item);
					Scene.Label(container, "Item" + (j + 1) + "Label", SpaceObjectsManager.GetItemNameFromResearchObject(item));
				}
			}
			Scene.Close(research);
			return research;
		}

		static IntroOverlay Intro(GameObject root)
		{
			GameObject screen = Scene.Obj("IntroOverlay", root);
			IntroOverlay intro = Scene.Add<IntroOverlay>(screen);

			GameObject panel = Scene.Child(screen, "TextPanel");
			UISprite panelSprite = Scene.Add<UISprite>(panel);
			// The slide below moves the 100-unit-tall panel from its origin to 400 units down,
			// four times its own height.
			panelSprite.height = 100;
			// slides the panel away at the end of the intro (IntroOverlay enables it)
			TweenPosition slide = Scene.Add<TweenPosition>(panel);
			slide.from = Vector3.zero;
			slide.to = new Vector3(0, -400, 0);
			Scene.Idle(slide, 0.5f);
			Scene.Label(panel, "MainLabel", "");
			Scene.Button(panel, "ContinueButton", intro, "OnContinueButton", "Continue");
			Scene.Label(panel, "ZoomLabel", "Pinch to zoom");
			return intro;
		}

		static StarcoinMinefieldScreen Minefield(GameObject root)
		{
			StarcoinMinefieldScreen minefield = Scene.Screen<StarcoinMinefieldScreen>(root, "StarcoinMinefieldScreen", out GameObject screen);

			GameObject confirm = Scene.Child(screen, "ConfirmSprite");
			Scene.Add<UISprite>(confirm);
			// The confirm box names a fixed price of 10 starcoins in its text, and its Start
			// button calls OnStartGame.
			Scene.Label(confirm, "Label", "Play the minefield for 10 starcoins?");
			Scene.Button(confirm, "StartButton", minefield, "OnStartGame", "Start");

			GameObject board = Scene.Child(screen, "BoardSprite");
			UISprite boardSprite = Scene.Add<UISprite>(board);
			// At 64 units a tile, a 640 by 384 board holds 10 columns by 6 rows: the 60 tiles the
			// comment below names.
			boardSprite.width = 640;
			boardSprite.height = 384;

			// tile template, cloned 60 times per game; MinefieldTile handles the click itself
			GameObject tile = Scene.Button(board, "TileButton", null, null).gameObject;
			UISprite tileSprite = Scene.Add<UISprite>(tile);
			tileSprite.width = 64;
			tileSprite.height = 64;
			Scene.Add<UISprite>(tile, "GlossSprite").spriteName = "tileGloss";
			TweenScale gloss = Scene.Add<TweenScale>(tile, "GlossSprite");
			// The gloss scales from full size to zero, with 0.2f passed to Idle.
			gloss.from = Vector3.one;
			gloss.to = Vector3.zero;
			Scene.Idle(gloss, 0.2f);
			Scene.Add<UISprite>(tile, "ContentSprite").spriteName = "coin";
			TweenPosition coinMove = Scene.Add<TweenPosition>(tile, "ContentSprite");
			coinMove.from = Vector3.zero;
			// The coin rises 64 units, one tile height, while its alpha goes from 1 to 0. Both
			// tweens get the same 0.5f argument.
			coinMove.to = new Vector3(0, 64, 0);
			Scene.Idle(coinMove, 0.5f);
			TweenAlpha coinFade = Scene.Add<TweenAlpha>(tile, "ContentSprite");
			coinFade.from = 1f;
			coinFade.to = 0f;
			Scene.Idle(coinFade, 0.5f);
			Scene.Label(tile, "NumberLabel", "");
			Scene.Add<MinefieldTile>(tile);
			// The tile template is hidden after every child and tween is added.
			tile.SetActive(false);

			Scene.Label(screen, "RemainingLabel", "");
			Scene.Button(screen, "CollectButton", minefield, "OnCollectButton", "Collect");
			Scene.Close(minefield);
			return minefield;
		}
	}
}
