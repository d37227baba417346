/*
 * Reusable message popup. Show sets the header, the body and the optional OK button text, stores a
 * callback and plays the slide-in and fader tweens. OK hides the popup at once and runs the stored
 * callback. Close plays the tweens in reverse and hides only when the screen tween finishes,
 * without calling the callback.
 */
using UnityEngine;

public class GenericPopup : MonoBehaviour
{
	public delegate void GenericPopupCB();
	
	private UILabel				m_headerLabel;
	private UILabel				m_textLabel;
	
	private UIButton			m_okButton;
	
	/// <summary>
	/// Replaced on every Show, so a call without a callback clears the one left by the previous
	/// popup.
	/// </summary>
	private GenericPopupCB		m_callback = null;
	
	private TweenPosition		m_screenTween;
	private TweenPosition		m_faderOffsetTween;
	private TweenColor			m_faderColourTween;
	
	private EventDelegate		m_exitCB;
	
	// ================================================================================================================
	void Awake()
	{
		m_headerLabel		= transform.Find("HeaderLabel").GetComponent<UILabel>();
		m_textLabel			= transform.Find("TextLabel").GetComponent<UILabel>();
		
		m_okButton			= transform.Find("OKButton").GetComponent<UIButton>();
		
		m_screenTween		= GetComponent<TweenPosition>();
		
		// Whenever screen exits, hide it
		m_exitCB			= new EventDelegate(this, "ExitScreen");
		
		m_faderOffsetTween	= transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween	= transform.Find("Fader").GetComponent<TweenColor>();
	}
	
	// ================================================================================================================
	void Update()
	{
	}
	
	// ================================================================================================================
	public void OnOKButton()
	{
		// Hide!
		gameObject.SetActive(false);
		
		// If we have a callback, perform it!
		if(m_callback != null)
		{
			// The callback runs after the popup hides, so it may call Show again for a new popup.
			m_callback();
		}
	}
	
	// ================================================================================================================
	public void OnCloseButton()
	{
		// Close never runs m_callback; only the OK path does.
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		
		// ExitScreen is hooked up only here. Show removes it before each forward play, so the
		// opening animation never hides the popup.
		m_screenTween.SetOnFinished(m_exitCB);
	}
	
	// ================================================================================================================
	private void ExitScreen()
	{
		gameObject.SetActive(false);
	}
	
	// ================================================================================================================
	public void Show(string headerText, string bodyText, string buttonText, GenericPopupCB callback = null )
	{
		// Show!
		gameObject.SetActive(true);
		
		// Set the label correctly
		m_headerLabel.text = headerText;
		m_textLabel.text = bodyText;
		
		// Only an exactly empty string hides the OK button; any other text becomes the button's
		// label.
		if(buttonText == string.Empty)
		{
			m_okButton.gameObject.SetActive(false);
		}
		else
		{
			m_okButton.gameObject.SetActive(true);
			// The button's text lives on a child named Label, which is looked up again on every
			// call.
			m_okButton.transform.Find("Label").GetComponent<UILabel>().text = buttonText;
		}
		
		// Stored after the labels are set, so OnOKButton always runs the callback from the latest
		// Show.
		m_callback = callback;
		
		// Reset the callback each time
		m_screenTween.RemoveOnFinished(m_exitCB);
		
		// Play animations
		m_screenTween.PlayForward();
		m_faderOffsetTween.PlayForward();
		m_faderColourTween.PlayForward();
	}
}
