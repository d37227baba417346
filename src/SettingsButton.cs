using UnityEngine;

public class SettingsButton : MonoBehaviour {

	private UIManager		m_uiManager;

	public SettingsButton() { }

	// Use this for initialization
	void Start () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// NGUI sends OnClick to this object by message; it relies on Start having cached the UIManager
	/// from the main camera.
	/// </summary>
	private void OnClick() {
		m_uiManager.settingsScreen.Show();
	}
}
