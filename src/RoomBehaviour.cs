using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One room on the ship grid: tracks its tiles, occupants, construction and production bars,
/// accrued mine or lab resource, and touch selection and moving.
/// </summary>
public class RoomBehaviour : MonoBehaviour {
	
	// sort relative to everything else
	private const float renderSortMultiplier = 4f;
	
	/* DATA */
	// inspector variables
	public ShopManager.ShopID	shopID;
	public int 			roomWidth;						// number of tiles the room is wide
	public int 			roomHeight;						// number of tiles the rgoom is high
	
	/*	Activities/jobs for which this room doubles as. e.g. crew leaving the sleeping room
	 * 	are going nowhere but crew can also work there, while crew are relaxing in the bar
	 * 	and crew also leave the bar to go to work. The "work" activity can't be relax */
	public PersonBehaviour.CrewActivity	workActivity;
	public PersonBehaviour.CrewActivity	otherActivity;
	
	// wall stuff
	public GameObject[]	walls;							// walls call this room the value of this is walls that point at the room "with a 1 in their new room"
	public GameObject[]	props;
	public float		propSortingOffset;				// [0..1] sort the props relative to the floor, it's the sort of a tile
	public GameObject	underhang;
	
	// rocket engines only
	public GameObject[]	engineFires;
	
	// operational
	private ShipManager				m_shipManager;
	private UIManager				m_uiManager;
	private InputManager			m_inputManager;
	private PeopleManager			m_peopleManager;
	private ObjectivesManager		m_objectivesManager;
	private SpriteRenderer			m_spriteRenderer;
	private TweenColor				m_tweenColour;
	private TileBehaviour			m_anchorTile;									// center tile of the room for general placement, no physical meaning
	private List<PersonBehaviour>	m_occupiedBy;
	private List<ChildBehaviour>	m_occupiedByChildren;
	private bool					m_validPlacement;
	private List<TileBehaviour>		m_baseTiles;									// all the tiles covering the area this room occupies
	private bool					m_pendingTouchSelection;						// waiting to find out if this is a legit press or a pan/zoom
	private bool					m_isNew;
	private bool					m_beingMoved;									// true for the entire duration the player is moving the room, return to false after being placed
	private bool					m_draggingRoom;
	private Vector3					m_lastMousePos;
	private float					m_lastDragDistance;
	private GameObject				m_constructionZone;
	private ObjectProgressBar		m_constructionBar;								// not null if being built
	private ObjectProgressBar		m_productionBar;								// ongoing production
	private bool					m_fadingOut;
	
	private GameObject				m_disconnectedIcon;								// child gameobject in there
	private GameObject				m_unstaffedIcon;								// child gameobject in there
	private float					m_resourceAccrued;
	private CollectAlert				m_collectAlert;
	
	// these are for mining and research rooms only
	private SpaceObjectsManager.ResearchObject	m_researchObject;					// which object is the room producing or researching
	private RoofBehaviour			m_roof;
	
	// stasis room - production process is storing someone in cryo, this is what they are being stored as
	private CharacterData			m_characterHoldingData;
	
	void Awake () {
		m_shipManager				= Camera.main.GetComponent<ShipManager>();
		m_uiManager					= Camera.main.GetComponent<UIManager>();
		m_inputManager				= Camera.main.GetComponent<InputManager>();
		m_peopleManager				= Camera.main.GetComponent<PeopleManager>();
		m_objectivesManager			= Camera.main.GetComponent<ObjectivesManager>();
		m_spriteRenderer			= GetComponent<SpriteRenderer>();
		m_tweenColour				= GetComponent<TweenColor>();
		m_baseTiles					= new List<TileBehaviour>();
		m_occupiedBy				= new List<PersonBehaviour>();
		m_occupiedByChildren		= new List<ChildBehaviour>();
		m_validPlacement			= true;
		m_pendingTouchSelection		= false;
		m_isNew						= true;
		m_beingMoved				= false;
		m_fadingOut					= true;
		
		// room has a work job
		if(PersonBehaviour.IsActivityAJob(workActivity)) {
			// Only job rooms get a disconnected icon, so m_disconnectedIcon stays null for other
			// rooms and every use of it must be guarded by the same IsActivityAJob check.
			m_disconnectedIcon			= Instantiate(m_shipManager.disconnectedRoomsIcon, Vector3.zero, m_shipManager.disconnectedRoomsIcon.transform.rotation) as GameObject;		// all rooms other than sleeping
			m_disconnectedIcon.transform.parent = transform;
		}

		m_unstaffedIcon				= Instantiate(m_shipManager.unstaffedRoomIcon, Vector3.zero, m_shipManager.unstaffedRoomIcon.transform.rotation) as GameObject;			// all rooms
		// Club and classroom bob the unstaffed icon at a different offset from the prefab default.
		if(shopID == ShopManager.ShopID.ROOM_CLUB || shopID == ShopManager.ShopID.ROOM_CLASS) {
			TweenPosition twPos = m_unstaffedIcon.GetComponent<TweenPosition>();
			twPos.from = new Vector3(1.3f, 1f, 0f);
			twPos.to = new Vector3(1.3f, 1.25f, 0f);
		}
		m_unstaffedIcon.transform.parent = transform;
		m_unstaffedIcon.SetActive(true);
		
		m_researchObject			= SpaceObjectsManager.ResearchObject.INVALID_OBJECT;
		
		// Requires a child named "roof" with a RoofBehaviour; Find returns null otherwise and this
		// line throws.
		m_roof						= transform.Find("roof").GetComponent<RoofBehaviour>();
	}

