// Stand-in for the game engine's (UnityEngine) runtime services: Application, Time, Screen, Input, Camera and
// Debug. No device: Input holds the state that the start sets from typed commands, the screen is 1280 x 720.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath = ".";
		public static int targetFrameRate;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		/// <summary>Loads the level at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static void LoadLevel(string name) { Engine.RequestLevel(Engine.LevelIndex(name)); }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>Prints the address on the start's output.</summary>
		public static void OpenURL(string url) { Engine.output.WriteLine("OpenURL " + url); }
	}

	public static class Time
	{
		public const float FrameLength = 1f / 30f;
		public static float deltaTime { get { return FrameLength * timeScale; } }
		public static float timeScale = 1f;
		public static float time { get; private set; }
		internal static void Advance() { time += deltaTime; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	/// <summary>Input state: the start sets it from typed commands before a frame; edges last one frame.</summary>
	public static class Input
	{
		static Vector3 s_mousePosition, s_lastMousePosition;
		static readonly bool[] s_buttons = new bool[3];
		static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static Vector3 mousePosition { get { return s_mousePosition; } set { s_mousePosition = value; } }
		public static bool GetMouseButton(int button) { return s_buttons[button]; }
		public static void SetMouseButton(int button, bool held) { s_buttons[button] = held; }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
		/// <summary>A key pressed and released within the next frame.</summary>
		public static void PressKey(KeyCode key) { s_keysUp.Add(key); }

		/// <summary>"Mouse X" and "Mouse Y": the mouse's movement since the last frame.</summary>
		public static float GetAxis(string axis)
		{
			if (axis == "Mouse X") return (s_mousePosition.x - s_lastMousePosition.x) * 0.1f;
			if (axis == "Mouse Y") return (s_mousePosition.y - s_lastMousePosition.y) * 0.1f;
			return 0f;
		}

		internal static void EndFrame()
		{
			s_lastMousePosition = s_mousePosition;
			s_keysUp.Clear();
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		/// <summary>The scene's main camera: the first active camera on an object named "Main Camera".</summary>
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.Find("Main Camera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}

		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
	}

	public static class Debug
	{
		/// <summary>Where the log goes: standard error unless the start points it elsewhere.</summary>
		public static System.IO.TextWriter writer = Console.Error;
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { lock (writer) writer.WriteLine(message); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogException(Exception e) { Log("Exception: " + e); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "host"; } }
	}
}

namespace UnityEngine
{
	public static class LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) { return Array.IndexOf(s_names, name); }
	}
}
