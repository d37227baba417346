// The Ship scene's prefabs (tiles, rooms, icons, people), built in code with blank art and the values
// that the scripts read. Each root is marked a prefab before any behaviour goes on it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ID = ShopManager.ShopID;
using Act = PersonBehaviour.CrewActivity;

namespace Host
{
	public static class Prefabs
	{
		// a tile's art is 256 x 192 px, and ShipManager reads sprites at 100 px a world unit
		const float TileW = 2.56f, TileH = 1.92f;

		public static void Ship(ShipManager ship)
		{
			ship.tileStructure = Tile("TileStructure", ID.TILE_STRUCTURE);
			ship.tileFringe = Tile("TileFringe", ID.TILE_FRINGE);
			ship.tileDeck = Tile("TileDeck", ID.TILE_DECK);

			// ShipManager sets the arrows' from and to; rooms parent the icons at their origin, to bob above it
			ship.tileArrow = Bob(Root("TileArrow", 64, 64), null, null);
			ship.indicatorArrow = Bob(Root("IndicatorArrow", 64, 64), null, null);
			ship.unstaffedRoomIcon = Bob(Root("UnstaffedRoomIcon", 64, 64), new Vector3(0, 1, 0), new Vector3(0, 1.25f, 0));
			ship.disconnectedRoomsIcon = Bob(Root("DisconnectedRoomsIcon", 64, 64, false), new Vector3(0, 1, 0), new Vector3(0, 1.25f, 0));

			// a scene object, not a prefab
			ship.anchorIcon = Art("AnchorIcon", null, Vector3.zero, 128, 96, false);
			TweenScale pulse = Scene.Add<TweenScale>(ship.anchorIcon);
			pulse.from = new Vector3(0.8f, 0.8f, 1f);
			pulse.to = Vector3.one;
			pulse.style = UITweener.Style.PingPong;
			pulse.duration = 0.5f;

			ship.roomBridge = Room("RoomBridge", ID.ROOM_BRIDGE, 3, 3, Act.WORK_NAVIGATION, Act.WORK_NAVIGATION);
			Blocked(ship.roomBridge, -1, 1, 2);		// nothing in the bridge's columns may reach below it
			ship.roomEngine = Room("RoomEngine", ID.ROOM_ENGINE, 3, 1, Act.WORK_ENGINEER, Act.WORK_ENGINEER);
			Blocked(ship.roomEngine, -2, 2, -1);	// nothing may sit above an engine, two columns either side
			RoomBehaviour engine = ship.roomEngine.GetComponent<RoomBehaviour>();
			engine.engineFires = new GameObject[3];
			for (int i = 0; i < 3; i++)		// frame 0 dormant, 1 active
				engine.engineFires[i] = Frames(Art("fire" + i, ship.roomEngine, Cell(i - 1, 0) + new Vector3(-TileW / 4, -TileH / 4, 0), 2 * 64, 64), 2, 64, 64).gameObject;
			ship.roomSleeping = Room("RoomSleeping", ID.ROOM_SLEEPING, 3, 3, Act.IDLE, Act.SLEEPING);
			ship.roomStasis = Room("RoomStasis", ID.ROOM_STASIS, 3, 3, Act.IDLE, Act.IDLE);
			ship.roomMine = Room("RoomMine", ID.ROOM_MINE, 3, 3, Act.WORK_MINING, Act.WORK_MINING);
			ship.roomClub = Room("RoomClub", ID.ROOM_CLUB, 3, 3, Act.WORK_PERFORMING, Act.WATCHING);
			ship.roomClass = Room("RoomClass", ID.ROOM_CLASS, 3, 3, Act.WORK_TEACHING, Act.WORK_TEACHING);
			ship.roomPrivate = Room("RoomPrivate", ID.ROOM_PRIVATE, 3, 3, Act.IDLE, Act.PRIVATE_TIME);
			ship.roomLab = Room("RoomLab", ID.ROOM_LAB, 3, 3, Act.WORK_RESEARCH, Act.WORK_RESEARCH);
			// props[4] shows the research object: frame 0 none, 1 one
			GameObject labIndicator = ship.roomLab.GetComponent<RoomBehaviour>().props[4];
			labIndicator.GetComponent<SpriteRenderer>().sprite = Scene.Sprite("labIndicator", 2 * 128, 128);
			Frames(labIndicator, 2, 128, 128);

			ship.roomConstructing33 = Root("RoomConstructing33", 3 * 256, 3 * 192);
			ship.roomConstructing31 = Root("RoomConstructing31", 2 * 256, 2 * 192);
		}

