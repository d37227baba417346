using UnityEngine;

/// <summary>
/// Wipes save data only after the player confirms in a popup.
/// </summary>
public class ResetDataButton : MonoBehaviour
{
    private UIManager m_uiManager;

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnClick()
    {
        //Give choice to back out by showing generic popup first
        GenericPopup.GenericPopupCB popupCB = 
            new GenericPopup.GenericPopupCB(ResetGameData);
        m_uiManager.genericPopup.Show("Reset Game Data", 
            "All game progress will be lost. Proceed?", "Reset", popupCB);
    }

    public void ResetGameData()
    {
        // Settings are saved before the wipe; the order matters for whatever ResetAllSaveData
        // keeps.
        m_uiManager.settingsScreen.SaveSettings();
        SaveManager.ResetAllSaveData();
    }
}
