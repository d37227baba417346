using UnityEngine;

public class StartGameButton : MonoBehaviour {

	private UIManager m_uiManager;

	// Use this for initialization
	void Awake () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Leaves the loading screen and enters the game.
	/// </summary>
	private void OnClick() {
		m_uiManager.loadingScreen.ProceedToGame();
	}
}