		public static void People(PeopleManager people)
		{
			people.humanPrefab = Person("Person", true);
			people.childPrefab = Person("Child", false);
			people.deathMarkerPrefab = Root("DeathMarker", 64, 64);
		}

		static GameObject Tile(string name, ID id)
		{
			GameObject root = Root(name, 256, 192);
			Box(root, TileW / 2, TileH / 2);	// the box inside the tile's diamond: neighbours' boxes don't overlap
			TileBehaviour tile = Scene.Add<TileBehaviour>(root);
			tile.shopID = id;
			tile.walls = new GameObject[0];
			if (id == ID.TILE_DECK)
			{
				// walls[0] faces row - 1, walls[1] column + 1; the roof hides them when a room sits on the tile
				tile.walls = new[] { Art("wallTop", root, new Vector3(-TileW / 4, TileH / 4, 0), 128, 160),
					Art("wallRight", root, new Vector3(TileW / 4, TileH / 4, 0), 128, 160) };
				Scene.Add<RoofBehaviour>(Art("roof", root, Vector3.zero, 256, 192));
			}
			return root;
		}

		static GameObject Room(string name, ID id, int w, int h, Act work, Act other)
		{
			int span = (w + h) / 2;
			GameObject root = Root(name, span * 256, span * 192);
			int inner = Mathf.Min(w, h);		// the largest box inside the floor, clear of other rooms' tiles
			Box(root, inner * TileW / 2, inner * TileH / 2);
			TweenColor highlight = Scene.Add<TweenColor>(root);	// SetHighlighted turns it on
			highlight.from = Color.white;
			highlight.to = new Color(0.6f, 1f, 0.6f);
			highlight.style = UITweener.Style.PingPong;
			Scene.Idle(highlight, 0.5f);

			RoomBehaviour room = Scene.Add<RoomBehaviour>(root);
			room.shopID = id;
			room.roomWidth = w;
			room.roomHeight = h;
			room.workActivity = work;
			room.otherActivity = other;
			// walls[0..w-1] along row - 1 (top), walls[w..w+h-1] along column + 1 (right)
			room.walls = new GameObject[w + h];
			for (int i = 0; i < w; i++)
				room.walls[i] = Art("wall" + i, root, Cell(i - w / 2, -h / 2) + new Vector3(-TileW / 4, TileH / 4, 0), 128, 160);
			for (int j = 0; j < h; j++)
				room.walls[w + j] = Art("wall" + (w + j), root, Cell(w / 2, j - h / 2) + new Vector3(TileW / 4, TileH / 4, 0), 128, 160);
			// one prop a tile, row by row from the top-left (the index RoomBehaviour uses)
			room.props = new GameObject[w * h];
			for (int r = 0; r < h; r++)
				for (int c = 0; c < w; c++)
					room.props[r * w + c] = Art("prop" + (r * w + c), root, Cell(c - w / 2, r - h / 2), 128, 128);
			room.underhang = Art("underhang", root, Vector3.zero, span * 256, span * 192);
			Scene.Add<RoofBehaviour>(Art("roof", root, Vector3.zero, span * 256, span * 192));
			return root;
		}

		/// <summary>A child "blockedTiles" (shown in build view) marking columns fromCol..toCol of row dr.</summary>
		static void Blocked(GameObject room, int fromCol, int toCol, int dr)
		{
			GameObject blocked = Scene.Obj("blockedTiles", room, false);
			for (int dc = fromCol; dc <= toCol; dc++)
				Art("blocked" + (dc - fromCol), blocked, Cell(dc, dr), 256, 192);
		}

		static readonly string[] Layers = { "hair", "clothes", "bodyFG", "bodyBG", "eyes", "hairUp", "clothesUp", "bodyFGUp", "bodyBGUp" };

