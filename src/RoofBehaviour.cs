/*
 * Each frame, sets the roof sprite's alpha from the main camera's zoom and hides it while the room
 * overlay is open. Its sorting order comes from its height.
 */
using UnityEngine;

public class RoofBehaviour : MonoBehaviour {

	// sort relative to everything else
	private const float renderSortMultiplier = 4f;
	
	// operational
	private UIManager				m_uiManager;
	private SpriteRenderer			m_renderer;
	private Color					m_currentColour;
	
	void Awake () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_renderer = GetComponent<SpriteRenderer>();
		m_currentColour = Color.white;
	}

	void Start () {
		UpdateRenderOrder();
	}
	
	void Update () {
		if (m_uiManager.roomOverlay.gameObject.activeSelf)		// fade out in construction mode
			m_currentColour.a = 0.0f;
		else {
			// Alpha ramps linearly between orthographic sizes 8 and 9; size 8.5 gives alpha 0.5.
			if (Camera.main.orthographicSize > 9.0f)
				m_currentColour.a = 1.0f;
			else if (Camera.main.orthographicSize < 8.0f)
				m_currentColour.a = 0.0f;
			else
				m_currentColour.a = Camera.main.orthographicSize - 8.0f;
		}
		
		m_renderer.color = m_currentColour;
	}
	
	/* PUBLIC FUNCTIONS */
	public void UpdateRenderOrder () {
		// Lower objects get higher orders; y = 2.5 gives -10.
		m_renderer.sortingOrder = (int)(-transform.position.y * renderSortMultiplier);
	}
}
