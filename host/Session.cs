// The start's command loop: it plays the engine's part for one run of the game. It registers the two scenes,
// loads scene 0, runs frames of 1/30 s, and takes typed commands:
//   click PATH        a UI click (press, release, click)
//   hold PATH SECONDS a UI press held that long, then released
//   tap PATH          a press and release on a world object, where it is the tappable one in front
//   drag PATH PATH    press on the first world object (as tap), move over to the second, release
//   pinch PIXELS      two touches spreading apart by that many pixels (closing when negative): a zoom
//   set PATH VALUE    drags a slider to a value from 0 to 1, or types text into an input field
//   key NAME          a key pressed and released (Escape is the back key)
//   pause | resume    OnApplicationPause(true|false) to every behaviour
//   wait SECONDS      runs that many seconds of frames
//   show              every active label's path and text, active buttons, and the tappable world objects
//   quit              ends the run
// A PATH is object names from a root joined by '/', with #N for the N-th of same-named siblings (#1 is the first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	public class Session
	{
		public const int DefaultVideoReward = 20;
		const int DragSteps = 6;
		/// <summary>Where the commands print.</summary>
		public TextWriter Output;

		public bool Ended { get; private set; }

		public Session(string dataFolder, string cloudFolder, int videoReward, TextWriter output)
		{
			Output = output;
			Engine.output = output;
			Directory.CreateDirectory(dataFolder);
			Application.persistentDataPath = Path.GetFullPath(dataFolder);
			// the cloud folder stands for the server; one that cannot be made is a server out of reach
			try { Directory.CreateDirectory(cloudFolder); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			Parse.ParseClient.StorageFolder = Path.GetFullPath(cloudFolder);
			ChartboostSDK.Chartboost.rewardAmount = videoReward;
			// the cloud save finishes its work on pool threads, as on a device: keep threads ready for it
			System.Threading.ThreadPool.GetMinThreads(out int workers, out int ports);
			System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
			Engine.RegisterScene(0, "Loading", LoadingScene.Build);
			Engine.RegisterScene(1, "Ship", ShipScene.Build);
			Engine.LoadLevelNow(0);
			Frames(1);
		}

		/// <summary>Runs one command line; returns false when the command is not understood.</summary>
		public bool Execute(string line)
		{
			string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			Engine.output = Output;
			if (words[0] != "show") Engine.StartNew(); // a frame starts what the last one made before its input arrives
			string arg = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "click": Click(arg); break;
					case "tap": Tap(arg); break;
					case "hold":
						string[] hs = PathAndValue(arg, "hold takes a path and seconds");
						Hold(hs[0], Number(hs[1]));
						break;
					case "drag":
						string[] ends = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
						if (ends.Length != 2) throw new ArgumentException("drag takes two paths");
						Drag(ends[0], ends[1]);
						break;
					case "pinch": Pinch(Number(arg)); break;
					case "set":
						string[] pv = PathAndValue(arg, "set takes a path and a value");
						Set(Find(pv[0]), pv[1]);
						Frames(1);
						break;
					case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); break;
					case "pause": Engine.Broadcast("OnApplicationPause", true); Frames(1); break;
					case "resume": Engine.Broadcast("OnApplicationPause", false); Frames(1); break;
					case "wait": Frames((int)Math.Round(Number(arg) / Time.FrameLength)); break;
					case "show": Output.Write(Show()); break;
					case "quit": End(); break;
					default: Output.WriteLine("unknown command: " + words[0]); return false;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException)
			{
				Output.WriteLine(e.Message);
				return false;
			}
			if (Engine.QuitRequested) End();
			return true;
		}

		static float Number(string text) { return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }

		public void End()
		{
			if (Ended) return;
			Ended = true;
			Output.Flush();
		}

		/// <summary>Runs frames; between frames it lets the cloud save's background work catch up, as wall time would.</summary>
		public void Frames(int count)
		{
			for (int i = 0; i < count && !Engine.QuitRequested; i++)
			{
				Engine.Frame();
				System.Threading.Thread.Sleep(1);
			}
		}

		// ---- input ----
		void Click(string path)
		{
			GameObject go = Find(path);
			if (!UICamera.Click(go)) Output.WriteLine("not clickable: " + path);
			Frames(1);
		}

		void Hold(string path, float seconds)
		{
			GameObject go = Find(path);
			if (!UICamera.Press(go, UICamera.ScreenPosition(go))) { Output.WriteLine("not clickable: " + path); return; }
			Frames((int)Math.Round(seconds / Time.FrameLength));
			UICamera.Release(go); // released over the object: NGUI's click
			Frames(1);
		}

		void Tap(string path)
		{
			GameObject go = Find(path);
			if (!PressPoint(go, out Vector2 screen)) { Output.WriteLine("not tappable: " + path); return; }
			Press(screen);
			go.SendMessage("OnMouseDown");
			Over(screen);
			Frames(1);
			Release(screen);
			go.SendMessage("OnMouseUp");
			Frames(1);
		}

		void Drag(string fromPath, string toPath)
		{
			GameObject from = Find(fromPath), to = Find(toPath);
			if (!PressPoint(from, out Vector2 start)) { Output.WriteLine("not tappable: " + fromPath); return; }
			Vector2 end = ScreenPoint(to), last = start;
			Press(start);
			from.SendMessage("OnMouseDown");
			Over(start);
			Frames(1);
			for (int i = 1; i <= DragSteps; i++)
			{
				Vector2 p = Vector2.Lerp(start, end, (float)i / DragSteps);
				Input.mousePosition = p;
				Input.touches = new[] { new Touch { position = p, deltaPosition = p - last, phase = TouchPhase.Moved } };
				last = p;
				if (from) from.SendMessage("OnMouseDrag");
				Over(p);
				Frames(1);
			}
			Release(end);
			if (from) from.SendMessage("OnMouseUp");
			Frames(1);
		}

		/// <summary>A path and the value after it. The path may hold spaces ("UI Root/..."): the value starts at the first space after its last '/'.</summary>
		static string[] PathAndValue(string arg, string usage)
		{
			int cut = arg.IndexOf(' ', arg.LastIndexOf('/') + 1);
			if (cut < 0) throw new ArgumentException(usage);
			return new[] { arg.Substring(0, cut), arg.Substring(cut + 1).Trim() };
		}

		static void Set(GameObject go, string value)
		{
			if (go.TryGetComponent(out UIInput input)) input.value = value;
			else if (go.TryGetComponent(out UIProgressBar slider)) slider.value = Number(value);
			else throw new ArgumentException("neither a slider nor an input: " + go.name);
		}

		void Pinch(float pixels)
		{
			Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f), axis = new Vector2(1, 0);
			float gap = 100f;
			Input.touches = new[] { new Touch { position = centre - axis * gap, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = centre + axis * gap, phase = TouchPhase.Began } };
			Frames(1);
			for (int i = 1; i <= DragSteps; i++)
			{
				float step = pixels / 2f / DragSteps;
				gap += step;
				Input.touches = new[] { new Touch { position = centre - axis * gap, deltaPosition = -axis * step, phase = TouchPhase.Moved },
					new Touch { fingerId = 1, position = centre + axis * gap, deltaPosition = axis * step, phase = TouchPhase.Moved } };
				Frames(1);
			}
			Input.touches = new Touch[0];
			Frames(1);
		}

		static void Press(Vector2 p)
		{
			Input.mousePosition = p;
			Input.SetMouseButton(0, true);
			Input.touches = new[] { new Touch { position = p, phase = TouchPhase.Began } };
		}

		static void Release(Vector2 p)
		{
			Input.mousePosition = p;
			Input.SetMouseButton(0, false);
			Input.touches = new Touch[0];
		}

		/// <summary>OnMouseOver to the nearest tappable world object under the screen point.</summary>
		static void Over(Vector2 screen)
		{
			GameObject under = Pick(screen);
			if (under != null) under.SendMessage("OnMouseOver");
		}

		static Vector2 ScreenPoint(GameObject go)
		{
			BoxCollider box = Collider(go);
			Vector3 centre = go.transform.position + (box != null ? Vector3.Scale(box.center, go.transform.lossyScale) : Vector3.zero);
			return Camera.main.WorldToScreenPoint(centre);
		}

		/// <summary>Where a finger presses the object: its centre, or else the grid point of the screen nearest to it where
		/// it is the tappable object in front. False where there is none (inactive, no enabled collider, layer 2, covered).</summary>
		static bool PressPoint(GameObject go, out Vector2 screen)
		{
			Vector2 centre = screen = ScreenPoint(go);
			if (Pick(centre) == go) return true;
			bool found = false;
			for (float x = 0; x <= Screen.width; x += Screen.width / 64f)
				for (float y = 0; y <= Screen.height; y += Screen.height / 36f)
				{
					Vector2 p = new Vector2(x, y);
					if ((!found || Vector2.Distance(p, centre) < Vector2.Distance(screen, centre)) && Pick(p) == go) { screen = p; found = true; }
				}
			return found;
		}

		/// <summary>The tappable world object in front under the screen point: the nearest, and of equal depth the later one, drawn over.</summary>
		static GameObject Pick(Vector2 screen)
		{
			Vector3 world = Camera.main.ScreenToWorldPoint(screen);
			GameObject best = null;
			foreach (GameObject go in Tappables())
			{
				BoxCollider box = Collider(go);
				Vector3 s = go.transform.lossyScale, c = go.transform.position + Vector3.Scale(box.center, s);
				if (Math.Abs(world.x - c.x) <= Math.Abs(box.size.x * s.x) / 2 && Math.Abs(world.y - c.y) <= Math.Abs(box.size.y * s.y) / 2
					&& (best == null || c.z <= best.transform.position.z))
					best = go;
			}
			return best;
		}

		static BoxCollider Collider(GameObject go)
		{
			BoxCollider box;
			return go.TryGetComponent(out box) ? box : null;
		}

		/// <summary>World objects (not under the UI root) that the engine would raycast: active, an enabled collider, not layer 2.</summary>
		static List<GameObject> Tappables()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in Engine.SceneRoots)
				if (!root.TryGetComponent(out UIRoot ui)) Collect(root.transform, list);
			return list;
		}
		static void Collect(Transform t, List<GameObject> list)
		{
			if (!t.gameObject.activeSelf) return;
			if (t.gameObject.layer != 2 && t.TryGetComponent(out BoxCollider box) && box.enabled) list.Add(t.gameObject);
			foreach (Transform c in t) Collect(c, list);
		}

		// ---- paths and show ----
		public static GameObject Find(string path)
		{
			Transform current = null;
			foreach (string part in path.Split('/'))
			{
				string name = part; int n = 1;
				int hash = part.LastIndexOf('#');
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int k)) { name = part.Substring(0, hash); n = k; }
				IEnumerable<Transform> candidates = current == null ? RootTransforms() : Children(current);
				Transform match = null;
				foreach (Transform t in candidates)
					if (t.gameObject.name == name && --n == 0) { match = t; break; }
				if (match == null) throw new ArgumentException("no such object: " + path);
				current = match;
			}
			if (current == null) throw new ArgumentException("no path given");
			return current.gameObject;
		}

		static IEnumerable<Transform> RootTransforms() { foreach (GameObject g in Engine.SceneRoots) yield return g.transform; }
		static IEnumerable<Transform> Children(Transform t) { foreach (Transform c in t) yield return c; }

		static string PathOf(Transform t)
		{
			IEnumerable<Transform> siblings = t.parent == null ? RootTransforms() : Children(t.parent);
			int n = 0, index = 0;
			foreach (Transform s in siblings)
				if (s.gameObject.name == t.gameObject.name) { n++; if (s == t) index = n; }
			string part = index > 1 ? t.gameObject.name + "#" + index : t.gameObject.name;
			return t.parent == null ? part : PathOf(t.parent) + "/" + part;
		}

		/// <summary>What the screen shows: every active label with its text, every active button, and the tappable world objects.</summary>
		public string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Engine.SceneRoots) ShowTree(root.transform, sb);
			foreach (GameObject go in Tappables()) sb.Append("world ").Append(PathOf(go.transform)).Append('\n');
			return sb.ToString();
		}

		static void ShowTree(Transform t, StringBuilder sb)
		{
			if (!t.gameObject.activeSelf) return;
			if (t.TryGetComponent(out UILabel label))
			{
				if (label.enabled && label.alpha > 0.01f && !string.IsNullOrEmpty(label.text))
					sb.Append("label ").Append(PathOf(t)).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
			}
			if (t.TryGetComponent(out UIButton button))
				sb.Append("button ").Append(PathOf(t)).Append(button.isEnabled ? "" : " (disabled)").Append('\n');
			foreach (Transform c in t) ShowTree(c, sb);
		}
	}
}
