/*
 * Runs the startup screen while SaveManager connects. Update mirrors SaveManager.Initialising and
 * LoadFailed in the loading label, the icon spin and the buttons, and offers a reconnect button
 * after 8 seconds of waiting. ProceedToGame starts a fade sprite's alpha tween. Once that alpha
 * reaches 1, Update loads ship and character data and then the Ship scene. The static flag set by
 * ForceStraightToGame survives a scene reload, skips the connection display and makes Start set
 * the fade alpha to 1, so loading begins on the first Update.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	private UIManager			m_uiManager;
	private MusicManager 		m_musicManager;
	private UILabel				m_loadingLabel;
	private UIButton			m_mainButton;
	private SettingsButton		m_settingsButton;
	
	private UISprite			m_fadeToColourSprite;
	private TweenAlpha			m_fadeToColourTween;
	
	private UIButton			m_reconnectButton;
	private TweenRotation		m_iconRotate;
	private float				m_connectionTimer;
	
	/// <summary>
	/// Static so it survives Application.LoadLevel; it is cleared once the Ship scene load has been
	/// requested.
	/// </summary>
	private static bool 		s_forceStraightToGame = false;

	// ================================================================================================================
	void Start()
	{
		m_uiManager			= Camera.main.GetComponent<UIManager>();
		m_musicManager		= GameObject.Find("MusicObject").GetComponent<MusicManager>();
		
		Transform loadingPanel = transform.Find("LoadingPanel");
		
		// Fetch stuffs
		m_mainButton		= transform.Find("RadarButton").GetComponent<UIButton>();
		// Stays disabled until Update sees a result that allows play.
		m_mainButton.isEnabled	= false;
		m_loadingLabel		= loadingPanel.Find("LoadingLabel").GetComponent<UILabel>();
		m_settingsButton	= transform.Find("SettingsButton").GetComponent<SettingsButton>();
		
		m_fadeToColourSprite = transform.Find("FadeColourSprite").GetComponent<UISprite>();
		m_fadeToColourTween	= m_fadeToColourSprite.GetComponent<TweenAlpha>();
		m_fadeToColourTween.enabled = false;
		
		m_reconnectButton	= loadingPanel.Find("ReconnectButton").GetComponent<UIButton>();
		m_reconnectButton.gameObject.SetActive(false);
		
		m_iconRotate		= loadingPanel.Find("ConnectingIcon").GetComponent<TweenRotation>();
		
		// Make sure the text stays in the correct place
		float uiHeight = m_uiManager.uiRoot.activeHeight;
		float scale = uiHeight / Screen.height;
		float minX = -0.5f * Screen.width * scale;
		// Example: activeHeight 720 on a 1280x720 screen gives scale 1, minX -640 and maxX 614.4,
		// leaving a margin of 2% of the width on the right.
		float maxX = 0.48f * Screen.width * scale;

		
		UILabel subLabel = transform.Find("SubLabel").GetComponent<UILabel>();
		// Moves the sub label to half its width right of minX, keeping its y and z.
		subLabel.transform.localPosition = new Vector3(minX + subLabel.width * 0.5f, subLabel.transform.localPosition.y, subLabel.transform.localPosition.z);
		
		float iconHalfWidth = m_settingsButton.GetComponent<UISprite>().width * 0.5f;
		// Places the settings button half its sprite width left of maxX, keeping its y and z.
		m_settingsButton.transform.localPosition = new Vector3(maxX - iconHalfWidth, m_settingsButton.transform.localPosition.y, m_settingsButton.transform.localPosition.z);
		
		m_connectionTimer	= 0;
		
		// Go straight to game if for some reason we jumped straight out of
		if(s_forceStraightToGame)
		{
			m_fadeToColourSprite.alpha = 1;
		}
	}
	
	// ================================================================================================================
	void Update()
	{
		// Check for a force straight to game - as we're technically still loading at this point
		if(!s_forceStraightToGame)
		{
			// Update connecting to server tick
			if(SaveManager.Initialising)
			{
				// The label's blue channel doubles as state. White (blue 1) means the connecting
				// message is up, while both result colours have blue 0. Blue below 1 during
				// initialising means a result was shown and a new attempt began, so the connecting
				// display and the timer are reset.
				if(m_loadingLabel.color.b < 1)
				{
					// Not quite connected yet
					m_loadingLabel.color	= Color.white;
					m_loadingLabel.text	= "Connecting...";
					m_iconRotate.enabled	= true;
					
					m_connectionTimer = 0.0f;
					
					// Disable reconnect button for now
					m_reconnectButton.gameObject.SetActive(false);
				}
			}
			if(!SaveManager.Initialising)
			{
				// Runs once per result: setting either result colour drops blue to 0, so later
				// frames skip this block until the connecting state comes back.
				if(m_loadingLabel.color.b == 1)
				{
					if(SaveManager.LoadFailed)
					{
						// Connection failed
						m_loadingLabel.color = new Color(1, 0.25f, 0);
						m_loadingLabel.text = "Connection failed";
						
						// If we've no profile in the cloud, it means we simply can't connect!
						if(SaveManager.ProfileData.parseObjectID == null)
						{
							m_loadingLabel.text += "\nYou must be online to start a new game";
						}
						else
						{
							m_loadingLabel.text += "\nTouch above to play offline or retry";
							m_mainButton.isEnabled = true;
						}
						
						// Display the reconnect button
						m_reconnectButton.gameObject.SetActive(true);
						
						// Turn the sprite red!
						 m_iconRotate.GetComponent<UISprite>().color = new Color(1, 0.25f, 0);
					}
					else
					{
						// Connection succeeded
						m_loadingLabel.color = new Color(1, 0.75f, 0);
						m_loadingLabel.text = "Connection successful\nTouch above to play";
						
						m_mainButton.isEnabled = true;
						
						m_iconRotate.GetComponent<UISprite>().color = new Color(1, 0.75f, 0);
						
						// Hide reconnect button (just in case)
						m_reconnectButton.gameObject.SetActive(false);
					}
					
					// Stops the icon spinning for both outcomes.
					m_iconRotate.enabled	= false;
				}
			}
			
			// Display the reconnect button if we're still loading and it's been a while
			if(SaveManager.Initialising)
			{
				// Counts only while initialising and is reset whenever the connecting message is
				// shown. Once it reaches 8 seconds, the reconnect button appears.
				if(m_connectionTimer < 8.0f)
				{
					m_connectionTimer += Time.deltaTime;
				}
				else
				{
					if(!m_reconnectButton.gameObject.activeSelf)
					{
						m_reconnectButton.gameObject.SetActive(true);
					}
				}
			}
		}
		
		// Load if we're transitioning
		if(m_fadeToColourSprite.alpha == 1)
		{
			// Reached when ProceedToGame's fade has taken alpha to exactly 1, or when Start forced
			// it for a straight-to-game reload. Data loads before the Ship scene is requested.
			SaveManager.LoadShipData();
			SaveManager.LoadCharacterData();
			Application.LoadLevel("Ship");
			
			// Reset
			s_forceStraightToGame = false;
		}
	}
	
	// ================================================================================================================
	public void OnReconnectButton()
	{
		// Reloads scene 0 so that Start and the connection display run again from scratch.
		Application.LoadLevel(0);
	}
	
	// ================================================================================================================
	public void ProceedToGame()
	{
		// The tween was disabled in Start so that it would not play on its own.
		m_fadeToColourTween.enabled = true;
		m_fadeToColourSprite.GetComponent<TweenAlpha>().PlayForward();
		
		m_musicManager.FadeOut(1.0f);
	}
	
	// ================================================================================================================
	public void EnableButtons(bool enable)
	{
		// Only the settings button is toggled; Update drives the main and reconnect buttons.
		m_settingsButton.GetComponent<UIButton>().isEnabled = enable;
	}
	
	// ================================================================================================================
	public static void ForceStraightToGame()
	{
		s_forceStraightToGame = true;
		
		// Reload
		if(Application.loadedLevel != 0)
		{
			// When scene 0 is already loaded, no reload happens and the flag only affects later
			// Start and Update calls.
			Application.LoadLevel(0);
		}
	}
}
