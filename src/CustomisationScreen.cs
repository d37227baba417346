/*
 * Edits a colonist's name, skin tone, hair style and hair colour with a live preview, then writes
 * the choices back to the person and saves them, but only when the game is premium. Show fills the
 * controls from the person's character data and slides the panel in. Update recolours the head
 * from the slider each frame and copies the picker colour to the hair after the cursor moves.
 * OnToggleHairStyle cycles the previewed style. Apply and close reverse the tweens, and ExitScreen
 * deactivates the panel when the slide tween ends. Show must run before Apply or toggling, because
 * both read the person it stores.
 */
using UnityEngine;

public class CustomisationScreen : MonoBehaviour {
	
	private UIManager					m_uiManager;

	private PersonBehaviour 			m_currentPerson;
	private UIInput						m_forenameInput;
	private UIInput						m_surnameInput;
	private UISlider 					m_skinSlider;
	private UILabel						m_hairStyleLabel;
	private ColourPicker				m_hairColourPicker;
	private UISprite					m_headSprite;
	private UISprite					m_hairSprite;
	
	/// <summary>
	/// Grey tint whose three channels Update sets from the slider; it starts as white.
	/// </summary>
	private Color						m_skinColor;
	/// <summary>
	/// Hair style shown in the preview; it reaches the person only when Apply succeeds.
	/// </summary>
	private int							m_previewHairStyle;

	private TweenPosition				m_screenTween;
	private TweenPosition				m_faderOffsetTween;
	private TweenColor					m_faderColourTween;
	private EventDelegate				m_exitCB;