	void Start () {
		// Sorting must be set before props are hidden; props are later turned on per tile by
		// ActivatePropAtTile and keep the order set here.
		SetWallsPropsRenderLayers();
		for(int i = 0; i < props.Length; ++i) {
			GameObject g = props[i];
			if(g != null)
				g.SetActive(false);
		}
		
		m_draggingRoom				= false;
		m_lastDragDistance			= 0f;
		
		// Engine fires are only set up when exactly three exist; frame 0 is dormant and frame 1
		// active.
		if(engineFires != null && engineFires.Length == 3) {
			engineFires[0].GetComponent<AnimLookup>().RegisterAnimation("dormant", new int[1]{0}, 1f);		// engine key frame
			engineFires[0].GetComponent<AnimLookup>().RegisterAnimation("active", new int[1]{1}, 1f);
			engineFires[1].GetComponent<AnimLookup>().RegisterAnimation("dormant", new int[1]{0}, 1f);
			engineFires[1].GetComponent<AnimLookup>().RegisterAnimation("active", new int[1]{1}, 1f);
			engineFires[2].GetComponent<AnimLookup>().RegisterAnimation("dormant", new int[1]{0}, 1f);
			engineFires[2].GetComponent<AnimLookup>().RegisterAnimation("active", new int[1]{1}, 1f);
		}
	}
	