		static GameObject Person(string name, bool adult)
		{
			// six frames of 64 x 100 px: idle, walk, walk, work_stand, sleep, work_sat; the layers share them
			GameObject root = Root(name, 6 * 64, 100);
			Frames(root, 6, 64, 100).scaleDown = true;
			Box(root, 0.64f, 1f);		// one frame; AnimLookup scales the person to 2/3
			foreach (string layer in Layers)		// active: their AnimLookups must wake with the person
				Scene.Add<AnimLookup>(Art(layer, root, Vector3.zero, 6 * 64, 100)).frameRects = new List<Rect>();
			Art("highlight", root, Vector3.zero, 64, 100);
			if (!adult)
			{
				Scene.Add<ChildBehaviour>(root);
				return root;
			}
			Art("baby", root, new Vector3(0.2f, -0.1f, 0), 32, 32);
			GameObject bubble = Art("thoughtBubble", root, new Vector3(0.4f, 0.8f, 0), 64, 64);
			Art("thought", bubble, Vector3.zero, 48, 48);
			ThoughtsBehaviour thoughts = Scene.Add<ThoughtsBehaviour>(bubble);
			thoughts.thoughtSleep = Scene.Sprite("thoughtSleep", 48, 48);
			thoughts.thoughtDate = Scene.Sprite("thoughtDate", 48, 48);
			thoughts.thoughtRelax = Scene.Sprite("thoughtRelax", 48, 48);

			PersonBehaviour person = Scene.Add<PersonBehaviour>(root);
			foreach (FieldInfo f in typeof(PersonBehaviour).GetFields())	// uniforms and body sheets
				if (f.FieldType == typeof(Sprite)) f.SetValue(person, Scene.Sprite(f.Name, 6 * 64, 100));
			person.unisexHairStyles = Hair("unisexHair", CharacterData.NUM_UNISEX_HAIRSTYLES);
			person.unisexHairUpStyles = Hair("unisexHairUp", CharacterData.NUM_UNISEX_HAIRSTYLES);
			person.maleHairStyles = Hair("maleHair", CharacterData.NUM_MALE_HAIRSTYLES);
			person.maleHairUpStyles = Hair("maleHairUp", CharacterData.NUM_MALE_HAIRSTYLES);
			person.femaleHairStyles = Hair("femaleHair", CharacterData.NUM_FEMALE_HAIRSTYLES);
			person.femaleHairUpStyles = Hair("femaleHairUp", CharacterData.NUM_FEMALE_HAIRSTYLES);
			return root;
		}

		static List<Sprite> Hair(string name, int count)
		{
			List<Sprite> list = new List<Sprite>();
			for (int i = 0; i < count; i++) list.Add(Scene.Sprite(name + i, 6 * 64, 100));
			return list;
		}

		/// <summary>A prefab root with blank art.</summary>
		static GameObject Root(string name, int w, int h, bool active = true)
		{
			GameObject root = Scene.Obj(name, null, active);
			Engine.MakePrefab(root);
			Scene.Add<SpriteRenderer>(root).sprite = Scene.Sprite(name, w, h);
			return root;
		}

		/// <summary>An object with a SpriteRenderer and blank art of w x h px.</summary>
		static GameObject Art(string name, GameObject parent, Vector3 pos, int w, int h, bool active = true)
		{
			GameObject go = Scene.Obj(name, parent, active);
			go.transform.localPosition = pos;
			Scene.Add<SpriteRenderer>(go).sprite = Scene.Sprite(name, w, h);
			return go;
		}

		/// <summary>An AnimLookup over the object's art, cut into n frames of w x h px side by side.</summary>
		static AnimLookup Frames(GameObject go, int n, int w, int h)
		{
			AnimLookup anim = Scene.Add<AnimLookup>(go);
			anim.frameRects = new List<Rect>();
			for (int i = 0; i < n; i++) anim.frameRects.Add(new Rect(i * w, 0, w, h));
			return anim;
		}

		static GameObject Bob(GameObject go, Vector3? from, Vector3? to)
		{
			TweenPosition tween = Scene.Add<TweenPosition>(go);
			if (from.HasValue) tween.from = from.Value;
			if (to.HasValue) tween.to = to.Value;
			tween.style = UITweener.Style.PingPong;
			tween.duration = 0.5f;
			return go;
		}

		/// <summary>Tappable: a BoxCollider of w x h local units.</summary>
		static void Box(GameObject go, float w, float h) { Scene.Add<BoxCollider>(go).size = new Vector3(w, h, 1f); }

		/// <summary>The local position of the tile dc columns and dr rows from a room's anchor.</summary>
		static Vector3 Cell(int dc, int dr) { return new Vector3(TileW / 2 * (dc + dr), TileH / 2 * (dc - dr), 0); }
	}
}
