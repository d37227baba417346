/*
 * A catalogue of buildable ship items keyed by ShopID, giving price, display name, prefab,
 * category, description, colour and unlock level, each from a switch over the ID. The structure
 * tile's price and the prefabs come from the sibling ShipManager, which Start fetches, so those
 * lookups need Start to have run. IDs without a case, such as TILE_FRINGE and ROOM_STASIS, keep
 * each method's initial value: price 0, "Unknown Item", a null object, empty info, white, and
 * level 1.
 */
using UnityEngine;

public class ShopManager : MonoBehaviour
{
	private ShipManager m_shipManager;

	public enum Category
	{
		/// <summary>
		/// GetCategoryOfItem returns this for IDs beyond the room range.
		/// </summary>
		INVALID_CATEGORY = -1,

		ROOMS = 0,
		TILES = 1,
		/// <summary>
		/// GetCategoryOfItem never returns UPGRADE.
		/// </summary>
		UPGRADE,

		NUM_CATEGORIES,
	}

	/// <summary>
	/// NUM_TILE_TYPES is 3, the same value as ROOM_BRIDGE. NUM_ROOM_TILES_TYPES is 12, the same as
	/// NUM_SHOP_ITEMS.
	/// </summary>
	public enum ShopID
	{
		NO_ITEM = -1,
		
		TILE_STRUCTURE		= 0,
		TILE_FRINGE			= 1,
		TILE_DECK			= 2,

		/// <summary>
		/// This is auto-numbered one past TILE_DECK, and GetCategoryOfItem treats every ID below it
		/// as a tile.
		/// </summary>
		NUM_TILE_TYPES,

		ROOM_BRIDGE			= 3,
		ROOM_ENGINE			= 4,
		ROOM_SLEEPING		= 5,
		ROOM_MINE			= 6,
		ROOM_STASIS			= 7,
		ROOM_CLUB			= 8,
		ROOM_CLASS			= 9,
		ROOM_PRIVATE		= 10,
		ROOM_LAB			= 11,

		/// <summary>
		/// This is auto-numbered 12, one past ROOM_LAB, so IDs 3 to 11 count as rooms.
		/// </summary>
		NUM_ROOM_TILES_TYPES,

		NUM_SHOP_ITEMS		= 12,
	}

	void Start ()
	{
		m_shipManager = GetComponent<ShipManager>();
	}

	void Update ()
	{
	}

	public int GetPriceOfItem( ShopID shopID )
	{
		int price = 0;
		
		switch ( shopID )
		{
		// Structure tiles get dearer as the ship grows: each costs twice the current count, so
		// with 15 structure tiles the next one costs 30.
		case ShopID.TILE_STRUCTURE:		price = m_shipManager.GetNumStructureTiles() * 2;	break;
		case ShopID.TILE_DECK:			price = 10;											break;
		case ShopID.ROOM_BRIDGE:		price = 200;										break;
		case ShopID.ROOM_ENGINE:		price = 200;										break;
		case ShopID.ROOM_SLEEPING:		price = 100;										break;
		case ShopID.ROOM_MINE:			price = 100;										break;
		case ShopID.ROOM_CLUB:			price = 200;										break;
		case ShopID.ROOM_PRIVATE:		price = 200;										break;
		case ShopID.ROOM_CLASS:			price = 300;										break;
		case ShopID.ROOM_LAB:			price = 500;										break;
		}
		
		return price;
	}
	
	public string GetLongNameOfItem( ShopID shopID )
	{
		string name = "Unknown Item";
		
		switch ( shopID )
		{
		case ShopID.TILE_STRUCTURE:		name = "Structural Tile";	break;
		case ShopID.TILE_DECK:			name = "Deck Tile";			break;
		case ShopID.ROOM_BRIDGE:		name = "Bridge";			break;
		case ShopID.ROOM_ENGINE:		name = "Engine Room";		break;
		case ShopID.ROOM_SLEEPING:		name = "Sleeping Quarters";	break;
		case ShopID.ROOM_MINE:			name = "Starcoin Mine";		break;
		case ShopID.ROOM_CLUB:			name = "Music Club";		break;
		case ShopID.ROOM_CLASS:			name = "Classroom";			break;
		case ShopID.ROOM_PRIVATE:		name = "Private Quarters";	break;
		case ShopID.ROOM_LAB:			name = "Research Lab";		break;
		}
		
		return name;
	}
	
