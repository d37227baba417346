using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class PeopleManager : MonoBehaviour 
{
	public GameObject humanPrefab;
	public GameObject childPrefab;
	public GameObject deathMarkerPrefab;

	// private components
	private ShipManager				m_shipManager;
	private ObjectivesManager		m_objectivesManager;
	private ProgressionManager		m_progressionManager;
	private UIManager				m_uiManager;

	private List<PersonBehaviour> 	m_people;
	private List<ChildBehaviour>	m_children;
	private bool					m_needToPlacePeople;
	private CharacterData			m_spawnThisCharacterFromStasis;
	private PersonBehaviour			m_moveThisCharacterInStasis;
	private PersonBehaviour			m_moveThisCharacterToQuarters;
	private Dictionary<ChildBehaviour, bool>	m_moveTheseChildrenToQuarters = new Dictionary<ChildBehaviour, bool>();	// newborn, walks there


	#region Startup

	void Awake () 
	{
		m_shipManager = GetComponent<ShipManager>();
		m_objectivesManager = GetComponent<ObjectivesManager>();
		m_progressionManager = GetComponent<ProgressionManager>();
		m_uiManager = GetComponent<UIManager>();
	}

	void Start () 
	{
		m_people = new List<PersonBehaviour>();
		m_children = new List<ChildBehaviour>();

		foreach (CharacterData data in SaveManager.CharactersData.characterList)
		{
			Vector3 tilePos = new Vector3();
			PersonBehaviour newPerson = null;
			ChildBehaviour newChild = null;

			// figure out if they're an adult
			float yearsAlive = TimeManager.GetGameFractionalYearsSinceTimestamp(data.birthDate);

			if (yearsAlive > 16f)
			{
				newPerson = CreatePersonFromData(data, tilePos);
			}
			else
			{
				newChild = CreateChildFromData(data, tilePos);
			}

			if (data.favouredSleepTile != null)
			{
				// if they have a favoured sleeping tile, get it
				if (newPerson != null)
				{
					newPerson.SleepTile = m_shipManager.GetTileAtPoint(data.favouredSleepTile.tilePos);
					
					//if the sleep tile is unoccupied by anyone, move them there
					if (newPerson.SleepTile.OccupiedBy == null && newPerson.SleepTile.OccupiedByChild == null)
					{
						newPerson.SetCurrentTileAndMove(newPerson.SleepTile);
					}
					else //otherwise find the nearest sleep tile to the intended tile
					{
						RoomBehaviour sleepRoom = m_shipManager.GetNearestRoomToPos(newPerson.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
						
						foreach (TileBehaviour tile in sleepRoom.BaseTiles)
						{
							if (tile.Pathable 
								&& (tile.OccupiedBy == null || tile.OccupiedBy == this)
								&& tile.OccupiedByChild == null)
							{
								//if there's not already an occupant, assign them their favoured sleeping tile
								newPerson.SetCurrentTileAndMove(tile);
								break;
							}
						}
					}
				}
				else if (newChild != null)
				{
					newChild.SleepTile = m_shipManager.GetTileAtPoint(data.favouredSleepTile.tilePos);
					
					//if the sleep tile is unoccupied by anyone, move them there
					if (newChild.SleepTile.OccupiedBy == null && newChild.SleepTile.OccupiedByChild == null)
					{
						newChild.SetCurrentTileAndMove(newChild.SleepTile);
					}
					else //otherwise find the nearest sleep tile to the intended tile
					{
						RoomBehaviour sleepRoom = m_shipManager.GetNearestRoomToPos(newChild.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
						
						foreach (TileBehaviour tile in sleepRoom.BaseTiles)
						{
							if (tile.Pathable 
								&& (tile.OccupiedByChild == null || tile.OccupiedByChild == this)
								&& tile.OccupiedBy == null)
							{
								//if there's not already an occupant, assign them their favoured sleeping tile
								newChild.SetCurrentTileAndMove(tile);
								break;
							}
						}
					}
				}
			}
			else 
			{
				// otherwise, let's find a sleeping tile for these people
				if (newPerson != null)
				{
					TileBehaviour currentTile =  m_shipManager.GetTileAtPoint(newPerson.transform.position - new Vector3(0f, PersonBehaviour.TILE_POSY_OFFSET, 0f));
					RoomBehaviour sleepRoom =  m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.ROOM_SLEEPING, currentTile.gridCol, currentTile.gridRow, false);
					if (sleepRoom == null)
					{
						sleepRoom = m_shipManager.GetNearestRoomToPos(newPerson.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
					}
					
					foreach (TileBehaviour tile in sleepRoom.BaseTiles)
					{
						if (tile.Pathable 
							&& (tile.OccupiedBy == null || tile.OccupiedBy == this)
							&& tile.OccupiedByChild == null)
						{
							//if there's not already an occupant, assign them their favoured sleeping tile
							newPerson.SetCurrentTileAndMove(tile);
							break;
						}
					}
				}
				else if (newChild != null)
				{
					TileBehaviour currentTile =  m_shipManager.GetTileAtPoint(newChild.transform.position - new Vector3(0f, PersonBehaviour.TILE_POSY_OFFSET, 0f));
					RoomBehaviour sleepRoom =  m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.ROOM_SLEEPING, currentTile.gridCol, currentTile.gridRow, false);
					if (sleepRoom == null)
					{
						sleepRoom = m_shipManager.GetNearestRoomToPos(newChild.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
					}
					
					foreach (TileBehaviour tile in sleepRoom.BaseTiles)
					{
						if (tile.Pathable 
							&& (tile.OccupiedByChild == null || tile.OccupiedByChild == this)
							&& tile.OccupiedBy == null)
						{
							//if there's not already an occupant, assign them their favoured sleeping tile
							newChild.SetCurrentTileAndMove(tile);
							break;
						}
					}
				}

			}

			if (newPerson != null)
			{
				m_people.Add(newPerson);
			}
			else if (newChild != null)
			{
				m_children.Add(newChild);
			}
		}

		m_needToPlacePeople = true;
	}

	#endregion Startup

	#region Update

	void Update () 
	{
		// make sure rooms are loaded doggone it
		if (m_needToPlacePeople)
		{
			// Placement waits until every adult and child reports animations ready, and is retried
			// each frame until then.
			bool areAnimsInit = true;
			foreach (PersonBehaviour person in m_people)
			{
				if (!person.AreAnimsInitialised())
				{
					areAnimsInit = false;
					break;
				}
			}
			if (areAnimsInit)
			{
				foreach (ChildBehaviour child in m_children)
				{
					if (!child.AreAnimsInitialised())
					{
						areAnimsInit = false;
						break;
					}
				}
			}

			if (areAnimsInit)
			{
				// Runs the grade check once the loaded population is in place, before any deaths
				// from the away-time check are removed.
				m_progressionManager.ProcessPopulationIncrease(GetTotalPopulation());
				List<string> deathsThisUpdate = new List<string>();

				foreach (PersonBehaviour person in m_people)
				{
					// place them in their tile
					if (person.CurrentTile == null)
					{
						person.CurrentTile = m_shipManager.GetTileAtPoint(person.transform.position);
					}
					RoomBehaviour startingRoom = null;
					if (person.CharData.atStasis)
					{
						startingRoom = m_shipManager.GetNearestRoomToPos(person.CurrentTile.transform.position, ShopManager.ShopID.ROOM_STASIS);
					}
					else 
					{
						startingRoom = m_shipManager.GetNearestRoomToPos(person.CurrentTile.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
					}

					RoomBehaviour prevRoom = person.InRoom;
					person.MoveToRoom(startingRoom, false, false);


					System.DateTime lastWokeTime = SaveManager.CharactersData.GetCharacterByID(person.ID).lastWokeTime;
					float totalPossibleRoutineDuration = person.GetDailyRoutineDurationSeconds();

					// work out how long since we last woke
					System.TimeSpan deltaTimeSinceWoke = TimeManager.GetCurrentTimeWithOffset().Subtract(lastWokeTime);
					if (deltaTimeSinceWoke.Ticks < 0)
					{
						// Rebuilds the routine length as hours, minutes and seconds, e.g. 5430
						// secs becomes 1h 30m 30s; any fraction of a second is dropped, so a
						// duration under one second gives a zero span here.
						System.TimeSpan routineSpan = new System.TimeSpan((int)totalPossibleRoutineDuration / 3600, (int)(totalPossibleRoutineDuration / 60f) % 60, (int)totalPossibleRoutineDuration % 60);
						System.TimeSpan spanOffset = System.TimeSpan.Zero;

						// Steps whole routine lengths until the wake time is no longer in the
						// future; a zero-length routine would never end this loop.
						while(deltaTimeSinceWoke.Ticks < 0)
						{
							deltaTimeSinceWoke = deltaTimeSinceWoke.Add(routineSpan);
							spanOffset = spanOffset.Add(routineSpan);
						}

						UnityEngine.Debug.LogWarning("time last woke was pushed back by " + spanOffset.TotalSeconds + " secs");
						// The wake time is moved back by the same amount the delta was moved
						// forward, and written to save data so the next load starts from it.
						lastWokeTime = lastWokeTime.Subtract(spanOffset);
						SaveManager.CharactersData.GetCharacterByID(person.ID).lastWokeTime = lastWokeTime;

					}
					// work out how much time should have passed since we last saved
					System.TimeSpan deltaTimeSinceSaved = TimeManager.GetCurrentTimeWithOffset().Subtract(SaveManager.CharactersData.lastSavedTime);
					// then convert to a safe format
					float totalTimeSecondsWoke = (float) deltaTimeSinceWoke.TotalSeconds;
					float totalTimeSecondsSaved = (float) deltaTimeSinceSaved.TotalSeconds;

					// Elapsed time in routine days, e.g. 9000 secs awake over a 3600 sec routine
					// gives 2.5 days, so the fractional part 0.5 places them halfway through the
					// current day.
					float continuousFractionalDaysWoke = totalTimeSecondsWoke / totalPossibleRoutineDuration;
					float normalisedFractionalDaySinceWoke = continuousFractionalDaysWoke - Mathf.Floor(continuousFractionalDaysWoke);
					// Pregnant or with-baby colonists and those without a job earn no experience
					// or idle output for the time away.
					if (person.AssignedJob != PersonBehaviour.CrewJob.UNSPECIFIED
						&& person.RelationshipStatus != PersonBehaviour.Relationship.PREGNANT
						&& person.RelationshipStatus != PersonBehaviour.Relationship.WITH_BABY)
					{
						// Away-time credit uses time since the last save, not since waking, so a
						// session already credited is not counted twice.
						person.AddJobExperienceForTime(totalTimeSecondsSaved);

						if (person.AssignedJob == PersonBehaviour.CrewJob.MINER)
						{
							RoomBehaviour assignedRoom = m_shipManager.GetNearestRoomToPos(person.CurrentTile.transform.position, ShopManager.ShopID.ROOM_MINE);
							if (assignedRoom != null)
							{
								// Rank 0 gives 0.5 and each rank adds 0.25, e.g. rank 2 gives 1.0.
								float minerContribution = person.CharData.jobRank[(int)person.AssignedJob] * 0.25f + 0.5f;
								// working out idle mineral mining gains
								float amount = totalTimeSecondsSaved * 0.375f * minerContribution * 0.1f;
								assignedRoom.AddResource(amount);
								Debug.Log("Mined " + amount + " in absence of totalTimeSeconds" + totalTimeSecondsSaved + " secs");
							}
						}
						else if (person.AssignedJob == PersonBehaviour.CrewJob.RESEARCHER)
						{
							RoomBehaviour assignedRoom = m_shipManager.GetNearestRoomToPos(person.CurrentTile.transform.position, ShopManager.ShopID.ROOM_LAB);
							// Labs with no research target gain nothing while the player is away.
							if (assignedRoom != null && assignedRoom.ResearchObject != SpaceObjectsManager.ResearchObject.INVALID_OBJECT)
							{
								float researchContribution = person.CharData.jobRank[(int)person.AssignedJob] * 0.25f + 0.5f;

								// working out idle research gains
								float amount = totalTimeSecondsSaved * 0.375f * researchContribution * 0.1f;
								assignedRoom.AddResource(amount);
								Debug.Log("Research " + amount + " in absence of totalTimeSeconds" + totalTimeSecondsSaved + " secs");
							}
						}
					}
					// Below one full routine day counts as still in the day they woke; at one or
					// more the routine restarts from the fractional point.
					bool resumingSameDay = continuousFractionalDaysWoke < 1f;
					person.SetToPointInRoutine(normalisedFractionalDaySinceWoke, resumingSameDay, prevRoom);
					person.InitialisePartner(m_people);

					// Passes the whole number of routine days since waking, e.g. 2.5 becomes 2.
					if (person.DeathCheck((int)continuousFractionalDaysWoke))
					{
						deathsThisUpdate.Add(person.Forename + " " + person.Surname );
					}

					// set their last woke time from the loaded date (e.g. in the past)
					if (!resumingSameDay)
					{
						// Sets the wake time so that the normalised point in the routine is kept,
						// e.g. 0.5 of a 3600 sec day puts waking 1800 secs before now.
						System.TimeSpan timeIntoRoutine = System.TimeSpan.FromSeconds(totalPossibleRoutineDuration * normalisedFractionalDaySinceWoke);
						System.DateTime nowDate = TimeManager.GetCurrentTimeWithOffset();
						person.CharData.lastWokeTime = nowDate.Subtract(timeIntoRoutine);
						
						SaveManager.RequestSaveCharacters(false);
					}
				}

				foreach (ChildBehaviour child in m_children)
				{
					// place them in their tile
					if (child.CurrentTile == null)
					{
						child.CurrentTile = m_shipManager.GetTileAtPoint(child.transform.position);
					}
					RoomBehaviour startingRoom = null;
					if (child.CharData.atStasis)
					{
						startingRoom = m_shipManager.GetNearestRoomToPos(child.CurrentTile.transform.position, ShopManager.ShopID.ROOM_STASIS);
					}
					else 
					{
						startingRoom = m_shipManager.GetNearestRoomToPos(child.CurrentTile.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
					}
					RoomBehaviour prevRoom = child.InRoom;
					child.MoveToRoom(startingRoom, false, false);


					System.DateTime lastWokeTime = SaveManager.CharactersData.GetCharacterByID(child.CharData.id).lastWokeTime;
					// calc deltas relative to save
					System.TimeSpan deltaTimeSinceSaved = TimeManager.GetCurrentTimeWithOffset().Subtract(SaveManager.CharactersData.lastSavedTime);
					// calc deltas relative to now
					float dailyDurationSecs = child.GetDailyRoutineDurationSeconds();
					System.TimeSpan deltaTimeSinceWoke = TimeManager.GetCurrentTimeWithOffset().Subtract(lastWokeTime);
					float totalTimeSecondsWoke = (float) deltaTimeSinceWoke.TotalSeconds;
					float totalTimeSecondsSaved = (float) deltaTimeSinceSaved.TotalSeconds;

					float continuousFractionalDaysWoke = totalTimeSecondsWoke / dailyDurationSecs;
					float normalisedFractionalDaySinceWoke = continuousFractionalDaysWoke - Mathf.Floor(continuousFractionalDaysWoke);
					

					// let's see of any teachers are leeching in on their mojo (in a good way)
					int numTeaching = GetNumStaffWithJob(PersonBehaviour.CrewJob.TEACHER);
					if (numTeaching > 0)
					{// they're only gonna know something if they have listened in
						float accumulatedTeachingSkill = GetAccumulatedNormalisedRankInDiscipline(PersonBehaviour.CrewJob.TEACHER);
						float averageTeachingSkill = accumulatedTeachingSkill / numTeaching;
						RoomBehaviour classroomForChild = m_shipManager.GetNearestRoomToPos(child.CurrentTile.transform.position, ShopManager.ShopID.ROOM_CLASS);
						if (classroomForChild != null)
						{
							// Children with no path to a classroom gain no study credit for the
							// time away.
							List<TileBehaviour> pathToClass = m_shipManager.GetPathFromTileToTile(child.CurrentTile, classroomForChild.AnchorTile);
							if (pathToClass != null)
							{
								// The factor 1 - 1/(n+1) grows with teacher count: one teacher
								// gives 0.5, three give 0.75; it is then scaled by the average
								// teacher contribution.
								child.AddStudyExperienceForTime(totalTimeSecondsSaved * (1f - (1f/(numTeaching + 1))) * averageTeachingSkill);

							}
						}
					}
					
					bool resumingSameDay = continuousFractionalDaysWoke < 1f;
					child.SetToPointInRoutine(normalisedFractionalDaySinceWoke, resumingSameDay, prevRoom);
				}

				// Occupation was used only to pick distinct beds during loading, so it is cleared
				// once everyone has been placed.
				m_shipManager.ResetAllTileOccupation();
				m_needToPlacePeople = false;
				
				if (deathsThisUpdate.Count > 0)
				{
					string notifyMsg = "The following colonists have passed away:\n\n";
					bool first = true;
					foreach (string name in deathsThisUpdate)
					{
						if (first)
						{
							first = false;
						}
						else
						{
							notifyMsg += ", ";
						}
						notifyMsg += name;
					}
					m_uiManager.genericPopup.Show("Obituaries", notifyMsg, string.Empty, null);		
				}
				
			}
		}

		// this bit is pretty grim, but it saves us having to do any
		// latent (async!) updates to the character array - classic!
		if (m_moveThisCharacterInStasis != null)
		{
			RoomBehaviour stasisRoom = m_shipManager.GetNearestRoomToPos(m_moveThisCharacterInStasis.transform.position, ShopManager.ShopID.ROOM_STASIS);
			if (stasisRoom != null)
			{
				// With no break, the last free non-anchor tile in the room is the one walked to.
				foreach (TileBehaviour tile in stasisRoom.BaseTiles)
				{
					if (tile.Pathable 
						&& tile != stasisRoom.AnchorTile
						&& tile.OccupiedBy == null
						&& tile.OccupiedByChild == null)
					{
						m_moveThisCharacterInStasis.SetWalkToTile(tile);
					}
				}
			}
			m_moveThisCharacterInStasis = null;
		}

		/*
		 * basically they all go to quarters in some roundabout way after being
		 * spawned, this avoids the child bedroom spawning issue
		 */
		if (m_moveThisCharacterToQuarters != null)
		{
			RoomBehaviour stasisRoom = m_shipManager.GetNearestRoomToPos(Vector3.zero, ShopManager.ShopID.ROOM_STASIS);
			RoomBehaviour bedroom = m_shipManager.GetNearestRoomToPos(m_moveThisCharacterToQuarters.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
			
			// if there isn't a bedroom that the new person can get to, find the nearest one
			if (m_shipManager.GetPathFromTileToTile(stasisRoom.AnchorTile, bedroom.AnchorTile).Count == 0)
			{

				bedroom = null;
				int bestDist = int.MaxValue;
				List<RoomBehaviour> bedrooms = m_shipManager.GetAllRoomsOfType(ShopManager.ShopID.ROOM_SLEEPING);
				foreach (RoomBehaviour testBedroom in bedrooms)
				{

					int testPathLength = m_shipManager.GetPathFromTileToTile(stasisRoom.AnchorTile, testBedroom.AnchorTile).Count;
					if (testPathLength > 0 && testPathLength < bestDist)
					{
						bestDist = testPathLength;
						bedroom = testBedroom;
					}
				}
			}
			if (bedroom != null)
			{
				m_moveThisCharacterToQuarters.MoveToRoom(bedroom);
			}

			m_moveThisCharacterToQuarters = null;

		}


		// insert new character from charsave if there is a new character from stasis
		if (m_spawnThisCharacterFromStasis != null)
		{
			RoomBehaviour stasisRoom = m_shipManager.GetNearestRoomToPos(Vector3.zero, ShopManager.ShopID.ROOM_STASIS);
			Vector3 spawnPos = stasisRoom.AnchorTile.transform.position;
			spawnPos.y += PersonBehaviour.TILE_POSY_OFFSET;
			// Each new colonist gets a more negative z by population so sprites don't share a
			// depth, e.g. a population of 5 gives -1.4.
			spawnPos.z = - (GetTotalPopulation() - 1) * 0.1f - 1.0f;
			PersonBehaviour newPerson = CreatePersonFromData(m_spawnThisCharacterFromStasis, spawnPos);
			m_people.Add(newPerson);
			m_progressionManager.ProcessPopulationIncrease(GetTotalPopulation());


			newPerson.ID = m_spawnThisCharacterFromStasis.id;

			newPerson.SetCurrentTileAndMove(stasisRoom.AnchorTile, true);
			newPerson.MoveToRoom(stasisRoom, false, true);

			RoomBehaviour nearestBedroom = m_shipManager.GetNearestRoomToPos(newPerson.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
			// if there isn't a bedroom that the new person can get to, find the nearest one
			if (nearestBedroom != null && m_shipManager.GetPathFromTileToTile(stasisRoom.AnchorTile, nearestBedroom.AnchorTile).Count == 0)
			{
				nearestBedroom = null;
				int bestDist = int.MaxValue;
				List<RoomBehaviour> bedrooms = m_shipManager.GetAllRoomsOfType(ShopManager.ShopID.ROOM_SLEEPING);
				foreach (RoomBehaviour testBedroom in bedrooms)
				{

					int testPathLength = m_shipManager.GetPathFromTileToTile(stasisRoom.AnchorTile, testBedroom.AnchorTile).Count;
					if (testPathLength > 0 && testPathLength < bestDist)
					{
						bestDist = testPathLength;
						nearestBedroom = testBedroom;
					}
				}
			}
			// if they're on nodes because there's no closest bedroom, wait to move them to stasis until next cycle 
			// otherwise, they'll go to the nearest bedroom to the spawn tile, which might not include their sleeping tile
			// if they with their familys
			if (nearestBedroom == null)
			{
				m_moveThisCharacterInStasis = newPerson;
			}
			else
			{
				m_moveThisCharacterToQuarters = newPerson;
			}

			// save the new char in the save data, and save the game so they're persistent
			SaveManager.CharactersData.AddNewCharacterToList(m_spawnThisCharacterFromStasis);
			SaveManager.RequestSaveCharacters(false);

			m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.NEW_COLONIST);

			// clear out the spawn data
			m_spawnThisCharacterFromStasis = null;

			
		}

		// a newborn moves once its Start has registered the animations that walking plays
		foreach (KeyValuePair<ChildBehaviour, bool> newborn in m_moveTheseChildrenToQuarters)
		{
			newborn.Key.MoveToRoom(m_shipManager.GetNearestRoomToPos(newborn.Key.transform.position, ShopManager.ShopID.ROOM_SLEEPING), newborn.Value, true);
		}
		m_moveTheseChildrenToQuarters.Clear();

		//if child becomes 16 years old, spawn them as a PersonBehaviour then remove them as a ChildBehaviour
		ChildBehaviour childToRemove = null;
		foreach (ChildBehaviour child in m_children)
		{
			// Only one child is promoted per frame, because the loop breaks and the list cannot be
			// changed while it is being enumerated.
			if (child.AgeYears >= 16f)
			{
				//spawn them as a PersonBehaviour, remove them as a ChildBehaviour
				childToRemove = child;
				// The adult reuses the child's character data and position so identity and save
				// entry carry over.
				PersonBehaviour newPerson = CreatePersonFromData(child.CharData, child.transform.position);
				m_people.Add(newPerson);
				break;
			}
		}

		//if child becomes 16 years old
		if (childToRemove != null)
		{
			//spawn them as a PersonBehaviour, remove them as a ChildBehaviour
			m_children.Remove(childToRemove);
			Destroy(childToRemove.gameObject);
		}

	}

	#endregion Update

	void OnApplicationPause (bool pause)
	{
		// Ship, characters and profile are saved when the app is paused; on resume the loading
		// screen is skipped.
		if (pause)
		{
			m_shipManager.UpdateRoomsInData();
			SaveManager.RequestSaveShip(true);
			SaveManager.RequestSaveCharacters(false);
			SaveManager.RequestSaveProfile(true);
		}
		else
		{
			LoadingScreen.ForceStraightToGame();
		}
	}


	#region Source
	
	PersonBehaviour CreatePersonFromData(CharacterData charData, Vector3 startPos)
	{
		GameObject person = Instantiate(humanPrefab, startPos, humanPrefab.transform.rotation) as GameObject;
		PersonBehaviour pb = person.GetComponent<PersonBehaviour>();	
		pb.SetCharacterFromData(charData);
		return pb;
	}
	ChildBehaviour CreateChildFromData(CharacterData charData, Vector3 startPos)
	{
		GameObject child = Instantiate(childPrefab, startPos, childPrefab.transform.rotation) as GameObject;
		ChildBehaviour cb = child.GetComponent<ChildBehaviour>();	
		cb.SetCharacterFromData(charData);
		return cb;
	}
	
	public void MakePeopleSelectable(bool selectable)
	{
		foreach (PersonBehaviour person in m_people)
		{
			if (selectable)
			{
				// Layer 2 is Unity's Ignore Raycast layer, so colonists can't be clicked while it
				// is set.
				person.gameObject.layer = 0;
			}
			else
			{
				person.gameObject.layer = 2;
			}
		}
	}
	
	public int GetNumStaffWithJob(PersonBehaviour.CrewJob job)
	{
		int count = 0;
		foreach(PersonBehaviour person in m_people)
		{
			// UNSPECIFIED counts every adult rather than only those without a job.
			if (person.AssignedJob == job || job == PersonBehaviour.CrewJob.UNSPECIFIED)
			{
				count++;
			}
		}
		Debug.Log(count + " with job " + job);
		return count;
	}
	
	public int GetNumPeopleWithRelationshipStatus(PersonBehaviour.Relationship relationship)
	{
		int count = 0;
		foreach(PersonBehaviour person in m_people)
		{
			// Pregnant colonists also count when asking for partners.
			if (person.RelationshipStatus == relationship || relationship == PersonBehaviour.Relationship.PARTNER && person.RelationshipStatus == PersonBehaviour.Relationship.PREGNANT)
			{
				count++;
			}
		}
		Debug.Log(count + " with relationship status " + relationship);
		return count;
	}
	
	public float GetAccumulatedNormalisedRankInDiscipline(PersonBehaviour.CrewJob job)
	{
		float accuRank = 0f;
		foreach(PersonBehaviour person in m_people)
		{
			if (person.AssignedJob == job)
			{
				// Sum of the same 0.5 + 0.25 per rank contribution used for idle mining and
				// research.
				accuRank += person.CharData.jobRank[(int)job] * 0.25f + 0.5f;
			}
		}
		return accuRank;
	}

	public void SpawnNewPersonFromStasis(CharacterData newCharacter)

	{
		m_spawnThisCharacterFromStasis = newCharacter;
	}

	public void SpawnNewChild(string familySurname, Vector3 childPos, float startingAge = 4f)
	{
		UnityEngine.Debug.Log("Spawn new child of age " + startingAge);
		CharacterData assignCharDat = new CharacterData();
		assignCharDat.GenerateNew(SaveManager.CharactersData.MaleForenames(), SaveManager.CharactersData.FemaleForenames(), SaveManager.CharactersData.Surnames(), true);
		
		assignCharDat.surname = familySurname;
		if (startingAge != 4f)
		{
			// Age is taken at two hours per year, e.g. age 8 sets a birth date 16 hours ago; the
			// default age of 4 keeps the birth date from GenerateNew.
			assignCharDat.birthDate = TimeManager.GetCurrentTimeWithOffset().Subtract(new System.TimeSpan((int)(startingAge * 2f), 0, 0));
		}

		ChildBehaviour newChild = CreateChildFromData(assignCharDat, childPos);
		// saved before it reaches a bed, so it keeps the tile it is born on as its last tile, which resuming its day reads
		TileBehaviour birthTile = m_shipManager.GetTileAtPoint(childPos);
		assignCharDat.lastTile = new TileData();
		assignCharDat.lastTile.tilePos = birthTile.transform.position;
		assignCharDat.lastTile.gridCol = birthTile.gridCol;
		assignCharDat.lastTile.gridRow = birthTile.gridRow;
		// It walks there only at about age 4 or less.
		m_moveTheseChildrenToQuarters.Add(newChild, startingAge < 4.1f);
		m_children.Add(newChild);
		m_progressionManager.ProcessPopulationIncrease(GetTotalPopulation());
		SaveManager.CharactersData.AddNewCharacterToList(assignCharDat);
		SaveManager.RequestSaveCharacters(true);
	}

	public void RemovePerson(PersonBehaviour person)
	{
		// The save entry is removed and saved straight away, so this colonist is not reloaded.
		m_people.Remove(person);
		m_uiManager.osd.RefreshGrade();
		SaveManager.CharactersData.RemoveCharacterFromList(person.ID);
		SaveManager.RequestSaveCharacters(false);
	}

	public PersonBehaviour GetPersonFromID(int id)
	{
		foreach (PersonBehaviour person in m_people)
		{
			if (person.ID == id)
			{
				return person;
			}
		}
		return null;
	}

	public int GetTotalPopulation()
	{
		// Both adults and children count toward the grade.
		return m_people.Count + m_children.Count;
	}

	#endregion

	public List<PersonBehaviour> PeopleList    {  get    { return m_people;     }  }
	public List<ChildBehaviour> ChildList    {  get    { return m_children;   }  }
}
