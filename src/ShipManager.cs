using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


/// <summary>
/// The ShipManager Singleton has several jobs.
///		- managing all of the player tiles and structures on the ship via adding them to world space and responding to input commands
///		- maintaining a list of all of the tiles and structures, as well as the notion of 
///		- managing all the people on the ship
///		- managing the Tile structure, which maintains centralized information on the ship layout
/// </summary>
public class ShipManager : MonoBehaviour
{
	public enum Direction { UPRIGHT = 0, DOWNRIGHT = 1, DOWNLEFT = 2, UPLEFT = 3, NUM_DIRECTIONS = 4 };

	//These are the prefabs we'll create at runtime by clicking on the menu items
	public GameObject tileStructure = null;
	public GameObject tileFringe = null;
	public GameObject tileDeck = null;
	public GameObject tileArrow = null;
	public GameObject indicatorArrow = null;
	public GameObject disconnectedRoomsIcon = null;
	public GameObject unstaffedRoomIcon = null;
	public GameObject anchorIcon = null;

	//These are actual structures in world space
	public GameObject roomBridge = null;
	public GameObject roomEngine = null;
	public GameObject roomSleeping = null;
	public GameObject roomStasis = null;
	public GameObject roomMine = null;
	public GameObject roomClub = null;
	public GameObject roomClass = null;
	public GameObject roomPrivate = null;
	public GameObject roomLab = null;
	public GameObject roomConstructing33 = null;
	public GameObject roomConstructing31 = null;

	private UIManager m_uiManager = null;
	private ShopManager m_shopManager = null;
	private ObjectivesManager m_objectivesManager = null;
	private PeopleManager m_peopleManager = null;

	//Created at runtime, stored in this list
	private List<TileBehaviour> m_structureTiles;
	private List<TileBehaviour> m_fringeTiles;
	private List<TileBehaviour> m_deckTiles;

	private float m_tileWidth;
	private float m_tileHeight;


	//Created at runtime, stored in this list
	private List<RoomBehaviour> m_rooms;
	private RoomBehaviour m_activeRoom;
	private TileBehaviour m_activeTile;

	private PersonBehaviour m_activePerson;
	private ChildBehaviour m_activeChild;

	private bool m_positioningRoom;
	private bool m_movingObjectNow;
	private GameObject[] m_positionArrows;
	private bool m_assignmentMode;
	private List<GameObject> m_hoverIndicators;


	//At launch, register the singleton
	void Awake()
	{
		m_uiManager = GetComponent<UIManager>();
		m_shopManager = GetComponent<ShopManager>();
		m_objectivesManager = GetComponent<ObjectivesManager>();
		m_peopleManager = GetComponent<PeopleManager>();

		m_rooms = new List<RoomBehaviour>();

		m_positionArrows = new GameObject[(int)Direction.NUM_DIRECTIONS];
		m_hoverIndicators = new List<GameObject>();
	}


	// Use this for initialization
	void Start ()
	{
		//build out all of the structure tiles from the save data
		m_structureTiles = new List<TileBehaviour>();

		// Tile size in world units: sprite rect pixels times 0.01, i.e. 100 pixels per unit. A
		// 128x96 sprite gives 1.28 by 0.96, and every grid-to-world conversion below uses half of
		// each.
		m_tileWidth = tileStructure.GetComponent<SpriteRenderer>().sprite.rect.width * 0.01f;
		m_tileHeight = tileStructure.GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f;

		foreach (TileData tileItem in SaveManager.ShipLayoutData.structureTiles)
		{
			//create new tile at specified world position
			GameObject newTile = Instantiate(tileStructure, tileItem.tilePos, tileStructure.transform.rotation) as GameObject;
			//populate data based on Tile script attached to prefab
			TileBehaviour tileScript = newTile.GetComponent<TileBehaviour>();
			tileScript.gridCol = tileItem.gridCol;
			tileScript.gridRow = tileItem.gridRow;
			//Pretty straightforward to determine whether something should go above or below in rendering order
			newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));

