// Stand-in for the NGUI UI package's controls: UIButton (onClick), UICamera (the click that the start
// sends to an object), UIProgressBar and UISlider (value, onChange), UIToggle, UIInput, UIScrollView and
// UIPlaySound. No input device and no sound device: the start calls UICamera.Click.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A button: a click runs onClick unless the button is disabled. Its sprite (the UISprite on its
/// object) shows normalSprite while enabled and disabledSprite, when one is set, while disabled.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white, hover = Color.white, pressed = Color.white;
	[SerializeField] bool m_isEnabled = true;
	[SerializeField] string m_normalSprite, m_disabledSprite;

	/// <summary>False stops clicks; the object's collider, if it has one, is switched with it.</summary>
	public bool isEnabled
	{
		get { Collider c = collider; return enabled && m_isEnabled && (c == null || c.enabled); }
		set
		{
			if (!string.IsNullOrEmpty(m_disabledSprite)) KeepNormalSprite();
			m_isEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
			ShowSprite();
		}
	}

	/// <summary>The sprite name shown while enabled: unless set, the name that the button's sprite has.</summary>
	public string normalSprite
	{
		get
		{
			if (m_normalSprite != null) return m_normalSprite;
			UISprite s = NGUITools.Existing<UISprite>(gameObject);
			return s != null ? s.spriteName : null;
		}
	}

	/// <summary>The sprite name shown while disabled; unset, the sprite does not change.</summary>
	public string disabledSprite { get { return m_disabledSprite; } set { KeepNormalSprite(); m_disabledSprite = value; ShowSprite(); } }

	/// <summary>Shows defaultColor on the button's widget while the button is enabled.</summary>
	public void UpdateColor(bool instant)
	{
		UIWidget w = NGUITools.Existing<UIWidget>(gameObject);
		if (w != null && isEnabled) w.color = defaultColor;
	}

	// Before a disabled sprite may show, the name shown now (the normal one) is kept so that enabling brings it back.
	void KeepNormalSprite()
	{
		if (m_normalSprite == null && (isEnabled || string.IsNullOrEmpty(m_disabledSprite))) m_normalSprite = normalSprite;
	}

	void ShowSprite()
	{
		if (string.IsNullOrEmpty(m_disabledSprite)) return;
		UISprite s = NGUITools.Existing<UISprite>(gameObject);
		if (s == null) return;
		string name = isEnabled ? normalSprite : m_disabledSprite;
		if (name != null) s.spriteName = name;
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>The UI's input. The start calls Click; scripts read where the last touch was.</summary>
public static class UICamera
{
	/// <summary>Screen position in pixels (origin bottom left) of the last press.</summary>
	public static Vector2 lastTouchPosition;

	/// <summary>A click on a UI object at the screen position of the object's centre: see Click(go, position).</summary>
	public static bool Click(GameObject go) { return Click(go, ScreenPosition(go)); }

	/// <summary>A press and release on a UI object at a screen position (pixels): see Press and Release.</summary>
	public static bool Click(GameObject go, Vector2 screenPosition)
	{
		if (!Press(go, screenPosition)) return false;
		Release(go);
		return true;
	}

	/// <summary>A press on a UI object at a screen position (pixels): sends OnPress(true) to the object. Refused
	/// (false) when the object is missing or inactive, its collider is disabled, or its UIButton is disabled.</summary>
	public static bool Press(GameObject go, Vector2 screenPosition)
	{
		if (go == null || !go.activeInHierarchy) return false;
		foreach (Component c in go.m_components)
		{
			if (c is Collider col && !col.enabled) return false;
			if (c is UIButton b && !b.isEnabled) return false;
		}
		lastTouchPosition = screenPosition;
		go.SendMessage("OnPress", true);
		return true;
	}

	/// <summary>The release of a press: OnPress(false), then OnClick while the object is still active.</summary>
	public static void Release(GameObject go)
	{
		go.SendMessage("OnPress", false);
		if (go != null && go.activeInHierarchy) go.SendMessage("OnClick");
	}

	/// <summary>Where an object under a UIRoot shows on the screen: the root is activeHeight units tall
	/// whatever Screen.height is, with its origin at the screen's centre.</summary>
	public static Vector2 ScreenPosition(GameObject go)
	{
		Transform root = go.transform;
		UIRoot uiRoot = null;
		for (Transform t = go.transform; t != null; t = t.parent)
			foreach (Component c in t.gameObject.m_components)
				if (c is UIRoot r) { root = t; uiRoot = r; }
		Vector3 p = uiRoot != null ? root.InverseTransformPoint(go.transform.position) : go.transform.position;
		float pixelsPerUnit = uiRoot != null && uiRoot.activeHeight > 0 ? (float)Screen.height / uiRoot.activeHeight : 1f;
		return new Vector2(p.x * pixelsPerUnit + Screen.width * 0.5f, p.y * pixelsPerUnit + Screen.height * 0.5f);
	}
}

/// <summary>A bar from 0 to 1. Setting a different value runs onChange.</summary>
public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>The bar's thumb (the scene sets it).</summary>
	public Transform thumb;
	[SerializeField] float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value) return;
			m_value = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar { }

/// <summary>A check box: a click flips it. Setting a different value runs onChange.</summary>
public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool m_value;

	public bool value
	{
		get { return m_value; }
		set { if (value == m_value) return; m_value = value; EventDelegate.Execute(onChange); }
	}

	void OnClick() { if (enabled) value = !value; }
}

/// <summary>A text field: holds the text typed into it.</summary>
public class UIInput : MonoBehaviour
{
	[SerializeField] string m_value = "";
	public string value { get { return m_value; } set { m_value = value ?? ""; } }
}

public class UIScrollView : MonoBehaviour
{
}

/// <summary>Plays nothing: there is no sound device.</summary>
public class UIPlaySound : MonoBehaviour
{
	public void Play() { }
}
