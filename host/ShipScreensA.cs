// Scene 1 "Ship": the HUD, the room and person overlays, the shop, the stasis overlay and the
// customisation screen, built under the UI root as the engine's scene file laid them out.
using UnityEngine;

namespace Host
{
	public static class ShipScreensA
	{
		/// <summary>
		/// Each helper below builds one screen under uiRoot and returns the component that the
		/// matching UIManager field takes. ShipScene calls this before it adds PeopleManager and
		/// the later managers and before the ship and people prefabs; ShipScreensB.Build runs only
		/// after those.
		/// </summary>
		public static void Build(UIManager ui, GameObject uiRoot)
		{
			ui.osd = Osd(uiRoot);
			ui.roomOverlay = RoomOverlay(uiRoot);
			ui.personOverlay = PersonOverlay(uiRoot);
			ui.shopScreen = Shop(uiRoot);
			ui.stasisOverlay = Stasis(uiRoot);
			ui.customisationScreen = Customisation(uiRoot);
		}

		/// <summary>
		/// The OSD object gets its buttons and three templates, and the components built for those
		/// templates go into the OSD's fields. buildProgress takes the progress bar, collectAlert
		/// takes the value Scene.Button returns for the alert, and coinCost takes the rising label.
		/// </summary>
		static OSD Osd(GameObject root)
		{
			GameObject screen = Scene.Obj("OSD", root);
			OSD osd = Scene.Add<OSD>(screen);

			// bottom-right buttons; OSD.Start sets their slide tweens' from/to
			Scene.Button(screen, "ShopButton", osd, "OnShopButton", "Shop");
			// This tween is added by path to the ShopButton child made on the line above. The
			// settings tween below goes straight onto the object that Scene.Button returns.
			Scene.Idle(Scene.Add<TweenPosition>(screen, "ShopButton"));
			GameObject settings = Scene.Button(screen, "SettingsButton", null, null).gameObject;
			Scene.Add<SettingsButton>(settings);
			Scene.Idle(Scene.Add<TweenPosition>(settings));

			// objectives column: the button template, the panel with its reward button
			GameObject objectives = Scene.Child(screen, "ObjectivesContainer");
			Scene.Add<UIWidget>(objectives);
			Scene.Idle(Scene.Add<TweenPosition>(objectives));
			GameObject objectiveButton = Scene.Button(objectives, "ObjectiveButton", null, null).gameObject;
			Scene.Add<UISprite>(objectiveButton).height = 40;
			Scene.Add<ObjectiveButton>(objectiveButton);
			// The button is deactivated only after all its components are added, so it stays a
			// hidden template in the objectives column.
			objectiveButton.SetActive(false);
			Scene.Add<UISprite>(objectives, "ObjectivesPanel");
			Scene.Button(objectives, "ObjectivesPanel/ObjectiveRewardButton", osd, "OnObjectiveRewardButton", "How?");

			// template: the build progress bar that follows a room
			GameObject bar = Scene.Obj("BuildProgress", screen, false);
			UIProgressBar progress = Scene.Add<UIProgressBar>(bar);
			GameObject thumb = Scene.Obj("Thumb", bar);
			Scene.Add<UISprite>(thumb);
			Scene.Label(thumb, "Label", "");
			// The thumb is a child of the bar, and the bar's thumb field keeps its transform.
			progress.thumb = thumb.transform;
			Scene.Add<ObjectProgressBar>(bar);
			osd.buildProgress = progress;

			// template: the collect alert over a person, child or room
			GameObject alert = Scene.Obj("CollectAlert", screen, false);
			// The object above is created with false. The button is then added on the screen under
			// the same name, and Scene.Button's return value, not the CollectAlert behaviour, goes
			// into osd.collectAlert.
			osd.collectAlert = Scene.Button(screen, "CollectAlert", null, null);
			Scene.Add<CollectAlert>(alert);

			// the coin cost that rises and fades from where coins were spent
			GameObject cost = Scene.Obj("CoinCostLabel", screen, false);
			UILabel costLabel = Scene.Label(screen, "CoinCostLabel", "");
			// The label starts in the same orange as the colour tween's from value. The tween's to
			// value is that orange at alpha 0, so only the transparency changes. The colour tween
			// gets the same 1f argument as the position tween.
			costLabel.color = new Color(1f, 0.75f, 0f);
			TweenColor costColour = Scene.Add<TweenColor>(cost);
			costColour.from = new Color(1f, 0.75f, 0f, 1f);
			costColour.to = new Color(1f, 0.75f, 0f, 0f);
			Scene.Idle(costColour, 1f);
			Scene.Idle(Scene.Add<TweenPosition>(cost), 1f);
			osd.coinCost = costLabel;
			return osd;
		}

