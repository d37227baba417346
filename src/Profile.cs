using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Persistent player state; Reset sets everything to new-game values, and the constructor calls it.
/// </summary>
public class Profile {
	public DateTime gameStartTime;
	public DateTime lastSaveTime;

	public int totalCoins;

	/* player's grade in terms of population (based mainly on number of crew,
	 * but may also factor in recreation (relationships), way of life (lack of
	 * unemployment), etc)
	*/
	public int populationGrade;

	public List<int> finishedObjectives;
	/// <summary>
	/// Three slots, -1 meaning empty.
	/// </summary>
	public int[] activeObjectives; //3

	//unsent probe store: position
	public Vector2 shipPosition;
	public float shipBearing;
	public List<SpaceObject> spaceObjects; 
	public List<ProbeObject> probeObjects; //in-flight probes

	public DateTime positionalDataLastSavedTime;
	public bool firstProbeDeployed;

	public bool[] researchedItems;
	public bool[] tutorialsSeen;

	public bool introEnabled;

	//ad stuff
	public DateTime lastAdSeen;
	public DateTime lastVideoSeen;

	public int nebulaColourIndex; //store the colour of the nebulae/horizon each savegame so it doesn't change when you reload

	//security stuff
	public DateTime lastNebulaCheck;

	public string parseObjectID; //the ID of this profile when it's on Parse's servers

	public Profile() {
		Reset();
	}

	public void Reset() {
		gameStartTime = TimeManager.GetCurrentTimeWithOffset();
		lastSaveTime = TimeManager.GetCurrentTimeWithOffset(); //save the current time as the last save time
		totalCoins = 500; //player starting cash
		populationGrade = 0;
		
		// The existing list is cleared in place, so anything else holding a reference sees it
		// emptied.
		if (finishedObjectives == null) {
			finishedObjectives = new List<int>();
		} else {
			finishedObjectives.Clear();
		}

		activeObjectives = new int[]{-1, -1, -1};

		//initialise probes list
		shipPosition = new Vector2(0,0);
		shipBearing = 0; //north
		spaceObjects = new List<SpaceObject>();
		probeObjects = new List<ProbeObject>();
		
		positionalDataLastSavedTime = TimeManager.GetCurrentTimeWithOffset();

		// Fixed sizes; saved data indexing beyond 15 researched items or 12 tutorials would be out
		// of range.
		researchedItems = new bool[(int)SpaceObjectsManager.ResearchObject.NUM_RESEARCH_OBJECTS];

		tutorialsSeen = new bool[(int)TutorialOverlay.TutorialType.NUM_TUTORIALTYPES];

		introEnabled = true;

		lastAdSeen = TimeManager.GetCurrentTimeWithOffset();
		lastVideoSeen = TimeManager.GetCurrentTimeWithOffset();
		nebulaColourIndex = 0;
		lastNebulaCheck = TimeManager.GetCurrentTimeWithOffset();
	}
}
