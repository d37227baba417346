// Stand-in for the game engine's (UnityEngine) assets and their components: TextAsset, Texture2D, Sprite,
// SpriteRenderer, colliders and audio. Blank placeholders: no renderer, no sound device, no physics.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		readonly Color[] m_pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color[width * height]; }
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return m_pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color c) { m_pixels[y * width + x] = c; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		/// <summary>
		/// The pivot argument is ignored here, while Unity keeps it as the sprite's pivot; the
		/// sprite's rect is the one passed in.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : null }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Plays nothing; a clip counts as playing until its length has passed.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		float m_startTime = -1f;
		public void Play() { m_startTime = Time.time; }
		public bool isPlaying { get { return clip != null && m_startTime >= 0f && (loop || Time.time - m_startTime < clip.length); } }
	}
}
