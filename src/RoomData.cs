/*
 * Holds the saved state of one placed room: its grid cell and position, room kind, construction
 * and production timing, a held character, resources and a research result; the constructor marks
 * kind and result as unset.
 */
using System;
using UnityEngine;

public class RoomData {
	public Vector3 roomPos;
	public int gridCol;
	public int gridRow;
	public ShopManager.ShopID roomID;

	public DateTime constructionTime; //set to current time when constructed (or purchased during a game)
	public bool underConstruction;

	public DateTime productionTime;
	public bool inProduction;

	public CharacterData holdingCharacter;
	public int resourcesHeld;

	public SpaceObjectsManager.ResearchObject researchObject;

	public RoomData() {
		roomPos = new Vector3();
		roomID = ShopManager.ShopID.NO_ITEM;
		researchObject = SpaceObjectsManager.ResearchObject.INVALID_OBJECT;
	}
}
