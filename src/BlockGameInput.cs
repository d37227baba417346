/*
 * Mirrors press state into UIManager.ComponentUIBlocking: true while held, false on release.
 */
using UnityEngine;

public class BlockGameInput : MonoBehaviour
{
	private UIManager m_uiManager;

	void Awake ()
	{
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}

	void Update ()
	{
	}

	void OnPress( bool isDown )
	{
		m_uiManager.ComponentUIBlocking = isDown;
	}
}