	public GameObject GetGameObjectForItem( ShopID shopID )
	{
		// The result is ShipManager's own field, so callers get the same object ShipManager holds.
		GameObject gameObject = null;
		
		switch ( shopID )
		{
		case ShopID.TILE_STRUCTURE:		gameObject = m_shipManager.tileStructure;	break;
		case ShopID.TILE_DECK:			gameObject = m_shipManager.tileDeck;		break;
		case ShopID.ROOM_BRIDGE:		gameObject = m_shipManager.roomBridge;		break;
		case ShopID.ROOM_ENGINE:		gameObject = m_shipManager.roomEngine;		break;
		case ShopID.ROOM_SLEEPING:		gameObject = m_shipManager.roomSleeping;	break;
		case ShopID.ROOM_MINE:			gameObject = m_shipManager.roomMine;		break;
		case ShopID.ROOM_CLUB:			gameObject = m_shipManager.roomClub;		break;
		case ShopID.ROOM_CLASS:			gameObject = m_shipManager.roomClass;		break;
		case ShopID.ROOM_PRIVATE:		gameObject = m_shipManager.roomPrivate;		break;
		case ShopID.ROOM_LAB:			gameObject = m_shipManager.roomLab;			break;
		}
		
		return gameObject;
	}

	public ShopManager.Category GetCategoryOfItem( ShopID shopID )
	{
		Category category = Category.INVALID_CATEGORY;

		// This is a range test, not a switch: 0 to 2 are tiles and 3 to 11 are rooms. NO_ITEM (-1)
		// is also below 3, so it comes back as TILES, while 12 and above get INVALID_CATEGORY.
		if ( (int)shopID < (int)ShopID.NUM_TILE_TYPES )
		{
			category = Category.TILES;
		}
		else if ( (int)shopID < (int)ShopID.NUM_ROOM_TILES_TYPES )
		{
			category = Category.ROOMS;
		}

		return category;
	}

	public string GetInfoForItem( ShopID shopID )
	{
		string info = string.Empty;
		
		switch ( shopID )
		{
		case ShopID.TILE_STRUCTURE:		info = "Enables the placement of other structures"; break;
		case ShopID.TILE_DECK:			info = "Accessible tiles for connecting rooms"; break;
		case ShopID.ROOM_BRIDGE:		info = "Gives access to navigation and probe deployment"; break;
		case ShopID.ROOM_ENGINE:		info = "Enables the ship to be turned when navigating"; break;
		case ShopID.ROOM_SLEEPING:		info = "A place for everyone to get some rest"; break;
		case ShopID.ROOM_MINE:			info = "Generate starcoins here to fund our development"; break;
		case ShopID.ROOM_CLUB:			info = "A venue for dates and recreation"; break;
		case ShopID.ROOM_CLASS:			info = "Where children can be educated"; break;
		case ShopID.ROOM_PRIVATE:		info = "A private space for couples to spend time alone"; break;
		case ShopID.ROOM_LAB:			info = "Inspect retrieved objects to discover rare items"; break;
		}
		
		return info;
	}

	public Color GetColourOfItem( ShopID shopID )
	{
		// White is both the default and the structure tile's colour.
		Color col = Color.white;
		
		switch ( shopID )
		{
		case ShopID.TILE_STRUCTURE:		col = Color.white;							break;
		case ShopID.TILE_DECK:			col = Color.grey;							break;
		case ShopID.ROOM_BRIDGE:		col = new Color(0.5f, 0.5f, 1.0f);			break;
		case ShopID.ROOM_ENGINE:		col = new Color(1.0f, 0.25f, 0.25f);		break;
		case ShopID.ROOM_SLEEPING:		col = new Color(0.25f, 1.0f, 0.25f);		break;
		case ShopID.ROOM_MINE:			col = new Color(0.75f, 0.75f, 0.0f);		break;
		case ShopID.ROOM_CLUB:			col = Color.red;							break;
		case ShopID.ROOM_CLASS:			col = new Color(0.0f, 1.0f, 1.0f);			break;
		case ShopID.ROOM_PRIVATE:		col = new Color(1.0f, 0.5f, 0.5f);			break;
		case ShopID.ROOM_LAB:			col = new Color(0.875f, 0.9375f, 1.0f);		break;
		}
		
		return col;
	}

	public int GetUnlockLevelOfItem( ShopID shopID )
	{
		// Levels run from 1 for the basic tiles and rooms up to 5 for the lab.
		int unlockLevel = 1;
		
		switch ( shopID )
		{
		case ShopID.TILE_STRUCTURE:		unlockLevel = 1;	break;
		case ShopID.TILE_DECK:			unlockLevel = 1;	break;
		case ShopID.ROOM_BRIDGE:		unlockLevel = 1;	break;
		case ShopID.ROOM_ENGINE:		unlockLevel = 1;	break;
		case ShopID.ROOM_SLEEPING:		unlockLevel = 1;	break;
		case ShopID.ROOM_MINE:			unlockLevel = 2;	break;
		case ShopID.ROOM_CLUB:			unlockLevel = 2;	break;
		case ShopID.ROOM_PRIVATE:		unlockLevel = 3;	break;
		case ShopID.ROOM_CLASS:			unlockLevel = 4;	break;
		case ShopID.ROOM_LAB:			unlockLevel = 5;	break;
		}
		
		return unlockLevel;
	}
}
