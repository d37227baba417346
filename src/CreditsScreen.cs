/*
 * Shows and hides a credits panel by playing its slide tween together with a fader's offset and
 * colour tweens, and lets its buttons open external pages. Show activates the object and plays
 * everything forward. OnCloseButton plays everything in reverse, and once the slide tween
 * finishes, ExitScreen deactivates the object.
 */
using UnityEngine;

public class CreditsScreen : MonoBehaviour {

	private TweenPosition		m_screenTween;
	private TweenPosition		m_faderOffsetTween;
	private TweenColor			m_faderColourTween;
	private EventDelegate		m_exitCB;
	
	// Use this for initialization
	void Awake () {
		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");
		
		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnCloseButton() {
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		// The exit callback is attached only after reverse play starts, and Show removes it again,
		// so a finished forward slide never deactivates the panel.
		m_screenTween.SetOnFinished(m_exitCB);
	}

	private void ExitScreen() {
		gameObject.SetActive(false);
	}
	
	public void OnMeWebButton() {
		Application.OpenURL("http://developer.example");
	}

	public void OnMeTwitterButton() {
		Application.OpenURL("https://twitter.com/ExampleDeveloper");
	}

	public void OnDanWebButton() {
		Application.OpenURL("http://composer.example");
	}

	public void OnStargazingButton() {
		Application.OpenURL("market://details?id=com.example.stargazing");
	}

	public void Show() {
		gameObject.SetActive(true);
		// Clears the callback a previous close left behind; without this the panel would switch
		// itself off as soon as it finished sliding in.
		m_screenTween.RemoveOnFinished(m_exitCB);
		m_screenTween.PlayForward();
		m_faderOffsetTween.PlayForward();
		m_faderColourTween.PlayForward();
	}
}
