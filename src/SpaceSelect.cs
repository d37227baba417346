using UnityEngine;

/// <summary>
/// Collider over empty space; a full press and release that is not blocked by UI cancels the
/// current UI state.
/// </summary>
public class SpaceSelect : MonoBehaviour {
	
	private UIManager m_uiManager;

	void Awake () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	void Update () {
	
	}
	
	void OnMouseDown() {
		// if we're starting the click need to make sure we don't have something blocking it like a menu
		if(!m_uiManager.IsUIBlocking()) {
			// A cancel only completes if both press and release happen while nothing blocks; a
			// blocked half breaks it.
			m_uiManager.StartUICancel();
		} else {
			m_uiManager.BreakUICancel();
		}
	}
	
	void OnMouseUp() {
		if(!m_uiManager.IsUIBlocking()) {
			m_uiManager.FinishUICancel();
			
		} else {
			m_uiManager.BreakUICancel();
		}
	}
}
