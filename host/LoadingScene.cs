// Scene 0 "Loading", built in code from the game's classes as the engine's scene file laid it out.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds the Loading scene (scene 0) in code; Session registers Build under index 0 and loads
	/// it first.
	/// </summary>
	public static class LoadingScene
	{
		/// <summary>
		/// Order matters: the UIManager must exist before UIRoot and Screens, which fill its
		/// fields, and before loadingScreen is assigned.
		/// </summary>
		public static void Build()
		{
			GameObject cam = Scene.Obj("Main Camera");
			Scene.Add<Camera>(cam);
			cam.transform.localPosition = new Vector3(0, 0, -10);
			UIManager ui = Scene.Add<UIManager>(cam);
			// Scene.Data reads the file from the Data folder beside the executable, so a missing
			// file fails the whole build.
			Scene.Add<SaveManager>(cam).charactersXML = Scene.Data("characters.xml");

			Common.Music();
			Common.OnlineData();

			GameObject root = Common.UIRoot(ui);

			GameObject screen = Scene.Obj("LoadingScreen", root);
			LoadingScreen loading = Scene.Add<LoadingScreen>(screen);
			ui.loadingScreen = loading;
			// These buttons get no click target; the added StartGameButton and SettingsButton
			// scripts supply their behaviour.
			Scene.Add<StartGameButton>(Scene.Button(screen, "RadarButton", null, null).gameObject);
			Scene.Add<SettingsButton>(Scene.Button(screen, "SettingsButton", null, null).gameObject);
			// The click calls OnReconnectButton on the LoadingScreen by name, and "Reconnect" goes
			// onto the button's Label child.
			Scene.Button(screen, "LoadingPanel/ReconnectButton", loading, "OnReconnectButton", "Reconnect");
			UISprite fade = Scene.Add<UISprite>(screen, "FadeColourSprite");
			// The sprite starts invisible and its tween runs 0 to 1, fading the screen to its
			// colour; unlike Scene.Idle tweens, it is not disabled here.
			fade.alpha = 0f;
			TweenAlpha fadeTween = Scene.Add<TweenAlpha>(fade.gameObject);
			fadeTween.from = 0f;
			fadeTween.to = 1f;
			UILabel label = Scene.Label(screen, "LoadingPanel/LoadingLabel", "Connecting...");
			label.color = Color.white;
			Scene.Add<TweenRotation>(screen, "LoadingPanel/ConnectingIcon");

			// Runs last, once the UIManager and UI root both exist.
			Common.Screens(ui, root);
		}
	}

	/// <summary>The parts that both scenes hold.</summary>
	public static class Common
	{
		/// <summary>
		/// The clips are blank but count as playing for 90, 120 and 10 seconds.
		/// </summary>
		public static void Music()
		{
			GameObject music = Scene.Obj("MusicObject");
			Scene.Add<AudioSource>(music);
			MusicManager manager = Scene.Add<MusicManager>(music);
			manager.musicTracks = new List<AudioClip> { Scene.Clip("Track1", 90f), Scene.Clip("Track2", 120f) };
			manager.musicTransitionTracks = new List<AudioClip> { Scene.Clip("Transition1", 10f) };
		}

		public static void OnlineData()
		{
			GameObject online = Scene.Obj("OnlineDataObject");
			Scene.Add<VideoAd>(online);
			Scene.Add<LoadingAd>(online);
			Scene.Add<ChartboostHandler>(online);
			Scene.Add<BootInitialisation>(online);
		}

		/// <summary>
		/// A manualHeight of 640 matches Scene.Slide's start at y = -640, so a popup begins one
		/// screen height below.
		/// </summary>
		public static GameObject UIRoot(UIManager ui)
		{
			GameObject root = Scene.Obj("UI Root");
			ui.uiRoot = Scene.Add<UIRoot>(root);
			ui.uiRoot.manualHeight = 640;
			return root;
		}

		/// <summary>Settings, credits and the generic popup.</summary>
		public static void Screens(UIManager ui, GameObject root)
		{
			// Scene.Screen hands back the new object through the out parameter, so the following
			// lines can find children by path under it.
			ui.settingsScreen = Scene.Screen<SettingsScreen>(root, "SettingsScreen", out GameObject settings);
			Scene.Add<ResetDataButton>(Scene.Button(settings, "ResetDataButton", null, null, "Reset Data").gameObject);
			Scene.Close(ui.settingsScreen);
			Scene.Button(settings, "CreditsButton", ui.settingsScreen, "OnCreditsButton", "Credits");
			Scene.Add<UISlider>(settings, "BoxSprite/MusicSlider");
			// Only the SFX slider gets a change handler here, calling
			// SettingsScreen.UpdateSFXVolume by name.
			Scene.Add<UISlider>(settings, "BoxSprite/SFXSlider").onChange.Add(new EventDelegate(ui.settingsScreen, "UpdateSFXVolume"));
			Scene.Add<UIToggle>(settings, "BoxSprite/TutorialCheckbox");

			CreditsScreen creditsScreen = Scene.Screen<CreditsScreen>(root, "CreditsScreen", out GameObject credits);
			ui.creditsScreen = creditsScreen;
			Scene.Close(creditsScreen);
			Scene.Button(credits, "MeWebButton", creditsScreen, "OnMeWebButton");
			Scene.Button(credits, "MeTwitterButton", creditsScreen, "OnMeTwitterButton");
			Scene.Button(credits, "DanWebButton", creditsScreen, "OnDanWebButton");
			Scene.Button(credits, "StargazingButton", creditsScreen, "OnStargazingButton");

			ui.genericPopup = Scene.Screen<GenericPopup>(root, "GenericPopup", out GameObject popup);
			Scene.Button(popup, "OKButton", ui.genericPopup, "OnOKButton", "OK");
			Scene.Close(ui.genericPopup);
		}
	}
}
