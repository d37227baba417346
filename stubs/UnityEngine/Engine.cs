// Stand-in for the game engine's (UnityEngine) player loop: scenes that the start registers, frames, the
// lifecycle messages it sends by reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnLevelWasLoaded), Instantiate's deep clone and Destroy at the end of the frame. The start (host/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> s_scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static long s_order;
		static int s_loading; // while a scene or clone is being built, its lifecycle waits
		static int? s_pendingLevel;

		/// <summary>Where the engine prints what a player would see outside the game (Application.OpenURL).</summary>
		public static System.IO.TextWriter output = Console.Out;

		/// <summary>Set by Application.Quit: the start ends its run.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>The scene objects at the top of the hierarchy, in creation order (prefabs left out).</summary>
		public static GameObject[] SceneRoots { get { return Roots.FindAll(g => !g.m_prefab && !g.m_destroyed).ToArray(); } }

		public static void RegisterScene(int index, string name, Action build) { s_scenes[index] = new KeyValuePair<string, Action>(name, build); }

		/// <summary>Marks an object as a prefab: an asset that is no part of the scene and gets no lifecycle; Instantiate copies it into the scene.</summary>
		public static GameObject MakePrefab(GameObject go) { go.m_prefab = true; return go; }

		internal static void RequestLevel(int index) { s_pendingLevel = index; }
		internal static int LevelIndex(string name)
		{
			foreach (var s in s_scenes) if (s.Value.Key == name) return s.Key;
			// A scene name that was never registered throws here, so Application.LoadLevel(string)
			// fails at its call; Unity instead logs an error that the level cannot be loaded, and
			// play goes on.
			throw new ArgumentException("Scene '" + name + "' is not registered");
		}

		/// <summary>Loads a scene at once: destroys the current scene's objects, builds the new one, then wakes it.</summary>
		public static void LoadLevelNow(int index)
		{
			s_pendingLevel = null;
			// Every top-level object is destroyed and nothing is exempt. Unity, by contrast, keeps
			// objects marked DontDestroyOnLoad across a scene load that is not additive.
			foreach (GameObject root in Roots.ToArray()) DestroyNow(root);
			s_destroyQueue.Clear();
			Application.loadedLevel = index;
			Application.loadedLevelName = s_scenes[index].Key;
			s_loading++;
			try { s_scenes[index].Value(); }
			finally { s_loading--; }
			WakeAll();
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_destroyed && b.m_gameObject.activeInHierarchy) Send(b, "OnLevelWasLoaded", index);
		}

		/// <summary>Start for the behaviours that have not had it: the first step of a frame, before its input events.</summary>
		public static void StartNew()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_started && Runs(b)) { b.m_started = true; Send(b, "Start"); }
		}

		/// <summary>Runs one frame: Start for new behaviours, Update, LateUpdate, then destroys and level loads.</summary>
		public static void Frame()
		{
			StartNew();
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (b.m_started && Runs(b)) Send(b, "Update");
			foreach (MonoBehaviour b in list)
				if (b.m_started && Runs(b)) Send(b, "LateUpdate");
			foreach (Object o in s_destroyQueue.ToArray()) DestroyNow(o);
			s_destroyQueue.Clear();
			Time.Advance();
			Input.EndFrame();
			if (s_pendingLevel.HasValue) LoadLevelNow(s_pendingLevel.Value);
		}

		/// <summary>Sends a message to every live behaviour in the scene (OnApplicationPause and the like).</summary>
		public static void Broadcast(string methodName, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_destroyed && !b.m_gameObject.IsPrefab) Send(b, methodName, arg);
		}

		static bool Runs(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.m_gameObject.activeInHierarchy && !b.m_gameObject.IsPrefab; }

		// ---- lifecycle ----
		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			b.m_order = s_order++;
			s_behaviours.Add(b);
			if (s_loading == 0) Wake(b);
		}

		static void WakeAll()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray()) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.m_destroyed || b.m_gameObject.IsPrefab || !b.m_gameObject.activeInHierarchy) return;
			if (!b.m_awoken) { b.m_awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.m_onEnabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy) { b.m_onEnabled = true; Send(b, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour b)
		{
			if (b.m_onEnabled) { b.m_onEnabled = false; Send(b, "OnDisable"); }
		}

		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || s_loading > 0) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}

		internal static void ActivationChanged(GameObject go)
		{
			if (s_loading > 0) return;
			bool active = go.activeInHierarchy;
			foreach (MonoBehaviour b in BehavioursUnder(go))
				if (active) Wake(b); else Sleep(b);
		}

		static List<MonoBehaviour> BehavioursUnder(GameObject go)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Collect(go.transform, list);
			list.Sort((a, b) => a.m_order.CompareTo(b.m_order));
			return list;
		}
		static void Collect(Transform t, List<MonoBehaviour> list)
		{
			foreach (Component c in t.m_gameObject.m_components) if (c is MonoBehaviour b) list.Add(b);
			foreach (Transform child in t.m_children) Collect(child, list);
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object o) { if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }

		static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = (Component)o;
				if (c is MonoBehaviour b) { Sleep(b); Send(b, "OnDestroy"); s_behaviours.Remove(b); }
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			foreach (MonoBehaviour b in BehavioursUnder(go)) Sleep(b);
			DestroyTree(go.transform);
			Transform p = go.transform.m_parent;
			if (p != null) p.m_children.Remove(go.transform);
			else Roots.Remove(go);
		}
		static void DestroyTree(Transform t)
		{
			foreach (Transform child in t.m_children.ToArray()) DestroyTree(child);
			foreach (Component c in t.m_gameObject.m_components)
				if (c is MonoBehaviour b) { if (b.m_awoken) Send(b, "OnDestroy"); s_behaviours.Remove(b); }
			foreach (Component c in t.m_gameObject.m_components) c.m_destroyed = true;
			t.m_gameObject.m_destroyed = true;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).m_gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			s_loading++;
			GameObject copy;
			try
			{
				copy = CopyTree(source.transform, null, map);
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			finally { s_loading--; }
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.localPosition = position.Value;
			if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
			if (s_loading == 0) foreach (MonoBehaviour b in BehavioursUnder(copy)) Wake(b);
			return map[original];
		}

		static GameObject CopyTree(Transform from, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(from.m_gameObject.name);
			go.m_activeSelf = from.m_gameObject.m_activeSelf;
			go.layer = from.m_gameObject.layer;
			map[from.m_gameObject] = go;
			map[from] = go.transform;
			if (parent != null) { Roots.Remove(go); go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
			go.transform.localPosition = from.localPosition;
			go.transform.localRotation = from.localRotation;
			go.transform.localScale = from.localScale;
			foreach (Component c in from.m_gameObject.m_components)
				if (!(c is Transform) && !c.m_destroyed) map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in from.m_children)
				if (!child.m_destroyed) CopyTree(child, go.transform, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object uo) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : uo; }
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		// ---- messages by reflection ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			s_methods[key] = m;
			return m;
		}

		static void Send(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m != null) Call(b, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
		}

		/// <summary>Calls a script method; as in the engine, an exception is logged and the frame goes on.</summary>
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
	}
}