		static RoomOverlay RoomOverlay(GameObject root)
		{
			// active at load: Awake hides the template, Start makes the slots and hides the overlay
			GameObject screen = Scene.Obj("RoomOverlay", root);
			RoomOverlay overlay = Scene.Add<RoomOverlay>(screen);
			Scene.Add<UIPlaySound>(screen);

			// The overlay's single RoomButton gets its own UIPlaySound and an empty label and icon
			// beside the one on the overlay.
			GameObject button = Scene.Button(screen, "RoomButton", null, null).gameObject;
			Scene.Add<RoomButton>(button);
			Scene.Add<UIPlaySound>(button);
			Scene.Label(button, "Label", "");
			Scene.Add<UISprite>(button, "Icon");
			// The button sits 200 units below the overlay's origin.
			button.transform.localPosition = new Vector3(0, -200, 0);
			return overlay;
		}

		static PersonOverlay PersonOverlay(GameObject root)
		{
			// active at load: Awake finds its widgets and hides the overlay
			GameObject screen = Scene.Obj("PersonOverlay", root);
			PersonOverlay overlay = Scene.Add<PersonOverlay>(screen);
			Scene.Add<UIPlaySound>(screen);

			GameObject container = Scene.Child(screen, "CharacterContainer");
			Scene.Add<UIWidget>(container);
			// There is one tab for each of STATUS, PERSONALITY and JOB, and Tab gives each button
			// its type.
			Tab(container, "StatusTabButton", CharacterTabButton.TabType.STATUS);
			Tab(container, "PersonalityTabButton", CharacterTabButton.TabType.PERSONALITY);
			Tab(container, "JobTabButton", CharacterTabButton.TabType.JOB);
			Scene.Add<UISprite>(container, "OuterBackingSprite");
			Scene.Add<BoxCollider>(container, "OuterBackingSprite");

			Scene.Button(screen, "AssignButton", overlay, "OnAssignButton", "Assign");
			Scene.Button(screen, "CloseButton", overlay, "OnCloseButton");
			Scene.Button(screen, "CustomiseButton", overlay, "OnCustomiseButton", "Customise");
			Scene.Add<UISprite>(screen, "Alert");
			return overlay;
		}

		static void Tab(GameObject container, string name, CharacterTabButton.TabType type)
		{
			// No click target or method is passed here, so clicks are handled by
			// CharacterTabButton alone, if at all.
			GameObject tab = Scene.Button(container, name, null, null).gameObject;
			Scene.Add<CharacterTabButton>(tab).tabType = type;
		}

		static ShopScreen Shop(GameObject root)
		{
			GameObject screen = Scene.Obj("ShopScreen", root);
			GameObject panel = Scene.Child(screen, "ScrollMenuPanel");
			UIPanel scroll = Scene.Add<UIPanel>(panel);
			// NGUI's baseClipRegion holds centre x, centre y, width and height. The scroll panel
			// therefore clips to a 1000 by 300 area centred on the panel's own position.
			scroll.baseClipRegion = new Vector4(0, 0, 1000, 300);

			// template: one shop item (clones go under ScrollMenuPanel)
			GameObject item = Scene.Obj("ItemButton", panel, false);
			Scene.Button(panel, "ItemButton", null, null);
			Scene.Add<UISprite>(item);
			Scene.Add<ShopItemButton>(item);
			Scene.Label(item, "ItemLabel", "");
			Scene.Label(item, "PriceLabel", "");
			Scene.Label(item, "InfoLabel", "");
			Scene.Add<UISprite>(item, "Sprite");

			// ShopScreen is added after the template exists, and the template goes into
			// itemButtonTemplate straight after.
			ShopScreen shop = Scene.Add<ShopScreen>(screen);
			shop.itemButtonTemplate = item;
			Scene.Slide(screen);

			GameObject categories = Scene.Child(screen, "CategoriesContainer");
			Scene.Add<UIWidget>(categories);
			// The three category buttons differ only by their ShopManager.Category and caption;
			// Category sets both.
			Category(categories, "CategoryButton1", ShopManager.Category.ROOMS, "Rooms");
			Category(categories, "CategoryButton2", ShopManager.Category.TILES, "Tiles");
			Category(categories, "CategoryButton3", ShopManager.Category.UPGRADE, "Upgrade");
			Scene.Button(categories, "VideoAdButton", shop, "OnVideoButton", "Free coins");

			Scene.Add<UISprite>(screen, "BackingSprite");
			Scene.Close(shop);
			Scene.Button(screen, "BackButton", shop, "OnBackButton");
			Scene.Label(screen, "CoinsLabel", "");
			Scene.Add<UISprite>(screen, "UpgradeBox");
			Scene.Button(screen, "UpgradeBox/UpgradeButton", shop, "OnUpgradeButton", "Upgrade");
			Scene.Add<UISprite>(screen, "Alert");
			return shop;
		}

