// Stand-in for the NGUI UI package's tweens: UITweener and TweenPosition, TweenScale, TweenRotation,
// TweenColor, TweenAlpha. A tween runs while it is enabled: each Update moves its factor by
// Time.deltaTime / duration towards the end of its direction and sets the value from..to on its object.
// A Once tween then stops (enabled = false) and runs onFinished; Loop starts again, PingPong turns round.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_factor;
	bool m_forward = true;


	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		m_factor += m_forward ? step : -step;
		bool finished = false;
		if (m_factor > 1f || m_factor < 0f)
		{
			if (style == Style.Loop) m_factor -= Mathf.Floor(m_factor);
			else if (style == Style.PingPong)
			{
				m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
				m_forward = !m_forward;
			}
			else { m_factor = Mathf.Clamp01(m_factor); finished = true; }
		}
		Apply(m_factor);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>Plays towards `to` (forward) or back towards `from`, from the current factor.</summary>
	public void Play(bool forward) { m_forward = forward; enabled = true; }
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Puts the tween, and its object, back at the start of its current direction.</summary>
	public void ResetToBeginning()
	{
		m_factor = m_forward ? 0f : 1f;
		Apply(m_factor);
	}

	public void SetOnFinished(EventDelegate del) { onFinished.Clear(); AddOnFinished(del); }
	public void AddOnFinished(EventDelegate del)
	{
		foreach (EventDelegate d in onFinished) if (del.Matches(d)) return;
		onFinished.Add(del);
	}
	public void RemoveOnFinished(EventDelegate del) { onFinished.RemoveAll(d => del.Matches(d)); }

	/// <summary>Sets the object's value at this factor of the way from `from` to `to`.</summary>
	protected abstract void Apply(float factor);
}

/// <summary>A tween of one value. `from` or `to` left unset by the scene or the scripts stand for the
/// object's value when the tween first moves it, so a blank tween leaves its object as it is.</summary>
public abstract class UITweener<T> : UITweener
{
	[SerializeField] T m_from, m_to;
	[SerializeField] bool m_fromSet, m_toSet;

	public T from { get { return m_from; } set { m_from = value; m_fromSet = true; } }
	public T to { get { return m_to; } set { m_to = value; m_toSet = true; } }

	/// <summary>The value on the object: setting it moves the object at once.</summary>
	public abstract T value { get; set; }
	protected abstract T Lerp(T a, T b, float factor);

	protected override void Apply(float factor)
	{
		if (!m_fromSet) from = value;
		if (!m_toSet) to = value;
		value = factor >= 1f ? m_to : factor <= 0f ? m_from : Lerp(m_from, m_to, factor);
	}
}

/// <summary>Moves transform.localPosition.</summary>
public class TweenPosition : UITweener<Vector3>
{
	public override Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override Vector3 Lerp(Vector3 a, Vector3 b, float f) { return Vector3.Lerp(a, b, f); }
}

/// <summary>Scales transform.localScale.</summary>
public class TweenScale : UITweener<Vector3>
{
	public override Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override Vector3 Lerp(Vector3 a, Vector3 b, float f) { return Vector3.Lerp(a, b, f); }
}

/// <summary>Turns transform.localRotation through Euler angles (degrees), so 0 to 360 is a whole turn.</summary>
public class TweenRotation : UITweener<Vector3>
{
	public override Vector3 value { get { return transform.localEulerAngles; } set { transform.localRotation = Quaternion.Euler(value); } }
	protected override Vector3 Lerp(Vector3 a, Vector3 b, float f) { return Vector3.Lerp(a, b, f); }
}

/// <summary>Colours the object's widget (alpha included), or its SpriteRenderer when it has no widget.</summary>
public class TweenColor : UITweener<Color>
{
	Color m_loose = Color.white; // the value when the object has neither

	public override Color value
	{
		get
		{
			UIWidget w = NGUITools.Existing<UIWidget>(gameObject);
			if (w != null) return w.color;
			SpriteRenderer r = NGUITools.Existing<SpriteRenderer>(gameObject);
			return r != null ? r.color : m_loose;
		}
		set
		{
			UIWidget w = NGUITools.Existing<UIWidget>(gameObject);
			SpriteRenderer r = NGUITools.Existing<SpriteRenderer>(gameObject);
			if (w != null) w.color = value;
			else if (r != null) r.color = value;
			else m_loose = value;
		}
	}
	protected override Color Lerp(Color a, Color b, float f) { return Color.Lerp(a, b, f); }
}

/// <summary>Fades the object's panel, or else its widget, or else its SpriteRenderer.</summary>
public class TweenAlpha : UITweener<float>
{
	float m_loose = 1f; // the value when the object has none of them

	public override float value
	{
		get
		{
			UIPanel p = NGUITools.Existing<UIPanel>(gameObject);
			if (p != null) return p.alpha;
			UIWidget w = NGUITools.Existing<UIWidget>(gameObject);
			if (w != null) return w.alpha;
			SpriteRenderer r = NGUITools.Existing<SpriteRenderer>(gameObject);
			return r != null ? r.color.a : m_loose;
		}
		set
		{
			UIPanel p = NGUITools.Existing<UIPanel>(gameObject);
			UIWidget w = NGUITools.Existing<UIWidget>(gameObject);
			SpriteRenderer r = NGUITools.Existing<SpriteRenderer>(gameObject);
			if (p != null) p.alpha = value;
			else if (w != null) w.alpha = value;
			else if (r != null) { Color c = r.color; c.a = value; r.color = c; }
			else m_loose = value;
		}
	}
	protected override float Lerp(float a, float b, float f) { return Mathf.Lerp(a, b, f); }
}