	// Use this for initialization
	void Awake () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
		Transform boxTransform = transform.Find("BoxSprite");
		m_forenameInput = boxTransform.Find("ForenameInput").GetComponent<UIInput>();
		m_surnameInput = boxTransform.Find("SurnameInput").GetComponent<UIInput>();
		m_skinSlider = boxTransform.Find("SkinSlider").GetComponent<UISlider>();
		m_hairStyleLabel = boxTransform.Find("HairStyleLabel").GetComponent<UILabel>();
		m_hairColourPicker = boxTransform.Find("ColourPickerSprite").GetComponent<ColourPicker>();
		m_headSprite = transform.Find("HeadSprite").GetComponent<UISprite>();
		m_hairSprite = transform.Find("HairSprite").GetComponent<UISprite>();
		m_skinColor = Color.white;
		
		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");
		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}
	
	// Update is called once per frame
	void Update () {
		// Maps the slider's 0..1 range onto lightness 0.5..1, so a slider at 0.4 gives 0.7 on each
		// channel; Show applies the inverse mapping.
		float sliderVal = m_skinSlider.value * 0.5f + 0.5f;
		m_skinColor.r = sliderVal;
		m_skinColor.g = sliderVal;
		m_skinColor.b = sliderVal;
		m_headSprite.color = m_skinColor;
		
		// The flag is cleared after copying, so the hair is recoloured again only after a fresh
		// cursor move.
		if(m_hairColourPicker.CursorMoved) {
			m_hairSprite.color = m_hairColourPicker.SelectedColor;
			m_hairColourPicker.CursorMoved = false;
		}
	}

	private void OnCloseButton() {
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		m_screenTween.SetOnFinished(m_exitCB);
	}
	
	private void ExitScreen() {
		gameObject.SetActive(false);
	}
	
	private void OnApplyButton() {
		// Without premium nothing is written; a popup offers the upgrade instead, and the panel
		// stays open unless the upgrade is chosen.
		if(SaveManager.SettingsDataVal.CheckIsPremium()) {
			m_currentPerson.SetSkinTone(m_skinSlider.value * 0.5f + 0.5f);
			m_currentPerson.SetHairStyle(m_previewHairStyle);
			// Show hides the cursor, so while it stays hidden the person's stored hair colour is
			// kept.
			if(m_hairColourPicker.IsCursorVisible()) {
				m_currentPerson.SetHairColour(m_hairColourPicker.SelectedColor);
			}
			m_currentPerson.Forename = m_forenameInput.value;
			m_currentPerson.Surname = m_surnameInput.value;
			m_uiManager.personOverlay.UpdateName(m_currentPerson.Forename + " " + m_currentPerson.Surname);

			// The edited character data goes into the save data, and a character save is requested
			// before the panel closes.
			SaveManager.CharactersData.SetExistingCharacterData(m_currentPerson.CharData);
			SaveManager.RequestSaveCharacters(false);
			
			OnCloseButton();
		}
		else {
			m_uiManager.genericPopup.Show("Upgrade to Premium", "Upgrade your game to apply customisation to characters at any time!", "Upgrade", GoToUpgrade);
		}
	}

	private void GoToUpgrade() {
		m_uiManager.shopScreen.ShowStraightToUpgrade();
		OnCloseButton();
	}

	public void OnToggleHairStyle(bool toggleForward) {
		int newHairStyle = m_previewHairStyle;
		
		if(toggleForward) {
			newHairStyle = m_currentPerson.CharData.GetNextHairStyleFromIndex(m_previewHairStyle);
		}
		else {
			newHairStyle = m_currentPerson.CharData.GetPrevHairStyleFromIndex(m_previewHairStyle);
		}
		
		m_previewHairStyle = newHairStyle;
		m_hairStyleLabel.text = CharacterData.GetHairStyleName(newHairStyle, m_currentPerson.CharData.isMale);
		// Style 0 is shown with the hair sprite hidden instead of picking a sprite.
		if(newHairStyle == 0) {
			m_hairSprite.gameObject.SetActive(false);
		}
		else {
			m_hairSprite.gameObject.SetActive(true);
			
			// Styles up to NUM_UNISEX_HAIRSTYLES use the U sprite set; higher styles are
			// renumbered into the M or F set. With a count of 4, style 6 on a female picks
			// customHairF2.
			char prefix = 'U';
			int hairIndex = newHairStyle;
			if(hairIndex > CharacterData.NUM_UNISEX_HAIRSTYLES) {
				hairIndex -= CharacterData.NUM_UNISEX_HAIRSTYLES;
				prefix = m_currentPerson.CharData.isMale ? 'M' : 'F';
			}
			
			m_hairSprite.spriteName = "customHair" + prefix + hairIndex;
		}
	}
	
	public void Show(PersonBehaviour person) {
		gameObject.SetActive(true);
		
		m_currentPerson = person;
		m_forenameInput.value = m_currentPerson.CharData.forename;
		m_surnameInput.value = m_currentPerson.CharData.surname;
		float skinFloat = m_currentPerson.CharData.skinLightness;
		// Inverse of Update's mapping: lightness 0.8 gives a slider value of (0.8 - 0.5) * 2 =
		// 0.6.
		m_skinSlider.value = (skinFloat - 0.5f) * 2.0f;
		m_headSprite.color = Color.white * skinFloat;
		int hairStyle = m_currentPerson.CharData.hairStyle;
		m_previewHairStyle = hairStyle;
		m_hairStyleLabel.text = CharacterData.GetHairStyleName(hairStyle, m_currentPerson.CharData.isMale);
		if(hairStyle == 0) {
			m_hairSprite.gameObject.SetActive(false);
		}
		else {
			m_hairSprite.gameObject.SetActive(true);
			
			char prefix = 'U';
			int hairIndex = hairStyle;
			if(hairIndex > CharacterData.NUM_UNISEX_HAIRSTYLES) {
				hairIndex -= CharacterData.NUM_UNISEX_HAIRSTYLES;
				prefix = m_currentPerson.CharData.isMale ? 'M' : 'F';
			}
			
			m_hairSprite.spriteName = "customHair" + prefix + hairIndex;
		}
		m_hairSprite.color = m_currentPerson.CharData.hairColour;
		// Hiding the cursor means Apply keeps the existing hair colour unless the picker cursor is
		// shown again.
		m_hairColourPicker.HideCursor();
		
		// Removes the exit callback a previous close left on the tween, so finishing the forward
		// slide does not deactivate the panel.
		m_screenTween.RemoveOnFinished(m_exitCB);
		m_screenTween.PlayForward();
		m_faderOffsetTween.PlayForward();
		m_faderColourTween.PlayForward();
	}
}