			//add newly created tile prefab to Tile list structure
			m_structureTiles.Add(tileScript);
		}

		//Build out the fringe tiles based on structure tiles that have already been placed
		m_fringeTiles = new List<TileBehaviour>();
		// Fringe must be built after every structure tile is loaded, because AddFringeAroundTile
		// skips any cell already holding a structure tile.
		foreach (TileBehaviour cellTile in m_structureTiles)
		{
			//We call this when a new structure tile is created outside of this function -- see Fringe Code Part 2
			AddFringeAroundTile(cellTile);
		}

		//Construct deck tiles
		m_deckTiles = new List<TileBehaviour>();
		foreach(TileData deckGridInfo in SaveManager.ShipLayoutData.deckTiles)
		{
			//create new tile at specified world position
			GameObject newTile = Instantiate(tileDeck, deckGridInfo.tilePos, tileDeck.transform.rotation) as GameObject;
			//populate data based on Tile script attached to prefab
			TileBehaviour tileScript = newTile.GetComponent<TileBehaviour>();
			tileScript.gridCol = deckGridInfo.gridCol;
			tileScript.gridRow = deckGridInfo.gridRow;
			//Pretty straightforward to determine whether something should go above or below in rendering order
			newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));

			//add newly created tile prefab to Tile list structure
			m_deckTiles.Add(tileScript);

			//Assign a reference between the deck tile and the structure tile that lies beneath it
			TileBehaviour structureTileGivenRowCol = GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, tileScript.gridCol, tileScript.gridRow);
			// A structure tile becomes walkable only when a deck tile covers it.
			structureTileGivenRowCol.Pathable = true;
			tileScript.TileBelow = structureTileGivenRowCol;
		}

		//Build our all of the rooms
		foreach (RoomData roomData in SaveManager.ShipLayoutData.rooms)
		{
			switch(roomData.roomID)
			{
				case ShopManager.ShopID.ROOM_SLEEPING:
					m_activeRoom = roomSleeping.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_BRIDGE:
					m_activeRoom = roomBridge.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_ENGINE:
					m_activeRoom = roomEngine.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_STASIS:
					m_activeRoom = roomStasis.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_MINE:
					m_activeRoom = roomMine.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_CLUB:
					m_activeRoom = roomClub.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_CLASS:
					m_activeRoom = roomClass.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_PRIVATE:
					m_activeRoom = roomPrivate.GetComponent<RoomBehaviour>();
					break;
				case ShopManager.ShopID.ROOM_LAB:
					m_activeRoom = roomLab.GetComponent<RoomBehaviour>();
					break;
				default:
					// An unknown room id leaves m_activeRoom null, and the dereference after the
					// placement call would then fail. Every saved roomID must map to one of the
					// cases above.
					m_activeRoom = null;
					break;
			}
			TileBehaviour tileLocation = GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, roomData.gridCol, roomData.gridRow);
			// With enterPositioning false the room is added to m_rooms at once, its base tiles
			// become pathable, and doors are updated. PlaceNewRoomAtTile also replaces
			// m_activeRoom with the new instance, so the lines below configure that instance
			// rather than the prefab.
			PlaceNewRoomAtTile(tileLocation, false);		//populates base tile and fringe tile data, but doesn't actually instantiate the structure object

			m_activeRoom.CharacterHoldingData = roomData.holdingCharacter;

			if (roomData.underConstruction)
			{
				TimeSpan timeSinceConstructionStart = TimeManager.GetCurrentTimeWithOffset().Subtract(roomData.constructionTime);
				Debug.Log(timeSinceConstructionStart.TotalSeconds + " seconds since construction had begun");
				int roomConstructionCost = m_shopManager.GetPriceOfItem(roomData.roomID);
				// Construction time in seconds equals the room's price, so a room costing 300
				// coins is finished 300 seconds after its constructionTime. Elapsed time is
				// measured against the offset-adjusted clock, so time passed while the game was
				// closed also counts.
				if(timeSinceConstructionStart.TotalSeconds < roomConstructionCost)	//a room takes as many seconds to construct as it costs
				{
					m_activeRoom.ResumeConstructionBar(roomData.constructionTime, roomConstructionCost);
					//create construction zone
					GameObject constructionZone = null;
	    	 		// Rooms one tile high use the 3x1 construction pile; every other height uses
	    	 		// the 3x3 pile.
	    	 		if (m_activeRoom.roomHeight == 1)
		         		constructionZone = Instantiate(roomConstructing31, m_activeRoom.transform.position, roomConstructing31.transform.rotation) as GameObject;
		       		else
		         		constructionZone = Instantiate(roomConstructing33, m_activeRoom.transform.position, roomConstructing33.transform.rotation) as GameObject;
					m_activeRoom.ConstructionZone = constructionZone;
					
				}
				else
				{
					// Construction that finished while the game was closed is only cleared in the
					// save data here. No construction bar or construction zone is created for it.
					roomData.underConstruction = false;
				}
			}

			if(roomData.inProduction)
			{
				TimeSpan timeSinceProductionStart = TimeManager.GetCurrentTimeWithOffset().Subtract(roomData.productionTime);
				Debug.Log(timeSinceProductionStart.TotalSeconds + " seconds since production had begun");
				// Production length is fixed at 100 seconds here, for both the elapsed-time check
				// and the resumed bar. Changing one without the other would resume bars that
				// disagree with the completion check.
				if(timeSinceProductionStart.TotalSeconds < 100)	//a resource takes a total of 100 seconds to generate
				{
					m_activeRoom.ResumeProductionBar(roomData.productionTime, 100);	//100 is the hardcoded time it takes for a resource to produce
				}
				else
				{
					roomData.inProduction = false;
					// Production that finished while the game was closed is completed on load
					// rather than resumed.
					m_activeRoom.FinishProduction();
				}
			}
			m_activeRoom.ResourceAccrued = roomData.resourcesHeld;

			m_activeRoom.ResearchObject = roomData.researchObject;
		}

		//Now that we have created all the tiles and structures, we have all of the information we need to build the pathfinding nodes
		AssignNeighbours();

		//Also update pathways between rooms
		foreach (TileBehaviour deckTile in m_deckTiles)
		{
			// Doors are updated after neighbours exist and after all rooms are placed, so each
			// deck tile sees its final surroundings.
			deckTile.UpdateDoorsInWalls();
		}


		//Some small data cleanup in case stale data persisted across multiple play sessions
		UpdateRoomsInData();
		SaveManager.RequestSaveShip();

		//Make sure sleeping quarters can be reached, for every job
		List<RoomBehaviour> quarters = GetAllRoomsOfType(ShopManager.ShopID.ROOM_SLEEPING);
		foreach(RoomBehaviour q in quarters)
		{
			TileBehaviour quartersTile = q.AnchorTile;
			// Mine and lab anchor tiles are made unpathable, so another tile of the room is used
			// as the path endpoint.
			if(!quartersTile.Pathable)
			{
				quartersTile = q.GetAnyPathableTile();
			}
			foreach(RoomBehaviour workRoom in m_rooms)
			{
				if(PersonBehaviour.IsActivityAJob(workRoom.workActivity))
				{
					workRoom.SetConnectedToQuarters(false);
					TileBehaviour workRoomTile = workRoom.AnchorTile;
					if(!workRoomTile.Pathable)
					{
						workRoomTile = workRoom.GetAnyPathableTile();
					}
					if(GetPathFromTileToTile(quartersTile, workRoomTile).Count > 0)
					{
						workRoom.SetConnectedToQuarters(true);
					}
				}
			}
		}

		// m_activeRoom was used as scratch during loading. It must be cleared so no loaded room is
		// treated as being positioned.
		m_activeRoom = null;
		m_activeTile = null;
		m_positioningRoom = false;
		m_movingObjectNow = false;
		ToggleBuildMode(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
		// Once the mouse button is released during a drag, the dragged object goes back to the
		// Default layer (0) so it can receive raycasts again.
		if(m_movingObjectNow)
		{
			if(!Input.GetMouseButton(0))
			{
				MovingObjectNow = false;
			
				//reset to Default layer
				if(m_activeRoom != null && m_activeRoom.gameObject.layer != 0)
				{
					m_activeRoom.gameObject.layer = 0;
				}
				else if(m_activeTile != null && m_activeTile.gameObject.layer != 0)
				{
					m_activeTile.gameObject.layer = 0;
				}
			}
		}
	}

	#region Methods to create new tile items

	/// <summary>
	/// Makes every room except the one being positioned 25% opaque and unreachable by raycasts, so
	/// clicks reach the tiles underneath. Passing false restores full opacity and the Default
	/// layer.
	/// </summary>
	public void MakeRoomsTransparent(bool transparent)
	{
		//Make the room none selectable because they're getting in the way
		foreach(RoomBehaviour room in m_rooms)
		{
			if(room != m_activeRoom)
			{
				float alpha = transparent ? 0.25f : 1.0f;
				room.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
				if(transparent)
				{
					room.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
				}
				else
				{
					room.gameObject.layer = 0;
				}
			}
		}
	}

	/// <summary>
	/// Makes the rooms selectable, such as for the Work mode, where the player wants to select a room and not move it around
	/// Does the opposite of MakeRoomTransparent() except is only called when specified individually by other processes. Is really no a functional opposite.
	/// </summary>
	/// <param name="selectable">If set to <c>true</c> selectable.</param>
	private void MakeRoomsSelectable(bool selectable)
	{
		//Make the room none selectable because they're getting in the way
		foreach(RoomBehaviour room in m_rooms)
		{
			if(!selectable)
			{
				room.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			}
			else
			{
				room.gameObject.layer = 0;
			}
		}
	}

	/// <summary>
	/// On enter move mode, all fringe tiles become active and visible and all special empty blocks become visible
	/// On exit move mode, all fringe tiles become inactive and invisible and all special empty blocks become invisible
	/// </summary>
	/// <param name="enableBuildView">If set to <c>true</c> enable build view.</param>
 	private void ToggleBuildMode(bool enableBuildView)
	{
		//Handle fringe tiles
		foreach(TileBehaviour fringe in m_fringeTiles)
		{
			fringe.gameObject.SetActive(enableBuildView);
		}

		//Handle special empty container blocks (engine and navigator room specifically)
		foreach(RoomBehaviour room in m_rooms)
		{
			// Bridge and engine rooms have a "blockedTiles" child that must exist
			// on their prefabs, because Find returns null otherwise.
			if(room.shopID == ShopManager.ShopID.ROOM_BRIDGE || room.shopID == ShopManager.ShopID.ROOM_ENGINE)
			{
				room.transform.Find("blockedTiles").gameObject.SetActive(enableBuildView);
			}
		}
	}

	/// <summary>
	/// Fringe Code Part 2: For each newly created tile, add the fringe around it
	/// </summary>
	/// <param name="centralTile">Central tile.</param>
	private void AddFringeAroundTile(TileBehaviour centralTile)
	{
		// Fringe tiles sit at z = 2, behind structure tiles, which are placed at z = 1.
		Vector3 newTilePos = new Vector3(0.0f, 0.0f, 2.0f); 
		for (int dir = 0; dir < (int)Direction.NUM_DIRECTIONS; dir++)
		{
			int colDiff = 0;
			int rowDiff = 0;
			// The direction indices run 0 = col+1, 1 = row-1, 2 = col-1, 3 = row+1.
			switch(dir)
			{
			case 0:
				colDiff = 1;
				rowDiff = 0;
				break;
			case 1:
				colDiff = 0;
				rowDiff = -1;
				break;
			case 2:
				colDiff = -1;
				rowDiff = 0;
				break;
			case 3:
				colDiff = 0;
				rowDiff = 1;
				break;
			}

			//Don't create any tiles if there's already tiles there
			int newTileCol = centralTile.gridCol + colDiff;
			int newTileRow = centralTile.gridRow + rowDiff;
			bool tileAlreadyExists = GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, newTileCol, newTileRow) != null;
			if(!tileAlreadyExists)
			{
				tileAlreadyExists = GetTileAtGridLocation(ShopManager.ShopID.TILE_FRINGE, newTileCol, newTileRow) != null;
				if(!tileAlreadyExists)
				{
					//1. Calculate worldspace position of tile
					newTilePos.x = m_tileWidth / 2 * (newTileCol + newTileRow);
					newTilePos.y = m_tileHeight / 2 * (newTileCol - newTileRow);

					//2. Create fringe at world position
					GameObject newTile = Instantiate(tileFringe, newTilePos, tileFringe.transform.rotation) as GameObject;

					//3. attach to tile instance so we can save and load the data
					TileBehaviour tileScript = newTile.GetComponent<TileBehaviour>();
					tileScript.gridCol = newTileCol;
					tileScript.gridRow = newTileRow;
					//A hack, but depending on its position, our rendering order will be different so setting that here
					newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));

					//4. put into list of tile fringe
					m_fringeTiles.Add(tileScript);
				}
			}
		}
	}

	#endregion

	#region Methods to iterate over all tiles in different ways and search for particular tiles

	/// <summary>
	/// Assigns the neighbours of all structure and fringe tiles, making all neighbouring tiles accessible from one another, including between structure and fringe
	/// </summary>
	private void AssignNeighbours()
	{
		// The neighbour graph only links pathable tiles, so every change to Pathable needs this or
		// AssignNeighboursToTile to run again before paths are searched.
		List<TileBehaviour> pathableTiles = GetPathableTiles();
		foreach (TileBehaviour tile in pathableTiles)
		{
			AssignNeighboursToTileGivenList(tile, pathableTiles);
		}
	}

	/// <summary>
	/// Assigns the neighbours to one particular tile as opposed to the entire structure
	/// </summary>
	/// <param name="tile">Tile.</param>
	private void AssignNeighboursToTile(TileBehaviour tile)
	{
		List<TileBehaviour> pathableTiles = GetPathableTiles();
		AssignNeighboursToTileGivenList(tile, pathableTiles);
	}

	/// <summary>
	/// Assigns the neighbours of a particular tile in a list of possible tiles to update
	/// </summary>
	/// <param name="tile">Tile.</param>
	/// <param name="possibleNeighbours">Possible neighbours.</param>
	private void AssignNeighboursToTileGivenList(TileBehaviour tile, List<TileBehaviour> possibleNeighbours)
	{
		int tileCol = tile.gridCol;
		int tileRow = tile.gridRow;
		// Col+1 is stored as UPRIGHT, row+1 as DOWNRIGHT, col-1 as DOWNLEFT and row-1 as UPLEFT.
		// This order must stay in step with the arrow directions and with the Direction enum.
		TileBehaviour rightTile = GetTileAtGridLocationFromList(possibleNeighbours, tileCol+1, tileRow);
		TileBehaviour lowerTile = GetTileAtGridLocationFromList(possibleNeighbours, tileCol, tileRow+1);
		TileBehaviour leftTile = GetTileAtGridLocationFromList(possibleNeighbours, tileCol-1, tileRow);
		TileBehaviour upperTile = GetTileAtGridLocationFromList(possibleNeighbours, tileCol, tileRow-1);
		
		// Missing neighbours are explicitly nulled so links left over from a tile that became
		// unpathable do not survive.
		if(rightTile != null)
		{
			tile.AddNeighbour(rightTile, Direction.UPRIGHT);
		}
		else
		{
			tile.NullNeighbour(Direction.UPRIGHT);
		}
		
		if(lowerTile != null)
		{
			tile.AddNeighbour(lowerTile, Direction.DOWNRIGHT);
		}
		else
		{
			tile.NullNeighbour(Direction.DOWNRIGHT);
		}
		
		if(leftTile != null)
		{
			tile.AddNeighbour(leftTile, Direction.DOWNLEFT);
		}
		else
		{
			tile.NullNeighbour(Direction.DOWNLEFT);
		}
		
		if(upperTile != null)
		{
			tile.AddNeighbour(upperTile, Direction.UPLEFT);
		}
		else
		{
			tile.NullNeighbour(Direction.UPLEFT);
		}
	}

	/// <summary>
	/// Gets all structure and fringe tiles that are currently pathable.
	/// </summary>
	/// <returns>The pathable tiles.</returns>
	private List<TileBehaviour> GetPathableTiles()
	{
		// Returns structure tiles first, then fringe tiles. Deck tiles are never included; they
		// walk on the structure tile below them.
		List<TileBehaviour> tiles = new List<TileBehaviour>();
		foreach(TileBehaviour tile in m_structureTiles)
		{
			if(tile.Pathable)
			{
				tiles.Add(tile);
			}
		}
		foreach(TileBehaviour tile in m_fringeTiles)
		{
			if(tile.Pathable)
			{
				tiles.Add(tile);
			}
		}
		
		return tiles;
	}

	/// <summary>
	/// Linear search, in the order structure, fringe, deck. With anyTile set, the first match wins,
	/// so a cell with both a structure and a deck tile returns the structure tile. Returns null if
	/// nothing is found.
	/// </summary>
	public TileBehaviour GetTileAtGridLocation(ShopManager.ShopID type, int col, int row, bool anyTile = false)
	{
		if(anyTile || type == ShopManager.ShopID.TILE_STRUCTURE)
		{
			foreach(TileBehaviour tile in m_structureTiles)
			{
				if(tile.gridCol == col && tile.gridRow == row)
				{
					return tile;
				}
			}
		}

		if(anyTile || type == ShopManager.ShopID.TILE_FRINGE)
		{
			foreach(TileBehaviour tile in m_fringeTiles)
			{
				if(tile.gridCol == col && tile.gridRow == row)
				{
					return tile;
				}
			}
		}

		if(anyTile || type == ShopManager.ShopID.TILE_DECK)
		{
			foreach(TileBehaviour tile in m_deckTiles)
			{
				if(tile.gridCol == col && tile.gridRow == row)
				{
					return tile;
				}
			}
		}

		//Wasn't found anywhere in any of the lists, so you need to fail
		return null;
	}

	/// <summary>
	/// Gets the tile at specific grid location from specific list.
	/// </summary>
	/// <returns>The tile at grid location from list.</returns>
	/// <param name="customList">Custom list.</param>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	private TileBehaviour GetTileAtGridLocationFromList(List<TileBehaviour> customList, int col, int row)
	{
		foreach(TileBehaviour tile in customList)
		{
			if(tile.gridCol == col && tile.gridRow == row)
			{
				return tile;
			}
		}
		
		//Wasn't found anywhere in any of the lists, so you need to fail
		return null;
	}

	public RoomBehaviour GetRoomAtGridLocation(ShopManager.ShopID type, int col, int row, bool anyRoom = false)
	{
		// Stops at the first room that covers the cell. If that room is the wrong type, the search
		// ends with null instead of checking other rooms.
		foreach(RoomBehaviour room in m_rooms)
		{
			if(room.IsGridLocationWithinRoom(col, row))
			{
				if(anyRoom || room.shopID == type)
				{
					return room;
				}
				else
				{
					//Found a room at this location, but it's not the correct room type
					break;
				}
			}
		}

		//Wasn't found anywhere in any of the lists, so you need to fail
		return null;
	}

	/// <summary>
	/// Compares only x and y by zeroing z. Returns null when there are no structure tiles.
	/// </summary>
	private TileBehaviour GetNearestStructureTileToPoint(Vector3 mousePos)
	{
		mousePos.z = 0.0f;
		TileBehaviour retVal = null;
		// The distance starts at int.MaxValue, so any tile at all beats it.
		float nearestDist = int.MaxValue;
		//ignoring the height difference between structure room and structure tile
		foreach(TileBehaviour structureTile in m_structureTiles)
		{
			float curDist = Vector3.Distance(mousePos, structureTile.transform.position);
			if(curDist < nearestDist)
			{
				nearestDist = curDist;
				retVal = structureTile;
			}
		}
		return retVal;
	}

	/// <summary>
	/// int.MaxValue marks a tile as not yet visited by the breadth-first search in
	/// GetPathFromTileToTile.
	/// </summary>
	private void ResetPathfindingDistanceValues(List<TileBehaviour> tilesToReset)
	{
		foreach(TileBehaviour tile in tilesToReset)
		{
			tile.activeDistanceFromOrigin = int.MaxValue;
		}
	}

	/// <summary>
	/// Refreshes doors on the rooms, or failing that the deck tiles, bordering the room's left
	/// (col-1) and bottom (row+1) edges. A room takes priority over a deck tile at the same cell,
	/// and each object is updated once even if it borders several cells.
	/// </summary>
	private void UpdateAdjacentDoorPlacements(RoomBehaviour centralRoom)
	{
		List<RoomBehaviour> roomsToUpdate = new List<RoomBehaviour>();
		List<TileBehaviour> tilesToUpdate = new List<TileBehaviour>();
		// With odd sizes the anchor is the centre: a 3-wide room anchored at column 5 starts at
		// column 4.
		int startingLocationCol = centralRoom.AnchorTile.gridCol - centralRoom.roomWidth/2;
		int startingLocationRow = centralRoom.AnchorTile.gridRow - centralRoom.roomHeight/2;
		int endingLocationRow = centralRoom.AnchorTile.gridRow + centralRoom.roomHeight/2;

		//Left hand side
		for(int i = 0; i < centralRoom.roomHeight; i++)
		{
			RoomBehaviour leftRoom = GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, startingLocationCol - 1, startingLocationRow + i, true);
			if(leftRoom != null)
			{
				bool bFoundAlready = false;
				foreach(RoomBehaviour r in roomsToUpdate)
				{
					if(r == leftRoom)
					{
						bFoundAlready = true;
					}
				}
				if(!bFoundAlready)
				{
					roomsToUpdate.Add(leftRoom);
				}

			}
			else
			{
				TileBehaviour deckTile = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, startingLocationCol - 1, startingLocationRow + i);
				if(deckTile != null)
				{
					bool bFoundAlready = false;
					foreach(TileBehaviour t in tilesToUpdate)
					{
						if(t == deckTile)
						{
							bFoundAlready = true;
						}
					}
					if(!bFoundAlready)
					{
						tilesToUpdate.Add(deckTile);
					}
				}
			}
		}

		//Bottom hand side
		//starts at height and not at 0, so for a 3x3 tile, the first tile will be 0, 0, then 1, 0, then 2, 0, then 0, 1 etc.
		for(int i = centralRoom.roomHeight; i < (centralRoom.roomHeight + centralRoom.roomWidth); i++)
		{
			// i - roomHeight counts 0 to roomWidth-1 across the columns of the bottom edge.
			RoomBehaviour bottomRoom = GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, startingLocationCol + (i - centralRoom.roomHeight), endingLocationRow + 1, true);
			if(bottomRoom != null)
			{
				bool bFoundAlready = false;
				foreach(RoomBehaviour r in roomsToUpdate)
				{
					if(r == bottomRoom)
					{
						bFoundAlready = true;
					}
				}
				if(!bFoundAlready)
				{
					roomsToUpdate.Add(bottomRoom);
				}
			}
			else
			{
				TileBehaviour deckTile = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, startingLocationCol + (i - centralRoom.roomHeight), endingLocationRow + 1);
				if(deckTile != null)
				{
					bool bFoundAlready = false;
					foreach(TileBehaviour t in tilesToUpdate)
					{
						if(t == deckTile)
						{
							bFoundAlready = true;
						}
					}
					if(!bFoundAlready)
					{
						tilesToUpdate.Add(deckTile);
					}
				}
			}
		}

		//Final pass to update objects themselves
		foreach(RoomBehaviour roomItem in roomsToUpdate)
		{
			roomItem.UpdateDoorsInWalls();
		}
		foreach(TileBehaviour tileItem in tilesToUpdate)
		{
			tileItem.UpdateDoorsInWalls();
		}
		
	}

	/// <summary>
	/// Same as the room version, but for a single deck tile's left and bottom neighbours.
	/// </summary>
	private void UpdateAdjacentDoorPlacements(TileBehaviour centralTile)
	{
		List<RoomBehaviour> roomsToUpdate = new List<RoomBehaviour>();
		List<TileBehaviour> tilesToUpdate = new List<TileBehaviour>();
		
		//Left hand side
		RoomBehaviour leftRoom = GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, centralTile.gridCol - 1, centralTile.gridRow, true);
		if(leftRoom != null)
		{
			bool bFoundAlready = false;
			foreach(RoomBehaviour r in roomsToUpdate)
			{
				if(r == leftRoom)
				{
					bFoundAlready = true;
				}
			}
			if(!bFoundAlready)
			{
				roomsToUpdate.Add(leftRoom);
			}
			
		}
		else
		{
			TileBehaviour deckTile = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, centralTile.gridCol - 1, centralTile.gridRow);
			if(deckTile != null)
			{
				bool bFoundAlready = false;
				foreach(TileBehaviour t in tilesToUpdate)
				{
					if(t == deckTile)
					{
						bFoundAlready = true;
					}
				}
				if(!bFoundAlready)
				{
					tilesToUpdate.Add(deckTile);
				}
			}
		}
		
		//Bottom hand side
		RoomBehaviour bottomRoom = GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, centralTile.gridCol, centralTile.gridRow +1, true);
		if(bottomRoom != null)
		{
			bool bFoundAlready = false;
			foreach(RoomBehaviour r in roomsToUpdate)
			{
				if(r == bottomRoom)
				{
					bFoundAlready = true;
				}
			}
			if(!bFoundAlready)
			{
				roomsToUpdate.Add(bottomRoom);
			}
		}
		else
		{
			TileBehaviour deckTile = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, centralTile.gridCol, centralTile.gridRow +1);
			if(deckTile != null)
			{
				bool bFoundAlready = false;
				foreach(TileBehaviour t in tilesToUpdate)
				{
					if(t == deckTile)
					{
						bFoundAlready = true;
					}
				}
				if(!bFoundAlready)
				{
					tilesToUpdate.Add(deckTile);
				}
			}
		}
		
		//Final pass to update objects themselves
		foreach(RoomBehaviour roomItem in roomsToUpdate)
		{
			roomItem.UpdateDoorsInWalls();
		}
		foreach(TileBehaviour tileItem in tilesToUpdate)
		{
			tileItem.UpdateDoorsInWalls();
		}

	}

	#endregion

	#region Placing new items in world space and moving them

	public TileBehaviour GetTileAtPoint(Vector3 location)
	{
		// Structure tiles are at z = 1, so the probe is moved to that depth. Fringe tiles at z = 2
		// are always at least 1 unit away, so a structure tile wins whenever both are similarly
		// close.
		location.z = 1; //Account for height of structures
		TileBehaviour retVal = null;
		float minDist = int.MaxValue;
		//Handle structure tiles
		foreach(TileBehaviour tile in m_structureTiles)
		{
			float dist = Vector3.Distance(location, tile.transform.position);
			if (dist < minDist)
			{
				minDist = dist;
				retVal = tile;
				// A distance under 0.01 counts as an exact hit and stops the search early.
				if(minDist < 0.01f)
				{
					return retVal;
				}
			}
		}
				
		//Handle fringe tiles
		foreach(TileBehaviour tile in m_fringeTiles)
		{
			float dist = Vector3.Distance(location, tile.transform.position);
			if (dist < minDist)
			{
				minDist = dist;
				retVal = tile;
				if(minDist < 0.01f)
				{
					return retVal;
				}
			}
		}
		
		return retVal;
	}

	private TileBehaviour GetNearestFringeTileToPoint(Vector3 mousePos)
	{
		mousePos.z = 0.0f;
		TileBehaviour retVal = null;
		// Fringe tiles 100 units or more from the point are never returned, and the result is null
		// if none is nearer.
		float nearestDist = 100.0f;		//so it's not the 0.0f initial value which would be true for any center point
		foreach(TileBehaviour fringeTile in m_fringeTiles)
		{
			float curDist = Vector3.Distance(mousePos, fringeTile.transform.position);
			if(curDist < nearestDist)
			{
				nearestDist = curDist;
				retVal = fringeTile;
			}
		}
		return retVal;
	}

	/// <summary>
	/// Used when the player first completes a build and before releasing the mouse button, so when exiting still in positioning mode,
	/// the item that was just built can be moved around
	/// </summary>
	/// <param name="worldObj">World object.</param>
	public void EnterPlacementMode(GameObject worldObj, bool canMove = true, bool createNewObjInstance = true)
	{
		// Decides between tile and room by whether the object carries a RoomBehaviour.
		m_activeRoom = worldObj.GetComponent<RoomBehaviour>();
		if(canMove)
		{
			if(m_activeRoom == null)
			{
				//is tile because it seems all tiles are attached to the same prefab even the deck and structure tiles
				m_activeTile = worldObj.GetComponent<TileBehaviour>();

				// createNewObjInstance false means an existing tile is being moved, so positioning
				// arrows go around it instead of spawning a copy.
				if(!createNewObjInstance)
				{
					// Lifting a deck tile makes the structure tile under it unwalkable until the
					// tile is put down again, as for a room's floor.
					m_activeTile.TileBelow.Pathable = false;
					AssignNeighbours();
					ReplaceTile(m_activeTile);
				}
				else if(m_activeTile == null)
				{
					Debug.LogError ("Don't know what this placement object is?!");
				}
				else if (m_activeTile.shopID == ShopManager.ShopID.TILE_STRUCTURE)
				{
					MakeRoomsTransparent(true);

					// A new structure tile starts on the fringe cell nearest the camera centre,
					// because structure tiles can only grow into the fringe.
					TileBehaviour nearestFringeTile = GetNearestFringeTileToPoint(Camera.main.transform.position);

					//this place a new tile at the fringe
					ReplaceTile(nearestFringeTile);
				}
				else
				{
					//Handle click causing the deck or other tile to repeat without cancelling after once placing first new item
					MakeRoomsTransparent(true);

					//Similar to placing new room all rooms going to be replaced
					TileBehaviour nearestStructureTile = GetNearestStructureTileToPoint(Camera.main.transform.position);

					// New deck and other tiles start on the structure tile nearest the camera
					// centre.
					PlaceNewTileAtTile(nearestStructureTile);
				}
			}
			else
			{
				if(!SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.PLACING_ROOMS])
				{
					m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.PLACING_ROOMS);
				}

				// For a new room, a copy of the prefab is spawned at the structure tile nearest
				// the camera. For an existing room, it is lifted for moving.
				if(createNewObjInstance)
				{
					//go through each structure to find the closest room-type structure
					TileBehaviour nearestStructureTile = GetNearestStructureTileToPoint(Camera.main.transform.position);

					PlaceNewRoomAtTile(nearestStructureTile);
				}
				else
				{
					m_activeRoom.gameObject.layer = 0;
					PositioningMode = true;

					//set all contained tiles that are not under a deck tile to not pathable
					for(int row = -m_activeRoom.roomHeight/2; row <= m_activeRoom.roomHeight/2; row++)
					{
						for(int col = -m_activeRoom.roomWidth/2; col <= m_activeRoom.roomWidth/2; col++)
						{
							int tileCol = m_activeRoom.AnchorTile.gridCol + col;
							int tileRow = m_activeRoom.AnchorTile.gridRow + row;
							TileBehaviour footprintTile = GetTileAtGridLocation(ShopManager.ShopID.NO_ITEM, tileCol, tileRow, true);
							if(footprintTile != null)
							{
								//do not set ship deck tiles to pathable
								TileBehaviour shipDeckTile = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, tileCol, tileRow);
								// Lifting a room makes its floor unwalkable, except where a deck
								// tile covers it, since the deck keeps that cell walkable.
								if(shipDeckTile == null)
								{
									footprintTile.Pathable = false;
								}
								else
								{
									shipDeckTile.SetWallsRenderLayers();
								}
							}
						}
					}
					AssignNeighbours();
		
					// The room is already at its anchor, so this call only places the arrows and
					// shows the overlay; the placement check inside is skipped.
					MoveRoomToTile(m_activeRoom.AnchorTile);
				}
			}
			
			ToggleBuildMode(true);
		}
		else
		{
			//Must be showing positioning overlay
			if(m_activeRoom != null)
			{
				m_uiManager.roomOverlay.ShowPositionOSD(m_activeRoom, false, false);
			}
		}
	}

	/// <summary>
	/// Spawns a copy of m_activeRoom's prefab at the tile and marks it valid or invalid against
	/// overlaps and the engine/navigator layout rules. In positioning mode it only shows arrows and
	/// the overlay. Otherwise it commits the room: adds it to m_rooms, makes its footprint pathable
	/// and updates doors.
	/// </summary>
	public void PlaceNewRoomAtTile(TileBehaviour tileLocation, bool enterPositioning = true)
	{
		//Check room overlaps
		bool overlapFound = false;
		foreach(RoomBehaviour existingRoom in m_rooms)
		{
			// The overlap test uses the active room's footprint as if it were anchored at
			// tileLocation.
			if(existingRoom != m_activeRoom && m_activeRoom != null && existingRoom.WouldRoomsOverlap(m_activeRoom, tileLocation))
			{
				overlapFound = true;
				break;
			}
		}

		if(m_activeRoom != null)
		{
			//Check room adjacency rule for Engine rooms followed by Navigator rooms
			int leftSide = tileLocation.gridCol - m_activeRoom.roomWidth/2;
			int rightSide = leftSide + m_activeRoom.roomWidth - 1;
			int upperSide = tileLocation.gridRow - m_activeRoom.roomHeight/2;
			int lowerSide = upperSide + m_activeRoom.roomHeight - 1;

			if(!overlapFound)
			{
				// Rule: nothing may sit above an engine (lower row than its anchor) while
				// overlapping columns anchor-2 to anchor+2.
				List<RoomBehaviour> engineRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_ENGINE);
				foreach(RoomBehaviour engineRoom in engineRooms)
				{
					//Engine rooms need to come before the active room which we're positioning
					if(engineRoom != m_activeRoom && upperSide < engineRoom.AnchorTile.gridRow) //active room must be above and left of or right of
					{
						if((rightSide >= (engineRoom.AnchorTile.gridCol - 2) && (leftSide <= engineRoom.AnchorTile.gridCol))
						   || ((leftSide <= (engineRoom.AnchorTile.gridCol + 2)) && (rightSide >= engineRoom.AnchorTile.gridCol)))
						{
							overlapFound = true;
							break;
						}
					}
				}
			}

			//this part is really tricky because it has to count tiles on either side of the active room
			if(!overlapFound && m_activeRoom.shopID == ShopManager.ShopID.ROOM_ENGINE)
			{
				//This is a new engine, so check to see it's not being placed above any other rooms, similar logic to the above
				foreach(RoomBehaviour otherRoom in m_rooms)
				{
					int otherLeftSide = otherRoom.AnchorTile.gridCol - otherRoom.roomWidth/2;
					int otherRightSide = otherLeftSide + otherRoom.roomWidth - 1;
					int engineLowerSide = tileLocation.gridRow + m_activeRoom.roomHeight/2;		//just because the rooms aren't identically sized we have to do this
					//Other rooms need to come before the active engine room which we're positioning
					if((otherRoom != m_activeRoom) 
					   && //must be given the vertical positioning
					   (engineLowerSide > (otherRoom.AnchorTile.gridRow - (otherRoom.roomHeight/2)))) //active room must reach below the top of the other room
					{
						//the other room may not overlap the columns from two left to two right of the engine's anchor, as for an engine already placed
						if((otherRightSide >= (tileLocation.gridCol - 2)) && (otherLeftSide <= tileLocation.gridCol)
						   || ((otherLeftSide <= (tileLocation.gridCol + 2)) && (otherRightSide >= tileLocation.gridCol)))
						{
							overlapFound = true;
							break;
						}
					}
				}
			}

			//this part is much simpler because nav rooms span several columns, so don't need to account for edge cases except in height
			if(!overlapFound)
			{
				// Rule: a room lying wholly inside columns nav-1 to nav+1 may not reach below the
				// navigator's anchor row.
				List<RoomBehaviour> navRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_BRIDGE);
				foreach(RoomBehaviour navRoom in navRooms)
				{
					if(navRoom != m_activeRoom && lowerSide > navRoom.AnchorTile.gridRow
					   && leftSide >= (navRoom.AnchorTile.gridCol - 1) && rightSide <= (navRoom.AnchorTile.gridCol + 1))	//within 2 tiles across (constrained to anchor tile)
					{
						overlapFound = true;
						break;
					}
				}
			}

			//CHECK TO VERIFY WE'RE NOT PLACING NAV ROOM BELOW ENGINE ROOM AND THAT THERE CAN BE NO ENGINE ROOMS THAT WAY
			if(!overlapFound && m_activeRoom.shopID == ShopManager.ShopID.ROOM_BRIDGE)
			{
				//most engine rooms span a single tile, but there are some that span more, so _theoretically_ could unlock this using research items
				foreach(RoomBehaviour otherRoom in m_rooms)
				{
					//Engine rooms need to come before the active room which we're positioning
					if(otherRoom != m_activeRoom 
					   && //must be given the vertical positioning
					   upperSide < (otherRoom.AnchorTile.gridRow + (otherRoom.roomHeight/2)) //active room must be above and below (a larger row number is below) but has to have upper be above engine lower
					   && leftSide >= (otherRoom.AnchorTile.gridCol - 1) && rightSide <= (otherRoom.AnchorTile.gridCol + 1)) //within 1 tiles across (constrained to anchor tile)
					{
						overlapFound = true;
						break;
					}
				}
			}
		}


		//Create new object (from prefab of current room type we're holding)
		GameObject newRoom = Instantiate(m_activeRoom.gameObject, tileLocation.transform.position, m_activeRoom.transform.rotation) as GameObject;
		RoomBehaviour roomScript = newRoom.GetComponent<RoomBehaviour>();
		roomScript.AnchorTile = tileLocation;
		// From here on m_activeRoom refers to the new instance, not the prefab that was passed in.
		m_activeRoom = roomScript;
		m_activeRoom.ValidPlacement = !overlapFound;
		
		if(enterPositioning)
		{
			//We're not going to make them pathable until we're done positioning

			//Create Position arrows
			PositioningMode = true;
			// The arrows bob 0.64 by 0.48 world units, which is half of a 1.28 by 0.96 tile
			// diagonal step.
			float arrowMoveX = 0.64f;
			float arrowMoveY = 0.48f;
			Vector3 currentLoc = new Vector3(0, 0, 0);
			
			//Up arrow
			currentLoc = tileLocation.transform.position + new Vector3(m_tileWidth, m_tileHeight, 0.0f);
			GameObject upArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			upArrow.GetComponent<TweenPosition>().from = currentLoc;
			upArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[0] = upArrow;
			//Down arrow
			currentLoc = tileLocation.transform.position + new Vector3(m_tileWidth, -m_tileHeight, 0.0f);
			GameObject downArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			// The down, left and right arrows reuse one sprite, mirrored by negating the scale on
			// the y and/or x axis.
			downArrow.transform.localScale = new Vector3(downArrow.transform.localScale.x, -downArrow.transform.localScale.y, downArrow.transform.localScale.z);
			downArrow.GetComponent<TweenPosition>().from = currentLoc;
			downArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[1] = downArrow;
			//Left arrow
			currentLoc = tileLocation.transform.position + new Vector3(-m_tileWidth, -m_tileHeight, 0.0f);
			GameObject leftArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			leftArrow.transform.localScale = new Vector3(-leftArrow.transform.localScale.x, -leftArrow.transform.localScale.y, leftArrow.transform.localScale.z);
			leftArrow.GetComponent<TweenPosition>().from = currentLoc;
			leftArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[2] = leftArrow;
			//Right arrow
			currentLoc = tileLocation.transform.position + new Vector3(-m_tileWidth, m_tileHeight, 0.0f);
			GameObject rightArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			rightArrow.transform.localScale = new Vector3(-rightArrow.transform.localScale.x
			                                              , rightArrow.transform.localScale.y, rightArrow.transform.localScale.z);
			rightArrow.GetComponent<TweenPosition>().from = currentLoc;
			rightArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[3] = rightArrow;

			//Show Anchor Tile Icon
			anchorIcon.gameObject.SetActive(true);
			anchorIcon.transform.position = tileLocation.transform.position;
			anchorIcon.GetComponent<TweenScale>().ResetToBeginning();
			m_uiManager.roomOverlay.ShowPositionOSD(m_activeRoom, true, true);
		}
		else
		{
			//Add room to list
			m_rooms.Add(m_activeRoom);
			m_activeRoom.SetNotNew();
	

			//Register new pathable room base tiles
			for(int row = -m_activeRoom.roomHeight/2; row <= m_activeRoom.roomHeight/2; row++)
			{
				for(int col = -m_activeRoom.roomWidth/2; col <= m_activeRoom.roomWidth/2; col++)
				{
					//1. Get existing tiles at specified 2D grid coordinates
					int tileCol = m_activeRoom.AnchorTile.gridCol + col;
					int tileRow = m_activeRoom.AnchorTile.gridRow + row;
					TileBehaviour existingTile = GetTileAtGridLocation(ShopManager.ShopID.NO_ITEM, tileCol, tileRow, true);
					
					//2. If none exist, create new fringe tiles to be pathable
					if(existingTile == null)
					{
						int newTileCol = tileCol;
						int newTileRow = tileRow;
						//1. Calculate worldspace position of tile
						Vector3 newTilePos = new Vector3(0.0f, 0.0f, 2.0f);
						newTilePos.x = m_tileWidth / 2 * (newTileCol + newTileRow);
						newTilePos.y = m_tileHeight / 2 * (newTileCol - newTileRow);
						
						//2. Create fringe at world position
						GameObject newTile = Instantiate(tileFringe, newTilePos, tileFringe.transform.rotation) as GameObject;
						
						//3. attach to tile instance so we can save and load the data
						existingTile = newTile.GetComponent<TileBehaviour>();
						existingTile.gridCol = newTileCol;
						existingTile.gridRow = newTileRow;
						newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));
						
						//4. put into list of tile fringe
						m_fringeTiles.Add(existingTile);
					}
					//3. Set tiles to pathable
					existingTile.Pathable = true;
					m_activeRoom.AddBaseTile(existingTile);
				}
			}

			//Mine and Lab rooms will just be connected to one tile behind them, to avoid people constantly moving back and forth
			if(m_activeRoom.shopID == ShopManager.ShopID.ROOM_MINE || m_activeRoom.shopID == ShopManager.ShopID.ROOM_LAB)
			{
				// Mine and lab anchors stay unpathable, so crew stop on the tiles around the
				// anchor.
				m_activeRoom.AnchorTile.Pathable = false;
			}

			m_activeRoom.UpdateDoorsInWalls();
			UpdateAdjacentDoorPlacements(m_activeRoom);
		}
	}

	/// <summary>
	/// Tile counterpart of PlaceNewRoomAtTile. Structure tiles skip room and layout checks; deck
	/// tiles must not cover a room, duplicate a deck tile, or break the engine/navigator column
	/// rules.
	/// </summary>
	public void PlaceNewTileAtTile(TileBehaviour tileLocation, bool enterPositioning = true)
	{
		//Check tile overlaps
		bool overlapFound = false;
		if(m_activeTile.shopID != ShopManager.ShopID.TILE_STRUCTURE)
		{
			foreach(RoomBehaviour existingRoom in m_rooms)
			{
				//Paths are allowed to span between tiles, but not through rooms
				if(existingRoom.WouldTileOverlapRoom(tileLocation))
				{
					overlapFound = true;
					break;
				}
			}
		}

		if(m_activeTile.shopID == ShopManager.ShopID.TILE_DECK)
		{
			foreach(TileBehaviour deck in m_deckTiles)
			{
				if(deck.gridCol == tileLocation.gridCol && deck.gridRow == tileLocation.gridRow)
				{
					overlapFound = true;
					break;
				}
			}

			//Check room adjacency rule for Engine rooms followed by Navigator rooms
			//Engine rooms can only have 2 rooms on each side
			if(!overlapFound)
			{
				List<RoomBehaviour> engineRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_ENGINE);
				foreach(RoomBehaviour engineRoom in engineRooms)
				{
					//Engine rooms need to come before the active room which we're positioning
					if(tileLocation.gridRow < engineRoom.AnchorTile.gridRow //active tile must be above 
					   && ((tileLocation.gridCol >= (engineRoom.AnchorTile.gridCol - 2) && (tileLocation.gridCol <= engineRoom.AnchorTile.gridCol)) //the next two lines need to be true
					       || ((tileLocation.gridCol <= (engineRoom.AnchorTile.gridCol + 2)) && tileLocation.gridCol >= engineRoom.AnchorTile.gridCol)))		//next 2 = true
					{
						overlapFound = true;
						break;
					}
				}
			}
			
			//check for nav overlap relative to position
			if(!overlapFound)
			{
				List<RoomBehaviour> navRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_BRIDGE);
				foreach(RoomBehaviour navRoom in navRooms)
				{
					if(navRoom != m_activeRoom && tileLocation.gridRow > navRoom.AnchorTile.gridRow
					   && tileLocation.gridCol >= (navRoom.AnchorTile.gridCol - 1) && tileLocation.gridCol <= (navRoom.AnchorTile.gridCol + 1))	//within 2 tiles accross (constrained to anchor tile)
					{
						overlapFound = true;
						break;
					}
				}
			}
		}


		//Create new object (from prefab of current room type we're holding)
		GameObject newTile = Instantiate(m_activeTile.gameObject, tileLocation.transform.position - new Vector3(0, 0, 0.1f), m_activeTile.transform.rotation) as GameObject;
		m_activeTile = newTile.GetComponent<TileBehaviour>();
		m_activeTile.gridCol = tileLocation.gridCol;
		m_activeTile.gridRow = tileLocation.gridRow;
		m_activeTile.ValidPlacement = !overlapFound;
		
		if(enterPositioning)
		{
			//Create Position arrows
			PositioningMode = true;
			float arrowDisplaceX = m_tileWidth/2.0f;
			float arrowDisplaceY = m_tileHeight/2.0f;
			float arrowMoveX = 0.64f;
			float arrowMoveY = 0.48f;
			Vector3 currentLoc = new Vector3(0, 0, 0);
			
			//Up arrow
			currentLoc = tileLocation.transform.position +
				new Vector3(arrowDisplaceX, arrowDisplaceY, 0.0f);
			GameObject upArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			upArrow.GetComponent<TweenPosition>().from = currentLoc;
			upArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[0] = upArrow;
			//Down arrow
			currentLoc = tileLocation.transform.position + new Vector3(arrowDisplaceX, -arrowDisplaceY, 0.0f);
			GameObject downArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			downArrow.transform.localScale = new Vector3(downArrow.transform.localScale.x, -downArrow.transform.localScale.y, downArrow.transform.localScale.z);
			downArrow.GetComponent<TweenPosition>().from = currentLoc;
			downArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[1] = downArrow;
			//Left arrow
			currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, -arrowDisplaceY, 0.0f);
			GameObject leftArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			leftArrow.transform.localScale = new Vector3(-leftArrow.transform.localScale.x, -leftArrow.transform.localScale.y, leftArrow.transform.localScale.z);
			leftArrow.GetComponent<TweenPosition>().from = currentLoc;
			leftArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[2] = leftArrow;
			//Right arrow
			currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, arrowDisplaceY, 0.0f);
			GameObject rightArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			rightArrow.transform.localScale = new Vector3(-rightArrow.transform.localScale.x, rightArrow.transform.localScale.y, rightArrow.transform.localScale.z);
			rightArrow.GetComponent<TweenPosition>().from = currentLoc;
			rightArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[3] = rightArrow;
			
			m_uiManager.roomOverlay.ShowPositionOSD(m_activeTile, true, true);
		}
		else
		{
			// Deck tiles placed without positioning update their doors immediately.
			if(m_activeTile.shopID == ShopManager.ShopID.TILE_DECK)
			{
				//Update wall placements
				m_activeTile.UpdateDoorsInWalls();
				UpdateAdjacentDoorPlacements(m_activeTile);
			}
		}

	}

	//Replace with changing over to new tile and debiting expense
	public void ReplaceTile(TileBehaviour tileLocation, bool enterPositioning = true)
	{
		if(tileLocation == m_activeTile && enterPositioning)
		{
			PositioningMode = true;
			float arrowDisplaceX = m_tileWidth/2.0f;
			float arrowDisplaceY = m_tileHeight/2.0f;
			float arrowMoveX = 0.64f;
			float arrowMoveY = 0.48f;
			Vector3 currentLoc = new Vector3(0, 0, 0);
			
			//Up arrow
			currentLoc = tileLocation.transform.position + new Vector3(arrowDisplaceX, arrowDisplaceY, 0.0f);
			GameObject upArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			upArrow.GetComponent<TweenPosition>().from = currentLoc;
			upArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[0] = upArrow;
			//Down arrow
			currentLoc = tileLocation.transform.position + new Vector3(arrowDisplaceX, -arrowDisplaceY, 0.0f);
			GameObject downArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			downArrow.transform.localScale = new Vector3(downArrow.transform.localScale.x, -downArrow.transform.localScale.y, downArrow.transform.localScale.z);
			downArrow.GetComponent<TweenPosition>().from = currentLoc;
			downArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[1] = downArrow;
			//Left arrow
			currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, -arrowDisplaceY, 0.0f);
			GameObject leftArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			leftArrow.transform.localScale = new Vector3(-leftArrow.transform.localScale.x, -leftArrow.transform.localScale.y, leftArrow.transform.localScale.z);
			leftArrow.GetComponent<TweenPosition>().from = currentLoc;
			leftArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
			m_positionArrows[2] = leftArrow;
			//Right arrow
			currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, arrowDisplaceY, 0.0f);
			GameObject rightArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
			rightArrow.transform.localScale = new Vector3(-rightArrow.transform.localScale.x, rightArrow.transform.localScale.y, rightArrow.transform.localScale.z);
			rightArrow.GetComponent<TweenPosition>().from = currentLoc;
			rightArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
			m_positionArrows[3] = rightArrow;
			
			//Replacing structure to fringe, so need to reconfigure fringe system
			if(m_activeTile.shopID == ShopManager.ShopID.TILE_STRUCTURE)
			{
				//Remove adjacent fringe tiles next to structure that become threatened by new fringe tile
				TileBehaviour[] neighbourFringes = new TileBehaviour[(int)Direction.NUM_DIRECTIONS];
				neighbourFringes[0] = GetTileAtGridLocationFromList(m_fringeTiles, m_activeTile.gridCol+1, m_activeTile.gridRow);
				neighbourFringes[1] = GetTileAtGridLocationFromList(m_fringeTiles, m_activeTile.gridCol, m_activeTile.gridRow-1);
				neighbourFringes[2] = GetTileAtGridLocationFromList(m_fringeTiles, m_activeTile.gridCol-1, m_activeTile.gridRow);
				neighbourFringes[3] = GetTileAtGridLocationFromList(m_fringeTiles, m_activeTile.gridCol, m_activeTile.gridRow+1);
				foreach(TileBehaviour nf in neighbourFringes)
				{
					if(nf != null)
					{
						TileBehaviour rightStructure = GetTileAtGridLocationFromList(m_structureTiles, nf.gridCol+1, nf.gridRow);
						TileBehaviour upperStructure = GetTileAtGridLocationFromList(m_structureTiles, nf.gridCol, nf.gridRow-1);
						TileBehaviour leftStructure = GetTileAtGridLocationFromList(m_structureTiles, nf.gridCol-1, nf.gridRow);
						TileBehaviour lowerStructure = GetTileAtGridLocationFromList(m_structureTiles, nf.gridCol, nf.gridRow+1);
						// A neighbouring fringe tile is kept if any structure tile other than the
						// one being lifted still touches it.
						if(!((rightStructure != null && rightStructure != m_activeTile) || (upperStructure != null && upperStructure != m_activeTile) 
						    || (leftStructure != null && leftStructure != m_activeTile) || (lowerStructure != null && lowerStructure != m_activeTile)))
						{
							m_fringeTiles.Remove(nf);
							Destroy(nf.gameObject);
						}
					}
				}

				//Create new fringe tile for current location
				GameObject newFringe = Instantiate(tileFringe, m_activeTile.transform.position + new Vector3(0, 0, 1.0f), tileFringe.transform.rotation) as GameObject;
				TileBehaviour newFringeScript = newFringe.GetComponent<TileBehaviour>();
				newFringeScript.gridCol = m_activeTile.gridCol;
				newFringeScript.gridRow = m_activeTile.gridRow;
				newFringe.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newFringe.transform.position.y / (m_tileHeight * 0.495f));

				//Add to fringe list
				m_fringeTiles.Add(newFringeScript);
			}

			m_uiManager.roomOverlay.ShowPositionOSD(m_activeTile, false, true);
		}
		//Handle changing over from structure tile into fringe tile
		else if(tileLocation.shopID == ShopManager.ShopID.TILE_FRINGE && m_activeTile.shopID == ShopManager.ShopID.TILE_STRUCTURE)
		{
			Vector3 newTilePos = tileLocation.transform.position;
			//float height difference between prefab items
			newTilePos.z = 1.0f;
			GameObject newTile = Instantiate(m_activeTile.gameObject, newTilePos, m_activeTile.transform.rotation) as GameObject;
			TileBehaviour newTileScript = newTile.GetComponent<TileBehaviour>();
			newTileScript.gridCol = tileLocation.gridCol;
			newTileScript.gridRow = tileLocation.gridRow;
			// This sorting order is overwritten two lines below, so only the position-based value
			// takes effect.
			newTile.GetComponent<SpriteRenderer>().sortingOrder = tileLocation.GetComponent<SpriteRenderer>().sortingOrder;
			m_activeTile = newTileScript;
			newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));
			newTileScript.TileBelow = tileLocation;
			
			
			if(enterPositioning)
			{
				//Create Position arrows
				PositioningMode = true;

				float arrowDisplaceX = m_tileWidth/2.0f;
				float arrowDisplaceY = m_tileHeight/2.0f;
				float arrowMoveX = 0.64f;
				float arrowMoveY = 0.48f;
				Vector3 currentLoc = new Vector3(0, 0, 0);

				//Up arrow
				currentLoc = tileLocation.transform.position + new Vector3(arrowDisplaceX, arrowDisplaceY, 0.0f);
				GameObject upArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
				upArrow.GetComponent<TweenPosition>().from = currentLoc;
				upArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
				m_positionArrows[0] = upArrow;
				//Down arrow
				currentLoc = tileLocation.transform.position + new Vector3(arrowDisplaceX, -arrowDisplaceY, 0.0f);
				GameObject downArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
				downArrow.transform.localScale = new Vector3(downArrow.transform.localScale.x, -downArrow.transform.localScale.y, downArrow.transform.localScale.z);
				downArrow.GetComponent<TweenPosition>().from = currentLoc;
				downArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
				m_positionArrows[1] = downArrow;
				//Left arrow
				currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, -arrowDisplaceY, 0.0f);
				GameObject leftArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
				leftArrow.transform.localScale = new Vector3(-leftArrow.transform.localScale.x, -leftArrow.transform.localScale.y, leftArrow.transform.localScale.z);
				leftArrow.GetComponent<TweenPosition>().from = currentLoc;
				leftArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
				m_positionArrows[2] = leftArrow;
				//Right arrow
				currentLoc = tileLocation.transform.position + new Vector3(-arrowDisplaceX, arrowDisplaceY, 0.0f);
				GameObject rightArrow = Instantiate(tileArrow, currentLoc, tileArrow.transform.rotation) as GameObject;
				rightArrow.transform.localScale = new Vector3(-rightArrow.transform.localScale.x, rightArrow.transform.localScale.y, rightArrow.transform.localScale.z);
				rightArrow.GetComponent<TweenPosition>().from = currentLoc;
				rightArrow.GetComponent<TweenPosition>().to = currentLoc + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
				m_positionArrows[3] = rightArrow;
				
				m_uiManager.roomOverlay.ShowPositionOSD(m_activeTile, true, true);
			}
			else
			{
				//Add tile to structure tiles, add fringe around, remove old fringe
				m_structureTiles.Add(newTileScript);

				// Fringe is added around the new tile before the fringe underneath is removed and
				// destroyed.
				AddFringeAroundTile(newTileScript);
				m_fringeTiles.Remove(tileLocation);
				Destroy(tileLocation.gameObject);
				
				MakeRoomsTransparent(false);

				TileData tileData = new TileData();
				tileData.tilePos = newTileScript.transform.position;
				tileData.gridCol = newTileScript.gridCol;
				tileData.gridRow = newTileScript.gridRow;
				SaveManager.ShipLayoutData.structureTiles.Add(tileData);
				SaveManager.RequestSaveShip();
			}
		}
	}
	
	/// <summary>
	/// Only called when a room is being positioned, which either occurs when:
	/// 1) it was just created and is active
	/// 2) an existing room has been selected and is either moved or removed but warrants showing the positioning overlay
	/// </summary>
	public void MoveRoomToTile(TileBehaviour tileLocation)
	{
		if(m_activeRoom.AnchorTile != tileLocation)
		{
			//check room overlaps
			bool overlapFound = false;
			foreach(RoomBehaviour existingRoom in m_rooms)
			{
				// Unlike PlaceNewRoomAtTile, m_activeRoom is dereferenced in this loop before the
				// null check below.
				if(existingRoom != m_activeRoom && existingRoom.WouldRoomsOverlap(m_activeRoom, tileLocation))
				{
					overlapFound = true;
					break;
				}
			}

			if(m_activeRoom != null)
			{
				//Check room adjacency rule for Engine rooms followed by Navigator rooms
				//checks for engine rooms above this room
				List<RoomBehaviour> engineRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_ENGINE);
				int leftSide = tileLocation.gridCol - m_activeRoom.roomWidth/2;
				int rightSide = leftSide + m_activeRoom.roomWidth - 1;
				int upperSide = tileLocation.gridRow - m_activeRoom.roomHeight/2;
				int lowerSide = upperSide + m_activeRoom.roomHeight - 1;
				foreach(RoomBehaviour engineRoom in engineRooms)
				{
					if(engineRoom != m_activeRoom && upperSide < engineRoom.AnchorTile.gridRow
					   && ((rightSide >= (engineRoom.AnchorTile.gridCol - 2) && (leftSide <= engineRoom.AnchorTile.gridCol))
					    || ((leftSide <= (engineRoom.AnchorTile.gridCol + 2)) && (rightSide >= engineRoom.AnchorTile.gridCol)))
					   )
					{
						overlapFound = true;
						break;
					}
				}
				//checks for rooms below this room but only if this is an engine room
				if(m_activeRoom.shopID == ShopManager.ShopID.ROOM_ENGINE)
				{
					foreach(RoomBehaviour otherRoom in m_rooms)
					{
						int otherLeftSide = otherRoom.AnchorTile.gridCol - otherRoom.roomWidth/2;
						int otherRightSide = otherLeftSide + otherRoom.roomWidth - 1;
						int engineLowerSide = tileLocation.gridRow + m_activeRoom.roomHeight/2;		//just because the rooms aren't identically sized we have to do this
						//Other rooms need to come before the active engine room which we're positioning
						if((otherRoom != m_activeRoom) 
							&& //must be given the vertical positioning
							   (engineLowerSide > (otherRoom.AnchorTile.gridRow - (otherRoom.roomHeight/2)))) //active room must reach below the top of the other room
						{
							//the other room may not overlap the columns from two left to two right of the engine's anchor, as for an engine already placed
							if((otherRightSide >= (tileLocation.gridCol - 2)) && (otherLeftSide <= tileLocation.gridCol)
							   || ((otherLeftSide <= (tileLocation.gridCol + 2)) && (otherRightSide >= tileLocation.gridCol)))
							{
								overlapFound = true;
								break;
							}
						}
					}
				}

				//check for nav rooms below this room, done regardless of room type
				//since our room type is Nav, this is not a concern because we're not placing Nav below Engine
				List<RoomBehaviour> navRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_BRIDGE);
				foreach(RoomBehaviour navRoom in navRooms)
				{
					if(navRoom != m_activeRoom 
					   && lowerSide > navRoom.AnchorTile.gridRow //active room must be above and below (a larger row number is below) but has to have lower side below nav upper even wider
					   && leftSide >= (navRoom.AnchorTile.gridCol - 1) && rightSide <= (navRoom.AnchorTile.gridCol + 1)) //within 1 tiles across (constrained to anchor tile)
					{
						overlapFound = true;
						break;
					}
				}
				//check for rooms above this room, but only if this is a Nav room
				if(m_activeRoom.shopID == ShopManager.ShopID.ROOM_BRIDGE)
				{
					foreach(RoomBehaviour otherRoom in m_rooms)
					{
						//Engine rooms need to come before the active room which we're positioning
						if((otherRoom != m_activeRoom) 
						   && //must be given the vertical positioning
						   (upperSide < (otherRoom.AnchorTile.gridRow + (otherRoom.roomHeight/2))) //active room must be above and left of or right of
						   && leftSide >= (otherRoom.AnchorTile.gridCol - 1) && rightSide <= (otherRoom.AnchorTile.gridCol + 1))	//within 2 tiles accross (constrained to anchor tile)
						{
							overlapFound = true;
							break;
						}
					}
				}
			}

			m_activeRoom.ValidPlacement = !overlapFound;
			m_activeRoom.AnchorTile = tileLocation;
			//A little hacky, but while we account for sprite render ordering based on location, we don't do so while adjusting because that just looks bad
			m_activeRoom.transform.position = tileLocation.transform.position + new Vector3(0, 0, -1.0f);
			m_activeRoom.SetWallsPropsRenderLayers();
		}

		float arrowMoveX = 0.64f;
		float arrowMoveY = 0.48f;

		//Up arrow
		if(m_positionArrows[0] == null)
		{
			m_positionArrows[0] = Instantiate(tileArrow, tileArrow.transform.position, tileArrow.transform.rotation) as GameObject;
		}
		m_positionArrows[0].transform.position = tileLocation.transform.position + new Vector3(m_tileWidth, m_tileHeight, 0.0f);
		TweenPosition upArrowTween = m_positionArrows[0].GetComponent<TweenPosition>();
		upArrowTween.from = m_positionArrows[0].transform.position;
		upArrowTween.to = m_positionArrows[0].transform.position + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
		// Playing forward and then resetting restarts the bob from the new position.
		upArrowTween.PlayForward();
		upArrowTween.ResetToBeginning();

		//Down arrow
		if(m_positionArrows[1] == null)
		{
			m_positionArrows[1] = Instantiate(tileArrow, tileArrow.transform.position, tileArrow.transform.rotation) as GameObject;
			m_positionArrows[1].transform.localScale = new Vector3(tileArrow.transform.localScale.x, -tileArrow.transform.localScale.y, tileArrow.transform.localScale.z);
		}
		m_positionArrows[1].transform.position = tileLocation.transform.position + new Vector3(m_tileWidth, -m_tileHeight, 0.0f);
		TweenPosition downArrowTween = m_positionArrows[1].GetComponent<TweenPosition>();
		downArrowTween.from = m_positionArrows[1].transform.position;
		downArrowTween.to = m_positionArrows[1].transform.position + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
		downArrowTween.PlayForward();
		downArrowTween.ResetToBeginning();

		//Left arrow
		if(m_positionArrows[2] == null)
		{
			m_positionArrows[2] = Instantiate(tileArrow, tileArrow.transform.position, tileArrow.transform.rotation) as GameObject;
			m_positionArrows[2].transform.localScale = new Vector3(-tileArrow.transform.localScale.x, -tileArrow.transform.localScale.y, tileArrow.transform.localScale.z);
		}
		m_positionArrows[2].transform.position = tileLocation.transform.position + new Vector3(-m_tileWidth, -m_tileHeight, 0.0f);
		TweenPosition leftArrowTween = m_positionArrows[2].GetComponent<TweenPosition>();
		leftArrowTween.from = m_positionArrows[2].transform.position;
		leftArrowTween.to = m_positionArrows[2].transform.position + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
		leftArrowTween.PlayForward();
		leftArrowTween.ResetToBeginning();

		//Right arrow
		if(m_positionArrows[3] == null)
		{
			m_positionArrows[3] = Instantiate(tileArrow, tileArrow.transform.position, tileArrow.transform.rotation) as GameObject;
			m_positionArrows[3].transform.localScale = new Vector3(-tileArrow.transform.localScale.x, tileArrow.transform.localScale.y, tileArrow.transform.localScale.z);
		}
		m_positionArrows[3].transform.position = tileLocation.transform.position + new Vector3(-m_tileWidth, m_tileHeight, 0.0f);
		TweenPosition rightArrowTween = m_positionArrows[3].GetComponent<TweenPosition>();
		rightArrowTween.from = m_positionArrows[3].transform.position;
		rightArrowTween.to = m_positionArrows[3].transform.position + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
		rightArrowTween.PlayForward();
		rightArrowTween.ResetToBeginning();

		//Anchor Tile Icon
		//Instantly move to new location and reset tweens and play forward
		anchorIcon.gameObject.SetActive(true);
		anchorIcon.transform.position = tileLocation.transform.position;
		anchorIcon.GetComponent<TweenScale>().PlayForward();
		anchorIcon.GetComponent<TweenScale>().ResetToBeginning();

		//Do nothing for the OSD which isn't being shown anyway
		if(!m_uiManager.roomOverlay.ShowingButtons)
		{
			m_uiManager.roomOverlay.ShowPositionOSD(m_activeRoom, false, true);
		}
	}

	public void MoveTileToTile(TileBehaviour tileLocation)
	{
		// TileBelow records the cell the moving tile covers, so an unchanged target skips all the
		// checks.
		if(m_activeTile.TileBelow != tileLocation)
		{
			bool overlapFound = false;
			//check room overlaps
			if(m_activeTile.shopID != ShopManager.ShopID.TILE_STRUCTURE)
			{
				foreach(RoomBehaviour existingRoom in m_rooms)
				{
					//Paths are allowed to span between tiles, but not thorugh rooms
					if(existingRoom.WouldTileOverlapRoom(tileLocation))
					{
						overlapFound = true;
						break;
					}
				}
			}

			//check deck overlaps
			if(m_activeTile.shopID == ShopManager.ShopID.TILE_DECK)
			{
				foreach(TileBehaviour deckTile in m_deckTiles)
				{
					if(deckTile.gridCol == tileLocation.gridCol && deckTile.gridRow == tileLocation.gridRow)
					{
						overlapFound = true;
						break;
					}
				}

				//Check room adjacency rule for Engine rooms followed by Navigator rooms
				if(!overlapFound)
				{
					List<RoomBehaviour> engineRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_ENGINE);
					foreach(RoomBehaviour engineRoom in engineRooms)
					{
						//Engine rooms need to come before the active room which we're positioning
						if(tileLocation.gridRow < engineRoom.AnchorTile.gridRow //new tile is up above the engine 
						   && ((tileLocation.gridCol >= (engineRoom.AnchorTile.gridCol - 2) && (tileLocation.gridCol <= engineRoom.AnchorTile.gridCol)) //the next two lines need to be true
						    || ((tileLocation.gridCol <= (engineRoom.AnchorTile.gridCol + 2)) && tileLocation.gridCol >= engineRoom.AnchorTile.gridCol)))		//the next next two lines need to be true
						{
							overlapFound = true;
							break;
						}
					}
				}

				//check for nav overlap relative to engine
				if(!overlapFound)
				{
					List<RoomBehaviour> navRooms = GetAllRoomsOfType(ShopManager.ShopID.ROOM_BRIDGE);
					foreach(RoomBehaviour navRoom in navRooms)
					{
						if(navRoom != m_activeRoom && tileLocation.gridRow > navRoom.AnchorTile.gridRow
						   && tileLocation.gridCol >= (navRoom.AnchorTile.gridCol - 1) && tileLocation.gridCol <= (navRoom.AnchorTile.gridCol + 1))	//within 2 tiles accross (constrained to anchor tile)
						{
							overlapFound = true;
							break;
						}
					}
				}
			}

			m_activeTile.ValidPlacement = !overlapFound;
			m_activeTile.TileBelow = tileLocation;
			//A little hacky, but while we account for sprite render ordering based on location, we don't do so while adjusting because that just looks bad
			m_activeTile.transform.position = new Vector3(tileLocation.transform.position.x, tileLocation.transform.position.y, m_activeTile.transform.position.z);
			m_activeTile.gridCol = tileLocation.gridCol;
			m_activeTile.gridRow = tileLocation.gridRow;
			m_activeTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(m_activeTile.gameObject.transform.position.y / (m_tileHeight * 0.495f));
			m_activeTile.SetWallsRenderLayers();



			float arrowMoveX = 0.64f;
			float arrowMoveY = 0.48f;
			float arrowDisplaceX = m_tileWidth/2.0f;
			float arrowDisplaceY = m_tileHeight/2.0f;
			
			//Up arrow
			m_positionArrows[0].transform.position = tileLocation.transform.position + new Vector3(arrowDisplaceX, arrowDisplaceY, 0.0f);
			m_positionArrows[0].GetComponent<TweenPosition>().from = m_positionArrows[0].transform.position;
			m_positionArrows[0].GetComponent<TweenPosition>().to = m_positionArrows[0].transform.position + new Vector3(-arrowMoveX, -arrowMoveY, 0.0f);
			
			//Down arrow
			m_positionArrows[1].transform.position = tileLocation.transform.position + new Vector3(arrowDisplaceX, -arrowDisplaceY, 0.0f);
			m_positionArrows[1].GetComponent<TweenPosition>().from = m_positionArrows[1].transform.position;
			m_positionArrows[1].GetComponent<TweenPosition>().to = m_positionArrows[1].transform.position + new Vector3(-arrowMoveX, arrowMoveY, 0.0f);
			
			//Left arrow
			m_positionArrows[2].transform.position = tileLocation.transform.position + new Vector3(-arrowDisplaceX, -arrowDisplaceY, 0.0f);
			m_positionArrows[2].GetComponent<TweenPosition>().from = m_positionArrows[2].transform.position;
			m_positionArrows[2].GetComponent<TweenPosition>().to = m_positionArrows[2].transform.position + new Vector3(arrowMoveX, arrowMoveY, 0.0f);
			
			//Right arrow
			m_positionArrows[3].transform.position = tileLocation.transform.position + new Vector3(-arrowDisplaceX, arrowDisplaceY, 0.0f);
			m_positionArrows[3].GetComponent<TweenPosition>().from = m_positionArrows[3].transform.position;
			m_positionArrows[3].GetComponent<TweenPosition>().to = m_positionArrows[3].transform.position + new Vector3(arrowMoveX, -arrowMoveY, 0.0f);
		}
	}

	/// <summary>
	/// Commits the active room or tile. A new room is charged its price, starts construction and is
	/// saved. The old footprint is released and the new one made pathable and linked. Finally
	/// quarters connectivity is recomputed and the ship is saved.
	/// </summary>
	public void ConfirmRoomPosition()
	{
		if(m_activeRoom != null)
		{
			PositioningMode = false;
			//Destroy our position arrows
			foreach(GameObject arrow in m_positionArrows)
			{
				Destroy(arrow);
			}

			anchorIcon.gameObject.SetActive(false);
			
			m_uiManager.roomOverlay.DeactivateRoomOverlay();
			
			//Add room to list
			bool isNewRoom = !IsRoomPartOfShip(m_activeRoom);
			// Membership in m_rooms separates new purchases from moves, so a moved room is never
			// charged again.
			if(isNewRoom)
			{
				int roomConstructionCost = m_shopManager.GetPriceOfItem(m_activeRoom.shopID);
				// The price charged is also the construction time in seconds passed to the
				// construction bar.
				CurrencyManager.SpendCoins(roomConstructionCost);
				m_uiManager.osd.DoCoinCostFromWorldPos(roomConstructionCost, m_activeRoom.transform.position);
				
				m_rooms.Add(m_activeRoom);
				m_activeRoom.SetNotNew();
				
				m_activeRoom.StartRoomConstructionBar(roomConstructionCost);
				
				//Instantiate a construction zone object which shows a building materials pile
				GameObject constructionZone = null;
				if (m_activeRoom.roomHeight == 1)
					constructionZone = Instantiate(roomConstructing31, m_activeRoom.transform.position, roomConstructing31.transform.rotation) as GameObject;
				else
					constructionZone = Instantiate(roomConstructing33, m_activeRoom.transform.position, roomConstructing33.transform.rotation) as GameObject;
				m_activeRoom.ConstructionZone = constructionZone;
			}

			//Release the previous base tiles of the room
			foreach(TileBehaviour existingTile in m_activeRoom.BaseTiles)
			{
				TileBehaviour deckTileAtSameLocation = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, existingTile.gridCol, existingTile.gridRow);
				
				if(deckTileAtSameLocation != null)
				{
					//Since it exists and is valid, mark it as pathable and make surrounding walls invisible
					deckTileAtSameLocation.SetWallsRenderLayers();
				}
				else
				{
					//Unless a deck tile exists at this location, make it not pathable
					existingTile.Pathable = false;
				}
			}
			m_activeRoom.BaseTiles.Clear();

			//Register new pathable room base tiles
			for(int row = -m_activeRoom.roomHeight/2; row <= m_activeRoom.roomHeight/2; row++)
			{
				for(int col = -m_activeRoom.roomWidth/2; col <= m_activeRoom.roomWidth/2; col++)
				{
					//1. Get existing tiles at specified 2D grid coordinates
					int newTileCol = m_activeRoom.AnchorTile.gridCol + col;
					int newTileRow = m_activeRoom.AnchorTile.gridRow + row;
					TileBehaviour existingTile = GetTileAtGridLocation(ShopManager.ShopID.NO_ITEM, newTileCol, newTileRow, true);

					//2. If none exist, create new fringe tiles to be pathable
					if(existingTile == null)
					{
						//1. Calculate worldspace position of tile
						Vector3 newTilePos = new Vector3(0.0f, 0.0f, 2.0f);
						newTilePos.x = m_tileWidth / 2 * (newTileCol + newTileRow);
						newTilePos.y = m_tileHeight / 2 * (newTileCol - newTileRow);
						
						//2. Create fringe at world position
						GameObject newTile = Instantiate(tileFringe, newTilePos, tileFringe.transform.rotation) as GameObject;
						
						//3. attach to tile instance so we can save and load the data
						existingTile = newTile.GetComponent<TileBehaviour>();
						existingTile.gridCol = newTileCol;
						existingTile.gridRow = newTileRow;
						newTile.GetComponent<SpriteRenderer>().sortingOrder = -(int)(newTile.transform.position.y / (m_tileHeight * 0.495f));
						
						//4. put into list of tile fringe
						m_fringeTiles.Add(existingTile);

					}
					//3. Set tiles to pathable
					existingTile.Pathable = true;
					m_activeRoom.AddBaseTile(existingTile);
					//Figure out if deck tile is there, so we need to update the doors in the walls and do fewer things
					TileBehaviour deckTileAtSameLocation = GetTileAtGridLocation(ShopManager.ShopID.TILE_DECK, newTileCol, newTileRow);
					if(deckTileAtSameLocation != null)
					{
						deckTileAtSameLocation.SetWallsRenderLayers();
					}
				}
			}

			//Mine and Lab rooms will just be connected to one tile behind them, to avoid people constantly moving back and forth
			if(m_activeRoom.shopID == ShopManager.ShopID.ROOM_MINE || m_activeRoom.shopID == ShopManager.ShopID.ROOM_LAB)
			{
				m_activeRoom.AnchorTile.Pathable = false;
			}
			// Relinks every pathable tile, so the new floor is linked and no tile keeps a link to a
			// released one.
			AssignNeighbours();

			m_activeRoom.UpdateDoorsInWalls();
			UpdateAdjacentDoorPlacements(m_activeRoom);


			//Store Room item in save data STORE
			if(isNewRoom)
			{
				RoomData roomData = new RoomData();
				roomData.roomPos = m_activeRoom.transform.position;
				roomData.gridCol = m_activeRoom.AnchorTile.gridCol;
				roomData.gridRow = m_activeRoom.AnchorTile.gridRow;
				roomData.roomID = m_activeRoom.shopID;
				roomData.underConstruction = true;
				// The start time is read from the construction bar started above, so the save
				// matches what the bar shows.
				roomData.constructionTime = m_activeRoom.GetConstructionStartTime();
				SaveManager.ShipLayoutData.rooms.Add(roomData);
			}
			else
			{
				//Update versus having added it already
				UpdateRoomsInData();
			}
			
			m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.TILE_MADE_PATHABLE);

			//Then make the rest selectable again
			MakeRoomsSelectable(true);

			m_activeRoom = null;
		}
		else if(m_activeTile != null)
		{
			PositioningMode = false;
			//Destroy our position arrows
			foreach(GameObject arrow in m_positionArrows)
			{
				Destroy(arrow);
			}
			
			m_uiManager.roomOverlay.DeactivateRoomOverlay();

			//Add tile to list if it's not already part of the ship (i.e. the thing that was there before)
			if(!IsTilePartOfShip(m_activeTile))
			{
				// The fee is charged only for tiles not already on the ship, so moving an existing
				// tile is free.
				int tileCost = m_shopManager.GetPriceOfItem(m_activeTile.shopID);
				CurrencyManager.SpendCoins(tileCost);
				m_uiManager.osd.DoCoinCostFromWorldPos(tileCost, m_activeTile.transform.position);
			}

			if(m_activeTile.shopID == ShopManager.ShopID.TILE_STRUCTURE)
			{
				if(!IsTilePartOfShip(m_activeTile))	//only add if it's a new tile
				{
					m_structureTiles.Add(m_activeTile);
				}
				AddFringeAroundTile(m_activeTile);
				// A new structure tile always covers a fringe tile, which this lookup assumes
				// exists.
				TileBehaviour tileUnderMouse = GetTileAtGridLocation(ShopManager.ShopID.TILE_FRINGE, m_activeTile.gridCol, m_activeTile.gridRow);
				// The structure tile takes over the fringe's walkability and, where pathable, its
				// place among the covering room's base tiles, so a room on the fringe keeps a
				// complete floor.
				m_activeTile.Pathable = tileUnderMouse.Pathable;
				//If we're moving from a pathable spot, we need to update our room tile base
				if(m_activeTile.Pathable)
				{
					RoomBehaviour baseRoom = GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, m_activeTile.gridCol, m_activeTile.gridRow, true);
					// Assumes a pathable fringe always lies under a room; otherwise baseRoom would
					// be null here.
					baseRoom.BaseTiles.Remove(tileUnderMouse);
					baseRoom.BaseTiles.Add(m_activeTile);
				}
				//Hand over whoever is standing on the replaced tile
				if(tileUnderMouse.OccupiedBy != null)
				{
					m_activeTile.OccupiedBy = tileUnderMouse.OccupiedBy;
				}
				else if(tileUnderMouse.OccupiedByChild != null)
				{
					m_activeTile.OccupiedByChild = tileUnderMouse.OccupiedByChild;
				}
				m_fringeTiles.Remove(tileUnderMouse);
				Destroy(tileUnderMouse.gameObject);

				TileData tileData = new TileData();
				tileData.tilePos = m_activeTile.transform.position;
				tileData.gridCol = m_activeTile.gridCol;
				tileData.gridRow = m_activeTile.gridRow;
				SaveManager.ShipLayoutData.structureTiles.Add(tileData);
			}
			else
			{
				//Add only if it's new (i.e. not occupied previously by a deck tile)
				if(!IsTilePartOfShip(m_activeTile))
				{
					m_deckTiles.Add(m_activeTile);
				}
				// Committed deck tiles sit at z = 1, the same depth as structure tiles.
				m_activeTile.transform.position = new Vector3(m_activeTile.transform.position.x, m_activeTile.transform.position.y, 1.0f);

				UpdateDeckTilesInData();

				TileBehaviour tileBelow = GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, m_activeTile.gridCol, m_activeTile.gridRow);
				// A deck makes the structure tile under it walkable. AssignNeighbours is needed
				// because neighbours link only pathable tiles, and a moved deck left its old cell.
				tileBelow.Pathable = true;
				AssignNeighbours();
				m_activeTile.TileBelow = tileBelow;

				m_activeTile.UpdateDoorsInWalls();
				UpdateAdjacentDoorPlacements(m_activeTile);
				m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.TILE_MADE_PATHABLE);
			}
			
			MakeRoomsTransparent(false);

			m_activeTile = null;
		}

		ToggleBuildMode(false);

		//Make sure sleeping quarters can be reached, for every job
		List<RoomBehaviour> quarters = GetAllRoomsOfType(ShopManager.ShopID.ROOM_SLEEPING);
		foreach(RoomBehaviour q in quarters)
		{
			TileBehaviour quartersTile = q.AnchorTile;
			if(!quartersTile.Pathable)
			{
				quartersTile = q.GetAnyPathableTile();
			}
			foreach(RoomBehaviour workRoom in m_rooms)
			{
				if(PersonBehaviour.IsActivityAJob(workRoom.workActivity))
				{
					workRoom.SetConnectedToQuarters(false);
					TileBehaviour workRoomTile = workRoom.AnchorTile;
					if(!workRoomTile.Pathable)
					{
						workRoomTile = workRoom.GetAnyPathableTile();
					}
					if(GetPathFromTileToTile(quartersTile, workRoomTile).Count > 0)
					{
						workRoom.SetConnectedToQuarters(true);
					}
				}
			}
		}
		
		SaveManager.RequestSaveShip();
	}

	public bool IsRoomPartOfShip(RoomBehaviour room)
	{
		return m_rooms.Contains(room);
	}

	/// <summary>
	/// Tiles of any type other than structure or deck are never counted as part of the ship.
	/// </summary>
	public bool IsTilePartOfShip(TileBehaviour tile)
	{
		if(tile.shopID == ShopManager.ShopID.TILE_STRUCTURE)
		{
			return m_structureTiles.Contains(tile);
		}
		else if(tile.shopID == ShopManager.ShopID.TILE_DECK)
		{
			return m_deckTiles.Contains(tile);
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// handling case where player clicks the object and then selects "X" to cancel the move for a currently placed object
	/// </summary>
	public void CancelRoomPositioning(bool destroyExisting)
	{
		if(m_activeRoom != null)
		{
			//m_activeRoom will always be the "N" state within the roomOverlay, when we enter this method
			PositioningMode = false;
			//Destroy our position arrows
			foreach(GameObject arrow in m_positionArrows)
			{
				Destroy(arrow);
			}

			anchorIcon.gameObject.SetActive(false);
			
			m_uiManager.roomOverlay.DeactivateRoomOverlay();

			//only used by PUT AWAY because when we raise a pick to move, we already destroy the fringe
			if(destroyExisting)
			{
				//clear the base tiles for other rooms to be able to occupy
				for(int i = 0; i < m_activeRoom.BaseTiles.Count; i++)
				{
					TileBehaviour baseTile = m_activeRoom.BaseTiles[i];
					// Only fringe floor tiles can be deleted; structure tiles are part of the hull
					// and stay.
					if(baseTile.shopID == ShopManager.ShopID.TILE_FRINGE)
					{
						//check base tiles for connection by tiles that aren't empty fringe
						bool tileStillNeighbourToExistingNonFringe = false;
						//Nulls are established in the AssignNeighbours() function
						if(baseTile.Neighbours != null)
						{
							foreach(TileBehaviour neighbour in baseTile.Neighbours)
							{
								if(neighbour != null)
								{
									//Any non-fringe tiles should NOT be deleted even if they become unpathable and other tiles remain their neighbours
									if(neighbour.shopID == ShopManager.ShopID.TILE_STRUCTURE)
									{
										tileStillNeighbourToExistingNonFringe = true;
										break;
									}
								}
							}
						}
						if(!tileStillNeighbourToExistingNonFringe)
						{
							m_fringeTiles.Remove(baseTile);
							Destroy(baseTile.gameObject);
						}
					}
				}

				m_rooms.Remove(m_activeRoom);
				// The save entry is found by the anchor cell, so two rooms saved at one anchor
				// would be ambiguous.
				SaveManager.ShipLayoutData.RemoveRoomAtGridPos(m_activeRoom.AnchorTile.gridCol, m_activeRoom.AnchorTile.gridRow);
				SaveManager.RequestSaveShip();
			}
			Destroy(m_activeRoom.gameObject);
			m_activeRoom = null;
		}
		else if(m_activeTile != null)
		{
			//m_activeTile will always be the "N" state within the roomOverlay, when we enter this method
			PositioningMode = false;
			//Destroy our position arrows
			foreach(GameObject arrow in m_positionArrows)
			{
				Destroy(arrow);
			}
			
			m_uiManager.roomOverlay.DeactivateRoomOverlay();

			//only used by PUT AWAY because when we raise a pick to move, we already destroy the fringe
			if(destroyExisting)
			{
				m_deckTiles.Remove(m_activeTile);
				UpdateDeckTilesInData();
				SaveManager.RequestSaveShip();
			}
			Destroy(m_activeTile.gameObject);
			m_activeTile = null;
			
			MakeRoomsTransparent(false);
		}

		ToggleBuildMode(false);
	}


	/// <summary>
	/// Gets the nearest room using the world position of input item (assuming all room rows and cols are identical), but you can specify it to be of a certain shop type or not
	/// </summary>
	/// <returns>The nearest room to item.</returns>
	public RoomBehaviour GetNearestRoomToPos(Vector3 pos, ShopManager.ShopID roomID = ShopManager.ShopID.NO_ITEM, RoomBehaviour excludeRoom = null)
	{
		RoomBehaviour closestRoom = null;
		float minDist = float.MaxValue;
		foreach(RoomBehaviour room in m_rooms)
		{
			if(roomID == ShopManager.ShopID.NO_ITEM || roomID == room.shopID)
			{
				// Rooms under construction are skipped, so crew are never routed to unfinished
				// rooms.
				if(room != excludeRoom && !room.GetUnderConstruction())	//so the room you're looking at isn't detected as closest, also don't seek out new rooms as a use case at least for now
				{
					float dist = Vector3.Distance(pos, room.AnchorTile.transform.position);
					if(dist < minDist)
					{
						closestRoom = room;
						minDist = dist;
					}
				}
			}
		}
		return closestRoom;
	}

	/// <summary>
	/// For convenience, a version of the GetNearestRoomToPos function that takes in a person's job
	/// </summary>
	/// <returns>The nearest room to position.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="job">Job.</param>
	public RoomBehaviour GetNearestRoomToPos(Vector3 pos, PersonBehaviour.CrewJob job)
	{
		ShopManager.ShopID roomID = ShopManager.ShopID.NO_ITEM;
		// Unemployed and unknown jobs map to sleeping quarters, as do any jobs not listed here.
		switch(job)
		{
			case PersonBehaviour.CrewJob.NAVIGATOR:
				roomID = ShopManager.ShopID.ROOM_BRIDGE;
				break;
			case PersonBehaviour.CrewJob.ENGINEER:
				roomID = ShopManager.ShopID.ROOM_ENGINE;
				break;
			case PersonBehaviour.CrewJob.MINER:
				roomID = ShopManager.ShopID.ROOM_MINE;
				break;
			case PersonBehaviour.CrewJob.PERFORMER:
				roomID = ShopManager.ShopID.ROOM_CLUB;
				break;
			case PersonBehaviour.CrewJob.TEACHER:
				roomID = ShopManager.ShopID.ROOM_CLASS;
				break;
			case PersonBehaviour.CrewJob.RESEARCHER:
				roomID = ShopManager.ShopID.ROOM_LAB;
				break;
			case PersonBehaviour.CrewJob.UNEMPLOYED:
			default:
				roomID = ShopManager.ShopID.ROOM_SLEEPING;
				break;
		}
		return GetNearestRoomToPos(pos, roomID);
	}

	/// <summary>
	/// Gets all rooms of type.
	/// </summary>
	/// <returns>The all rooms of type.</returns>
	/// <param name="roomID">Room I.</param>
	public List<RoomBehaviour> GetAllRoomsOfType(ShopManager.ShopID roomID)
	{
		List<RoomBehaviour> retVal = new List<RoomBehaviour>();
		foreach(RoomBehaviour room in m_rooms)
		{
			// Rooms under construction are excluded, so the layout rules and research assignment
			// ignore unfinished rooms.
			if(roomID == room.shopID && !room.GetUnderConstruction())
			{
				retVal.Add(room);
			}
		}
		return retVal;
	}

	/// <summary>
	/// Gets the nearest room to position from a custom list
	/// </summary>
	/// <returns>The nearest room to position from list.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="roomID">Room I.</param>
	/// <param name="roomList">Room list.</param>
	public RoomBehaviour GetNearestRoomToPosFromList(Vector3 pos, ShopManager.ShopID roomID, List<RoomBehaviour> roomList)
	{
		RoomBehaviour closestRoom = null;
		float minDist = float.MaxValue;
		foreach(RoomBehaviour room in roomList)
		{
			if(roomID == ShopManager.ShopID.NO_ITEM || roomID == room.shopID)
			{
				float dist = Vector3.Distance(pos, room.AnchorTile.transform.position);
				if(dist < minDist)
				{
					closestRoom = room;
					minDist = dist;
				}
			}
		}
		return closestRoom;
	}

	public List<RoomBehaviour> GetAllRecreationalRooms()
	{
		List<RoomBehaviour> retVal = new List<RoomBehaviour>();
		foreach(RoomBehaviour room in m_rooms)
		{
			// Recreational means finished, with a non-idle work activity and a non-job other
			// activity.
			if(!room.GetUnderConstruction() && room.workActivity != PersonBehaviour.CrewActivity.IDLE 
			   && !PersonBehaviour.IsActivityAJob(room.otherActivity))
			{
				retVal.Add(room);
			}
		}
		return retVal;
	}

	#endregion

	/// <summary>
	/// Select an active room
	/// </summary>
	public void SetActiveRoom(RoomBehaviour selectRoom)
	{
		m_activeRoom = selectRoom;

		//Check if we're in assignment mode
		if(AssignmentMode && m_activePerson != null)
		{
			//Assign this person to this room
			m_activePerson.WorkMode = true;
			m_activePerson.MoveToRoom(m_activeRoom);
			
			//Not assigning any more
			AssignmentMode = false;
		}
	}

	/// <summary>
	/// Assign activePerson and clear activeChild
	/// </summary>
	/// <param name="selectPerson">Select person.</param>
	public void SetActivePerson(PersonBehaviour selectPerson)
	{
		//Select an active person otherwise
		m_activePerson = selectPerson;
		//clear the active child
		m_activeChild = null;
	}

	public void DeselectActivePerson()
	{
		//Deselect our highlight if possible
		if(m_activePerson != null)
		{
			m_activePerson.ShowHighlight(false);
		}
		if(m_activeChild != null)
		{
			m_activeChild.ShowHighlight(false);
		}
		
		m_uiManager.personOverlay.Hide();
	}

	/// <summary>
	/// Assign activeChild and clear activePerson
	/// </summary>
	/// <param name="selectChild">Select child.</param>
	public void SetActiveChild(ChildBehaviour selectChild)
	{
		//Select an active child
		m_activeChild = selectChild;
		//clear the active person
		m_activePerson = null;
	}

	/// <summary>
	/// Gets the path from tile A to tile B, in the order listed as of now
	/// </summary>
	/// <returns>The path from tile to tile.</returns>
	/// <param name="startTile">Start tile.</param>
	/// <param name="destTile">Destination tile.</param>
	public List<TileBehaviour> GetPathFromTileToTile(TileBehaviour startTile, TileBehaviour destTile)
	{
		List<TileBehaviour> tiles = GetPathableTiles();
		// Distances must be reset first, because int.MaxValue is what marks a tile as unvisited.
		ResetPathfindingDistanceValues(tiles);
		startTile.activeDistanceFromOrigin = 0;

		List<TileBehaviour> currentList = new List<TileBehaviour>();
		currentList.Add(startTile);
		int pathDistance = 0;
		bool pathFound = false;
		int howFarToLook = 0;
		while(currentList.Count > 0)
		{
			List<TileBehaviour> nextList = new List<TileBehaviour>();
			foreach(TileBehaviour t in currentList)
			{
				// A tile can be queued more than once in the same wave; setting its distance again
				// to the same value is harmless.
				t.activeDistanceFromOrigin = pathDistance;
				//congrat - you're at the destination
				if(t == destTile)
				{
					pathFound = true;
					currentList.Clear();
					break;
				}
				else
				{
					if(t.Neighbours != null)
					{
						foreach(TileBehaviour n in t.Neighbours)
						{
							if(n != null)
							{
								if(n.activeDistanceFromOrigin == int.MaxValue)
								{
									nextList.Add(n);
								}
							}
						}
					}
				}
			}
			currentList = nextList;
			++pathDistance;
			++howFarToLook;
			// Gives up after 10000 waves, roughly a path of 10000 steps. Debug builds show a
			// popup; release builds only stop.
			if(howFarToLook > 10000)
			{
				if(Debug.isDebugBuild)
				{
					m_uiManager.genericPopup.Show("Pathfinding Error", "Pathfinding expansion reached " + howFarToLook + 
					                                   " iterations without success.", "OK");		
				}
				break;
			}
		}

		List<TileBehaviour> shortestPath = new List<TileBehaviour>();
		if(!pathFound)
		{
			Debug.Log ("Tile path could not be completed!");
			if(startTile != null)
			{
				Debug.Log ("(" + startTile.gridCol + "," + startTile.gridRow + ")");
			}
			else
			{
				Debug.Log ("NULL");
			}
			Debug.Log (" to ");
			if(destTile != null)
			{
				Debug.Log ("(" + destTile.gridCol + "," + destTile.gridRow + ")");
			}
			else
			{
				Debug.Log ("NULL");
			}
		}
		else
		{
			shortestPath.Add(destTile);
			
			TileBehaviour t = destTile;
			int distFromOrigin = t.activeDistanceFromOrigin;
			howFarToLook = 0;
			while(t != startTile)
			{
				bool lastPathFound = false;

				//Favor Valid Diagonals in any order until such a time when a tile pathable & not self with smallerdistanceFromOrigin that it 
				foreach(TileBehaviour tileNeighbour in t.Neighbours)
				{
					if(tileNeighbour != null)
					{
						if(tileNeighbour.Pathable)
						{
							// Neighbours never reached keep int.MaxValue and so can never be
							// chosen while walking back.
							if(tileNeighbour.activeDistanceFromOrigin < distFromOrigin)
							{
								if(tileNeighbour != startTile)
								{
									shortestPath.Add(tileNeighbour);
								}
								t = tileNeighbour;
								--distFromOrigin;
								lastPathFound = true;
								break;
							}
						}
					}
				}
				if(!lastPathFound)
				{
					//shouldn't occur unless the chain of distances are not connected
					if(Debug.isDebugBuild)
					{
                        m_uiManager.genericPopup.Show("Pathfinding Error", "Could not continue path " + distFromOrigin + 
						    " tiles from start of path.", "OK");
					}
					shortestPath.Clear();
					break;
				}
			}
			
			// The walk back collected tiles from destination to start, so the list is reversed
			// into travel order.
			shortestPath.Reverse();
		}
		return shortestPath;
	}

	public void ClearArrows()
	{
		// Always clears all four slots, so MoveRoomToTile recreates the arrows the next time it
		// runs.
		for(int i = 0; i < (int)Direction.NUM_DIRECTIONS; ++i)
		{
			Destroy(m_positionArrows[i]);
			m_positionArrows[i] = null;
		}
		anchorIcon.gameObject.SetActive(false);
	}

	public int GetNumAssignmentIndicators()
	{
		return m_hoverIndicators.Count;
	}

	#region Managing Data STORE

	/// <summary>
	/// Rewrites the saved deck tiles from those the ship holds, so a moved tile is saved at its new cell only
	/// </summary>
	private void UpdateDeckTilesInData()
	{
		SaveManager.ShipLayoutData.deckTiles.Clear();
		foreach(TileBehaviour t in m_deckTiles)
		{
			TileData tileData = new TileData();
			tileData.tilePos = t.transform.position;
			tileData.gridCol = t.gridCol;
			tileData.gridRow = t.gridRow;
			SaveManager.ShipLayoutData.deckTiles.Add(tileData);
		}
	}

	/// <summary>
	/// Even though we store the data with every change now, this is a useful check in case there's been some sort of problem
	/// Updates the rooms in data.
	/// </summary>
	public void UpdateRoomsInData()
	{
		if(SaveManager.ShipLayoutData != null)
		{
			//don't refresh the rooms if there's an invalid one present in the scene, because it's a preview for
			//Add Room and you'll see the ghost of the dupes
			foreach(RoomBehaviour r in m_rooms)
			{
				if(!r.ValidPlacement)
				{
					return;
				}
			}
			
			//This is _probably_ not very efficient, but unless it's called multiple times outside construction, it's probably quite quick
			SaveManager.ShipLayoutData.rooms.Clear();
			foreach(RoomBehaviour r in m_rooms)
			{
				RoomData roomData = new RoomData();
				roomData.roomPos = r.transform.position;
				roomData.gridCol = r.AnchorTile.gridCol;
				roomData.gridRow = r.AnchorTile.gridRow;
				roomData.roomID = r.shopID;
				roomData.underConstruction = r.GetUnderConstruction();
				if(roomData.underConstruction)
				{
					// constructionTime and productionTime are written only when active, so stale
					// times in the save are never reused.
					roomData.constructionTime = r.GetConstructionStartTime();
				}

				//handle resource accrual
				roomData.inProduction = r.HasProductionBar();
				if(roomData.inProduction)
				{
					roomData.productionTime = r.GetProductionStartTime();
					// The holding character is saved only while production is running.
					roomData.holdingCharacter = r.CharacterHoldingData;
				}
				// Accrued resources are truncated to a whole number when saved.
				roomData.resourcesHeld = (int)(r.ResourceAccrued);

				//Store if assigned to research duty and on which research item
				roomData.researchObject = r.ResearchObject;

				SaveManager.ShipLayoutData.rooms.Add(roomData);
			}
		}
	}

	#endregion

	/// <summary>
	/// Determine whether or not this ship has at least one room or person who fulfills the need of a crew job
	/// In some cases, jobs may not be present, e.g. no Engine, or no personnel available to fulfill specific roles
	/// </summary>
	/// <returns><c>true</c>, if crew job exists was gotten, <c>false</c> otherwise.</returns>
	/// <param name="job">Job.</param>
	public bool GetDoesJobExistOnShip(PersonBehaviour.CrewJob job)
	{
		// Uses the nearest-room search from the origin only to test existence. Unemployed maps to
		// sleeping quarters, so it counts as existing whenever quarters exist.
		return GetNearestRoomToPos(Vector3.zero, job) != null;
	}

	/// <summary>
	/// Starts a new research in any available lab.
	/// </summary>
	/// <returns>Whether or not a lab was available to start new research</returns>
	/// <param name="researchObject">Research object.</param>
	public bool StartNewResearch(SpaceObjectsManager.ResearchObject researchObject)
	{
		List<RoomBehaviour> allLabs = GetAllRoomsOfType(ShopManager.ShopID.ROOM_LAB);
		foreach(RoomBehaviour lab in allLabs)
		{
			// A lab holding INVALID_OBJECT is free. The first free finished lab gets the research.
			if(lab.ResearchObject == SpaceObjectsManager.ResearchObject.INVALID_OBJECT)
			{
				lab.ResearchObject = researchObject;
				return true;
			}
		}
		
		//Labs are all occupied
		return false;
	}

	#region Miscellaneous Getters and Setters

	/// <summary>
	/// One time thing for getting cached tiles, (could be less one time if you reset them and recache each time they're rebuilt, hm?)
	/// </summary>
	/// <returns>The num structure tiles.</returns>
	public int GetNumStructureTiles()
	{
		return m_structureTiles.Count;
	}

	/// <summary>
	/// Clears all tile occupation such that no people are assigned to tiles when we go through the load routine a second time
	/// --> 	we call this right before "reset tile occupation" so nobody is doubly assigned as we reset tile occupation which is cheaper than reconstructing all tiles e.g. Create()
	/// </summary>
	public void ClearAllTileOccupation()
	{
		foreach(TileBehaviour t in m_structureTiles)
		{
			t.OccupiedBy = null;
			t.OccupiedByChild = null;
		}
		foreach(TileBehaviour t in m_fringeTiles)
		{
			t.OccupiedBy = null;
			t.OccupiedByChild = null;
		}
	}

	/// <summary>
	/// Resets all tile occupation. Used only in initial load to reassociate people with their tiles because new people have supplanted them
	/// </summary>
	public void ResetAllTileOccupation()
	{
		//structure tiles
		foreach(TileBehaviour t in m_structureTiles)
		{
			bool isPersonOrChildOnThis = false;
			foreach(PersonBehaviour p in m_peopleManager.PeopleList)
			{
				if(p.CurrentTile == t)
				{
					isPersonOrChildOnThis = true;
					t.OccupiedBy = p;
					t.OccupiedByChild = null;
					break;
				}
			}
			if(!isPersonOrChildOnThis)
			{
				t.OccupiedBy = null;
				foreach(ChildBehaviour c in m_peopleManager.ChildList)
				{
					if(c.CurrentTile == t)
					{
						isPersonOrChildOnThis = true;
						t.OccupiedByChild = c;
						break;
					}
				}
			}
			if(!isPersonOrChildOnThis)
			{
				t.OccupiedByChild = null;
			}
		}

		foreach(TileBehaviour t in m_fringeTiles)
		{
			bool isPersonOrOccupantOnThis = false;
			foreach(PersonBehaviour p in m_peopleManager.PeopleList)
			{
				if(p.CurrentTile == t)
				{
					isPersonOrOccupantOnThis = true;
					t.OccupiedBy = p;
					t.OccupiedByChild = null;
					break;
				}
			}
			if(!isPersonOrOccupantOnThis)
			{
				t.OccupiedBy = null;
				foreach(ChildBehaviour c in m_peopleManager.ChildList)
				{
					if(c.CurrentTile == t)
					{
						isPersonOrOccupantOnThis = true;
						t.OccupiedByChild = c;
						break;
					}
				}
			}
			if(!isPersonOrOccupantOnThis)
			{
				t.OccupiedByChild = null;
			}
		}
	}

	public RoomBehaviour ActiveRoom
	{
		get{ return m_activeRoom; }
		//Has individual set patterns
	}

	public TileBehaviour ActiveTile
	{
		get { return m_activeTile; }
	}

	public bool PositioningMode
	{
		get{ return m_positioningRoom; }
		set{ 
			m_positioningRoom = value; 
			// People cannot be selected while something is being positioned, so clicks go to the
			// placement.
			m_peopleManager.MakePeopleSelectable(!m_positioningRoom);
		}
	}
	
	public bool AssignmentMode
	{
		get{ return m_assignmentMode; }
		set
		{
			// Changing the mode in either direction clears the selected room.
			m_activeRoom = null;
			m_assignmentMode = value;

			//add arrow previews above rooms/prefabs
			if(m_assignmentMode)
			{
				//We consider all rooms for hints because a person could be at two people at the same time, e.g. idle and purser
				foreach(RoomBehaviour r in m_rooms)
				{
					//Allowed to place at this location unless can't because people in this situation need to place at least one room type
					if(PersonBehaviour.IsActivityAJob(r.workActivity) && !r.GetUnderConstruction() && r.GetIsConnectedToQuarters())
					{
						//Vector3 per room
						Vector3 indicatorPos = r.transform.position;
						GameObject newHoverIndicator = Instantiate(indicatorArrow, indicatorPos, indicatorArrow.transform.rotation) as GameObject;
	
						//Tween the locations of these things up and down
						newHoverIndicator.GetComponent<TweenPosition>().from = indicatorPos;
						// The indicator bobs 1 world unit upward from the room's position.
						newHoverIndicator.GetComponent<TweenPosition>().to = indicatorPos + new Vector3(0, 1.0f, 0);
						m_hoverIndicators.Add(newHoverIndicator);
					}
				}
			}
			//Clear the previews if not
			else
			{
				//just destroy the gameObjects and empty the list
				foreach(GameObject arrow in m_hoverIndicators)
				{
					Destroy(arrow);
				}
				m_hoverIndicators.Clear();
			}
			
			//Make top menu pop down when assigning people
			m_uiManager.personOverlay.FadeStatusPanel(!m_assignmentMode);
		}
	}

	public bool MovingObjectNow
	{
		get{ return m_movingObjectNow; }
		set{ 
			m_movingObjectNow = value;
		}
	}

	#endregion
}
