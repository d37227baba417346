/*
 * Each LateUpdate, fits this camera's viewport to the screen rectangle between two world markers
 * as seen by the source camera, and scales its orthographic size by that rectangle's share of
 * screen height.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;

	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{	
		mCam = camera;
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Screen y grows upward, so the bottom-right marker gives the rectangle's bottom edge.
			Rect rect = new Rect(
				tl.x / Screen.width, 
				br.y / Screen.height, 
				(br.x - tl.x) / Screen.width, 
				(tl.y - br.y) / Screen.height);
			
			// For example, a rectangle half the screen high with fullSize 1 gives an
			// orthographicSize of 0.5.
			float orthoSize = fullSize * rect.height;
			
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}
			if (mCam.orthographicSize != orthoSize)
			{
				mCam.orthographicSize = orthoSize;
			}
		}
	}
}
