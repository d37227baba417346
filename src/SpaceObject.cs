/*
 * Stores a point in the galaxy that a probe travels to; the positioned constructor rolls its
 * research result, and removeObject marks it once probed.
 */
using System;
using UnityEngine;

public class SpaceObject
{
	public Vector2 galaxyPosition;
	public bool removeObject;

	//result of probing
	public SpaceObjectsManager.ResearchObject researchObject;

	public SpaceObject() {
		removeObject = false;
		researchObject = SpaceObjectsManager.ResearchObject.INVALID_OBJECT;
	}

	public SpaceObject(float galPosX, float galPosY) {
		galaxyPosition = new Vector2(galPosX, galPosY);
		removeObject = false;

		int numCategories = 3;
		int structIndex = UnityEngine.Random.Range(0,numCategories);

		int resIndex = 0;
		float randomVal = UnityEngine.Random.value; //0f to 1f
		if (randomVal < 0.4f) {
			resIndex = 0;
		} else if (randomVal < 0.65f) {
			resIndex = 1;
		} else if (randomVal < 0.85f) {
			resIndex = 2;
		} else if (randomVal < 0.95f) {
			resIndex = 3;
		} else {
			resIndex = 4;
		}

		// Category 0-2 times 5 plus tier 0-4 gives the result, e.g. category 1 with randomVal 0.7
		// gives tier 2 and value 7.
		researchObject = (SpaceObjectsManager.ResearchObject)(structIndex*5 + resIndex);
	}
}
