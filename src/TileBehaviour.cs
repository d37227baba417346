using UnityEngine;

/// <summary>
/// One grid cell of the ship: handles clicks and drags for selecting and placing tiles and rooms,
/// and tracks neighbours, walls, roof and occupants.
/// </summary>
public class TileBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Sorting order is -y times 4, so a wall at y = 2.6 gets order -10; lower tiles draw in front,
	/// with quarter-unit resolution.
	/// </summary>
	const float renderSortMultiplier = 4;

	private ShipManager m_shipManager;
	private UIManager m_uiManager;

	public ShopManager.ShopID	shopID;

	public int gridCol;
	public int gridRow;
	public int coinPrice;
	public GameObject[] walls;
	public GameObject underhang;
	/// <summary>
	/// On a first click on a deck tile with no room, any active room or tile is confirmed or
	/// cancelled before the new tile enters placement mode.
	/// </summary>
	public int activeDistanceFromOrigin;

	private TileBehaviour m_tileBelow;
	private bool m_validPlacement;
	private bool m_pathable;
	
	private TileBehaviour[] m_neighbours;
	
	private PersonBehaviour m_occupiedBy;
	private ChildBehaviour m_occupiedByChild;
	
	private RoofBehaviour m_roof;

	private bool m_moveBuildingToThisTileNextFrame = false;

	void Awake () {
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_uiManager = Camera.main.GetComponent<UIManager>();
		
		m_pathable = false;
		m_validPlacement = true;
		
		Transform roofTransform = transform.Find("roof");
		if(roofTransform != null) {
			m_roof = roofTransform.GetComponent<RoofBehaviour>();
		}

	}

	void Start() {
		SetWallsRenderLayers();
	}
	
	void Update() {
		// if tile has been selected to move to, need to do it after one frame otherwise obstacles at the target point get re-evaluated
		if(m_moveBuildingToThisTileNextFrame) {
			if(!m_uiManager.IsUIBlocking()) {
				if(m_shipManager.ActiveRoom != null) {
					m_shipManager.MoveRoomToTile(this);
				} else if(m_shipManager.ActiveTile != null) {
					m_shipManager.MoveTileToTile(this);
				}
			}
			// Cleared whether or not the move ran, so a blocked UI drops the pending move instead
			// of retrying it.
			m_moveBuildingToThisTileNextFrame = false;
		}
	}
	
	
	void OnMouseDown() {
		
		// Any click on a tile breaks a pending empty-space cancel, so tiles never count as empty
		// space.
		m_uiManager.BreakUICancel();
		
		// if we're starting the click need to make sure we don't have something blocking it like a menu
		// (with nothing active, only an empty deck tile takes the click, to be selected)
		if(!m_uiManager.IsUIBlocking() && (m_uiManager.roomOverlay.gameObject.activeSelf || (m_shipManager.ActiveRoom == null && m_shipManager.ActiveTile == null))) {
			
			// if we clicked on the currently selected room, need to enter mode to move it around
			if(m_shipManager.ActiveTile == this) {
				 m_shipManager.MovingObjectNow = true;
			}
			// if we select a tile without a room on it, want to sort out the current selection in that case
			// otherwise click to select a new tile
			else if(!m_shipManager.MovingObjectNow && shopID == ShopManager.ShopID.TILE_DECK && m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, gridCol, gridRow, true) == null) {
				
				// Set when an active item in the ship has invalid placement, so the new selection is
				// skipped.
				bool rejectClick = false;
				
				// with no object being moved, need to finish the placement of the active room thats currently selected
				if(m_shipManager.ActiveRoom != null) {
					// if its part of the ship
					if(m_shipManager.IsRoomPartOfShip(m_shipManager.ActiveRoom)) {
						// and has valid placement
						if(m_shipManager.ActiveRoom.ValidPlacement) {
							// can confirm where to place it
							m_shipManager.ConfirmRoomPosition();
						} else {
							// cannot confirm placement, invalid placement
							rejectClick = true;
						}
					}
					// if its not a part of the ship, its a room in the shop display panel - just cancel moving it
					else {
						m_shipManager.CancelRoomPositioning(false);
					}
				}
				// not moving a room, need to sort out any tile that was active
				else if(m_shipManager.ActiveTile != null) {
					// if its part of the ship
					if(m_shipManager.IsTilePartOfShip(m_shipManager.ActiveTile)) {
						// and has valid placement
						if(m_shipManager.ActiveTile.ValidPlacement) {
							// can confirm where to place it
							m_shipManager.ConfirmRoomPosition();
						} else {
							// cannot confirm placement, invalid placement
							rejectClick = true;
						}
					}
					// if its not a part of the ship, its a room in the shop display panel - just cancel moving it
					else {
						m_shipManager.CancelRoomPositioning(false);
					}
				}
				
				
				if(!rejectClick) {
					// now we've confirmed placement, move ahead with selecting/moving the new room
					m_shipManager.EnterPlacementMode(gameObject, true, false);
				}
				
			}
			// if we are trying to move the current selected room
			else if(m_shipManager.ActiveRoom != null && shopID == ShopManager.ShopID.TILE_STRUCTURE) {
				RoomBehaviour tileRoom = m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, gridCol, gridRow, true);
				// only allowed to move the room to an empty space (i.e. not on top of another room)
				if(tileRoom == null || tileRoom == m_shipManager.ActiveRoom) {
					// have to do the move after one frame otherwise obstacles are reevaluated for the target tile
					m_moveBuildingToThisTileNextFrame = true;
				}
			}
			// if we are trying to move the ship around
			else if(m_shipManager.ActiveTile != null) {
				// only allowed to move the tile to other areas of the same type (ship to ship)
				if((m_shipManager.ActiveTile.shopID == ShopManager.ShopID.TILE_STRUCTURE && shopID == ShopManager.ShopID.TILE_FRINGE) || 
					(m_shipManager.ActiveTile.shopID != ShopManager.ShopID.TILE_STRUCTURE && shopID == ShopManager.ShopID.TILE_STRUCTURE)) {
					// have to do the move after one frame otherwise obstacles are reevaluated for the target tile
					m_moveBuildingToThisTileNextFrame = true;
				}

			}
		}
		
		
	}
	
	
	void OnMouseUp() {
		m_uiManager.BreakUICancel();
	}
	
	void OnMouseOver() {
		
		// only interested in mouse over events if the user is holding down the mouse button
		// hence this section is to finish off dragging existing items around
		if(Input.GetMouseButton(0) && m_uiManager.roomOverlay.gameObject.activeSelf && m_shipManager.PositioningMode && m_shipManager.MovingObjectNow) {
			
			// if we are trying to move the current selected room
			if(m_shipManager.ActiveRoom != null &&	(shopID == ShopManager.ShopID.TILE_STRUCTURE || shopID == ShopManager.ShopID.TILE_DECK)) {

				RoomBehaviour tileRoom = m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, gridCol, gridRow, true);
				// only allowed to move the room to an empty space or leftover room space (i.e. not on top of an existing room)
				if(tileRoom == null || tileRoom == m_shipManager.ActiveRoom) {
					m_shipManager.MoveRoomToTile (this);
				}
			}
			// if we are trying to move the ship around
			else if(m_shipManager.ActiveTile != null) {
				// only allowed to move the tile to other areas of the same type (ship to ship)
				if((m_shipManager.ActiveTile.shopID == ShopManager.ShopID.TILE_STRUCTURE && shopID == ShopManager.ShopID.TILE_FRINGE) || 
					(m_shipManager.ActiveTile.shopID != ShopManager.ShopID.TILE_STRUCTURE && shopID == ShopManager.ShopID.TILE_STRUCTURE)) {
					m_shipManager.MoveTileToTile(this);
				}
			}
		}

	}

	/// <summary>
	/// Links both tiles symmetrically and overwrites any previous neighbour in those slots.
	/// </summary>
	public void AddNeighbour(TileBehaviour neighbourTile, ShipManager.Direction direction) {
		
		if(m_neighbours == null) {
			m_neighbours = new TileBehaviour[(int)ShipManager.Direction.NUM_DIRECTIONS];
		}
		
		// add reference to this new tile to itself
		int myDirectionArrayIndex = (int)direction;
		m_neighbours[myDirectionArrayIndex] = neighbourTile;
		
		
		// add reference to this tile into the new tile
		if(neighbourTile.m_neighbours == null) {
			neighbourTile.m_neighbours = new TileBehaviour[(int)ShipManager.Direction.NUM_DIRECTIONS];
		}
		// going in the opposite direction needs to set the opposite array entry
		int neighbourDirectionArrayIndex = (myDirectionArrayIndex + 2) % (int)ShipManager.Direction.NUM_DIRECTIONS;
		neighbourTile.m_neighbours[neighbourDirectionArrayIndex] = this;	
	}
	
	// Set the entry in the neighbours array to null for a particular direction if that neighbour no longer exists
	public void NullNeighbour(ShipManager.Direction direction) {
		
		// need to create the array
		if(m_neighbours == null) {
			m_neighbours = new TileBehaviour[(int)ShipManager.Direction.NUM_DIRECTIONS];
		}
		// already a neighbour there
		else {
			int directionArrayIndex = (int)direction;
			if(m_neighbours[directionArrayIndex] != null) {
				m_neighbours[directionArrayIndex] = null;
			}
		}
	}
	
	/// <summary>
	/// Only hides walls facing a pathable neighbour; it never re-shows them, which is left to
	/// SetWallsRenderLayers.
	/// </summary>
	public void UpdateDoorsInWalls () {
		// top wall
		if(walls.Length > 0 && walls[0] != null) {
			// Structure tiles take precedence over fringe tiles at the same grid location above
			// this one.
			TileBehaviour neighbourTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, gridCol, gridRow - 1, false);
			if(neighbourTile == null) {
				neighbourTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_FRINGE, gridCol, gridRow - 1, false);
			}
			if(neighbourTile != null && neighbourTile.Pathable) {
				walls[0].gameObject.SetActive(false);
			}
		}
		
		// right wall
		if(walls.Length > 1 && walls[1] != null) {
			TileBehaviour neighbourTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_STRUCTURE, gridCol + 1, gridRow, false);
			if(neighbourTile == null) {
				neighbourTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.TILE_FRINGE, gridCol + 1, gridRow, false);
			}
			if(neighbourTile != null && neighbourTile.Pathable) {
				walls[1].gameObject.SetActive(false);
			}
		}
	}
	
	// re-order the walls of the tiles to mimic their behaviour
	public void SetWallsRenderLayers() {
		if(walls.Length > 0 && walls[0] != null) {
			// top wall
			walls[0].GetComponent<SpriteRenderer>().sortingOrder = (int)((-walls[0].transform.position.y) * renderSortMultiplier);
		}
		if(walls.Length > 1 && walls[1] != null) {
			// right wall
			walls[1].GetComponent<SpriteRenderer>().sortingOrder = (int)((-walls[1].transform.position.y) * renderSortMultiplier);
		}
		if(underhang != null) {
			underhang.GetComponent<SpriteRenderer>().sortingOrder = (int)((-transform.position.y) * renderSortMultiplier);
		}
		// Roof tiles hide roof and both walls under a room and restore them when the room leaves;
		// this path assumes walls has at least two entries.
		if(m_roof != null) {
			// show/hide the roof depending on whether or not this tile has a room on it
			RoomBehaviour tileRoom = m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, gridCol, gridRow, true);
			if(m_roof.gameObject.activeSelf && tileRoom) {
				m_roof.gameObject.SetActive(false);
				walls[0].SetActive(false);
				walls[1].SetActive(false);
			} else if(!m_roof.gameObject.activeSelf && tileRoom == null) {
				m_roof.gameObject.SetActive(true);
				walls[0].SetActive(true);
				walls[1].SetActive(true);
				// Doors are recomputed after walls are re-enabled, otherwise openings to pathable
				// neighbours would be lost.
				UpdateDoorsInWalls();
			}
			m_roof.UpdateRenderOrder();
		}
	}
	
	public TileBehaviour TileBelow {
		get { return m_tileBelow; }
		// Snaps onto the given tile's x and y but keeps this tile's own z; value must not be null.
		set { 
			m_tileBelow = value;
			float myZ = transform.position.z;
			Vector3 newPos = m_tileBelow.transform.position;
			newPos.z = myZ;
			transform.position = newPos;
		}
	}
	
	public bool ValidPlacement {
		get { return m_validPlacement; }
		set { 
			m_validPlacement = value;
			// move tile down a little bit in z value so that the placement tint can be seen
			if(!m_validPlacement) {
				// The z check keeps the 2-unit shift from stacking on repeated invalid sets, and
				// the valid branch only undoes it once.
				if(this.transform.position.z >= 0) {
					this.transform.position -= new Vector3(0, 0, 2);
					this.GetComponent<SpriteRenderer>().sortingLayerName = "Overlay";
					foreach(GameObject wall in walls) {
						// Every entry in walls must be non-null here, unlike the guarded accesses
						// elsewhere.
						wall.GetComponent<SpriteRenderer>().sortingLayerName = "Overlay";
					}
				}
				this.GetComponent<SpriteRenderer>().color = new Color(1, 0.25f, 0.25f);
			} else {
				if(this.transform.position.z < 0) {
					this.transform.position += new Vector3(0, 0, 2);
					this.GetComponent<SpriteRenderer>().sortingLayerName = "Rooms";
					foreach(GameObject wall in walls) {
						wall.GetComponent<SpriteRenderer>().sortingLayerName = "Objects";
					}
				}
				this.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
			}
		}
	}
	
	public bool Pathable {
		get { return m_pathable; }
		set { m_pathable = value; }
	}
	
	public TileBehaviour[] Neighbours {
		get { return m_neighbours; }
	}
	
	public PersonBehaviour OccupiedBy {
		get { return m_occupiedBy; }
		set { m_occupiedBy = value; }
	}
	
	public ChildBehaviour OccupiedByChild {
		get { return m_occupiedByChild; }
		set { m_occupiedByChild = value; }
	}

	public bool AnyOccupant() {
		return m_occupiedBy != null || m_occupiedByChild != null;
	}
}
