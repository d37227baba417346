using UnityEngine;

/// <summary>
/// Turns touch and mouse input into camera zoom (orthographic size) and pan (moving this transform,
/// which is assumed to be the camera).
/// </summary>
public class InputManager : MonoBehaviour {
	public float minOrthoSizeZoomed; //don't want to let the user zoom out to see the world
	public float maxOrthoSizeZoomed; //don't want to let user zoom in too close

	private UIManager m_uiManager;

	private bool m_zooming;
	private float m_initialPinchSize;
	private float m_lastScreenSize;

	private bool m_panWarming; //need to move the mouse/finger a certain distance before dragging happens
	private bool m_panning;
	private Vector2 m_lastTouchPosition;

	// Use this for initialization
	void Start () {
		m_uiManager = GetComponent<UIManager>();

		m_zooming = false;
		m_initialPinchSize = 0.0f;

		m_panWarming = false;
		m_panning = false;

		if (SaveManager.ProfileData.introEnabled) {
			// The intro starts fully zoomed out.
			Camera.main.orthographicSize = maxOrthoSizeZoomed;
		}
		m_lastScreenSize = Camera.main.orthographicSize;
	}
	
	// Update is called once per frame
	void Update () {
		//only handle input if the UIManager isn't currently blocking it!
		if (!m_uiManager.IsUIBlocking()) {
			// The right mouse button stands in for a pinch; the distance from the cursor to the
			// screen centre plays the role of the finger gap.
			if (Input.touchCount == 2 || Input.GetMouseButton(1)) { //if we're pinching
				Vector2 screenCentre = new Vector2(Screen.width*0.5f, Screen.height*0.5f);

				//pinch to zoom
				if (!m_zooming) {
					m_zooming = true;

					if (Input.touchCount == 2) {
						m_initialPinchSize = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
					} else {
						m_initialPinchSize = Vector2.Distance(new Vector2(Input.mousePosition.x, Input.mousePosition.y), screenCentre);
					}

					//just in case the screen is sqished to 0 onto the centre somehow
					if (m_initialPinchSize < 0.0f) {
						m_initialPinchSize = -m_initialPinchSize;
					}
				} else {
					// Cancels any pending UI press while a pinch is under way.
					m_uiManager.BreakUICancel();
					//if one finger is still the same then the other can move to make it a bigger distance
					float currentPinchSize = m_initialPinchSize; //initialise it to the current zoom level
					bool positionChanged = false;
					if (Input.touchCount == 2 && (Input.touches[0].deltaPosition.magnitude > 0.0f || Input.touches[1].deltaPosition.magnitude > 0.0f)) {
						currentPinchSize = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
						positionChanged = true;
					} else if (Input.GetMouseButton(1)) {
						if (Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f) {
							currentPinchSize = Vector2.Distance(new Vector2(Input.mousePosition.x, Input.mousePosition.y), screenCentre);
							positionChanged = true;
						}
					}
					
					//just in case the screen is sqished to 0 onto the centre somehow
					if (currentPinchSize < 0.0f) {
						currentPinchSize = -m_initialPinchSize;
					}
					
					if (positionChanged) {
						//larger currentSize means zooming in
						float pinchRatio = currentPinchSize/m_initialPinchSize;
						// Max applies first and Min second, so maxOrthoSizeZoomed wins if the
						// bounds overlap.
						Camera.main.orthographicSize = Mathf.Max(minOrthoSizeZoomed, m_lastScreenSize/pinchRatio); //don't go closer than min zoom out
						Camera.main.orthographicSize = Mathf.Min(maxOrthoSizeZoomed, Camera.main.orthographicSize); //don't got further than max zoom out
					}
				}
			} else { //only allow zooming or panning, not both at the same time.
					 //allow zooming to continue even after gesture has ended
				m_zooming = false;
				// The base for the next pinch is saved only once the gesture ends, so one gesture
				// never compounds on itself.
				m_lastScreenSize = Camera.main.orthographicSize;
			}
			
			// Panning is skipped while zooming, so lifting one finger from a pinch still waits a
			// frame before a pan can begin.
			if (!m_zooming && (Input.touchCount == 1 || Input.GetMouseButton(0))) { //if we're panning
				//check if we need to start warming up to drag (not dragging yet)
				if (!m_panning) {
					Vector2 newPosition = new Vector2();
					if (Input.touchCount == 1) {
						newPosition = Input.touches[0].position;
					} else {
						newPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
					}
					if (m_panWarming) {
						//check how far away the last and new positions are (too close is just a single-touch thing not a slide thing)
						float dragBuffer = Screen.height * 0.01f; //at 800x480 this gives 4.8 pixels
						// Until the pointer moves over 1% of the screen height, the input counts
						// as a tap and no pan starts.
						if (Vector2.Distance(m_lastTouchPosition, newPosition) > dragBuffer) {
							m_panning = true;
							m_panWarming = false;

							//if we're following a ship in the game, stop doing so as soon as panning starts
							if (Camera.main.GetComponent<CameraController>().IsFollowingTarget()) {
								Camera.main.GetComponent<CameraController>().FollowTarget(null);
							}
						}
					} else {
						m_panWarming = true;
					}

					m_lastTouchPosition = newPosition;
				} else { //if we're panning, not just warming up to it
					m_uiManager.BreakUICancel();
					//this is the current position if fingers, new position if mouse
					Vector2 currentPosition = m_lastTouchPosition;
					bool positionChanged = false;
					if (Input.touchCount == 1 && Input.touches[0].deltaPosition.magnitude > 0.0f) {
						currentPosition = Input.touches[0].position;
						positionChanged = true;
					} else if (Input.GetMouseButton(0)) {
						if (Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f) {
							currentPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
							positionChanged = true;
						}
					}
					
					if (positionChanged) {
						// The difference between world points is taken so the content stays under
						// the finger at any zoom.
						Vector3 vecLast = Camera.main.ScreenToWorldPoint(m_lastTouchPosition);
						Vector3 vecCurrent = Camera.main.ScreenToWorldPoint(currentPosition);
						Vector3 delta = vecLast-vecCurrent;
						//move the camera opposite to its direction of movement (at the bottom-right the camera moves right onscreen, so the world actually
						//goes left)
						transform.Translate(new Vector3(delta.x, 0.0f, 0.0f));
						transform.Translate(new Vector3(0.0f, delta.y, 0.0f));

						m_lastTouchPosition = currentPosition;
					}
				}
			} else { //if we're zooming or no touches are registered, stop processing it as a pan
				m_panning = false;
				m_panWarming = false;
			}
		}
	}

	/// <summary>
	/// Keeps m_lastScreenSize in step so the next pinch starts from the new size.
	/// </summary>
	public void UpdateViewAreaSize(float orthoSize) {
		m_lastScreenSize = Camera.main.orthographicSize = orthoSize;
	}

	public bool Panning {
		get { return m_panning; }
	}

	public bool Zooming {
		get { return m_zooming; }
	}
}