		static void Category(GameObject categories, string name, ShopManager.Category category, string caption)
		{
			// No click target is passed; the ShopCategoryButton added next carries the category
			// that tells the buttons apart.
			GameObject button = Scene.Button(categories, name, null, null, caption).gameObject;
			Scene.Add<ShopCategoryButton>(button).shopCategory = category;
		}

		static StasisOverlay Stasis(GameObject root)
		{
			StasisOverlay stasis = Scene.Screen<StasisOverlay>(root, "StasisOverlay", out GameObject screen);
			Scene.Close(stasis);
			Scene.Label(screen, "CostLabel", "");

			// The revive button has its own name label and head and hair sprites, beside the
			// screen's CostLabel.
			GameObject revive = Scene.Button(screen, "ReviveButton", null, null, "Revive").gameObject;
			Scene.Add<StasisReviveButton>(revive);
			Scene.Label(revive, "NameLabel", "");
			Scene.Add<UISprite>(revive, "HeadSprite");
			Scene.Add<UISprite>(revive, "HairSprite");
			return stasis;
		}

		static CustomisationScreen Customisation(GameObject root)
		{
			CustomisationScreen custom = Scene.Screen<CustomisationScreen>(root, "CustomisationScreen", out GameObject screen);

			GameObject box = Scene.Child(screen, "BoxSprite");
			Scene.Add<UISprite>(box);
			Scene.Add<UIInput>(box, "ForenameInput");
			Scene.Add<UIInput>(box, "SurnameInput");
			Scene.Add<UISlider>(box, "SkinSlider");
			Scene.Label(box, "HairStyleLabel", "");

			// the hair colour picker: a readable texture, one UI unit a pixel, 2 x 2 blocks of colour
			GameObject picker = Scene.Child(box, "ColourPickerSprite");
			UITexture texture = Scene.Add<UITexture>(picker);
			Texture2D colours = new Texture2D(4, 4) { name = "hairColours" };
			Color[] blocks = { new Color(0.8f, 0.1f, 0.1f), new Color(0.9f, 0.8f, 0.3f), new Color(0.3f, 0.2f, 0.1f), new Color(0.1f, 0.1f, 0.1f) };
			// The loops fill the 4 by 4 texture in 2 by 2 blocks: y / 2 picks the block row and x
			// / 2 the block column, so the index is row * 2 + column. Pixel (3, 1) gives 0 * 2 + 1
			// = 1, the second colour, and pixel (1, 3) gives 1 * 2 + 0 = 2, the third. The bottom
			// two pixel rows hold the first two colours.
			for (int y = 0; y < 4; y++)
				for (int x = 0; x < 4; x++)
					colours.SetPixel(x, y, blocks[(y / 2) * 2 + x / 2]);
			texture.mainTexture = colours;
			// The widget is sized to the texture's own 4 by 4 pixels.
			texture.width = 4;
			texture.height = 4;
			Scene.Add<BoxCollider>(picker);
			Scene.Add<UISprite>(picker, "CursorSprite");
			Scene.Add<ColourPicker>(picker);

			// The two buttons share HairStyleToggleButton and differ only by toggleForwards: false
			// steps back through the styles and true steps forward.
			Scene.Add<HairStyleToggleButton>(Scene.Button(box, "HairStylePrevButton", null, null).gameObject).toggleForwards = false;
			Scene.Add<HairStyleToggleButton>(Scene.Button(box, "HairStyleNextButton", null, null).gameObject).toggleForwards = true;

			Scene.Add<UISprite>(screen, "HeadSprite");
			Scene.Add<UISprite>(screen, "HairSprite");
			Scene.Close(custom);
			Scene.Button(screen, "ApplyButton", custom, "OnApplyButton", "Apply");
			return custom;
		}
	}
}
