/*
 * Each frame, moves this object to the followed target's x and y while keeping its own z, and
 * shifts it right while the person info panel is showing.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	private UIManager m_uiManager;

	private Transform m_followingTarget;

	void Awake()
	{
		m_uiManager = GetComponent<UIManager>();
	}

	void Update ()
	{
		if( m_followingTarget != null )
		{
			float newZ = transform.position.z;
			float newX = m_followingTarget.position.x;
			float pixelsPerMetreX = 640.0f / Camera.main.orthographicSize;

			if( m_uiManager.personOverlay.IsInfoPanelShowing() )
			{
				// This converts a quarter of the screen width into world units: an
				// orthographicSize of 5 gives 128 pixels per unit, so a 1024-wide screen shifts x
				// by 256/128 = 2.
				newX += (Screen.width*0.25f) / pixelsPerMetreX;
			}

			transform.position = new Vector3( newX, m_followingTarget.position.y, newZ );

		}
	}

	public void FollowTarget( Transform target )
	{
		m_followingTarget = target;
	}

	public bool IsFollowingTarget()
	{
		return m_followingTarget != null;
	}
}
