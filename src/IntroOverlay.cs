/*
 * Drives the three-message intro panel. The continue button advances m_introStage, UpdateText
 * swaps the message, and the last message replaces the button with a zoom prompt. Update then
 * waits for the main camera's orthographic size to drop below 6 and enables the panel tween. That
 * tween's finish callback, ExitIntro, hides the overlay, offers the objectives tutorial and saves
 * the intro as done. Start sizes the panel to the full screen width in UI units.
 */
using UnityEngine;

public class IntroOverlay : MonoBehaviour
{
	private UIManager			m_uiManager;
	
	private UISprite			m_mainPanel;
	private UILabel 			m_panelText;
	private UIButton			m_continueButton;
	private UILabel				m_zoomLabel;
	private TweenPosition		m_panelTween;
	
	/// <summary>
	/// Values 0 to 2 select the messages, and anything above 2 means the intro has finished;
	/// IntroStage exposes it read-only.
	/// </summary>
	private int					m_introStage			= 0;
	
	private EventDelegate 		m_callback;
	
	// ================================================================================================================
	void Awake()
	{
		m_uiManager			= Camera.main.GetComponent<UIManager>();
		
		// Fetch components
		m_mainPanel			= transform.Find("TextPanel").GetComponent<UISprite>();
		m_panelText			= m_mainPanel.transform.Find("MainLabel").GetComponent<UILabel>();
		m_continueButton	= m_mainPanel.transform.Find("ContinueButton").GetComponent<UIButton>();
		m_zoomLabel			= m_mainPanel.transform.Find("ZoomLabel").GetComponent<UILabel>();
		m_zoomLabel.gameObject.SetActive(false);
		m_panelTween		= m_mainPanel.GetComponent<TweenPosition>();
		m_callback			= new EventDelegate(this, "ExitIntro");
		m_panelTween.SetOnFinished(m_callback);
		// The finish callback is set now, but the tween stays disabled until the zoom check or the
		// continue path enables it, so nothing moves at startup.
		m_panelTween.enabled = false;
	}
	
	// ================================================================================================================
	void Start()
	{
		// This screen is the entire width and 100px high in the middle of the screen
		float maxY = m_uiManager.uiRoot.activeHeight;
		// Converts pixels to UI units. Example: activeHeight 720 on a 1920x1080 screen gives scale
		// 0.667, panel width 1280, and minX/maxX of -640/640. The text then gets width 1012 (1280
		// minus 134 on each side) and sits at x -506.
		float scale = maxY / Screen.height;
		float minX = -0.5f * Screen.width * scale;
		float maxX = 0.5f * Screen.width * scale;
		
		// Resize the main panel based on the screen dimensions
		m_mainPanel.width = (int)(Screen.width * scale);
		
		// Resize the panel text where 128px wide buttons
		m_panelText.width = m_mainPanel.width - 268;
		
		// Shuffle components
		m_panelText.transform.localPosition = new Vector3(minX + 134, 0, 0);
		// The continue button and the zoom label share one spot 64 in from the right edge (576 in
		// the example above). Stage 2 swaps one for the other, so they are never shown together.
		m_continueButton.transform.localPosition = new Vector3(maxX - 64, 0, 0);
		m_zoomLabel.transform.localPosition = new Vector3(maxX - 64, 0, 0);
		
		// Shows the stage 0 message once the layout is done.
		UpdateText();
	}
	
	// ================================================================================================================
	void Update()
	{
		if(m_introStage == 2)
		{
			// Checked only while the zoom prompt is up. Once the tween finishes, ExitIntro moves
			// the stage to 3, which stops this check from re-enabling it.
			if(Camera.main.orthographicSize < 6)
			{
				m_panelTween.enabled = true;
			}
		}
	}
	
	// ================================================================================================================
	public void OnContinueButton()
	{
		m_introStage++;
		UpdateText();
		
		// Past the last message, the overlay is hidden and the profile saved with the intro marked
		// done, the same save ExitIntro makes.
		if(m_introStage > 2)
		{
			// Start the callback
			gameObject.SetActive(false);
			m_panelTween.enabled = true;
			
			// Save out that the intro was skipped already
			SaveManager.ProfileData.introEnabled = false;
			SaveManager.RequestSaveProfile(false);
		}
	}
	
	// ================================================================================================================
	private void UpdateText()
	{
		switch(m_introStage)
		{
		case 0:
			m_panelText.text = "It is time to forget about Earth. We will not see our homeworld again. This ship will be our home now.";
			break;
		case 1:
			m_panelText.text = "You are responsible for the growth of this colony. Your ship carries many colonists in stasis. Revive them over time and build a home full of life.";
			break;
		case 2:
			m_panelText.text = "Use a pinching motion to zoom into your ship. A tip system will further guide you from here. Good luck.";
			// From here on, progress depends on zooming rather than the button.
			m_continueButton.gameObject.SetActive(false);
			m_zoomLabel.gameObject.SetActive(true);
			break;
		default:
			// Shown for any stage above 2.
			m_panelText.text = "***END OF MESSAGES***";
			break;
		}
	}
	
	// ================================================================================================================
	private void ExitIntro()
	{
		// Moves past stage 2 so Update stops enabling the tween.
		m_introStage++;
		
		// Start the callback
		gameObject.SetActive(false);
		
		// Show overlay tutorial for moving the whole ship
		if(!SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.OBJECTIVES_BUTTONS])
		{
			// Shown only while that tutorial's seen flag in the profile is still unset.
			m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.OBJECTIVES_BUTTONS);
		}
		
		// Save out that the intro was skipped already
		SaveManager.ProfileData.introEnabled = false;
		SaveManager.RequestSaveProfile(false);
	}
	
	// ================================================================================================================
	public int IntroStage
	{
		get
		{
			return m_introStage;
		}
	}
}
