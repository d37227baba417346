using UnityEngine;

/// <summary>
/// A probe that flies from the ship to a space object, takes its researchObject, then flies back
/// until flagged for removal.
/// </summary>
public class ProbeObject {
	/// <summary>
	/// Galaxy units per second, scaled by speedMod in the constructor.
	/// </summary>
	private const float BASE_PROBE_SPEED = 0.25f; //lgu per second: faster reduces fuel usage
	public int id;
	public Vector2 galaxyPosition;
	public SpaceObject targetObject;

	public bool isReturning;
	public bool removeProbe;

	public float actualProbeSpeed;

	//result of probing
	public SpaceObjectsManager.ResearchObject researchObject;

	public ProbeObject() {
		isReturning = false;
		id = -1;
		// The parameterless constructor uses a fixed 0.125 speed, not BASE_PROBE_SPEED.
		actualProbeSpeed = 0.125f;
	}

	public ProbeObject(float galPosX, float galPosY, float speedMod) {
		galaxyPosition = new Vector2(galPosX, galPosY);
		isReturning = false;
		removeProbe = false;
		id = -1;
		actualProbeSpeed = BASE_PROBE_SPEED * speedMod;
	}

	/// <summary>
	/// updateTime is in seconds; outbound travel reads targetObject, which must be set before the
	/// first call.
	/// </summary>
	public void Update(Vector2 shipPos, float updateTime) {
		Vector2 vecToDest;
		
		if (isReturning) {
			vecToDest = (shipPos-galaxyPosition);
		} else {
			vecToDest = (targetObject.galaxyPosition-galaxyPosition);
		}

		// Direction comes from before the move, so the overshoot checks compare the signs of the
		// old and new offsets.
		galaxyPosition += (vecToDest.normalized * actualProbeSpeed * updateTime);

		if (isReturning) {
			//if we've arrived back home or we've OVERtravelled
			Vector2 newVecToDest = (shipPos-galaxyPosition);
			if (Vector2.Distance(galaxyPosition, shipPos) < 0.01f) {
				//turning around at the destination etc is handled by the outbound check
				isReturning = false;
				removeProbe = true;
			} else if ((vecToDest.x > 0 && newVecToDest.x < 0)
				|| (vecToDest.x < 0 && newVecToDest.x > 0) || (vecToDest.y > 0 && newVecToDest.y < 0)
				|| (vecToDest.y < 0 && newVecToDest.y > 0)) { //if the movement has overshot the target, we've arrived
				galaxyPosition = shipPos;
				removeProbe = true;

				//work out how much progress was made during last frame before destination was reached
				Vector2 movementThisFrame = (vecToDest.normalized * actualProbeSpeed);
				float distMovedThisFrame = movementThisFrame.magnitude;
				float fractionThroughFrame = vecToDest.magnitude / (distMovedThisFrame * updateTime);

				//update the remaining part of the frame with the same code (by recursively calling the Update method with the shorter duration)
				float remainingFrameTime = updateTime * (1 - fractionThroughFrame);
				// Reruns Update with the leftover time; isReturning is still true, so that call
				// finds the probe at the ship and ends its trip through the arrival check.
				Update(shipPos, remainingFrameTime);
				isReturning = false;
			}
		} else {
			Vector2 newVecToDest = (targetObject.galaxyPosition-galaxyPosition);
			if (Vector2.Distance(galaxyPosition, targetObject.galaxyPosition) < 0.01f) {
				researchObject = targetObject.researchObject;
				isReturning = true;
				// Marks the object for removal by its owner; the probe keeps its reference so it
				// can still read its position.
				targetObject.removeObject = true;
			} else if ((vecToDest.x > 0 && newVecToDest.x < 0)
				|| (vecToDest.x < 0 && newVecToDest.x > 0) || (vecToDest.y > 0 && newVecToDest.y < 0)
				|| (vecToDest.y < 0 && newVecToDest.y > 0)) { //if the movement has overshot the target, we've arrived
				galaxyPosition = targetObject.galaxyPosition;
				researchObject = targetObject.researchObject;
				isReturning = true;
				targetObject.removeObject = true;
			}
		}
	}
}
