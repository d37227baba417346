/*
 * Shows this blocker while a video is flagged or a Chartboost impression is visible and hides it
 * otherwise; the VideoShowing setter also switches it at once.
 */
using UnityEngine;
using ChartboostSDK;

public class BlockerPanel : MonoBehaviour
{
	private bool m_videoShowing;

	void Start () {
	
	}

	void Update () {
	
		if ( !gameObject.activeSelf && (m_videoShowing || Chartboost.isImpressionVisible()) )
		{
			gameObject.SetActive( true );
		}
		else if ( gameObject.activeSelf && (!m_videoShowing && !Chartboost.isImpressionVisible()) )
		{
			gameObject.SetActive( false );
		}
	}

	public bool VideoShowing
	{
		set
		{
			m_videoShowing = value;
			gameObject.SetActive( m_videoShowing );
		}
	}
}
