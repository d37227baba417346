// Scene 1 "Ship", built in code from the game's classes as the engine's scene file laid it out.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class ShipScene
	{
		public static void Build()
		{
			GameObject cam = Scene.Obj("Main Camera");
			Camera camera = Scene.Add<Camera>(cam);
			camera.orthographicSize = 8f;
			cam.transform.localPosition = new Vector3(0, 0, -10);

			// the managers, in the order their Start methods need
			UIManager ui = Scene.Add<UIManager>(cam);
			Scene.Add<SaveManager>(cam).charactersXML = Scene.Data("characters.xml");
			ShipManager ship = Scene.Add<ShipManager>(cam);
			GameObject root = Common.UIRoot(ui);
			ShipScreensA.Build(ui, root); // the OSD starts before the managers below
			PeopleManager people = Scene.Add<PeopleManager>(cam);
			SpaceObjectsManager space = Scene.Add<SpaceObjectsManager>(cam);
			space.baseShipSpeed = 0.05f; // well below the probes' 0.25 a second, so a returning probe catches the ship up
			Scene.Add<CurrencyManager>(cam);
			Scene.Add<ProgressionManager>(cam);
			Scene.Add<ObjectivesManager>(cam).objectivesXML = Scene.Data("objectives.xml");
			Scene.Add<ShopManager>(cam);
			Scene.Add<TimeManager>(cam);
			InputManager input = Scene.Add<InputManager>(cam);
			input.minOrthoSizeZoomed = 4f;
			input.maxOrthoSizeZoomed = 12f;
			Scene.Add<CameraController>(cam);

			Common.Music();
			Common.OnlineData();

			// the backdrop behind the ship: taps on empty space land here
			GameObject background = Scene.Obj("Background");
			background.transform.localPosition = new Vector3(0, 0, 50);
			background.transform.localScale = new Vector3(1000, 1000, 1);
			Scene.Add<BoxCollider>(background);
			Scene.Add<SpaceSelect>(background);
			SpaceBehaviour backdrop = Scene.Add<SpaceBehaviour>(background);
			backdrop.colours = new List<Color> { new Color(0.2f, 0.1f, 0.4f), new Color(0.1f, 0.3f, 0.4f), new Color(0.4f, 0.1f, 0.2f), new Color(0.1f, 0.4f, 0.2f) };

			Prefabs.Ship(ship);
			Prefabs.People(people);

			ShipScreensB.Build(ui, root);
			Common.Screens(ui, root);

			GameObject blocker = Scene.Obj("BlockerPanel", root);
			Scene.Button(root, "BlockerPanel", null, null); // a full-screen collider that swallows clicks while it shows
			Scene.Add<BlockerPanel>(blocker);
			ui.blockerPanel = blocker;
		}
	}
}
