/*
 * On click, switches the person overlay held by the main camera's UIManager to this button's
 * tabType.
 */
using UnityEngine;

public class CharacterTabButton : MonoBehaviour
{
	private UIManager m_uiManager;

	public enum TabType
	{
		STATUS = 0,
		PERSONALITY,
		JOB,

		NUM_TABTYPES,
	}
	public TabType tabType;

	void Awake ()
	{
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}

	void Update ()
	{
	}

	void OnClick()
	{
		m_uiManager.personOverlay.ChangeTab( tabType );
	}
}
