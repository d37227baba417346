// Stand-in for the game engine's (UnityEngine) object model: Object, GameObject, Transform, Component,
// Behaviour and MonoBehaviour, with the lifecycle that the engine calls by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	/// <summary>
	/// The type given to RequireComponent is ignored in this stub, unlike Unity, where adding a
	/// component also adds the required type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	public class Object
	{
		string m_name;
		/// <summary>A component's name is its object's name.</summary>
		public string name
		{
			get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
			set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value; }
		}
		internal bool m_destroyed;

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public override string ToString() { return name; }

		/// <summary>Destroys a GameObject (with its children) or a Component at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Collider collider { get { return m_gameObject.GetComponent<Collider>(); } }
		public Renderer renderer { get { return m_gameObject.GetComponent<Renderer>(); } }
		public Camera camera { get { return m_gameObject.GetComponent<Camera>(); } }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public bool TryGetComponent<T>(out T component) where T : Component { return m_gameObject.TryGetComponent(out component); }
		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject != null) Engine.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		internal long m_order;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_prefab;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			Engine.Roots.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		/// <summary>True when this object belongs to a prefab (an asset that is not part of the scene).</summary>
		internal bool IsPrefab { get { Transform t = transform; while (t.m_parent != null) t = t.m_parent; return t.m_gameObject.m_prefab; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (wasActive != activeInHierarchy) Engine.ActivationChanged(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.Added(c);
			return c;
		}

		/// <summary>The first component of type T (or a subclass). An engine or UI stand-in type that the object lacks
		/// is added blank: it stands for the layout and art of the scene files, which are not here.</summary>
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed) return t;
			// Unity's GetComponent never adds a component and gives null when none matches; this
			// stub adds one for its own non-abstract types on a live object.
			Type type = typeof(T);
			if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract && !m_destroyed)
				return (T)AddComponent(type);
			return null;
		}

		/// <summary>The first component of type T, never adding one.</summary>
		public bool TryGetComponent<T>(out T component) where T : Component
		{
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed) { component = t; return true; }
			component = null;
			return false;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject root in Engine.Roots.ToArray())
			{
				if (root.m_prefab || root.m_destroyed) continue;
				GameObject found = FindActive(root.transform, name);
				if (found != null) return found;
			}
			return null;
		}
		static GameObject FindActive(Transform t, string name)
		{
			if (!t.m_gameObject.m_activeSelf) return null;
			if (t.m_gameObject.name == name) return t.m_gameObject;
			foreach (Transform c in t.m_children)
			{
				GameObject found = FindActive(c, name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Calls the named method on every component of this object that has it, disabled ones included.</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				// A name that no component has is skipped without a word in this stub, unlike
				// Unity, whose default options log an error when nothing receives the message.
				if (m == null) continue;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				// the engine keeps the world position when an object is re-parented this way
				if (value == m_parent) return;
				Vector3 pos = position; Quaternion rot = rotation;
				bool wasActive = m_gameObject.activeInHierarchy;
				if (m_parent != null) m_parent.m_children.Remove(this);
				else Engine.Roots.Remove(m_gameObject);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				else Engine.Roots.Add(m_gameObject);
				position = pos; rotation = rot;
				if (wasActive != m_gameObject.activeInHierarchy) Engine.ActivationChanged(m_gameObject);
			}
		}
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public void Translate(Vector3 delta) { position = position + delta; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		/// <summary>Finds a child by name or by a path "a/b", inactive children included. A name that has no child
		/// gets a blank child of that name: it stands for the scene files' layout, which is not here.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (c.m_gameObject.name == part && !c.m_destroyed) { next = c; break; }
				// Unity's Transform.Find gives null when no child matches; this stub never gives
				// null.
				if (next == null)
				{
					GameObject blank = new GameObject(part);
					blank.transform.SetParent(t, false);
					next = blank.transform;
				}
				t = next;
			}
			return t;
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 p = localPosition; Quaternion r = localRotation; Vector3 s = localScale;
			parent = newParent;
			if (!worldPositionStays) { localPosition = p; localRotation = r; localScale = s; }
		}
	}
}
