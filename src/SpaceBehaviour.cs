/*
 * Scrolls this object's texture every frame and keeps the object at half the main camera's
 * position, so it moves slower than the scene. On start, it tints the material from the colours
 * list when profile data exists. If more than two hours have passed since the stored check time, a
 * new random index is picked; otherwise the stored index is reused. The check time is then updated
 * and a save requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpaceBehaviour : MonoBehaviour {
	
	private const float NEBULA_CHANGE_INTERVAL_HOURS = 2;

	public float scrollSpeedX;
	public float scrollSpeedY;

	public List<Color> colours;
	
	private Renderer m_renderer;

	void Awake () {
		m_renderer = GetComponent<Renderer> ();
	}
	
	void Start () {
		
		// select colour based on date

		if (SaveManager.ProfileData != null && colours.Count > 0) {
			TimeSpan timeSinceLastNebulaCheck = TimeManager.GetCurrentTimeWithOffset ().Subtract(SaveManager.ProfileData.lastNebulaCheck);
			if(timeSinceLastNebulaCheck.TotalHours > NEBULA_CHANGE_INTERVAL_HOURS) {
				// The integer Range upper bound is exclusive, so this gives 0 to 3 whatever the
				// list length; SetNebulaColour ignores an index past the list end.
				SaveManager.ProfileData.nebulaColourIndex = UnityEngine.Random.Range(0, 4);
				SetNebulaColour(SaveManager.ProfileData.nebulaColourIndex);
			} else {
				SetNebulaColour(SaveManager.ProfileData.nebulaColourIndex);
			}	
			
			// save the current time for checking later
			SaveManager.ProfileData.lastNebulaCheck = TimeManager.GetCurrentTimeWithOffset();
			
			SaveManager.RequestSaveProfile(false);
		}
	}
	
	void Update () {
		
		float frameMoveX = Time.deltaTime * scrollSpeedX;
		float frameMoveY = Time.deltaTime * scrollSpeedY;

		// for continuous scroll effect we need to swap the textures back and forth to hide the jump
		float offsetJumpX = m_renderer.material.mainTextureOffset.x > 1 ? -1f : 0;
		// Shifting by a whole unit keeps the offset bounded without a visible jump on a repeating
		// texture. X is wrapped only above 1 and Y only below -1, so each axis wraps for one
		// scroll direction only.
		float offsetJumpY = m_renderer.material.mainTextureOffset.y < -1 ? 1f : 0;
		
		m_renderer.material.mainTextureOffset += new Vector2 (-frameMoveX + offsetJumpX, -frameMoveY + offsetJumpY);

		Vector3 camPos = Camera.main.transform.position;
		transform.position = new Vector3 (camPos.x * 0.5f, camPos.y * 0.5f, transform.position.z);
	}
	
	public void SetNebulaColour(int colourIndex) {
		if (colours.Count > colourIndex) {
			renderer.material.color = colours [colourIndex];
		}
	}
}
