// Stand-in for the NGUI UI package's widgets: UIWidget (colour, alpha, size, depth), UILabel (text),
// UISprite (sprite name), UITexture (texture), and the containers UIPanel and UIRoot. Nothing is drawn:
// each widget only holds the values that the scripts set and read.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	/// <summary>The point of the widget that its position stands for (a label grows away from it).</summary>
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color m_color = Color.white;
	[SerializeField] int m_width = 100, m_height = 100, m_depth;
	[SerializeField] Pivot m_pivot = Pivot.Center;

	public Color color { get { return m_color; } set { m_color = value; } }
	/// <summary>The same value as color.a.</summary>
	public float alpha { get { return m_color.a; } set { m_color.a = value; } }
	public int width { get { return m_width; } set { m_width = value; } }
	public int height { get { return m_height; } set { m_height = value; } }
	public int depth { get { return m_depth; } set { m_depth = value; } }
	public Pivot pivot { get { return m_pivot; } set { m_pivot = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string m_text = "";
	public string text { get { return m_text; } set { m_text = value ?? ""; } }
}

public class UISprite : UIWidget
{
	[SerializeField] string m_spriteName;
	public string spriteName { get { return m_spriteName; } set { m_spriteName = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture m_texture;
	public Texture mainTexture { get { return m_texture; } set { m_texture = value; } }
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] float m_alpha = 1f;
	public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
	/// <summary>The clipped area: centre x, y and size z (width), w (height), in the panel's units.</summary>
	public Vector4 baseClipRegion;
	/// <summary>How far the clipped area's content has been scrolled.</summary>
	public Vector2 clipOffset;
}

/// <summary>The top of the UI: it is activeHeight units tall, whatever the screen's height in pixels,
/// with its origin at the screen's centre.</summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>640 by default: the height that the game's scripts assume (CollectAlert, OSD, ColourPicker).</summary>
	public int manualHeight = 640;
	public int activeHeight { get { return manualHeight; } }
}
