/*
 * Edits music volume, sound-effect volume and the tutorial switch, and stores them in the saved
 * settings data. Show loads the controls from the music manager or from saved values, and Update
 * applies the music slider live each frame. Closing saves all three values before the screen
 * animates out.
 */
using UnityEngine;

public class SettingsScreen : MonoBehaviour {

    private MusicManager m_musicManager;
    private UIManager m_uiManager;

    private UISlider m_musicVolSlider;
    private UISlider m_sfxVolSlider;

    private UIToggle m_tutorialToggle;

    private ResetDataButton m_resetDataButton;

    //animations
    TweenPosition m_screenTween;
    TweenPosition m_faderOffsetTween;
    TweenColor m_faderColourTween;
    EventDelegate m_exitCB;

    void Awake()
    {
        // The music object may be absent, so every use of m_musicManager checks for null.
        GameObject musicObject = GameObject.Find("MusicObject");
        if (musicObject != null)
            m_musicManager = musicObject.GetComponent<MusicManager>();

        m_uiManager = Camera.main.GetComponent<UIManager>();

        m_musicVolSlider = transform.Find("BoxSprite/MusicSlider").GetComponent<UISlider>();
        m_sfxVolSlider = transform.Find("BoxSprite/SFXSlider").GetComponent<UISlider>();

        m_tutorialToggle = transform.Find("BoxSprite/TutorialCheckbox").GetComponent<UIToggle>();

        m_resetDataButton = transform.Find("ResetDataButton").GetComponent<ResetDataButton>();

        m_screenTween = GetComponent<TweenPosition>();
        m_exitCB = new EventDelegate(this, "ExitScreen");

        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only while the screen is active, so music volume follows the slider as it moves.
        if (m_musicManager != null)
            m_musicManager.SetVolume(m_musicVolSlider.value);

        // The reset button is usable only once a save object exists.
        m_resetDataButton.enabled = SaveManager.ParseSaveObj != null;
    }

    public void OnCloseButton()
    {
        // Values are written before the exit animation starts.
        SaveSettings();

        m_screenTween.PlayReverse();
        m_faderOffsetTween.PlayReverse();
        m_faderColourTween.PlayReverse();

        m_screenTween.SetOnFinished(m_exitCB);
    }

    void ExitScreen()
    {       
        gameObject.SetActive(false);
    }

    public void OnCreditsButton()
    {
        m_uiManager.creditsScreen.Show();
    }

    public void UpdateSFXVolume()
    {
        // Updates the in-memory settings only. SaveSettings writes them out.
        SaveManager.SettingsDataVal.sfxVolume = m_sfxVolSlider.value;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Uses the live music volume, falling back to the saved value when no music manager was
        // found.
        if (m_musicManager != null)
            m_musicVolSlider.value = m_musicManager.GetVolume();
        else m_musicVolSlider.value = SaveManager.SettingsDataVal.musicVolume;

        m_sfxVolSlider.value = SaveManager.SettingsDataVal.sfxVolume;
        m_tutorialToggle.value = SaveManager.SettingsDataVal.tutorialsEnabled;

        //animate the screen open
        m_screenTween.RemoveOnFinished(m_exitCB);
        m_screenTween.PlayForward();

        m_faderOffsetTween.PlayForward();
        m_faderColourTween.PlayForward();
    }

    public void SaveSettings()
    {
        // Copies all three controls into the settings before persisting them, so sliders moved
        // without UpdateSFXVolume are also kept.
        SaveManager.SettingsDataVal.musicVolume = m_musicVolSlider.value;
        SaveManager.SettingsDataVal.sfxVolume = m_sfxVolSlider.value;
        SaveManager.SettingsDataVal.tutorialsEnabled = m_tutorialToggle.value;
        
        SaveManager.SaveSettingsData();
    }
}