	void Update () {
		// room is under construction
		if(m_constructionBar != null) {
			// construction completed!
			if(m_constructionBar.Complete) {
				// Completion restores full opacity after the construction pulse, then removes the
				// zone and bar so this branch runs once.
				m_spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
				Destroy(m_constructionZone);
				m_constructionZone = null;
				NGUITools.Destroy(m_constructionBar.gameObject);
				m_constructionBar = null;
				// Props[4] is the collect/research indicator for mine, lab and private rooms, so
				// these prefabs need at least five props.
				if(shopID == ShopManager.ShopID.ROOM_MINE || shopID == ShopManager.ShopID.ROOM_LAB || shopID == ShopManager.ShopID.ROOM_PRIVATE)
					props[4].SetActive(true);
				
				m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.ADD_ROOM);
				
				// mining tutorial
				if(!SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.MINING]) {
					m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.MINING);
				}
			}
			else {
				// While building, alpha oscillates between 0 and 0.5 at 0.5 per second, a full
				// cycle taking about two seconds.
				if(m_fadingOut) {
					if(m_spriteRenderer.color.a > 0f) {
						m_spriteRenderer.color -= new Color(0f, 0f, 0f, Time.deltaTime * 0.5f);
					}
					else
						m_fadingOut = false;
				}
				else {
					if(m_spriteRenderer.color.a < 0.5f) {
						m_spriteRenderer.color += new Color(0f, 0f, 0f, Time.deltaTime * 0.5f);
					}
					else
						m_fadingOut = true;
				}
			}
		}
		
		// room is making something, could be sleeping pod, healing pod etc
		if(m_productionBar != null) {
			// finished production
			if(m_productionBar.Complete) {
				// The bar is cleared before FinishProduction so a completed bar is never processed
				// twice, then room data is stored and a ship save requested.
				NGUITools.Destroy(m_productionBar.gameObject);
				m_productionBar = null;
				FinishProduction();
				m_shipManager.UpdateRoomsInData();
				SaveManager.RequestSaveShip(false);
			}
			else {		// producing something, wow neat
				if(shopID == ShopManager.ShopID.ROOM_STASIS) {		// cryo room highlight
					if(props[0].activeSelf == false)
						props[0].SetActive(true);
				}
			}
		}
		else {
			if(shopID == ShopManager.ShopID.ROOM_STASIS) {		// cryo room highlight
				if(props[0].activeSelf == true)
					props[0].SetActive(false);
			}
		}
		
		// room needs a science/mineral alert
		if(shopID == ShopManager.ShopID.ROOM_MINE || shopID == ShopManager.ShopID.ROOM_LAB || shopID == ShopManager.ShopID.ROOM_PRIVATE) {
			// Indicator stays hidden while building or while placement is invalid.
			bool showAlerts = m_constructionBar == null && m_validPlacement == true;
			if(props[4].activeSelf != showAlerts)			// optimisation
				props[4].SetActive(showAlerts);
		}
		
		// clear touch selection when panning
		if(m_pendingTouchSelection) {
			if(m_inputManager.Panning || m_inputManager.Zooming || m_uiManager.IsUIBlocking())			// zooming usually means we took our eyes off the room and decided we wanted to look at the entire ship
				BreakPendingSelection();
		}
		
		// wait until the move is complete, wait until the object is colliding with nothing
		if(m_beingMoved && !m_shipManager.MovingObjectNow) {
			m_beingMoved = false;
			m_uiManager.roomOverlay.ShowPositionOSD(this, m_isNew, true);
		}
		
		// if we were in assignment mode and were not staffed then we need the room
		if(PersonBehaviour.IsActivityAJob(workActivity)) {
			// A disconnected room shows only the disconnected icon, never both.
			if(m_disconnectedIcon.activeSelf)
				m_unstaffedIcon.SetActive(false);
			else if(m_occupiedBy.Count == 0)
				m_unstaffedIcon.SetActive(true);
			else {
				// do we have staff assigned to their jobs and do those staff have jobs as daily activity, i.e. they are not commanders and off command the ship or something
				float jobAmount = 0f;
				int numStaffed = 0;
				foreach(PersonBehaviour occupant in m_occupiedBy) {
					if(PersonBehaviour.IsActivityAJob(occupant.CurrentActivity)) {
						++numStaffed;
						// Each working occupant adds 0.5 plus 0.25 per job rank, e.g. rank 2 gives
						// 1.0; occupants doing something other than a job add nothing.
						jobAmount += occupant.CharData.jobRank[(int)occupant.AssignedJob] * 0.25f + 0.5f;
					}
				}
				
				m_unstaffedIcon.SetActive(numStaffed == 0);
				
				// resourcing
				if(shopID == ShopManager.ShopID.ROOM_MINE || (shopID == ShopManager.ShopID.ROOM_LAB && m_researchObject != SpaceObjectsManager.ResearchObject.INVALID_OBJECT)) {
					if(numStaffed > 0) {
						// add a resource every deltaTime, the jobAmount scales depending on how skilled the person is
						AddResource(Time.deltaTime * jobAmount * 0.1f);
					}
				}
			}
		}
		else {
			if(m_unstaffedIcon.activeSelf)
				m_unstaffedIcon.SetActive(false);
		}
	}
	
	/* friendly functions */
	void OnMouseDown () {
		// Touch starts only mark a pending selection; OnMouseUp decides, since a pan or zoom in
		// between cancels it in Update.
		m_uiManager.BreakUICancel();		// stop locking tools and stuff because even though the bar may be visible, we touched it, justifiably
		
		// don't select room when touching UI
		if(m_uiManager.IsUIBlocking() == false) {
			// show room menu, mark as first selection (could be panning)
			if(!m_beingMoved)
				m_pendingTouchSelection = true;
		}
	}
	
	void OnMouseDrag () {
		m_uiManager.BreakUICancel();
		
		// can only drag the room if we did so intentionally by moving the finger
		// don't drag the room when touching UI
		if(m_draggingRoom == false) {
			if(m_uiManager.IsUIBlocking() == false) {
				m_draggingRoom = true;
				// Reads the first touch, so these drag handlers rely on touch input being present.
				m_lastMousePos = Input.touches[0].position;
			}
		}
		else {			// do dragging stuff
			Vector3 touchPos = Input.touches[0].position;
			m_lastDragDistance = Vector3.Distance(touchPos, m_lastMousePos);
			m_lastMousePos = touchPos;
		}
		
		// we've dragged the room out of the menu.
		if(m_lastDragDistance > 5f && m_occupiedBy.Count == 0) {		// if we have occupants then the play area goes off-screen which is annoying don't do it
			m_pendingTouchSelection = false;
			if(m_uiManager.roomOverlay.gameObject.activeSelf && m_shipManager.ActiveRoom == this) {	// only active room can pick up and put down
				m_shipManager.MovingObjectNow = true;
				m_beingMoved = true;
				m_uiManager.roomOverlay.HideButtons();
				// Layer 2 is Unity's Ignore Raycast layer, so the moving room stops catching its
				// own touches.
				gameObject.layer = 2;
			}
		}
	}
	
	void OnMouseUp () {
		m_uiManager.BreakUICancel();

		// don't select room when touching UI
		if(m_pendingTouchSelection && !m_uiManager.IsUIBlocking()) {
			// pressed the button to assign someone - this method doesn't blur the distinction between assigned to work and assigned to room (like the bar, which happens)
			if(m_shipManager.AssignmentMode && PersonBehaviour.IsActivityAJob(workActivity) && !GetUnderConstruction() && GetIsConnectedToQuarters()) {
				m_shipManager.SetActiveRoom(this);
				m_uiManager.personOverlay.Hide();
				m_pendingTouchSelection = false;		// mark for removal, so we don't trigger anything else
			}
			else {		// not in assignment mode, this is a new touch event, happening as the old one was broken
				// we were in the middle of placing a room, user tapped another room, we should accept the original placement instead
				// added the "is active tile" so that when moving a room (menu open but no room active) we cancel the room move correctly
				bool preventDeselect = false;
				// While another placement is open, tapping a room first resolves it: confirm a
				// valid one, keep an invalid one, or cancel one not yet on the ship.
				if(m_uiManager.roomOverlay.gameObject.activeSelf) {			// in room positioning mode
					if(m_shipManager.ActiveRoom != this) {					// we touched a new room
						if(m_shipManager.IsRoomPartOfShip(m_shipManager.ActiveRoom)) {
							if(m_shipManager.ActiveRoom.ValidPlacement)
								m_shipManager.ConfirmRoomPosition();		// we were reposition a room and touched another one, the original room is valid so accept its position
							else
								preventDeselect = true;						// we were repositioning a room, it was invalid, touched a new room, do nothing
						}
						else									// the active room isn't part of the ship yet, cancel its positioning
							m_shipManager.CancelRoomPositioning(false);
					}
					else {
						if(m_shipManager.ActiveTile == null)				// is active room, adjusting room menu and not tile menu, safe to ignore because that's just resizing the menu not the room
							preventDeselect = true;
						else if(m_shipManager.IsTilePartOfShip(m_shipManager.ActiveTile)) {				// selecting the same room, but was removing tile feature, so accept the placement
							if(m_shipManager.ActiveTile.ValidPlacement)
								m_shipManager.ConfirmRoomPosition();
							else
								preventDeselect = true;
						}
						else
							m_shipManager.CancelRoomPositioning(false);
					}
				}
					
				// Deselecting opens this room's placement menu; isEmpty tells it whether the room
				// has occupants.
				if(!preventDeselect) {
					if(m_uiManager.personOverlay.gameObject.activeSelf)
						m_shipManager.DeselectActivePerson();

					bool isEmpty = m_occupiedBy.Count == 0;
					m_shipManager.EnterPlacementMode(gameObject, isEmpty, false);
					m_uiManager.roomOverlay.GetComponent<UIPlaySound>().Play();
				}
			}
			
			m_pendingTouchSelection = false;		// mark for removal, so we don't trigger anything else
		}
		
		// Drag state resets on every release so the next drag needs a fresh finger movement.
		m_draggingRoom = false;
	}
	
	/* public functions */
	public void UpdateDoorsInWalls () {
		// left column of tiles
		int leftCol = AnchorTile.gridCol - roomWidth / 2;
		// Edge maths assumes odd sizes; width 3 around column 10 spans columns 9..11.
		int rightCol = AnchorTile.gridCol + roomWidth / 2;
		int topRow = AnchorTile.gridRow - roomHeight / 2;
		
		// walls on top
		for(int i = 0; i < roomWidth; ++i) {
			if(walls.Length > i && walls[i] != null) {
				TileBehaviour tile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, leftCol + i, topRow - 1, true);
				if(tile != null && tile.Pathable) {
					walls[i].gameObject.SetActive(false);
				}
				else {
					walls[i].gameObject.SetActive(true);
				}
			}
		}
		
		// walls on right
		for(int i = roomWidth; i < roomWidth + roomHeight; ++i) {
			if(walls.Length > i && walls[i] != null) {
				int rowOffset = i - roomWidth;
				TileBehaviour tile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, rightCol + 1, topRow + rowOffset, true);
				if(tile != null && tile.Pathable) {
					walls[i].gameObject.SetActive(false);
				}
				else {
					walls[i].gameObject.SetActive(true);
				}
			}
		}
	}
	
	
	public bool WouldRoomsOverlap (RoomBehaviour otherRoom, TileBehaviour otherRoomNewAnchor) {
		// is the other room to the right of this room
		int thatLeftEdge = otherRoomNewAnchor.gridCol - otherRoom.roomWidth / 2;
		int thatRightEdge = thatLeftEdge + otherRoom.roomWidth - 1;
		int thatTopEdge = otherRoomNewAnchor.gridRow - otherRoom.roomHeight / 2;
		int thatBottomEdge = thatTopEdge + otherRoom.roomHeight - 1;
		
		int thisLeftEdge = AnchorTile.gridCol - roomWidth / 2;
		int thisRightEdge = thisLeftEdge + roomWidth - 1;
		int thisTopEdge = AnchorTile.gridRow - roomHeight / 2;
		int thisBottomEdge = thisTopEdge + roomHeight - 1;
		
		// Standard interval intersection on both axes; touching edges share a tile and count as
		// overlap.
		bool leftRightOverlap = thatLeftEdge <= thisRightEdge && !(thatRightEdge < thisLeftEdge);
		bool topBottomOverlap = thatTopEdge <= thisBottomEdge && !(thatBottomEdge < thisTopEdge);
		
		return leftRightOverlap && topBottomOverlap;
	}
	
	public bool WouldTileOverlapRoom (TileBehaviour otherTile) {
		// is the other room to the right of this room
		int thisLeftEdge = AnchorTile.gridCol - roomWidth / 2;
		int thisRightEdge = thisLeftEdge + roomWidth - 1;
		int thisTopEdge = AnchorTile.gridRow - roomHeight / 2;
		int thisBottomEdge = thisTopEdge + roomHeight - 1;
		
		// Tile overlaps when its column and row both fall inside this room's edge range.
		bool leftRightOverlap = otherTile.gridCol <= thisRightEdge && !(otherTile.gridCol < thisLeftEdge);
		bool topBottomOverlap = otherTile.gridRow <= thisBottomEdge && !(otherTile.gridRow < thisTopEdge);
		
		return leftRightOverlap && topBottomOverlap;
	}
	
	public void AddOccupant (PersonBehaviour person) {
		// Duplicate adds are ignored, so a person counts once toward staffing.
		if(m_occupiedBy.Contains(person) == false) {
			Debug.Log("Add occupant");
			m_occupiedBy.Add(person);
		}
	}
	
	public void AddOccupant (ChildBehaviour child) {
		if(m_occupiedByChildren.Contains(child) == false) {
			Debug.Log("Add occupant (child)");
			m_occupiedByChildren.Add(child);
		}
	}
	
	public void RemoveOccupant (PersonBehaviour person) {
		Debug.Log("Remove occupant");
		m_occupiedBy.Remove(person);

	}
	
	public void RemoveOccupant (ChildBehaviour child) {
		Debug.Log("Remove occupant (child)");
		m_occupiedByChildren.Remove(child);
	}
	
	// done on load, no safety checks
	public void AddBaseTile (TileBehaviour tile) {
		m_baseTiles.Add(tile);
	}
	
	// note: no valid check
	public TileBehaviour GetNearestUnoccupiedTileToPoint (Vector3 point) {
		TileBehaviour leastFarTile = null;
		// Returns null when no base tile is pathable.
		float leastFarDist = int.MaxValue;
		
		foreach(TileBehaviour tile in m_baseTiles) {
			if(tile.Pathable) {		// if usable ie pillars and things in the middle of the room aren't ever occupied
				float thisDist = Vector3.Distance(point, tile.transform.position);
				if(thisDist < leastFarDist) {
					leastFarDist = thisDist;
					leastFarTile = tile;
				}
			}
		}
		
		return leastFarTile;
	}
	
	// used when the room is moved
	public void BreakPendingSelection () {
		m_pendingTouchSelection = false;				// untouching the room while in this state, drop the room selection request
	}
	
	// is this grid location the same as the gridLocation value in AnchorTile?
	public bool IsGridLocationWithinRoom (int gridCol, int gridRow) {
		// True for any cell inside the room's rectangle, not just the anchor; assumes odd width
		// and height.
		if(gridCol >= AnchorTile.gridCol - roomWidth / 2 && gridCol <= AnchorTile.gridCol + roomWidth / 2 &&
			gridRow >= AnchorTile.gridRow - roomHeight / 2 && gridRow <= AnchorTile.gridRow + roomHeight / 2)
			return true;
		
		return false;
	}
	
	/* prefab stuff */
	public void SetWallsPropsRenderLayers () {
		for(int i = 0; i < roomWidth; ++i) {			// just the top wall have varying height, so use the index and roomWidth as the y value
			if(walls.Length > i && walls[i] != null) {
				walls[i].GetComponent<SpriteRenderer>().sortingOrder = (int)(-walls[i].transform.position.y * renderSortMultiplier);
			}
		}
		
		for(int i = roomWidth; i < roomWidth + roomHeight; ++i) {
			if(walls.Length > i && walls[i] != null) {
				walls[i].GetComponent<SpriteRenderer>().sortingOrder = (int)(-walls[i].transform.position.y * renderSortMultiplier);
			}
		}
		
		for(int i = 0; i < props.Length; ++i) {
			GameObject g = props[i];
			if(g != null) {
				// propSortingOffset is added before truncating to int, so only values reaching 1
				// change the order.
				int sortingOrder = (int)(-g.transform.position.y * renderSortMultiplier + propSortingOffset);
				if(shopID == ShopManager.ShopID.ROOM_MINE) {
					if(i == 1 || i == 5)
						sortingOrder += 4;
					else if(i == 4)
						sortingOrder += 7;
					else if(i == 3 || i == 7)
						sortingOrder += 1;
				}
				else if(shopID == ShopManager.ShopID.ROOM_CLASS) {		// poor little sitting children ending up behind the desks and above the floor, fix it up
					if(i == 0 || i == 1 || i == 3 || i == 4 || i == 6 || i == 7)
						sortingOrder -= 4;
				}
				else if(shopID == ShopManager.ShopID.ROOM_CLUB) {
					if(i == 5)
						sortingOrder -= 2;
				}
				else if(shopID == ShopManager.ShopID.ROOM_LAB) {
					if(i == 1 || i == 5)
						sortingOrder += 3;
					else if(i == 4)
						sortingOrder += 3;
				}
				g.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
			}
		}
		
		underhang.GetComponent<SpriteRenderer>().sortingOrder = (int)(-transform.position.y * renderSortMultiplier);
		
		m_roof.UpdateRenderOrder();
	}
	
	public void ActivatePropAtTile (TileBehaviour tile, bool activate) {
		// where is the tile in props
		int index = tile.gridCol - (AnchorTile.gridCol - roomWidth / 2) + (tile.gridRow - (AnchorTile.gridRow - roomHeight / 2)) * roomWidth;
		
		Debug.Log("...at tile index " + index);
		
		if(props.Length > index && props[index] != null) {
			props[index].SetActive(activate);
		}
		
		// engine - match up variable sized prop array as above with engine fire array and play the engine animations
		if(engineFires != null && engineFires.Length > index && engineFires[index] != null) {
			if(activate)
				engineFires[index].GetComponent<AnimLookup>().PlayAnimation("active", true);
			else
				engineFires[index].GetComponent<AnimLookup>().PlayAnimation("dormant", true);
		}
	}
	
	public void StartRoomConstructionBar (float duration) {
		m_constructionBar = m_uiManager.osd.CreateProgressBarAtObject(transform);
		m_constructionBar.currentTime = 0f;
		m_constructionBar.totalTime = duration;
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
	}
	
	public void ResumeConstructionBar (System.DateTime constructionStarted, float duration) {
		m_constructionBar = m_uiManager.osd.CreateProgressBarAtObject(transform);
		// Resuming uses the saved start time so the bar includes time passed while the game was
		// closed.
		m_constructionBar.TimeStarted = constructionStarted;
		m_constructionBar.totalTime = duration;
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
	}
	
	public bool GetUnderConstruction () {
		return m_constructionBar != null;
	}
	
	public void StartRoomProductionBar (float duration) {
		m_productionBar = m_uiManager.osd.CreateProgressBarAtObject(transform);
		m_productionBar.currentTime = 0f;
		m_productionBar.totalTime = duration;
	}
	
	public void ResumeProductionBar (System.DateTime productionStarted, float duration) {
		m_productionBar = m_uiManager.osd.CreateProgressBarAtObject(transform);
		m_productionBar.TimeStarted = productionStarted;
		m_productionBar.totalTime = duration;
	}
	
	public bool HasProductionBar () {
		return m_productionBar != null;
	}
	
	public System.DateTime GetConstructionStartTime () {
		// Throws if the room is not under construction; check GetUnderConstruction first.
		return m_constructionBar.TimeStarted;
	}
	
	public System.DateTime GetProductionStartTime () {
		// Throws without a production bar; check HasProductionBar first.
		return m_productionBar.TimeStarted;
	}
	
	public void FinishProduction () {
		switch(shopID) {
			case ShopManager.ShopID.ROOM_STASIS: {
				// Stasis production spawns the held character; the data is cleared so it can't
				// spawn twice.
				m_peopleManager.SpawnNewPersonFromStasis(m_characterHoldingData);
				m_characterHoldingData = null;
				break;
			}
		}
	}

	// based on TileBehaviour.ValidOnUpdate...assumes anchor tile of room is a base unit
	public bool IsTileOccupiable (TileBehaviour roomTile) {
		if(roomTile.Pathable) {		// tile doesn't have A pillar on it and has floor handled by parent
			int index = GetTileRoomIndex(roomTile);
						
			// Rooms with no props allow every pathable tile; otherwise the tile needs a prop at
			// its index.
			return props == null || props.Length == 0 || (props.Length > index && props[index] != null);
		}
		return false;
	}
	
	public int GetTileRoomIndex (TileBehaviour roomTile) {
		int rowIndex = roomTile.gridRow - AnchorTile.gridRow;
		int colIndex = roomTile.gridCol - AnchorTile.gridCol;
		
		// Index of the anchor in row-major order, e.g. 3x3 gives 4; adding offsets from the anchor
		// gives the same index as ActivatePropAtTile.
		int anchorIndex = (roomHeight / 2) * roomWidth + roomWidth / 2;
		
		int index = anchorIndex + colIndex + rowIndex * roomWidth;
		
		return index;
	}
	
	// used for pathfinding, someone is behind a door and pathfinds into this room, find any tile they can stand on
	public TileBehaviour GetAnyPathableTile () {
		foreach(TileBehaviour tile in m_baseTiles) {
			if(tile.Pathable)
				return tile;
		}
		
		return null;
	}
	
	public void SetHighlighted (bool highlighted) {
		if(m_tweenColour != null) {
			m_tweenColour.value = Color.white;
			m_tweenColour.enabled = highlighted;
		}
	}
	
	// can only be called at install or with sleeping room
	public void SetConnectedToQuarters (bool connected) {
		if(PersonBehaviour.IsActivityAJob(workActivity))		// only do this for workable rooms
			m_disconnectedIcon.SetActive(!connected);
	}
	
	public bool GetIsConnectedToQuarters () {
		// Rooms without a disconnected icon always count as connected.
		return m_disconnectedIcon == null || !m_disconnectedIcon.activeSelf;
	}
	
	// single test to see if ALL occupants are enough for staffing, includes needing a person to not be dead
	public bool GetIsRoomStaffed () {
		return GetIsConnectedToQuarters() && !m_unstaffedIcon.activeSelf;
	}
	
	// this reads through the occupant list and calculates a value for how much work is being done here, used for time spent working the room
	public int GetNumActiveStaff () {
		int staffAssigned = 0;
		foreach(PersonBehaviour occ in m_occupiedBy) {
			if(PersonBehaviour.IsActivityAJob(occ.CurrentActivity))
				++staffAssigned;
		}
		
		return staffAssigned;
	}
	
	public void AddResource (float amount) {
		m_resourceAccrued += amount;
		if(shopID == ShopManager.ShopID.ROOM_MINE) {
			// Mines raise the collect alert past 10 and cap at 100; labs cap at 100 and alert only
			// on reaching the cap.
			if(m_resourceAccrued > 10f) {
				m_resourceAccrued = Mathf.Min(m_resourceAccrued, 100f);
				if(m_collectAlert == null)
					m_collectAlert = m_uiManager.osd.CreateCollectAlertForRoom(this);
			}
		}
		else if(shopID == ShopManager.ShopID.ROOM_LAB) {
			if(m_resourceAccrued > 100f) {
				m_resourceAccrued = 100f;
				if(m_collectAlert == null)
					m_collectAlert = m_uiManager.osd.CreateCollectAlertForRoom(this);
			}
		}
	}
	
	public void CollectResource () {
		if(shopID == ShopManager.ShopID.ROOM_MINE) {
			// have to floor it since otherwise the fractional part will be blasted away and we will lose coins
			int resInt = (int)m_resourceAccrued;
			CurrencyManager.AddCoins(resInt);
			m_resourceAccrued -= resInt;
		}
		else if(shopID == ShopManager.ShopID.ROOM_LAB) {
			m_resourceAccrued = 0;
			
			// Uses the research object as an array index, so it must not be INVALID_OBJECT here.
			if(SaveManager.ProfileData.researchedItems[(int)m_researchObject]) {
				string message = "We have finished processing of the " + SpaceObjectsManager.GetItemNameFromResearchObject(m_researchObject) + ", an item type we have researched before.";
				m_uiManager.rewardPopup.Show("Research Complete", message, 100);
			}
			else {
				SaveManager.ProfileData.researchedItems[(int)m_researchObject] = true;
				SaveManager.RequestSaveProfile(true);			// don't schedule for later save, always save now
				m_uiManager.discoveryPopup.Show(true, m_researchObject);
			}
			
			// Clearing via the property also resets the lab's indicator frame.
			ResearchObject = SpaceObjectsManager.ResearchObject.INVALID_OBJECT;
		}
		
		m_shipManager.UpdateRoomsInData();
		SaveManager.RequestSaveShip(false);
	}
	
	// cannot salvage the room with the item for this mission if the player doesn't have another one
	public bool CanSalvage () {
		bool returnValue = true;
		if(shopID == ShopManager.ShopID.ROOM_STASIS) {		// didn't see any in the missions, not crucial but easy to add
			returnValue = false;
		}
		else if(shopID == ShopManager.ShopID.ROOM_SLEEPING ||
			 shopID == ShopManager.ShopID.ROOM_BRIDGE ||
			 shopID == ShopManager.ShopID.ROOM_ENGINE ||
			 shopID == ShopManager.ShopID.ROOM_MINE) {
			// Listed room types can't be salvaged when this is the last one of its type.
			if(m_shipManager.GetAllRoomsOfType(shopID).Count == 1) {
				returnValue = false;
			}
		}
			
		return returnValue;
	}
	
	/* getters and setters */
	public TileBehaviour AnchorTile {
		get {
			return m_anchorTile;
		} set {
			m_anchorTile = value;
			// Setting the anchor moves the room onto the tile at z = 0.
			Vector3 newPos = m_anchorTile.transform.position;
			newPos.z = 0f;
			transform.position = newPos;
		}
	}
	
	public bool ValidPlacement {
		set {
			m_validPlacement = value;
			if(!m_validPlacement)
				GetComponent<SpriteRenderer>().color = new Color(1f, 0.25f, 0.25f);
			else
				GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
			
			// Other rooms turn transparent while this one is invalid, so a bad placement is easy
			// to see.
			m_shipManager.MakeRoomsTransparent(!m_validPlacement);		// gives a visual warning about what this room's moving is doing, particular to rooms as players are most likely to leave bits in weird places
		} get {
			return m_validPlacement;
		}
	}
	
	public List<TileBehaviour> BaseTiles {
		get {
			return m_baseTiles;
		}
	}
	
	public GameObject ConstructionZone {
		set {
			m_constructionZone = value;
		}
	}
	
	public bool BeingMoved {
		get {
			return m_beingMoved;
		}
	}
	
	public void SetNotNew () {
		m_isNew = false;
	}
	
	public CharacterData CharacterHoldingData {
		get {
			return m_characterHoldingData;
		} set {
			m_characterHoldingData = value;
		}
	}
	
	public List<PersonBehaviour> Occupants {
		get {
			return m_occupiedBy;
		}
	}
	
	public float ResourceAccrued {
		get {
			return m_resourceAccrued;
		} set {
			m_resourceAccrued = value;
			// Loaded values use larger limits than AddResource: alert above 50, cap at 500.
			if(m_resourceAccrued > 50f) {
				m_resourceAccrued = Mathf.Min(m_resourceAccrued, 500f);
				if(m_collectAlert == null)
					m_collectAlert = m_uiManager.osd.CreateCollectAlertForRoom(this);
			}
		}
	}
	
	public SpaceObjectsManager.ResearchObject ResearchObject {
		get {
			return m_researchObject;
		} set {
			m_researchObject = value;
			// at this point show the correct force field, luckily we already match these up using an array in this instance, just have to activate the required one
			if(shopID == ShopManager.ShopID.ROOM_LAB) {
				// Frame 0 shows no research object, frame 1 the force field around one.
				if(m_researchObject == SpaceObjectsManager.ResearchObject.INVALID_OBJECT)
					props[4].GetComponent<AnimLookup>().SetFixedOnFrame(0);
				else
					props[4].GetComponent<AnimLookup>().SetFixedOnFrame(1);
			}
		}
	}
}
