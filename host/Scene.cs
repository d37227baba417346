// The start's scene-building helpers: what the engine's scene files did, done in code.
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Scene
	{
		/// <summary>A new object under parent (or a root), keeping local values as a scene file lays them out.</summary>
		public static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		/// <summary>The object at path under parent, made where missing.</summary>
		public static GameObject Child(GameObject parent, string path)
		{
			return parent.transform.Find(path).gameObject;
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		public static T Add<T>(GameObject parent, string path) where T : Component { return Child(parent, path).AddComponent<T>(); }

		/// <summary>A button at path whose click calls target's method by name.</summary>
		public static UIButton Button(GameObject parent, string path, MonoBehaviour target, string method, string caption = null)
		{
			GameObject go = Child(parent, path);
			UIButton button = go.AddComponent<UIButton>();
			go.AddComponent<BoxCollider>();
			if (target != null) button.onClick.Add(new EventDelegate(target, method));
			if (caption != null) Label(go, "Label", caption);
			return button;
		}

		public static UILabel Label(GameObject parent, string path, string text)
		{
			UILabel label = Child(parent, path).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		/// <summary>A blank clip that counts as playing for its length.</summary>
		public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

		/// <summary>A TextAsset read from the data files that ship with the game (src/Data, copied beside the start).</summary>
		public static TextAsset Data(string fileName)
		{
			string path = Path.Combine(System.AppContext.BaseDirectory, "Data", fileName);
			return new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(fileName) };
		}

		/// <summary>Blank art: a sprite over a blank texture of the given size.</summary>
		public static Sprite Sprite(string name, int width, int height)
		{
			Texture2D tex = new Texture2D(width, height) { name = name };
			return UnityEngine.Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>A screen under the UI root: its object with the script that runs it, the slide in and the backdrop fade.</summary>
		public static T Screen<T>(GameObject root, string name, out GameObject screen) where T : MonoBehaviour
		{
			screen = Obj(name, root);
			T script = screen.AddComponent<T>();
			Slide(screen);
			return script;
		}

		/// <summary>A screen's CloseButton, calling its script's OnCloseButton.</summary>
		public static UIButton Close(MonoBehaviour screen, string caption = null)
		{
			return Button(screen.gameObject, "CloseButton", screen, "OnCloseButton", caption);
		}

		/// <summary>A popup's slide in from below and its backdrop fade (the scripts play them forward and back).</summary>
		public static void Slide(GameObject screen)
		{
			TweenPosition slide = Scene.Add<TweenPosition>(screen);
			slide.from = new Vector3(0, -640, 0);
			slide.to = Vector3.zero;
			Scene.Idle(slide);

			GameObject fader = Scene.Child(screen, "Fader");
			Scene.Add<UISprite>(fader).color = new Color(0, 0, 0, 0);
			Scene.Idle(Scene.Add<TweenPosition>(fader));
			TweenColor fade = Scene.Add<TweenColor>(fader);
			fade.from = new Color(0, 0, 0, 0);
			fade.to = new Color(0, 0, 0, 0.6f);
			Scene.Idle(fade);
		}

		/// <summary>A tween that waits for the scripts to play it.</summary>
		public static void Idle(UITweener tween, float duration = 0.25f)
		{
			tween.duration = duration;
			tween.enabled = false;
		}
	}
}
