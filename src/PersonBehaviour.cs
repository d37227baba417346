using UnityEngine;
using System.Collections.Generic;

public class PersonBehaviour : MonoBehaviour
{
	/// <summary>
	/// Update and SetActivity switch on these values, and rooms report their workActivity and
	/// otherActivity as values of this type.
	/// </summary>
	public enum CrewActivity
	{
		IDLE,
		WALKING_BETWEENROOMS,
		WALKING_INROOM,
		SLEEPING,
		WATCHING,
		PRIVATE_TIME,
		WORK_NAVIGATION,
		WORK_ENGINEER,
		WORK_MINING,
		WORK_PERFORMING,
		WORK_TEACHING,
		WORK_RESEARCH,
		NUM_ACTIVITIES
	}
	
	/// <summary>
	/// Values from UNEMPLOYED upward double as indices into CharacterData.jobExperience and
	/// jobRank, and GetJobByExperienceRank loops from 0 to NUM_JOBS - 1. UNSPECIFIED (-1) is what
	/// that method returns when no job qualifies.
	/// </summary>
	public enum CrewJob
	{
		UNSPECIFIED = -1,
		UNEMPLOYED,
		NAVIGATOR,
		ENGINEER,
		MINER,
		PERFORMER,
		TEACHER,
		RESEARCHER,
		NUM_JOBS
	}

	public enum CrewAptitude
	{
		ENGINEERING,
		NAVIGATION,
		MINING,
		RESEARCH,
		DIPLOMACY
	}

	/// <summary>
	/// Stages advance in several places. SetDating moves to DATING, and Update turns DATING into
	/// PARTNER after a time that depends on mutual interest. Leaving PRIVATE_TIME in SetActivity
	/// can start PREGNANT, Update turns PREGNANT into WITH_BABY after 0.75 game years, and
	/// CheckSpawnChild returns WITH_BABY to PARTNER or SINGLE after four years.
	/// </summary>
	public enum Relationship
	{
		SINGLE,
		DATING,
		PARTNER,
		PREGNANT,
		WITH_BABY
	}
	
	/// <summary>
	/// Speed in world units per second before the energy factor 0.9 + energy / 100 is applied.
	/// Energy 10 gives 1.5 × 1.0 = 1.5, and energy 0 gives 1.35.
	/// </summary>
	private const float WALK_SPEED = 1.5f;
	/// <summary>
	/// Condition threshold: an idle person above it heads to work, and a working person at or below
	/// it gives up and seeks recreation. The decay and regen rates below are condition points per
	/// second, so at the idle rate the drop from 100 to 25 takes 75 / 0.4 = 187.5 s.
	/// </summary>
	private const float WORK_UNTIL_CONDITION = 25.0f;
	private const float WORK_CONDITION_DECAY = 0.5f;
	private const float IDLE_CONDITION_DECAY = 0.4f;
	private const float SLEEP_CONDITION_REGEN = 1.0f;
	/// <summary>
	/// Experience per second per point of job compatibility. A compatibility of 44 earns 0.022 per
	/// second, so reaching the 290 cap in CheckPromotion takes about 13,200 s of work.
	/// </summary>
	private const float WORK_EXPERIENCE_RATE = 0.0005f;

	/// <summary>
	/// Scales negative world y into a sorting order, so figures lower on screen draw in front. For
	/// example, y = 2.3 gives (int)(-9.2) = -9.
	/// </summary>
	private const float renderSortMultiplier = 4.0f;

	public Sprite fgFeminineSprite;
	public Sprite fgUpSprite;

	// Uniform sprites
	public Sprite clothesUnemployed;
	public Sprite clothesUnemployedUp;
	public Sprite clothesNavigator;
	public Sprite clothesNavigatorUp;
	public Sprite clothesEngineer;
	public Sprite clothesEngineerUp;
	public Sprite clothesMiner;
	public Sprite clothesMinerUp;
	public Sprite clothesPerformer;
	public Sprite clothesPerformerUp;
	public Sprite clothesTeacher;
	public Sprite clothesTeacherUp;
	public Sprite clothesResearcher;
	public Sprite clothesResearcherUp;
	/// <summary>
	/// SetUniform uses the pregnancy clothes in place of the job uniform.
	/// </summary>
	public Sprite clothesPregnant;
	public Sprite clothesPregnantUp;
	
	// Hair sprites
	public List< Sprite > unisexHairStyles;
	/// <summary>
	/// SetHairStyle indexes these lists with hairStyle - 1. For the gendered lists it also
	/// subtracts CharacterData.NUM_UNISEX_HAIRSTYLES, so each Up list must match its front-facing
	/// list entry for entry.
	/// </summary>
	public List< Sprite > unisexHairUpStyles;
	public List< Sprite > maleHairStyles;
	public List< Sprite > maleHairUpStyles;
	public List< Sprite > femaleHairStyles;
	public List< Sprite > femaleHairUpStyles;

	/// <summary>
	/// Vertical lift between a tile's position and the person standing on it. Start copies it into
	/// m_tilePosOffset, and SetToPointInRoutine subtracts it to find the tile under the feet.
	/// </summary>
	public static float TILE_POSY_OFFSET = 0.5f;

	private Vector3 m_tilePosOffset;
	private UIManager m_uiManager;
	private ShipManager m_shipManager;
	private ObjectivesManager m_objectivesManager;
	private PeopleManager m_peopleManager;
	private InputManager m_inputManager;
	
	/// <summary>
	/// Two parallel renderer sets, down-facing and up-facing. SetUpDown turns one set on and the
	/// other off, and only the down set has eyes.
	/// </summary>
	private SpriteRenderer m_hairSprite;
	private SpriteRenderer m_clothesSprite;
	private SpriteRenderer m_bodyFGSprite;
	private SpriteRenderer m_bodyBGSprite;
	private SpriteRenderer m_eyesSprite;
	
	private SpriteRenderer m_hairUpSprite;
	private SpriteRenderer m_clothesUpSprite;
	private SpriteRenderer m_bodyFGUpSprite;
	private SpriteRenderer m_bodyBGUpSprite;

	private SpriteRenderer m_highlightSprite;
	private SpriteRenderer m_babySprite;

	/// <summary>
	/// m_baseAnims sits on the root object and serves only as the record of which way the figure
	/// faces. The other lookups are rebound by SetUpDown to whichever renderer set is visible, so
	/// PlayAnimation and SetFacing reach the visible layers.
	/// </summary>
	private AnimLookup m_baseAnims;
	private AnimLookup m_bgAnims;
	private AnimLookup m_fgAnims;

	private AnimLookup m_hairAnims;
	private AnimLookup m_clothesAnims;
	private AnimLookup m_eyesAnims;

	/// <summary>
	/// m_destinationRoom is set while walking and cleared by SetOccupyingRoom on arrival; m_inRoom
	/// is the room currently occupied. m_tilePath holds the remaining path, with the next step at
	/// index 0.
	/// </summary>
	private RoomBehaviour m_destinationRoom = null;
	private RoomBehaviour m_inRoom = null;
	private TileBehaviour m_currentTile = null;
	private TileBehaviour m_nextTile = null;
	private List< TileBehaviour > m_tilePath = null;

	/// <summary>
	/// Condition runs from 0 to 100. Start sets it to 100, DecayEnergy drains it and clamps it at
	/// 0, and sleeping refills it and clamps it at 100.
	/// </summary>
	private CrewActivity m_currentActivity = CrewActivity.IDLE;
	private float m_condition;
	/// <summary>
	/// Remembered bed tile, reused on later trips to sleeping quarters and saved to the character
	/// record as favouredSleepTile.
	/// </summary>
	private TileBehaviour m_sleepTile = null;

	/// <summary>
	/// m_workMode marks the current trip or stay as being for work. The WorkMode and RecreationMode
	/// setters stop both flags from being true after a setter call.
	/// </summary>
	private bool m_facingUp = false;
	private bool m_workMode = false;
	private bool m_recreationMode = false;

	private PersonBehaviour m_partner = null;
	/// <summary>
	/// ProcessDeath sets this flag, and Update carries out the removal at the start of the
	/// following frame.
	/// </summary>
	private bool m_deadNextFrame = false;

	private ThoughtsBehaviour m_thoughts = null;
	/// <summary>
	/// Non-null while a promotion alert is waiting. It stops CheckPromotion from creating a second
	/// alert and stops AddJobExperienceForTime from adding experience.
	/// </summary>
	private CollectAlert m_collectAlert = null;

	/// <summary>
	/// GetDailyRoutineDurationSeconds caches these and SetToPointInRoutine reads them, so the
	/// former must run first for the resume arithmetic to use current values.
	/// </summary>
	private float m_pathDuration = 0.0f;
	private float m_workDuration = 0.0f;
	private float m_recDuration = 0.0f;
	private float m_sleepDuration = 0.0f;
	private float m_totalDayDuration = 0.0f;

	private CharacterData m_charData = null;
	/// <summary>
	/// Fractional game age, recomputed from birthDate every frame by UpdateAge.
	/// </summary>
	private float m_ageYears = 0.0f;
	
	/// <summary>
	/// Selection is split across frames. A press sets m_pendingSelection, a release turns it into
	/// m_selectNextTurn, and the next Update performs the selection; panning or zooming in between
	/// drops the pending press.
	/// </summary>
	private bool m_pendingSelection = false;
	private bool m_selectNextTurn = false;



	/// <summary>
	/// Finds the manager components on the main camera and the named child renderers, so the prefab
	/// needs children with exactly these names or the GetComponent calls fail. Each layer lookup
	/// gets scaleDown = false.
	/// </summary>
	void Awake()
	{
		m_uiManager = Camera.main.GetComponent< UIManager >();
		m_shipManager = Camera.main.GetComponent< ShipManager >();
		m_objectivesManager = Camera.main.GetComponent< ObjectivesManager >();
		m_peopleManager = Camera.main.GetComponent< PeopleManager >();
		m_inputManager = Camera.main.GetComponent< InputManager >();

		m_hairSprite = transform.Find( "hair" ).GetComponent< SpriteRenderer >();
		m_hairSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_clothesSprite = transform.Find( "clothes" ).GetComponent< SpriteRenderer >();
		m_clothesSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_bodyFGSprite = transform.Find( "bodyFG" ).GetComponent< SpriteRenderer >();
		m_bodyFGSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_bodyBGSprite = transform.Find( "bodyBG" ).GetComponent< SpriteRenderer >();
		m_bodyBGSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_eyesSprite = transform.Find( "eyes" ).GetComponent< SpriteRenderer >();
		m_eyesSprite.GetComponent< AnimLookup >().scaleDown = false;
		
		m_hairUpSprite = transform.Find( "hairUp" ).GetComponent< SpriteRenderer >();
		m_hairUpSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_clothesUpSprite = transform.Find( "clothesUp" ).GetComponent< SpriteRenderer >();
		m_clothesUpSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_bodyFGUpSprite = transform.Find( "bodyFGUp" ).GetComponent< SpriteRenderer >();
		m_bodyFGUpSprite.GetComponent< AnimLookup >().scaleDown = false;
		m_bodyBGUpSprite = transform.Find( "bodyBGUp" ).GetComponent< SpriteRenderer >();
		m_bodyBGUpSprite.GetComponent< AnimLookup >().scaleDown = false;
		
		m_highlightSprite = transform.Find( "highlight" ).GetComponent< SpriteRenderer >();
		// The highlight and baby renderers start hidden; ShowHighlight and the baby relationship
		// stages turn them on.
		m_highlightSprite.gameObject.SetActive( false );

		m_babySprite = transform.Find( "baby" ).GetComponent< SpriteRenderer >();
		m_babySprite.gameObject.SetActive( false );

		// These start bound to the down-facing set. Start then calls SetUpDown with force to bind
		// the set that matches m_facingUp.
		m_baseAnims = GetComponent< AnimLookup >();
		m_bgAnims = m_bodyBGSprite.GetComponent< AnimLookup >();
		m_fgAnims = m_bodyFGSprite.GetComponent< AnimLookup >();
		m_hairAnims = m_hairSprite.GetComponent< AnimLookup >();
		m_clothesAnims = m_clothesSprite.GetComponent< AnimLookup >();
		m_eyesAnims = m_eyesSprite.GetComponent< AnimLookup >();

		m_thoughts = transform.Find( "thoughtBubble" ).GetComponent< ThoughtsBehaviour >();
		m_thoughts.Hide();

		m_pathDuration = 0.0f;
		m_workDuration = 0.0f;
		m_recDuration = 0.0f;
		m_sleepDuration = 0.0f;
		m_totalDayDuration = 0.0f;
	}
	
	
	// Use this for initialization
	void Start()
	{
		// Start reads m_charData, so SetCharacterFromData must have been called by then. The
		// starting tile is the tile under the spawn position.
		m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
		m_currentActivity = CrewActivity.IDLE;
		m_condition = 100;
		m_tilePosOffset = new Vector3( 0, TILE_POSY_OFFSET, 0 );
		
		// Seeding the age with the year the attributes were last aged lets the following UpdateAge
		// call apply every whole year since then in one step. With a last update at 28 and a
		// current age of 30.4, attributes age by 2.
		m_ageYears = (float)m_charData.ageAttributesLastUpdated;
		UpdateAge();
		
		// Hack to make animation lookups work in this set up
		RegisterAnimation( "idle", new int[]{ 0 }, 1.0f );
		// Frame indices and frame times are registered on all nine layer lookups, up and down sets
		// alike, so SetUpDown can resume the same animation by name after switching sets.
		RegisterAnimation( "walk", new int[]{ 1, 2 }, 0.25f );
		RegisterAnimation( "work_stand", new int[]{ 3 }, 1.0f );
		RegisterAnimation( "work_sat", new int[]{ 5 }, 1.0f );
		RegisterAnimation( "sleep", new int[]{ 4 }, 1.0f );
		
		// Idle is started before SetUpDown because SetUpDown replays the currently active
		// animation name on the newly bound set.
		PlayAnimation( "idle" );
		SetUpDown( m_facingUp, true );

		m_pendingSelection = false;
		m_selectNextTurn = false;
		m_workMode = false;
		m_recreationMode = false;
	}
	
	
	// Update is called once per frame
	void Update()
	{
		// Death is carried out at the start of a frame. In order: the person is unregistered, the
		// prop under them is switched off, a child is spawned if one is due, a dating or partnered
		// partner is made single and saved, a marker is left on the tile, and the object is
		// destroyed. The early return keeps the rest of Update from touching the destroyed person.
		if ( m_deadNextFrame )
		{
			m_deadNextFrame = false;
			
			m_peopleManager.RemovePerson( this );
			m_inRoom.ActivatePropAtTile( m_currentTile, false );

			// Deal with pregnancy
			CheckSpawnChild();

			if ( m_partner != null )
			{
				// Partner is now single
				if ( m_partner.RelationshipStatus == Relationship.DATING || m_partner.RelationshipStatus == Relationship.PARTNER )
				{
					m_partner.m_charData.relationship = Relationship.SINGLE;
					m_partner.m_charData.partnerID = -1;
					SaveManager.RequestSaveCharacters( false );
				}
			}
			
			Instantiate( m_peopleManager.deathMarkerPrefab, m_currentTile.transform.position, m_peopleManager.deathMarkerPrefab.transform.rotation );
			Destroy( gameObject );
			return;
		}
		else if ( m_selectNextTurn )
		{
			// While the UI blocks input the selection is skipped but still cleared. An active room
			// overlay has its position confirmed before the person overlay is displayed.
			if ( !m_uiManager.IsUIBlocking() )
			{
				m_shipManager.DeselectActivePerson();
				m_shipManager.SetActivePerson( this );
				if ( m_uiManager.roomOverlay.gameObject.activeSelf )
				{
					m_shipManager.ConfirmRoomPosition();
				}
				m_uiManager.personOverlay.Display( this );
			}
			m_selectNextTurn = false;
		}
		else if ( m_pendingSelection && m_inputManager.Panning || m_inputManager.Zooming )
		{
			m_pendingSelection = false;
		}

		// Age advances every frame, but attributes only change when the whole-year part increases.
		UpdateAge();
		
		// Check relationship updates
		switch ( m_charData.relationship )
		{
			// Dating becomes a partnership once the game years since the stage began exceed 0.25 /
			// interest², where interest is the mean of both people's GetDatingInterestFraction
			// toward each other. A mean of 0.5 needs 1 year and 1.0 needs a quarter year; zero
			// interest gives an infinite threshold that is never passed.
			case Relationship.DATING:
				if ( m_partner != null )
				{
					float fractionalYears = TimeManager.GetGameFractionalYearsSinceTimestamp( m_charData.relationshipStageStartedTime );
					float interestFraction = ( GetDatingInterestFraction( m_partner ) + m_partner.GetDatingInterestFraction( this ) ) * 0.5f;
					
					if ( fractionalYears > 0.25f / ( interestFraction * interestFraction ) )
					{
						m_charData.relationship = Relationship.PARTNER;
						m_charData.relationshipStageStartedTime = TimeManager.GetCurrentTimeWithOffset();
						m_charData.agePregnancyLastChecked = (int)m_ageYears;
						m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.NEW_RELATIONSHIP );
						
						SaveManager.RequestSaveCharacters( false );
					}
				}
				break;
			// Pregnancy lasts 0.75 game years. The birth shows the baby sprite, restores the job
			// uniform through SetUniform, restarts the stage clock and reports both objective
			// events.
			case Relationship.PREGNANT:
				float timePregency = TimeManager.GetGameFractionalYearsSinceTimestamp( m_charData.relationshipStageStartedTime );
				if ( timePregency > 0.75f )
				{
					m_charData.relationship = Relationship.WITH_BABY;
					m_babySprite.gameObject.SetActive( true );
					SetUniform();
					m_charData.relationshipStageStartedTime = TimeManager.GetCurrentTimeWithOffset();
					m_charData.agePregnancyLastChecked = (int)m_ageYears;
					m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.NEW_RELATIONSHIP );
					m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.BABY_BORN );
				}
				break;
			// With a baby, CheckSpawnChild turns the baby into a separate child after four game
			// years.
			case Relationship.WITH_BABY:
				CheckSpawnChild();
				break;
			default:
				break;
		}
		
		// Update state machines and logic
		switch ( m_currentActivity )
		{
			// Idle drains condition at the idle rate and mood by 0.1 per second, floored at 0. The
			// room choice below is re-evaluated every idle frame until a walk or an occupation
			// changes the activity.
			case CrewActivity.IDLE: // Occupying rooms, but not sleeping
			default:
				DecayEnergy( IDLE_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.1f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				
				// Base MoveToRoom decision on role and condition
				if ( m_inRoom != null && m_inRoom.shopID == ShopManager.ShopID.ROOM_PRIVATE )
				{
					// Go to Sleeping Quarters
					if ( m_charData.relationship == Relationship.PREGNANT || m_charData.relationship == Relationship.WITH_BABY )
					{
						// Someone in private quarters who is pregnant or has a baby goes to the
						// nearest sleeping quarters. Otherwise the branch below sends them to the
						// nearest workplace for their job, or to recreation for jobs with no
						// workplace.
						MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING, null ), true, true );
						m_workMode = false;
					}
					else // Normal routine
					{
						m_workMode = true;
						
						switch ( m_charData.job )
						{
							case CrewJob.NAVIGATOR:
								// Go to Bridge
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_BRIDGE, null ), true, true );
								break;
							case CrewJob.ENGINEER:
								// Go to Engine
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_ENGINE, null ), true, true );
								break;
							case CrewJob.MINER:
								// Go to Mine
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_MINE, null ), true, true );
								break;
							case CrewJob.PERFORMER:
								// Go to Club
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLUB, null ), true, true );
								break;
							case CrewJob.TEACHER:
								// Go to Class
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLASS, null ), true, true );
								break;
							case CrewJob.RESEARCHER:
								// Go to Lab
								MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_LAB, null ), true, true );
								break;
							default:
								SeekRecreation();
								break;
						}
					}
				}
				else if ( m_condition > WORK_UNTIL_CONDITION && m_charData.relationship != Relationship.PREGNANT && m_charData.relationship != Relationship.WITH_BABY && !m_charData.wasOnDate )
				{
					// Outside private quarters, work is chosen only when condition is above 25,
					// there is no pregnancy or baby, and no date has just taken place. Otherwise
					// the person stays idle, and once condition reaches 0 the next move is left to
					// DecayEnergy.
					m_workMode = true;
					
					switch ( m_charData.job )
					{
						case CrewJob.NAVIGATOR:
							// Go to Bridge
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_BRIDGE, null ), true, true );
							break;
						case CrewJob.ENGINEER:
							// Go to Engine
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_ENGINE, null ), true, true );
							break;
						case CrewJob.MINER:
							// Go to Mine
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_MINE, null ), true, true );
							break;
						case CrewJob.PERFORMER:
							// Go to Club
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLUB, null ), true, true );
							break;
						case CrewJob.TEACHER:
							// Go to Class
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLASS, null ), true, true );
							break;
						case CrewJob.RESEARCHER:
							// Go to Lab
							MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_LAB, null ), true, true );
							break;
						// Unemployed and unlisted jobs have no workplace, so work mode is dropped
						// before seeking recreation.
						default:
							m_workMode = false;
							SeekRecreation();
							break;
					}
				}
				
				break;
			// Walking between rooms moves toward the next path tile, raised by the tile offset, at
			// the energy-adjusted speed and re-sorts by y each frame. Condition drains at the idle
			// rate only while a destination exists.
			case CrewActivity.WALKING_BETWEENROOMS:
				if ( m_destinationRoom != null )
				{
					if ( m_nextTile == null )
					{
						Debug.Log( "Walking to room, had a null next tile..." );
						MoveToAlternativeRoom();
						break;
					}
					Vector3 delta = ( m_nextTile.transform.position - transform.position + m_tilePosOffset );
					
					delta.z = 0;
					delta.Normalize();
					
					transform.position += delta * ( Time.deltaTime * ( WALK_SPEED * ( 0.9f + GetAptitude( CharacterData.Aptitude.ENERGY ) / 100.0f ) ) );
					SetRenderLayer( (int)( -transform.position.y * renderSortMultiplier ) );
					
					// A step counts as reached within 0.1 units. The tile just left is released
					// only if this person held it, the new one is claimed only if it is free, and
					// the path is popped; an empty path means arrival, and a tile inside the room
					// must then be chosen.
					if ( Vector2.Distance( new Vector2( transform.position.x, transform.position.y ), new Vector2( m_nextTile.transform.position.x, m_nextTile.transform.position.y + m_tilePosOffset.y ) ) < 0.1f )
					{
						// Remove this occupation and set occupying the next tile
						if ( m_currentTile.OccupiedBy == this )
						{
							m_currentTile.OccupiedBy = null;
						}
						
						m_currentTile = m_nextTile;
						
						if ( m_currentTile.OccupiedBy == null )
						{
							m_currentTile.OccupiedBy = this;
						}
						
						if ( m_tilePath.Count > 0 )
						{
							m_tilePath.RemoveAt( 0 );
						}
						
						if ( m_tilePath.Count > 0 )
						{
							m_nextTile = m_tilePath[ 0 ];
							// A path step that has vanished or become unpathable mid-walk makes
							// the person give up this room and look for another of the same type.
							if ( m_nextTile == null )
							{
								Debug.LogWarning( "Next tile in path is null?!?" );
								MoveToAlternativeRoom();
							}
							else if ( !m_nextTile.Pathable )
							{
								Debug.LogWarning( "Next tile in path is no longer pathable!" );
								MoveToAlternativeRoom();
							}
						}
						else
						{
							// Check destination (may have become unusable/unreachable) while we were walking
							if ( m_destinationRoom.BeingMoved )
							{
								// Go to alternative
								MoveToAlternativeRoom();
							}
							else
							{
								// Determine next tile to sit/stand at
								m_nextTile = null;
								// First, check if we are sleeping and we already have a regular tile to lie on
								if ( m_destinationRoom.otherActivity == CrewActivity.SLEEPING && m_sleepTile != null && m_destinationRoom.IsGridLocationWithinRoom( m_sleepTile.gridCol, m_sleepTile.gridRow ) && ( m_sleepTile.OccupiedBy == null || m_sleepTile.OccupiedBy == this ) )
								{
									// The remembered bed is reused only if it still lies inside
									// this room's grid and is free or already held by this person.
									m_nextTile = m_sleepTile;
								}
								else if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB && !m_workMode && m_partner != null && m_partner.InRoom == m_destinationRoom )
								{
									// Look for an unoccupied neighbour of our partner
									int pairingIndex = m_destinationRoom.BaseTiles.IndexOf( m_partner.CurrentTile );
									
									// A visitor who is not working, entering a club where their
									// partner already is, tries the BaseTiles entries roomWidth
									// before and after the partner's tile and takes the first that
									// is free and has a prop. With roomWidth 3 and the partner at
									// index 4, index 1 is tried and then index 7.
									int leftIndex = pairingIndex - m_destinationRoom.roomWidth;
									int rightIndex = pairingIndex + m_destinationRoom.roomWidth;
									
									if ( leftIndex >= 0 )
									{
										if ( !m_destinationRoom.BaseTiles[ leftIndex ].AnyOccupant() || m_destinationRoom.BaseTiles[ leftIndex ].OccupiedBy == this )
										{
											if ( m_destinationRoom.props[ leftIndex ] != null )
											{
												m_nextTile = m_destinationRoom.BaseTiles[ leftIndex ];
											}
										}
									}
									
									if ( m_nextTile == null && rightIndex < m_destinationRoom.roomWidth * m_destinationRoom.roomHeight )
									{
										if ( !m_destinationRoom.BaseTiles[ rightIndex ].AnyOccupant() || m_destinationRoom.BaseTiles[ rightIndex ].OccupiedBy == this )
										{
											if ( m_destinationRoom.props[ rightIndex ] != null )
											{
												m_nextTile = m_destinationRoom.BaseTiles[ rightIndex ];
											}
										}
									}
								}
								else if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_PRIVATE )
								{
									// Private quarters use BaseTiles[4].
									m_nextTile = m_destinationRoom.BaseTiles[ 4 ];
								}
								// Otherwise the first occupiable tile that is free or already this
								// person's wins, scanning in BaseTiles order.
								if ( m_nextTile == null )
								{
									for ( int i = 0; i < m_destinationRoom.BaseTiles.Count; i++ )
									{
										TileBehaviour testTile = m_destinationRoom.BaseTiles[ i ];
										
										if ( m_destinationRoom.IsTileOccupiable( testTile ) )
										{
											if ( testTile.OccupiedBy == null || testTile.OccupiedBy == this )
											{
												// Staff only use the staff tile in clubs and classes, everyone else skips it
												if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB || m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLASS )
												{
													// The staff-tile test runs after the occupancy test.
													// A worker whose index 5 tile is taken therefore
													// finds no tile here and moves on to another room.
													if ( ( m_workMode && i != 5 ) || ( !m_workMode && i == 5 ) )
													{
														Debug.LogWarning( "do not place on club/class tile " + i );
														continue;
													}
												}
												
												m_nextTile = testTile;
												break;
											}
										}
									}
								}
								
								// Without a usable tile the person is treated as being in the full
								// room and tries the nearest other room of that type. Failing
								// that, a full club sends them to sleeping quarters and any other
								// room sends them to recreation.
								if ( m_nextTile != null )
								{
									SetActivity( CrewActivity.WALKING_INROOM );
								}
								else
								{
									RoomBehaviour alternativeRoom = m_shipManager.GetNearestRoomToPos( transform.position, m_destinationRoom.shopID, m_destinationRoom );
									if ( alternativeRoom != null )
									{
										m_inRoom = m_destinationRoom;
										MoveToRoom( alternativeRoom );
									}
									else
									{
										m_inRoom = m_destinationRoom;
										if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
										{
											RoomBehaviour nearestSleepingQuarters = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
											MoveToRoom( nearestSleepingQuarters );
										}
										else
										{
											SeekRecreation();
										}
									}
								}
							}
						}
						
						// Turn to face the next tile
						if ( m_nextTile != null )
						{
							// Facing follows the sign of the offset to the next tile; when x or y
							// is exactly equal, that axis is left unchanged.
							if ( m_nextTile.transform.position.y < transform.position.y )
							{
								SetUpDown( false );
							}
							else if ( m_nextTile.transform.position.y > transform.position.y )
							{
								SetUpDown( true );
							}
							
							if ( ( m_nextTile.transform.position.x - transform.position.x )<  0 )
							{
								if ( m_baseAnims.FacingRight ) { SetFacing( false ); }
							}
							else if ( ( m_nextTile.transform.position.x - transform.position.x ) > 0 )
							{
								if ( !m_baseAnims.FacingRight ) { SetFacing( true ); }
							}
						}
						else
						{
							Debug.LogWarning( "Could not find a next tile!!!" );
						}
					}
					
					DecayEnergy( IDLE_CONDITION_DECAY );
				}
				break;
			// In-room walking heads for one target tile. If none is set, the room's anchor is used
			// when it is pathable and not already underfoot; otherwise any pathable tile is used.
			case CrewActivity.WALKING_INROOM:
				if ( m_nextTile == null )
				{
					Debug.Log( "Walking IN room, had a null next tile..." );
					if ( m_destinationRoom.AnchorTile.Pathable && m_currentTile != m_destinationRoom.AnchorTile  )
					{
						m_nextTile = m_destinationRoom.AnchorTile;
					}
					else
					{
						m_nextTile = m_destinationRoom.GetAnyPathableTile();
					}
				}
				
				Vector3 nextPos = ( m_nextTile.transform.position + m_tilePosOffset );
				
				// A worker in a club aims half a unit higher, matching, at unit scale, the extra
				// height MoveToRoom gives a performer.
				if ( m_workMode && m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
				{
					nextPos += new Vector3( 0, 0.5f, 0 );
				}
				
				Vector3 deltaD = nextPos - transform.position;
				
				deltaD.z = 0;
				deltaD.Normalize();
				
				transform.position += deltaD *	( Time.deltaTime * ( WALK_SPEED * ( 0.9f + GetAptitude( CharacterData.Aptitude.ENERGY ) / 100.0f ) ) );
				SetRenderLayer( (int)( -transform.position.y * renderSortMultiplier ) );
				// Arrival is a 2D distance under 0.1 with z ignored. The old tile is released
				// before the new tile is checked.
				if ( Vector2.Distance( new Vector2( transform.position.x, transform.position.y ), nextPos ) < 0.1f )
				{
					
					// Leave old tile
					if ( m_currentTile.OccupiedBy == this )
					{
						m_currentTile.OccupiedBy = null;
					}
					
					// Move to destination
					m_currentTile = m_nextTile;
					m_nextTile = null;
					
					// Outside private quarters, a tile found occupied by anyone, children
					// included, is abandoned. The room is rescanned with the same staff-tile rule,
					// and if nothing is free the person moves to the nearest other room of this
					// type or to recreation.
					if ( m_currentTile.AnyOccupant() && m_destinationRoom.shopID != ShopManager.ShopID.ROOM_PRIVATE )
					{
						Debug.Log( "Reached occupied tile, must find another" );
						// Check the rest of the room
						for ( int i = 0; i < m_destinationRoom.BaseTiles.Count; i++ )
						{
							TileBehaviour testTile = m_destinationRoom.BaseTiles[ i ];
							
							if ( m_destinationRoom.IsTileOccupiable( testTile ) )
							{
								if ( !testTile.AnyOccupant() || ( testTile.OccupiedByChild == null && testTile.OccupiedBy == this ) )
								{
									// Replicate walking into room logic of skipping tiles with incompatible sit/stand
									if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB || m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLASS )
									{
										if ( ( m_workMode && i != 5 ) || ( !m_workMode && i == 5 ) )
										{
											Debug.LogWarning( "do not place on club/class tile " + i );
											continue;
										}
									}
									
									Debug.Log( "-Found a new tile to occupy" );
									m_nextTile = testTile;
									// Better than just determining all this on re-arrival, because person could already be walking when the next tile becomes occupied...
									if ( m_nextTile.transform.position.y < transform.position.y )
									{
										SetUpDown( false );
									}
									else if ( m_nextTile.transform.position.y > transform.position.y )
									{
										SetUpDown( true );
									}
									
									if ( ( m_nextTile.transform.position.x - transform.position.x ) < 0 )
									{
										if ( m_baseAnims.FacingRight ) { SetFacing( false ); }
									}
									else if ( ( m_nextTile.transform.position.x - transform.position.x ) > 0 )
									{
										if ( !m_baseAnims.FacingRight ) { SetFacing( true ); }
									}
									
									// SetActivity with the current activity and no reset does
									// nothing, so this only sets the new target and walking
									// continues next frame.
									SetActivity( CrewActivity.WALKING_INROOM );
									break;
								}
							}
						}
						
						if ( m_nextTile == null )
						{
							Debug.Log( "-Could not find a new tile!" );
							m_inRoom = m_destinationRoom;
							RoomBehaviour nextBestRoom = m_shipManager.GetNearestRoomToPos( transform.position, m_inRoom.shopID, m_inRoom );
							if ( nextBestRoom != null )
							{
								MoveToRoom( nextBestRoom );
							}
							else
							{
								SeekRecreation();
							}
						}
					}
					else
					{
						// Occupation legit
						m_currentTile.OccupiedBy = this;
						// Occupying the room ends the walk. SetOccupyingRoom then chooses work,
						// sleep, idle or the room's other activity and clears the destination.
						SetOccupyingRoom( m_destinationRoom );
					}
				}
				
				DecayEnergy( IDLE_CONDITION_DECAY );
				break;
			// Each work activity adds experience to its own job's slot at WORK_EXPERIENCE_RATE ×
			// compatibility per second, checks for promotion and drains condition at the work
			// rate. It also lowers mood, floored at 0: by 0.2 per second here and for research,
			// 0.3 for navigation and engineering, and 0.1 for performing and teaching.
			case CrewActivity.WORK_MINING:
				
				m_charData.jobExperience[ (int)CrewJob.MINER ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.MINER );
				CheckPromotion();
				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.2f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			case CrewActivity.WORK_NAVIGATION:
				
				m_charData.jobExperience[ (int)CrewJob.NAVIGATOR ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.NAVIGATOR );
				CheckPromotion();
				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.3f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			case CrewActivity.WORK_ENGINEER:

				m_charData.jobExperience[ (int)CrewJob.ENGINEER ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.ENGINEER );
				CheckPromotion();
				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.3f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			case CrewActivity.WORK_PERFORMING:

				m_charData.jobExperience[ (int)CrewJob.PERFORMER ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.PERFORMER );
				CheckPromotion();
				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.1f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			case CrewActivity.WORK_TEACHING:

				m_charData.jobExperience[ (int)CrewJob.TEACHER ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.TEACHER );
				CheckPromotion();
				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.1f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			case CrewActivity.WORK_RESEARCH:
				
				m_charData.jobExperience[ (int)CrewJob.RESEARCHER ] += Time.deltaTime * WORK_EXPERIENCE_RATE * GetJobCompatibility( CrewJob.RESEARCHER );
				CheckPromotion();

				DecayEnergy( WORK_CONDITION_DECAY );
				m_charData.mood -= Time.deltaTime * 0.2f;
				if ( m_charData.mood < 0 )
				{
					m_charData.mood = 0;
				}
				break;
			// Sleep refills condition at 1 point per second, so a full night from 0 takes 100 s.
			// On waking, a person aged 80 or more gets one death check, condition is clamped to
			// 100 and recreation mode ends.
			case CrewActivity.SLEEPING:
				if ( m_condition >= 100.0f )
				{
					if ( m_ageYears >= 80.0f )
					{
						DeathCheck( 1 );
					}
					
					m_condition = 100.0f;
					m_recreationMode = false;
					SetActivity( CrewActivity.IDLE );
					// The wake time is written to the saved record only when character save data
					// is loaded.
					if ( SaveManager.CharactersData != null )
					{
						SaveManager.CharactersData.GetCharacterByID( m_charData.id ).lastWokeTime = TimeManager.GetCurrentTimeWithOffset();
						SaveManager.RequestSaveCharacters( false );
					}
				}
				else
				{
					m_condition += Time.deltaTime * SLEEP_CONDITION_REGEN;
				}
				break;
			case CrewActivity.PRIVATE_TIME:
				DecayEnergy( WORK_CONDITION_DECAY );
				// Private time raises mood by 1.5 per second, while using work-rate
				// energy.
				m_charData.mood += Time.deltaTime * 1.5f;
				break;
			case CrewActivity.WATCHING:
				DecayEnergy( IDLE_CONDITION_DECAY );
				// Only enjoy the club if it is staffed
				if ( m_inRoom.GetIsRoomStaffed() )
				{
					m_charData.mood += Time.deltaTime * 0.75f;
				}
				break;
		}
	}

	/// <summary>
	/// Reroutes away from the current destination, trying the nearest other room of the same type
	/// first. Failing that, the person is treated as being in the destination: a club sends them to
	/// sleeping quarters and any other room type sends them to recreation.
	/// </summary>
	void MoveToAlternativeRoom()
	{
		RoomBehaviour alternativeRoom = m_shipManager.GetNearestRoomToPos( transform.position, m_destinationRoom.shopID, m_destinationRoom );
		if ( alternativeRoom != null )
		{
			MoveToRoom( alternativeRoom );
		}
		else
		{
			// Wander somewhere (reset and continue)
			m_inRoom = m_destinationRoom;
			
			if ( m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
			{
				RoomBehaviour nearestSleepingQuarters = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
				MoveToRoom( nearestSleepingQuarters );
			}
			else
			{
				SeekRecreation();
			}
		}
	}

	void OnMouseDown()
	{
		m_pendingSelection = true;
	}
	
	/// <summary>
	/// On release, any UI cancel in progress is broken, and the selection itself is left to the
	/// next Update.
	/// </summary>
	void OnMouseUp()
	{
		if ( m_pendingSelection )
		{
			m_uiManager.BreakUICancel();
			
			if ( !m_uiManager.IsUIBlocking() )
			{
				Debug.Log( "Prepare to select character" );
				m_selectNextTurn = true;
			}
		}
	}
	
	/// <summary>
	/// Applies decay per second scaled by frame time, in three bands. Above 25 it only drains. From
	/// 25 down to just above 0 it drains and sends a person working in work mode to recreation with
	/// a relax thought. At 0 or below it clamps to 0 and handles sleep.
	/// </summary>
	void DecayEnergy( float decayFactor )
	{
		if ( m_condition > WORK_UNTIL_CONDITION )
		{
			m_condition -= Time.deltaTime * decayFactor;
		}
		else if ( m_condition > 0 )
		{
			m_condition -= Time.deltaTime * decayFactor;
			if ( IsActivityAJob( m_currentActivity ) && m_workMode )
			{
				SeekRecreation();
				m_thoughts.Show( ThoughtsBehaviour.ThoughtType.RELAX );
			}
		}
		else
		{
			m_condition = 0;

			// Sleeping quarters and private quarters both let the person sleep where they are, but
			// only sleeping quarters record the tile as the favoured bed and save it.
			bool sleepInPlace = m_inRoom && m_inRoom.shopID == ShopManager.ShopID.ROOM_SLEEPING;
			bool privateInPlace = m_inRoom && m_inRoom.shopID == ShopManager.ShopID.ROOM_PRIVATE;
			bool boundForNonSleeping = m_destinationRoom != null && m_destinationRoom.shopID != ShopManager.ShopID.ROOM_SLEEPING;
			bool boundForNonPrivate = m_destinationRoom != null && m_destinationRoom.shopID != ShopManager.ShopID.ROOM_PRIVATE;
			
			if ( boundForNonPrivate && !privateInPlace )
			{
			}
			else if ( sleepInPlace || privateInPlace )
			{
				if ( m_currentActivity != CrewActivity.SLEEPING )
				{
					SetActivity( CrewActivity.SLEEPING );
					
					if ( sleepInPlace )
					{
						m_sleepTile = m_currentTile;
						
						// Store in character data
						TileData tileData = new TileData();
						
						tileData.tilePos = m_sleepTile.transform.position;
						tileData.gridCol = m_sleepTile.gridCol;
						tileData.gridRow = m_sleepTile.gridRow;
						
						SaveManager.CharactersData.GetCharacterByID( ID ).favouredSleepTile = tileData;
						SaveManager.RequestSaveCharacters( false );
						
						Debug.Log( m_charData.forename + " now sleeping at (" + m_sleepTile.gridCol + ", " + m_sleepTile.gridRow + ")" );
					}
				}
			}
			else if ( !boundForNonSleeping )
			{
				// Go to the nearest bedroom
				RoomBehaviour origSleepingQuarters = null;
				// When tired outside a bed room, the person heads for the sleeping quarters that
				// contain their remembered bed, or the nearest quarters if there is none, and
				// shows a sleep thought.
				if ( m_sleepTile != null )
				{
					origSleepingQuarters = m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.ROOM_SLEEPING, m_sleepTile.gridCol, m_sleepTile.gridRow );
				}
				else
				{
					origSleepingQuarters = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
				}
				MoveToRoom( origSleepingQuarters );
				m_thoughts.Show( ThoughtsBehaviour.ThoughtType.SLEEP );
			}
		}
	}
	
	/// <summary>
	/// Always leaves work mode. With no recreational rooms, the person idles in sleeping quarters,
	/// or heads there unless already bound for another non-sleeping room. Otherwise the reachable
	/// recreation room with the shortest path is chosen, and idling is the fallback when none can
	/// be reached.
	/// </summary>
	void SeekRecreation()
	{
		m_workMode = false;
		List< RoomBehaviour > recRooms = m_shipManager.GetAllRecreationalRooms();
		if ( recRooms.Count == 0 )
		{
			// Stand around
			bool alreadyInSleeping = m_inRoom && m_inRoom.shopID == ShopManager.ShopID.ROOM_SLEEPING;
			bool boundForNonSleeping = m_destinationRoom != null && m_destinationRoom.shopID != ShopManager.ShopID.ROOM_SLEEPING;
			
			if ( alreadyInSleeping )
			{
				SetActivity( CrewActivity.IDLE, true );
			}
			else if ( !boundForNonSleeping )
			{
				MoveToRoom( m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING ) );
			}
		}
		else
		{
			// A lost current tile is recovered from the position, and a deck tile is replaced by
			// the tile below it. MoveToRoom, GetDailyRoutineDurationSeconds and
			// SetToPointInRoutine repeat the same recovery.
			if ( m_currentTile == null )
			{
				Debug.LogError( "Person current tile is null!!" );
				m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
				if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
				{
					m_currentTile = m_currentTile.TileBelow;
				}
			}
			
			int minPath = System.Int32.MaxValue;
			RoomBehaviour nearestRec = null;
			foreach( RoomBehaviour recRoom in recRooms )
			{
				// Nearest is measured in path tiles, not straight-line distance. An unreachable
				// room gives an empty path of count 0 and is passed over.
				int recPath = m_shipManager.GetPathFromTileToTile( m_currentTile, recRoom.AnchorTile ).Count;
				if ( recPath > 0 && recPath < minPath )
				{
					nearestRec = recRoom;
					minPath = recPath;
				}
			}
			if ( nearestRec != null )
			{
				MoveToRoom( nearestRec );
			}
			else
			{
				SetActivity( CrewActivity.IDLE, true );
			}
		}
	}

	/// <summary>
	/// Ages attributes by the whole years crossed since the last call. Going from 29.9 to 30.1
	/// calls AgeAttributes(1), while a rise within one year calls nothing.
	/// </summary>
	private void UpdateAge()
	{
		// If new age is > old age, age the attributes
		int oldAge = (int)m_ageYears;
		m_ageYears = TimeManager.GetGameFractionalYearsSinceTimestamp( m_charData.birthDate );
		int yearsOlder = (int)m_ageYears - oldAge;
		
		if ( yearsOlder > 0 )
		{
			m_charData.AgeAttributes( yearsOlder );
		}
	}

	// Mark tiles as occupied by this character
	void SetOccupyingRoom( RoomBehaviour newRoom, bool allowSleep = true, bool restartActivity = false )
	{
		// Remove from previous
		if ( newRoom != null && m_inRoom != null )
		{
			// The old room is left only when a new one is given. Passing null clears m_inRoom
			// without removing the occupant from the old room.
			m_inRoom.RemoveOccupant( this );
		}
		// Assign to new
		m_inRoom = newRoom;
		if ( m_inRoom != null )
		{
			Debug.Log( Forename + " enter room " + m_inRoom.shopID.ToString() );
			
			// allowSleep stays true only when condition is 0 or below. A rested person entering
			// sleeping quarters therefore idles instead of sleeping, and only an exhausted sleeper
			// has the bed tile recorded.
			if ( allowSleep && m_condition > 0 )
			{
				allowSleep = false;
			}
			
			m_inRoom.AddOccupant( this );
			
			// Occupying any room switches ShipManager out of assignment mode.
			if ( m_shipManager.AssignmentMode )
			{
				m_shipManager.AssignmentMode = false;
			}
			
			// Work mode takes the room's work activity. Otherwise, sleeping quarters mean sleep
			// when exhausted and idle when not. Any other room means idle for an employed, rested
			// person with no recent date, so Update sends them to work; everyone else takes the
			// room's other activity in recreation mode.
			if ( m_workMode )
			{
				Debug.Log( Forename + " start work" );
				SetActivity( m_inRoom.workActivity, allowSleep, restartActivity );
			}
			else if ( m_inRoom.otherActivity == CrewActivity.SLEEPING )
			{
				Debug.Log( Forename + " at sleeping quarters" );
				// Sleep only if knackered
				if ( m_condition <= 0 )
				{
					SetActivity( m_inRoom.otherActivity, allowSleep, restartActivity );
					Debug.Log( Forename + " sleep" );
				}
				else
				{
					m_recreationMode = true;
					SetActivity( CrewActivity.IDLE, false, restartActivity );
					Debug.Log( Forename + " idle at bed" );
				}
			}
			else
			{
				// Hang around
				Debug.Log( Forename + " hang out here" );
				
				if ( m_charData.job != CrewJob.UNEMPLOYED && m_condition > WORK_UNTIL_CONDITION && !m_charData.wasOnDate )
				{
					// Go back to work
					SetActivity( CrewActivity.IDLE, false, restartActivity );
				}
				else
				{
					m_recreationMode = true;
					SetActivity( m_inRoom.otherActivity, allowSleep, restartActivity );
				}
			}
			
			if ( allowSleep )
			{
				if ( m_inRoom.otherActivity == CrewActivity.SLEEPING )
				{
					m_sleepTile = m_currentTile;
					
					// Store in character data
					TileData tileData = new TileData();
					
					tileData.tilePos = m_sleepTile.transform.position;
					tileData.gridCol = m_sleepTile.gridCol;
					tileData.gridRow = m_sleepTile.gridRow;
					
					SaveManager.CharactersData.GetCharacterByID( ID ).favouredSleepTile = tileData;
					
					Debug.Log( m_charData.forename + " now sleeping at (" + m_sleepTile.gridCol + ", " + m_sleepTile.gridRow + ")" );
				}
			}
			
			// The tile underfoot is saved as lastTile each time a room is occupied, and
			// SetToPointInRoutine reads it back when resuming sleep.
			TileData newTileData = new TileData();
			
			newTileData.tilePos = m_currentTile.transform.position;
			newTileData.gridCol = m_currentTile.gridCol;
			newTileData.gridRow = m_currentTile.gridRow;
			
			m_charData.lastTile = newTileData;
			
			SaveManager.RequestSaveCharacters( false );
		}
		// The walk target and destination are cleared even when newRoom is null.
		m_nextTile = null;
		m_destinationRoom = null;
	}

	/// <summary>
	/// Releases the room slot and the current tile; the tile is cleared regardless of who holds it.
	/// </summary>
	void LeaveCurrentRoom()
	{
		if ( m_inRoom )
		{
			m_inRoom.RemoveOccupant( this );
		}
		if ( m_currentTile )
		{
			m_currentTile.OccupiedBy = null;
		}
	}
	
	/// <summary>
	/// Every renderer in both facing sets, plus the eyes, the baby and the thought bubble, gets the
	/// same order, so the layers of one figure sort together against other figures.
	/// </summary>
	void SetRenderLayer( int order )
	{
		m_hairSprite.sortingOrder = order;
		m_hairUpSprite.sortingOrder = order;
		m_clothesSprite.sortingOrder = order;
		m_clothesUpSprite.sortingOrder = order;
		m_bodyFGSprite.sortingOrder = order;
		m_bodyFGUpSprite.sortingOrder = order;
		m_bodyBGSprite.sortingOrder = order;
		m_bodyBGUpSprite.sortingOrder = order;
		m_eyesSprite.sortingOrder = order;
		m_babySprite.sortingOrder = order;

		m_thoughts.SetRenderOrder( order );
	}

	/// <summary>
	/// Registers on all nine layer lookups, unlike PlayAnimation, which reaches only the currently
	/// bound set.
	/// </summary>
	void RegisterAnimation( string name, int[] frames, float frameTime )
	{
		m_bodyBGSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_bodyFGSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_hairSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_clothesSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_eyesSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		
		m_bodyBGUpSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_bodyFGUpSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_hairUpSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
		m_clothesUpSprite.GetComponent< AnimLookup >().RegisterAnimation( name, frames, frameTime );
	}
	
	/// <summary>
	/// Plays on the five currently bound lookups; the root m_baseAnims is not played.
	/// </summary>
	void PlayAnimation( string animName )
	{
		m_bgAnims.PlayAnimation( animName );
		m_fgAnims.PlayAnimation( animName );
		m_hairAnims.PlayAnimation( animName );
		m_clothesAnims.PlayAnimation( animName );
		m_eyesAnims.PlayAnimation( animName );
	}
	
	void SetFacing( bool faceRight )
	{
		m_baseAnims.FacingRight = faceRight;
		m_bgAnims.FacingRight = faceRight;
		m_fgAnims.FacingRight = faceRight;
		
		m_hairAnims.FacingRight = faceRight;
		m_clothesAnims.FacingRight = faceRight;
		m_eyesAnims.FacingRight = faceRight;
	}

	/// <summary>
	/// Swaps renderer sets only when the direction changes or force is set. The active animation
	/// name is read before the lookups are rebound and replayed afterwards, so the newly shown set
	/// continues the same animation; the eyes are hidden when facing up.
	/// </summary>
	void SetUpDown( bool faceUp, bool force = false )
	{
		if ( force || m_facingUp != faceUp )
		{
			m_facingUp = faceUp;
			
			string currentBase = m_bgAnims.ActiveAnimName;
			
			if ( m_facingUp )
			{
				m_bodyBGUpSprite.gameObject.SetActive( true );
				m_bodyFGUpSprite.gameObject.SetActive( true );
				m_hairUpSprite.gameObject.SetActive( true );
				m_clothesUpSprite.gameObject.SetActive( true );
				m_bodyBGSprite.gameObject.SetActive( false );
				m_bodyFGSprite.gameObject.SetActive( false );
				m_hairSprite.gameObject.SetActive( false );
				m_clothesSprite.gameObject.SetActive( false );
				m_eyesSprite.gameObject.SetActive( false );
	
				m_bgAnims = m_bodyBGUpSprite.GetComponent< AnimLookup >();
				m_fgAnims = m_bodyFGUpSprite.GetComponent< AnimLookup >();
				m_hairAnims = m_hairUpSprite.GetComponent< AnimLookup >();
				m_clothesAnims = m_clothesUpSprite.GetComponent< AnimLookup >();
			}
			else
			{
				m_bodyBGSprite.gameObject.SetActive( true );
				m_bodyFGSprite.gameObject.SetActive( true );
				m_hairSprite.gameObject.SetActive( true );
				m_clothesSprite.gameObject.SetActive( true );
				m_bodyBGUpSprite.gameObject.SetActive( false );
				m_bodyFGUpSprite.gameObject.SetActive( false );
				m_hairUpSprite.gameObject.SetActive( false );
				m_clothesUpSprite.gameObject.SetActive( false );
				m_eyesSprite.gameObject.SetActive( true );
	
				m_bgAnims = m_bodyBGSprite.GetComponent< AnimLookup >();
				m_fgAnims = m_bodyFGSprite.GetComponent< AnimLookup >();
				m_hairAnims = m_hairSprite.GetComponent< AnimLookup >();
				m_clothesAnims = m_clothesSprite.GetComponent< AnimLookup >();
			}
			
			PlayAnimation( currentBase );
		}
	}

	/// <summary>
	/// Experience in the assigned job is capped at 290. At the cap, an alert is created once, and
	/// only while the job's rank is below 2; further work gains are clamped back to 290 by later
	/// calls.
	/// </summary>
	private void CheckPromotion()
	{
		if ( m_charData.jobExperience[ (int)AssignedJob ] >= 290.0f )
		{
			m_charData.jobExperience[ (int)AssignedJob ] = 290.0f;
			
			// Pop up collecting alert
			if ( m_collectAlert == null && m_charData.jobRank[ (int)AssignedJob ] < 2 )
			{
				m_collectAlert = m_uiManager.osd.CreateCollectAlertForPerson( this );
			}
		}
	}
	
	// Attempt to set activity, sleeping only when allowed
	public void SetActivity( CrewActivity newActivity, bool allowSleep = true, bool forceReset = false )
	{
		// A SLEEPING request with allowSleep false is dropped entirely, leaving the current
		// activity unchanged.
		if ( !allowSleep && newActivity == CrewActivity.SLEEPING )
		{
			return;
		}
		
		// The same activity without forceReset does nothing. Otherwise the exit step for the old
		// activity runs first, then the entry step for the new one.
		if ( m_currentActivity != newActivity || forceReset )
		{
			switch ( m_currentActivity )
			{
				case CrewActivity.SLEEPING:
					PlayAnimation( "idle" );
					m_inRoom.ActivatePropAtTile( m_currentTile, false );
					break;
				case CrewActivity.WATCHING:
					PlayAnimation( "idle" );
					m_inRoom.ActivatePropAtTile( m_currentTile, false );

					// Leaving a watching activity ends a date: both date thoughts are hidden and
					// wasOnDate is cleared, so the idle branch of Update can choose work again.
					if ( m_charData.relationship == Relationship.DATING && m_thoughts.CurrentThought == ThoughtsBehaviour.ThoughtType.DATE )
					{
						m_thoughts.Hide();
						if ( m_partner.Thoughts.CurrentThought == ThoughtsBehaviour.ThoughtType.DATE )
						{
							m_partner.Thoughts.Hide();
						}
					}

					m_charData.wasOnDate = false;
					break;
				// Any exit from private time by a woman under 50 whose linked partner is a man
				// starts a pregnancy, changes the uniform and saves.
				case CrewActivity.PRIVATE_TIME:
					m_thoughts.Hide();
					
					if ( m_charData.isMale == false && m_partner != null && m_partner.m_charData.isMale == true && m_ageYears < 50.0f )
					{
						m_charData.relationship = Relationship.PREGNANT;
						m_charData.relationshipStageStartedTime = TimeManager.GetCurrentTimeWithOffset();
						SetUniform();
						m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.NEW_RELATIONSHIP );
						SaveManager.RequestSaveCharacters( false );
					}

					PlayAnimation( "idle" );
					break;
				// Finishing a walk between rooms clears atStasis on the character data.
				case CrewActivity.WALKING_BETWEENROOMS:
					PlayAnimation( "idle" );
					m_charData.atStasis = false;
					break;
				case CrewActivity.WALKING_INROOM:
					PlayAnimation( "idle" );
					break;
				// Leaving work releases the room and tile, saves the profile with the new
				// experience and switches the prop off. m_inRoom is still set here because
				// LeaveCurrentRoom does not clear it.
				case CrewActivity.WORK_NAVIGATION:
				case CrewActivity.WORK_ENGINEER:
				case CrewActivity.WORK_MINING:
				case CrewActivity.WORK_PERFORMING:
				case CrewActivity.WORK_TEACHING:
				case CrewActivity.WORK_RESEARCH:
					PlayAnimation( "idle" );
					LeaveCurrentRoom();
					// Save character's new experience
					SaveManager.RequestSaveProfile( false );
					m_inRoom.ActivatePropAtTile( m_currentTile, false );
					break;
				default:
					break;
			}
			
			m_currentActivity = newActivity;
			
			switch ( m_currentActivity )
			{
				case CrewActivity.SLEEPING:
					PlayAnimation( "sleep" );
					// Always face right when lying down
					if ( !m_baseAnims.FacingRight )
					{
						SetFacing( true );
					}
					// Sleeping forces the down-facing set, switches the bed prop on and ends both
					// work and recreation mode.
					SetUpDown( false );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );

					m_thoughts.Hide();
					
					m_workMode = false;
					m_recreationMode = false;
					break;
				// Watching plays the seated frame facing up and to the right, and clears a pending
				// relax thought.
				case CrewActivity.WATCHING:
					PlayAnimation( "work_sat" );
					if ( !m_baseAnims.FacingRight )
					{
						SetFacing( true );
					}
					SetUpDown( true );
					m_workMode = false;
					m_inRoom.ActivatePropAtTile( m_currentTile, true );


					if ( m_thoughts.CurrentThought == ThoughtsBehaviour.ThoughtType.RELAX )
					{
						m_thoughts.Hide();
					}
					break;
				case CrewActivity.PRIVATE_TIME:
					PlayAnimation( "sleep" );
					m_workMode = false;
					break;
				// Both walking states need m_nextTile set before the call, because facing is
				// computed from it.
				case CrewActivity.WALKING_BETWEENROOMS:
				case CrewActivity.WALKING_INROOM:
					PlayAnimation( "walk" );
					if ( m_nextTile.transform.position.y < transform.position.y )
					{
						SetUpDown( false );
					}
					else if ( m_nextTile.transform.position.y > transform.position.y )
					{
						SetUpDown( true );
					}
					
					if ( ( m_nextTile.transform.position.x - transform.position.x )<  0 )
					{
						if ( m_baseAnims.FacingRight ) { SetFacing( false ); }
					}
					else if ( ( m_nextTile.transform.position.x - transform.position.x ) > 0 )
					{
						if ( !m_baseAnims.FacingRight ) { SetFacing( true ); }
					}
					break;
				// Entering a work activity assigns the matching job if it differs, which changes
				// the uniform and saves. It also adds the person to the room's occupants and
				// switches on the prop at their tile.
				case CrewActivity.WORK_NAVIGATION:
					PlayAnimation( "work_sat" );
					if ( !m_baseAnims.FacingRight )
					{
						SetFacing( true );
					}
					SetUpDown( false );
					if ( m_charData.job != CrewJob.NAVIGATOR )
					{
						AssignJob( CrewJob.NAVIGATOR );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				case CrewActivity.WORK_ENGINEER:
					PlayAnimation( "work_stand" );
					if ( m_baseAnims.FacingRight )
					{
						SetFacing( false );
					}
					SetUpDown( true );
					if ( m_charData.job != CrewJob.ENGINEER )
					{
						AssignJob( CrewJob.ENGINEER );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				case CrewActivity.WORK_MINING:
					PlayAnimation( "work_stand" );
					// Mine and lab facing depends on the tile's index within the room: 1 and 5
					// face down, 3 and 7 face up, 1 and 3 face right, and 5 and 7 face left. Any
					// other index keeps the current facing.
					int roomIndex = m_inRoom.GetTileRoomIndex( m_currentTile );
					if ( roomIndex == 1 || roomIndex == 5 ) { SetUpDown( false ); }
					else if ( roomIndex == 3 || roomIndex == 7 ) { SetUpDown( true ); }
					
					if ( !m_baseAnims.FacingRight )
					{
						if ( roomIndex == 1 || roomIndex == 3 ) { SetFacing( true ); }
					}
					else
					{
						if ( roomIndex == 5 || roomIndex == 7 ) { SetFacing( false ); }
					}
					
					if ( m_charData.job != CrewJob.MINER )
					{
						AssignJob( CrewJob.MINER );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				case CrewActivity.WORK_PERFORMING:
					PlayAnimation( "work_stand" );
					if ( m_baseAnims.FacingRight )
					{
						SetFacing( false );
					}
					SetUpDown( false );
					if ( m_charData.job != CrewJob.PERFORMER )
					{
						AssignJob( CrewJob.PERFORMER );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				case CrewActivity.WORK_TEACHING:
					PlayAnimation( "work_stand" );
					if ( m_baseAnims.FacingRight )
					{
						SetFacing( false );
					}
					SetUpDown( false );
					if ( m_charData.job != CrewJob.TEACHER )
					{
						AssignJob( CrewJob.TEACHER );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				case CrewActivity.WORK_RESEARCH:
					PlayAnimation( "work_stand" );
					int researchRoomIndex = m_inRoom.GetTileRoomIndex( m_currentTile );
					if ( researchRoomIndex == 1 || researchRoomIndex == 5 ) { SetUpDown( false ); }
					else if ( researchRoomIndex == 3 || researchRoomIndex == 7 ) { SetUpDown( true ); }
					
					if ( !m_baseAnims.FacingRight )
					{
						if ( researchRoomIndex == 1 || researchRoomIndex == 3 ) { SetFacing( true ); }
					}
					else
					{
						if ( researchRoomIndex == 5 || researchRoomIndex == 7 ) { SetFacing( false ); }
					}

					if ( m_charData.job != CrewJob.RESEARCHER )
					{
						AssignJob( CrewJob.RESEARCHER );
					}
					m_inRoom.AddOccupant( this );
					m_inRoom.ActivatePropAtTile( m_currentTile, true );
					m_workMode = true;
					break;
				// Becoming idle hides any thought bubble.
				case CrewActivity.IDLE:
					m_thoughts.Hide();
					break;
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// An idle person below the work threshold is reported as relaxing.
	/// </summary>
	public string GetActivityName()
	{
		switch ( m_currentActivity )
		{
			case CrewActivity.IDLE:
				if ( m_condition < WORK_UNTIL_CONDITION )
				{
					return "Relaxing";
				}
				return "Idle";
			case CrewActivity.WALKING_BETWEENROOMS:
			case CrewActivity.WALKING_INROOM:
				return "Walking";
			case CrewActivity.SLEEPING:
				return "Sleeping";
			case CrewActivity.WATCHING:
				return "Watching";
			case CrewActivity.PRIVATE_TIME:
				return "In Private Quarters";
			case CrewActivity.WORK_NAVIGATION:
				return "Navigating";
			case CrewActivity.WORK_ENGINEER:
				return "Engineering";
			case CrewActivity.WORK_MINING:
				return "Mining";
			case CrewActivity.WORK_PERFORMING:
				return "Performing";
			case CrewActivity.WORK_TEACHING:
				return "Teaching";
			case CrewActivity.WORK_RESEARCH:
				return "Researching";
			default:
				return "Unknown";
		}
	}
	
	public static string GetJobName( CrewJob job )
	{
		switch ( job )
		{
			case CrewJob.NAVIGATOR:
				return "Navigator";
			case CrewJob.ENGINEER:
				return "Engineer";
			case CrewJob.MINER:
				return "Miner";
			case CrewJob.PERFORMER:
				return "Performer";
			case CrewJob.TEACHER:
				return "Teacher";
			case CrewJob.RESEARCHER:
				return "Researcher";
			case CrewJob.UNEMPLOYED:
				return "Unemployed";
			default:
				return "Unknown";
		}
	}
	
	/// <summary>
	/// With navigateThere, a room other than the current destination gets a fresh path from the
	/// current tile to its anchor, or to any pathable tile, and starts WALKING_BETWEENROOMS; an
	/// empty path leaves everything unchanged. Without it, the person is placed directly on a tile
	/// of the room and, with occupyDestination, occupies it.
	/// </summary>
	public void MoveToRoom( RoomBehaviour newRoom, bool navigateThere = true, bool occupyDestination = true )
	{
		if ( navigateThere )
		{
			// Prevent changing course when already going towards desired destination
			if ( newRoom == m_inRoom )
			{
				// Re-entering the current room restarts the walk toward its anchor in two cases:
				// watching in a room that has a work activity, or performing. The arrival tile
				// choice then runs again under the current work mode, while an idle person simply
				// re-occupies the room.
				if ( ( m_currentActivity == CrewActivity.WATCHING && IsActivityAJob( m_inRoom.workActivity ) ) || m_currentActivity == CrewActivity.WORK_PERFORMING )
				{
					TileBehaviour targetTile = newRoom.AnchorTile;
					if ( !newRoom.AnchorTile.Pathable )
					{
						targetTile = newRoom.GetAnyPathableTile();
					}
					
					if ( m_currentTile == null )
					{
						Debug.LogError( "Person current tile is null!!" );
						m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
						if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
						{
							m_currentTile = m_currentTile.TileBelow;
						}
					}
					
					m_tilePath = m_shipManager.GetPathFromTileToTile( m_currentTile, targetTile );
					m_destinationRoom = newRoom;
					m_nextTile = m_tilePath[ 0 ];
					SetActivity( CrewActivity.WALKING_BETWEENROOMS );
				}
				else if ( m_currentActivity == CrewActivity.IDLE && occupyDestination )
				{
					SetOccupyingRoom( newRoom, false, true );
				}
			}
			else if ( newRoom != m_destinationRoom )
			{
				// Move to the room
				TileBehaviour targetTile = newRoom.AnchorTile;
				if ( !newRoom.AnchorTile.Pathable )
				{
					targetTile = newRoom.GetAnyPathableTile();
				}

				if ( targetTile == null )
				{
					Debug.LogWarning( "Could not find target tile in new room??" );
				}
				
				if ( m_currentTile == null )
				{
					Debug.LogError( "Person current tile is null!!" );
					m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
					if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
					{
						m_currentTile = m_currentTile.TileBelow;
					}
				}
				
				List< TileBehaviour > newPath = m_shipManager.GetPathFromTileToTile( m_currentTile, targetTile );
				
				if ( newPath.Count > 0 )
				{
					m_tilePath = newPath;
					m_destinationRoom = newRoom;
					
					m_nextTile = m_tilePath[ 0 ];
										
					SetActivity( CrewActivity.WALKING_BETWEENROOMS );
				}
				else
				{
					Debug.LogWarning( "Attempting to navigate with no path available" );
				}
				
			}
		}
		else
		{
			// Teleport to room
			m_nextTile = null;
			
			// Direct placement first tries to keep the current tile when ShipManager reports that
			// its grid cell belongs to the same room.
			bool occupiedTileSet = false;
			if ( newRoom == m_inRoom )
			{
				if ( m_currentTile == null )
				{
					Debug.LogError( "Person current tile is null!!" );
					m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
					if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
					{
						m_currentTile = m_currentTile.TileBelow;
					}
				}
				
				RoomBehaviour previousRoom = m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.NO_ITEM, m_currentTile.gridCol, m_currentTile.gridRow, true );
				
				if ( previousRoom != m_inRoom )
				{
					Debug.LogWarning( "Current tile is not in current room!" );
					occupiedTileSet = false;
				}
				else
				{
					occupiedTileSet = true;
					Debug.Log( "Set to previous tile of ( " + m_currentTile.gridCol + " ," + m_currentTile.gridRow + ")" );
					SetCurrentTileAndMove( m_currentTile, occupyDestination );
				}
			}
			
			// Otherwise the first acceptable tile is taken. Stasis rooms skip index 4 and ignore
			// IsTileOccupiable, while clubs and classes apply the staff-tile rule. m_currentTile
			// starts as the anchor, so the person stays there when nothing fits.
			if ( !occupiedTileSet )
			{
				m_currentTile = newRoom.AnchorTile;
				for ( int i = 0; i < newRoom.BaseTiles.Count; i++ )
				{
					TileBehaviour testTile = newRoom.BaseTiles[ i ];
					
					if ( newRoom.shopID == ShopManager.ShopID.ROOM_STASIS )
					{
						if ( !testTile.AnyOccupant() || testTile.OccupiedBy == this )
						{
							// Skip the middle tile
							if ( i == 4 ) { continue; }
							SetCurrentTileAndMove( testTile, occupyDestination );
							break;
						}
					}
					else if ( newRoom.IsTileOccupiable( testTile ) )
					{
						if ( !testTile.AnyOccupant() || testTile.OccupiedBy == this )
						{
							// Replicate later spawn skipping logic
							if ( newRoom.shopID == ShopManager.ShopID.ROOM_CLUB || newRoom.shopID == ShopManager.ShopID.ROOM_CLASS )
							{
								if ( ( m_workMode && i != 5 ) || ( !m_workMode && i == 5 ) )
								{
									continue;
								}
								
								if ( m_workMode )
								{
									Vector3 currentPosition = m_currentTile.transform.position;
									transform.position = new Vector3( currentPosition.x, currentPosition.y + transform.localScale.y * 1.0f, transform.position.z );
								}
							}
							
							SetCurrentTileAndMove( testTile, occupyDestination );
							break;
						}
					}
				}
			}

			if ( occupyDestination )
			{
				SetOccupyingRoom( newRoom, false, true );
			}
			
			// The figure stands half its scale above the tile, or a full scale above it when
			// performing. The performer's sort order is computed from the half-height point, so
			// the raised figure sorts like a standing one.
			Vector3 ctPos = m_currentTile.transform.position;
			
			// Special case for seating in a music club
			if ( m_currentActivity == CrewActivity.WORK_PERFORMING )
			{
				transform.position = new Vector3( ctPos.x, ctPos.y + transform.localScale.y * 1.0f, transform.position.z );
			}
			else
			{
				transform.position = new Vector3( ctPos.x, ctPos.y + transform.localScale.y * 0.5f, transform.position.z );
			}
			
			if ( m_currentActivity == CrewActivity.WORK_PERFORMING )
			{
				SetRenderLayer( (int)( -( transform.position.y - transform.localScale.y * 0.5f ) * renderSortMultiplier ) );
			}
			else
			{
				SetRenderLayer( (int)( -transform.position.y * renderSortMultiplier ) );
			}
		}
	}

	/// <summary>
	/// Reassigning the same job does nothing unless forceTextureLoad is set. A change sets the
	/// uniform, reports ASSIGN_JOB and, with saveData, writes the job into the saved character
	/// record.
	/// </summary>
	public void AssignJob( CrewJob job, bool saveData = true, bool forceTextureLoad = false )
	{
		if ( job != m_charData.job || forceTextureLoad )
		{
			m_charData.job = job;
			
			SetUniform();
			
			m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.ASSIGN_JOB );
			
			if ( saveData )
			{
				SaveManager.CharactersData.GetCharacterByID( m_charData.id ).job = m_charData.job;
				SaveManager.RequestSaveCharacters( false );
			}
		}
	}
	
	public void SetHairColour( Color colour )
	{
		m_charData.hairColour = colour;
		
		m_hairSprite.color = colour;
		m_hairUpSprite.color = colour;
	}
	
	/// <summary>
	/// hairStyle is 1-based: style 1 maps to unisex entry 0, and the gendered styles follow the
	/// unisex ones, so with N unisex styles, style N + 2 maps to gendered entry 1. A male style of
	/// 0 shows no hair. Frames are re-indexed after the sprite swap and the active animation is
	/// restarted so the new sprite is used.
	/// </summary>
	public void SetHairStyle( int hairStyle )
	{
		m_charData.hairStyle = hairStyle;
		
		int hairIndex = hairStyle - 1;
		
		if ( m_charData.GetIsHairUnisex() )
		{
			m_hairSprite.sprite = unisexHairStyles[ hairIndex ];
			m_hairUpSprite.sprite = unisexHairUpStyles[ hairIndex ];
		}
		else
		{
			// Need to remove the unisex provided values
			hairIndex -= CharacterData.NUM_UNISEX_HAIRSTYLES;
			
			if ( m_charData.isMale )
			{
				if ( m_charData.hairStyle == 0 )
				{
					m_hairSprite.sprite = null;
					m_hairUpSprite.sprite = null;
				}
				else
				{
					m_hairSprite.sprite = maleHairStyles[ hairIndex ];
					m_hairUpSprite.sprite = maleHairUpStyles[ hairIndex ];
				}
			}
			else
			{
				m_hairSprite.sprite = femaleHairStyles[ hairIndex ];
				m_hairUpSprite.sprite = femaleHairUpStyles[ hairIndex ];
			}
		}
		
		m_hairSprite.GetComponent< AnimLookup >().IndexFrames();
		m_hairUpSprite.GetComponent< AnimLookup >().IndexFrames();
		if ( m_bgAnims.ActiveAnimName != string.Empty )
		{
			PlayAnimation( m_bgAnims.ActiveAnimName );
		}
	}
	
	/// <summary>
	/// Lightness becomes a grey tint on all four body renderers; 1 leaves the sprite unchanged and
	/// lower values darken it.
	/// </summary>
	public void SetSkinTone( float lightness )
	{
		m_charData.skinLightness = lightness;
		
		m_bodyFGSprite.color = new Color( lightness, lightness, lightness );
		m_bodyFGUpSprite.color = new Color( lightness, lightness, lightness );

		m_bodyBGSprite.color = new Color( lightness, lightness, lightness );
		m_bodyBGUpSprite.color = new Color( lightness, lightness, lightness );
	}

	/// <summary>
	/// Pregnancy clothes take priority over the job uniform; otherwise the job picks the uniform,
	/// with the unemployed one as the fallback. This method turns the baby sprite on for WITH_BABY
	/// but never turns it off; CheckSpawnChild hides it.
	/// </summary>
	public void SetUniform()
	{
		if ( m_charData.relationship == PersonBehaviour.Relationship.PREGNANT )
		{
			m_clothesSprite.sprite = clothesPregnant;
			m_clothesUpSprite.sprite = clothesPregnantUp;
		}
		else
		{
			switch ( m_charData.job )
			{
				case PersonBehaviour.CrewJob.NAVIGATOR:
					m_clothesSprite.sprite = clothesNavigator;
					m_clothesUpSprite.sprite = clothesNavigatorUp;
					break;
				case PersonBehaviour.CrewJob.ENGINEER:
					m_clothesSprite.sprite = clothesEngineer;
					m_clothesUpSprite.sprite = clothesEngineerUp;
					break;
				case PersonBehaviour.CrewJob.MINER:
					m_clothesSprite.sprite = clothesMiner;
					m_clothesUpSprite.sprite = clothesMinerUp;
					break;
				case PersonBehaviour.CrewJob.PERFORMER:
					m_clothesSprite.sprite = clothesPerformer;
					m_clothesUpSprite.sprite = clothesPerformerUp;
					break;
				case PersonBehaviour.CrewJob.TEACHER:
					m_clothesSprite.sprite = clothesTeacher;
					m_clothesUpSprite.sprite = clothesTeacherUp;
					break;
				case PersonBehaviour.CrewJob.RESEARCHER:
					m_clothesSprite.sprite = clothesResearcher;
					m_clothesUpSprite.sprite = clothesResearcherUp;
					break;
				case PersonBehaviour.CrewJob.UNEMPLOYED:
				default:
					m_clothesSprite.sprite = clothesUnemployed;
					m_clothesUpSprite.sprite = clothesUnemployedUp;
					break;
			}
			
			if ( m_charData.relationship == Relationship.WITH_BABY )
			{
				// Show the baby sprite
				m_babySprite.gameObject.SetActive( true );
			}
		}
		
		m_clothesSprite.GetComponent< AnimLookup >().IndexFrames();
		m_clothesUpSprite.GetComponent< AnimLookup >().IndexFrames();
		
		if ( m_bgAnims.ActiveAnimName != string.Empty )
		{
			PlayAnimation( m_bgAnims.ActiveAnimName );
		}
	}

	/// <summary>
	/// Each path tile counts as 1.6 units of walking at the energy-adjusted speed. Work lasts until
	/// condition falls from what remains after the walk down to 25, recreation until it falls from
	/// 25 to 0, and sleep refills 100. For a 10-tile path at speed 1.5: walk 16 / 1.5 ≈ 10.67 s
	/// using 4.27 condition, work (75 - 4.27) / 0.5 ≈ 141.5 s, recreation 62.5 s, sleep 100 s, for
	/// a total of 2 × 10.67 + 141.5 + 62.5 + 100 ≈ 325.3 s.
	/// </summary>
	public float GetDailyRoutineDurationSeconds()
	{
		RoomBehaviour destinationRoom = null;
		
		switch ( m_charData.job )
		{
			case CrewJob.NAVIGATOR:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_BRIDGE );
				break;
			case CrewJob.ENGINEER:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_ENGINE );
				break;
			case CrewJob.MINER:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_MINE );
				break;
			case CrewJob.PERFORMER:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLUB );
				break;
			case CrewJob.TEACHER:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_CLASS );
				break;
			case CrewJob.RESEARCHER:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_LAB );
				break;
			case CrewJob.UNEMPLOYED:
			default:
				destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
				break;
		}
		
		Debug.Log( "getting routine for job: " + m_charData.job.ToString() );
		
		// For shrinks, could be no rooms for some jobs?
		if ( destinationRoom == null )
		{
			// A job with no matching room falls back to the nearest sleeping quarters as its
			// destination.
			destinationRoom = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
		}
		
		TileBehaviour destinationTile = destinationRoom.AnchorTile;
		if ( !destinationTile.Pathable )
		{
			destinationTile = destinationRoom.GetAnyPathableTile();
		}
		
		if ( m_currentTile == null )
		{
			Debug.LogError( "Person current tile is null!!" );
			m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
			if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
			{
				m_currentTile = m_currentTile.TileBelow;
			}
		}
		
		List< TileBehaviour > path = m_shipManager.GetPathFromTileToTile( m_currentTile, destinationTile );
		
		float travelGridSpaces = 1.6f;
		
		m_pathDuration = ( path.Count * travelGridSpaces ) / ( WALK_SPEED * ( 0.9f + GetAptitude( CharacterData.Aptitude.ENERGY ) / 100.0f ) );
		
		float conditionAfterPath = m_pathDuration * IDLE_CONDITION_DECAY;
		
		// Unemployed people spend the work span idling, so it drains at the idle rate; with the
		// same numbers that is 70.73 / 0.4 ≈ 176.8 s.
		if ( m_charData.job == CrewJob.UNEMPLOYED )
		{
			m_workDuration = ( ( 100.0f - WORK_UNTIL_CONDITION - conditionAfterPath ) / IDLE_CONDITION_DECAY );
		}
		else
		{
			m_workDuration = ( ( 100.0f - WORK_UNTIL_CONDITION - conditionAfterPath ) / WORK_CONDITION_DECAY );
		}
		
		m_recDuration = WORK_UNTIL_CONDITION / IDLE_CONDITION_DECAY;
		
		m_sleepDuration = 100.0f / SLEEP_CONDITION_REGEN;
		
		m_totalDayDuration = ( m_pathDuration * 2.0f ) + m_workDuration + m_recDuration + m_sleepDuration;
		
		return m_totalDayDuration;
	}
	
	/// <summary>
	/// Maps a fraction of the cached day onto its segments in order: walking to work, working,
	/// recreation, then sleep for anything later. With the 325.3 s day above, fraction 0.5 is
	/// 162.65 s. That lies past walk plus work (152.1 s) but before the end of recreation (214.6
	/// s), so recreation resumes with condition 25 - 10.5 × 0.4 ≈ 20.8.
	/// </summary>
	public void SetToPointInRoutine( float dayRoutineFraction, bool resumingSameDay, RoomBehaviour wasInRoom )
	{
		float newTime = dayRoutineFraction * m_totalDayDuration;
		
		Debug.Log( "Fraction through day to resume: " + newTime + "s of total day " + m_totalDayDuration + "s" );
		
		// Resume walking to work
		if( newTime < m_pathDuration )
		{
			Debug.Log( m_charData.forename + ": resume walking to work" );
			
			// Condition is 100 minus what walking for newTime would have used.
			m_condition = 100.0f - newTime * IDLE_CONDITION_DECAY;
			
			Debug.Log( "Condition at " + m_condition + "%" );
			
			if ( m_condition > 100.0f )
			{
				m_condition = 100.0f;
			}
			
			RoomBehaviour jobRoom = m_shipManager.GetNearestRoomToPos( transform.position, m_charData.job );
			MoveToRoom( jobRoom, ( m_charData.job != CrewJob.UNEMPLOYED ), true );
			
			// Employed people are placed partway along the path in proportion to the time already
			// walked; unemployed people were placed straight into their room by the call above.
			if ( m_charData.job != CrewJob.UNEMPLOYED )
			{
				// Start along the path somewhere
				float travelFraction = newTime / m_pathDuration;
				
				if ( m_currentTile == null )
				{
					Debug.LogError( "Person current tile is null!!" );
					m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
					if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
					{
						m_currentTile = m_currentTile.TileBelow;
					}
				}
				List< TileBehaviour > path = m_shipManager.GetPathFromTileToTile( m_currentTile, jobRoom.AnchorTile );
				
				if ( travelFraction < 0 )
				{
					// Get him outside the door
					SetCurrentTileAndMove( path[ 0 ] );
				}
				else if ( path.Count > 0 )
				{
					int destTileIndex = System.Math.Min( path.Count, (int)( travelFraction * path.Count ) );
					
					SetCurrentTileAndMove( path[ destTileIndex ] );
				}
				
				Vector3 currentPosition = m_currentTile.transform.position;
				transform.position = new Vector3( currentPosition.x, currentPosition.y + transform.localScale.y * 0.5f, transform.position.z );
			}
		}
		// Returning while still working
		else if ( newTime < ( m_pathDuration + m_workDuration ) && m_charData.job != CrewJob.UNEMPLOYED && m_charData.relationship != Relationship.PREGNANT && m_charData.relationship != Relationship.WITH_BABY )
		{
			// Working resumes only for employed people who are not pregnant or with a baby.
			// Condition is 100 minus the walk's cost minus the work time at the work rate.
			Debug.Log( m_charData.forename + ": resume working" );
			
			float conditionAfterPath = m_pathDuration * IDLE_CONDITION_DECAY;

			float workTime = newTime - m_pathDuration;
			m_condition = 100.0f - conditionAfterPath - ( workTime * WORK_CONDITION_DECAY );

			Debug.Log( "Condition at " + m_condition + "%" );

			RoomBehaviour jobRoom = m_shipManager.GetNearestRoomToPos( transform.position, m_charData.job );
			
			// Prefer the room they were in before
			if ( wasInRoom != null && wasInRoom.shopID == jobRoom.shopID  )
			{
				Debug.Log( "same as last one instead" );
				jobRoom = wasInRoom;
			}
			
			// Capacity is the number of props in the room, one fixed seat for a club, and one
			// fewer for a mine or lab. Rooms whose active staff already reach it are dropped in
			// favour of the next nearest room of that type until one has space or none remain.
			int capacity = 0;
			
			if ( jobRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
			{
				// Hack
				capacity = 1;
			}
			else
			{
				for ( int i = 0; i < jobRoom.props.Length; i++ )
				{
					if ( jobRoom.props[ i ] != null )
					{
						capacity++;
					}
				}
				
				if ( jobRoom.shopID == ShopManager.ShopID.ROOM_MINE || jobRoom.shopID == ShopManager.ShopID.ROOM_LAB )
				{
					capacity--;
				}
			}
			
			List< RoomBehaviour > searchList = m_shipManager.GetAllRoomsOfType( jobRoom.shopID );
			while ( jobRoom != null && jobRoom.GetNumActiveStaff() >= capacity )
			{
				searchList.Remove( jobRoom );
				jobRoom = m_shipManager.GetNearestRoomToPosFromList( transform.position, jobRoom.shopID, searchList );
				if ( jobRoom != null )
				{
					capacity = 0;
					if ( jobRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
					{
						// Hack
						capacity = 1;
					}
					else
					{
						for ( int i = 0; i < jobRoom.props.Length; i++ )
						{
							if ( jobRoom.props[ i ] != null )
							{
								capacity++;
							}
						}
					}
				}
			}
			
			if ( jobRoom == null )
			{
				Debug.LogWarning( "No free room for working!" );
			}
			else
			{
				// Work mode stays off only when resuming the same day after a date.
				m_workMode = !resumingSameDay || !m_charData.wasOnDate;
				MoveToRoom( jobRoom, false );
			}
		}
		else if ( newTime < ( m_pathDuration + m_workDuration + m_recDuration ) )
		{
			Debug.Log( m_charData.forename + ": resume recreation" );

			float recTime = newTime - m_pathDuration - m_workDuration;
			m_condition = WORK_UNTIL_CONDITION - ( recTime * IDLE_CONDITION_DECAY );
			Debug.Log( "Condition at " + m_condition + "%" );
			m_workMode = false;
			List< RoomBehaviour > recRooms = m_shipManager.GetAllRecreationalRooms();
			
			// With no recreation rooms, or when pregnant or with a baby, the person stays on their
			// tile and occupies whatever sleeping quarters contain it.
			if ( recRooms.Count == 0 || m_charData.relationship == Relationship.PREGNANT || m_charData.relationship == Relationship.WITH_BABY )
			{
				// Stand around or go to bed
				m_currentTile.OccupiedBy = this;
				SetOccupyingRoom( m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.ROOM_SLEEPING, m_currentTile.gridCol, m_currentTile.gridRow ) );
				SetActivity( CrewActivity.IDLE );
			}
			else if ( wasInRoom != null && wasInRoom.shopID == ShopManager.ShopID.ROOM_CLUB )
			{
				// Someone who was in a club goes straight back to it.
				MoveToRoom( wasInRoom, false );
			}
			else
			{
				if ( m_currentTile == null )
				{
					Debug.LogError( "Person current tile is null!!" );
					m_currentTile = m_shipManager.GetTileAtPoint( transform.position );
					if ( m_currentTile.shopID == ShopManager.ShopID.TILE_DECK )
					{
						m_currentTile = m_currentTile.TileBelow;
					}
				}
				
				int minPath = System.Int32.MaxValue;
				RoomBehaviour nearestRec = null;
				foreach( RoomBehaviour recRoom in recRooms )
				{
					int recPath = m_shipManager.GetPathFromTileToTile( m_currentTile, recRoom.AnchorTile ).Count;
					if ( recPath > 0 && recPath < minPath )
					{
						nearestRec = recRoom;
						minPath = recPath;
					}
				}
				if ( nearestRec != null )
				{
					bool freeTileFound = false;
					
					// Rooms are tried starting with the shortest path and then nearest-first from
					// the remaining list until one has a free occupiable tile; clubs and classes
					// pass over indices 2, 5 and 8 in this search. If every room is full, the
					// person falls back to SeekRecreation.
					while ( nearestRec != null && !freeTileFound )
					{
						for( int i = 0; i < nearestRec.BaseTiles.Count; i++ )
						{
							TileBehaviour testTile = nearestRec.BaseTiles[ i ];
							
							if ( nearestRec.IsTileOccupiable( testTile ) )
							{
								if ( !testTile.AnyOccupant() || testTile.OccupiedBy == this )
								{
									// Replicate later spawn skipping logic
									if ( nearestRec.shopID == ShopManager.ShopID.ROOM_CLUB || nearestRec.shopID == ShopManager.ShopID.ROOM_CLASS )
									{
										if ( i == 2 || i == 5 || i == 8 )
										{
											continue;
										}
									}
									
									freeTileFound = true;
									break;
								}
							}
						}
						
						if ( !freeTileFound )
						{
							recRooms.Remove( nearestRec );
							nearestRec = m_shipManager.GetNearestRoomToPosFromList( transform.position, ShopManager.ShopID.NO_ITEM, recRooms );
						}
					}
					
					if ( freeTileFound )
					{
						MoveToRoom( nearestRec, false );
					}
					else
					{
						SeekRecreation();
					}
				}
				else
				{
					// Else just occupy current tile
					m_currentTile.OccupiedBy = this;
					SetOccupyingRoom( m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.ROOM_SLEEPING, m_currentTile.gridCol, m_currentTile.gridRow ) );
					SetActivity( CrewActivity.IDLE );
				}
			}
		}
		else
		{
			// Sleep resumes with condition equal to the computed sleep time at 1 point per second.
			Debug.Log( m_charData.forename + ": resume sleeping" );

			float sleepTime = newTime - ( m_pathDuration * 2.0f ) - m_workDuration - m_recDuration;
			m_condition = sleepTime * SLEEP_CONDITION_REGEN;

			// Uses the last occupied tile, not favouredSleepTile. Crew saved
			// before first entering a room have none, but then they were in no room either.
			TileBehaviour lastOccupiedTile = wasInRoom != null ? m_shipManager.GetTileAtGridLocation( ShopManager.ShopID.NO_ITEM, m_charData.lastTile.gridCol, m_charData.lastTile.gridRow, true ) : null;
			
			// If the last occupied tile cannot reach the current one, the person is returned to
			// their previous room with zero condition. A person who was already in sleeping
			// quarters stays where they are.
			if ( wasInRoom != null && m_shipManager.GetPathFromTileToTile( lastOccupiedTile, m_currentTile ).Count == 0 )
			{
				Debug.LogWarning( "Cannot path to sleeping quarters" );
				m_condition = 0;
				MoveToRoom( wasInRoom, false );
			}
			else if ( wasInRoom != null && wasInRoom.shopID == ShopManager.ShopID.ROOM_SLEEPING )
			{
				Debug.LogWarning( "Already in sleeping room, stay here." );
			}
			else
			{
				// Otherwise a bed is searched for in the sleeping quarters under the feet, or the
				// nearest quarters, and then in the next nearest; the first pathable tile that is
				// free or already this person's is taken. With no bed in either, the person falls
				// back to SeekRecreation.
				TileBehaviour currentTile = m_shipManager.GetTileAtPoint( transform.position - new Vector3( 0, TILE_POSY_OFFSET, 0 ) );
				RoomBehaviour sleepingQuarters = m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.ROOM_SLEEPING, currentTile.gridCol, currentTile.gridRow );
				
				if ( sleepingQuarters == null )
				{
					sleepingQuarters = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING );
				}
				
				bool foundBedInQuarters = false;
				foreach ( TileBehaviour testTile in sleepingQuarters.BaseTiles )
				{
					if ( testTile.Pathable )
					{
						if ( !testTile.AnyOccupant() || testTile.OccupiedBy == this )
						{
							Debug.Log( "Sleep at " + testTile.gridCol + "," + testTile.gridRow );
							SetCurrentTileAndMove( testTile );
							SetOccupyingRoom( sleepingQuarters );
							foundBedInQuarters = true;
							break;
						}
					}
					Debug.Log( "Tile at " + testTile.gridCol + "," + testTile.gridRow + " was occupied" );
				}
				
				// If we didn't find an acceptable tile in the nearest room, find a similar
				if ( !foundBedInQuarters )
				{
					Debug.LogWarning( "Could not find a free bed in nearest quarters!" );
					RoomBehaviour secondQuarters = m_shipManager.GetNearestRoomToPos( transform.position, ShopManager.ShopID.ROOM_SLEEPING, sleepingQuarters );
					if ( secondQuarters != null )
					{
						foreach ( TileBehaviour testTile in secondQuarters.BaseTiles )
						{
							if ( testTile.Pathable )
							{
								if ( !testTile.AnyOccupant() || testTile.OccupiedBy == this )
								{
									Debug.Log( "Sleep at " + testTile.gridCol + "," + testTile.gridRow );
									SetCurrentTileAndMove( testTile );
									SetOccupyingRoom( secondQuarters );
									foundBedInQuarters = true;
									break;
								}
							}
							Debug.Log( "Tile at " + testTile.gridCol + "," + testTile.gridRow + " was occupied" );
						}
					}
					
					// If that second quarters was also full...
					if ( !foundBedInQuarters )
					{
						Debug.LogWarning( "Could not find a free bed in 2nd nearest quarters!" );
						SeekRecreation();
					}
				}
			}
			
			// Always make sure they're asleep
			SetActivity( CrewActivity.SLEEPING, true, true );
		}
		
		Debug.Log( "Resume to condition " + m_condition + "%" );
	}

	/// <summary>
	/// Moving to a different tile releases the old one if this person held it, stands the figure
	/// half its scale above the new tile and re-sorts it. With setOccupation, the claim is applied
	/// even when the tile is unchanged.
	/// </summary>
	public void SetCurrentTileAndMove( TileBehaviour tile, bool setOccupation = true )
	{
		if ( m_currentTile != tile )
		{
			if ( setOccupation && m_currentTile != null && m_currentTile.OccupiedBy == this )
			{
				m_currentTile.OccupiedBy = null;
			}
			m_currentTile = tile;
			float oldZ = transform.position.z;
			transform.position = new Vector3( tile.transform.position.x, tile.transform.position.y + transform.localScale.y * 0.5f, oldZ );
			SetRenderLayer( (int)( -transform.position.y * renderSortMultiplier ) );
		}
		if ( setOccupation )
		{
			m_currentTile.OccupiedBy = this;
		}
	}
	
	/// <summary>
	/// Sets a single-tile walk target whose destination room is the room covering that tile. The
	/// person walks in-room when both tiles belong to the same room and between rooms otherwise,
	/// and the current tile is released afterwards.
	/// </summary>
	public void SetWalkToTile( TileBehaviour tile )
	{
		if ( m_currentTile != tile )
		{
			m_destinationRoom = m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.NO_ITEM, tile.gridCol, tile.gridRow, true );
			
			m_nextTile = tile;
			
			// Walk within the room or between rooms, depending on whether the tile is in the same room
			if ( m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.NO_ITEM, m_nextTile.gridCol, m_nextTile.gridRow, true ) == m_shipManager.GetRoomAtGridLocation( ShopManager.ShopID.NO_ITEM, m_currentTile.gridCol, m_currentTile.gridRow, true ) )
			{
				SetActivity( CrewActivity.WALKING_INROOM );
			}
			else
			{
				SetActivity( CrewActivity.WALKING_BETWEENROOMS );
			}
			
			if ( m_currentTile.OccupiedBy == this )
			{
				m_currentTile.OccupiedBy = null;
			}
		}
	}
	
	/// <summary>
	/// Must run after Awake, since it uses the renderers and m_bgAnims, and before Start, which
	/// reads the data. The job is reapplied with forceTextureLoad so the uniform is set, without
	/// writing to save data.
	/// </summary>
	public void SetCharacterFromData( CharacterData data )
	{
		m_charData = data;
		
		SetHairColour( m_charData.hairColour );
		SetHairStyle( m_charData.hairStyle );
		SetSkinTone( m_charData.skinLightness );
		AssignJob( m_charData.job, false, true );
	}
	
	/// <summary>
	/// A weighted sum of the five aptitude slots. For each of the six jobs the weights add up to 1
	/// (engineer 0.8 + 0.2, navigator 0.45 + 0.45 + 0.1, and so on), so the result is a weighted
	/// average; unemployed and any other value score 0. An engineer with aptitudes[0] = 50 and
	/// aptitudes[3] = 20 scores 0.8 × 50 + 0.2 × 20 = 44.
	/// </summary>
	public float GetJobCompatibility( CrewJob job )
	{
		float ret = 0.0f;
		
		// Engineer
		float engWeight = 0.0f;
		
		if ( job == CrewJob.ENGINEER )
		{
			engWeight = 0.8f;
		}
		else if ( job == CrewJob.RESEARCHER )
		{
			engWeight = 0.6f;
		}
		else if ( job == CrewJob.NAVIGATOR )
		{
			engWeight = 0.45f;
		}
		else if ( job == CrewJob.MINER )
		{
			engWeight = 0.25f;
		}
		
		ret += ( engWeight * m_charData.aptitudes[ 0 ] );
		
		// Navigator
		float navWeight = 0.0f;
		
		if ( job == CrewJob.NAVIGATOR )
		{
			navWeight = 0.45f;
		}
		else if ( job == CrewJob.TEACHER )
		{
			navWeight = 0.5f;
		}
		else if ( job == CrewJob.RESEARCHER || job == CrewJob.MINER )
		{
			navWeight = 0.4f;
		}
		
		ret += ( navWeight * m_charData.aptitudes[ 1 ] );
		
		// Perform
		float perWeight = 0.0f;
		
		if ( job == CrewJob.PERFORMER )
		{
			perWeight = 0.8f;
		}
		else if ( job == CrewJob.MINER )
		{
			perWeight = 0.25f;
		}
		else if ( job == CrewJob.TEACHER )
		{
			perWeight = 0.3f;
		}
		
		ret += ( perWeight * m_charData.aptitudes[ 2 ] );
		
		// Energy
		float eneWeight = 0.0f;
		
		if ( job == CrewJob.ENGINEER || job == CrewJob.TEACHER )
		{
			eneWeight = 0.2f;
		}
		else if ( job == CrewJob.NAVIGATOR || job == CrewJob.MINER )
		{
			eneWeight = 0.1f;
		}
		
		ret += ( eneWeight * m_charData.aptitudes[ 3 ] );
		
		// Floatiness
		float floatWeight = 0.0f;
		
		if ( job == CrewJob.PERFORMER )
		{
			floatWeight = 0.2f;
		}
		
		ret += ( floatWeight * m_charData.aptitudes[ 4 ] );
		
		return ret;
	}
	
	public PersonBehaviour.CrewJob GetJobByExperienceRank( int rankIndex )
	{
		// Get a list of the Jobs, ordered by their experience for the array, with the upper most selection being the rank
		PersonBehaviour.CrewJob[] jobs = new PersonBehaviour.CrewJob[ rankIndex + 1 ];
		
		// Picks the job with the rankIndex-th highest value of rank × 290 + experience. The array
		// starts filled with UNEMPLOYED (0), so job 0 is always skipped, and with no job left
		// that has experience the result is UNSPECIFIED.
		for ( int rankCheck = 0; rankCheck <= rankIndex; rankCheck++ )
		{
			// Determine the highest unchecked effective xp
			float highestEffectiveXP = 0;
			PersonBehaviour.CrewJob rankedJob = PersonBehaviour.CrewJob.UNSPECIFIED;
			
			for ( int i = 0; i < (int)CrewJob.NUM_JOBS; i++ )
			{
				bool checkedAlready = false;
				foreach( CrewJob checkedJob in jobs )
				{
					if ( (int)checkedJob == i )
					{
						checkedAlready = true;
						break;
					}
				}
				
				// A rank is worth 290 experience, the same as the promotion cap, so rank 1 with
				// 100 experience (390) beats rank 0 with 290.
				float effectiveXP = ( m_charData.jobRank[ i ] * 290.0f ) + m_charData.jobExperience[ i ];
				if ( !checkedAlready && effectiveXP > highestEffectiveXP )
				{
					highestEffectiveXP = effectiveXP;
					rankedJob = (PersonBehaviour.CrewJob)i;
				}
			}
			
			jobs[ rankCheck ] = rankedJob;
		}
		
		return jobs[ rankIndex ];
	}
	
	public int GetAptitude( CharacterData.Aptitude aptitude )
	{
		return m_charData.aptitudes[ (int)aptitude ];
	}

	// Try to form a couple
	public void SetDating( PersonBehaviour partner )
	{
		// Only this person's data and partner reference change here. wasOnDate keeps the person
		// from returning to work until a watching activity ends.
		m_partner = partner;
		
		m_charData.partnerID = m_partner.ID;
		m_charData.relationship = Relationship.DATING;
		m_charData.relationshipStageStartedTime = TimeManager.GetCurrentTimeWithOffset();
		m_charData.wasOnDate = true;
		m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.NEW_RELATIONSHIP );

		m_thoughts.Show( ThoughtsBehaviour.ThoughtType.DATE );
	}
	
	/// <summary>
	/// Relinks the partner after loading by matching partnerID; if several people match, the last
	/// one in the list wins.
	/// </summary>
	public void InitialisePartner( List< PersonBehaviour > peopleList )
	{
		if ( m_charData.id != -1 )
		{
			foreach( PersonBehaviour person in peopleList )
			{
				if ( person.ID == m_charData.partnerID )
				{
					m_partner = person;
				}
			}
		}
	}
	
	public void ShowHighlight( bool show )
	{
		m_highlightSprite.gameObject.SetActive( show );
	}
	
	/// <summary>
	/// Makes one roll per sleep and advances the age after each roll by one routine day converted
	/// to game years. From age 80 the chance per roll is (age - 80) / 200, so 90 gives 5% and 100
	/// gives 10%. A death is only flagged here; Update removes the person on the next frame.
	/// </summary>
	public bool DeathCheck( int sleeps )
	{
		Debug.Log( "DEATH CHECK: " + sleeps + " sleeps" );
		if ( m_charData.aptitudes[ (int)CharacterData.Aptitude.ENERGY ] == 0 )
		{
			float age = m_ageYears;
			
			for ( int s = 0; s < sleeps; s++ )
			{
				// Chance of death from 80
				if ( age >= 80 )
				{
					Debug.Log( "Check death, age " + age );
					float deathChance = ( age - 80 ) / 200.0f;
					
					if ( UnityEngine.Random.value < deathChance )
					{
						ProcessDeath();
						return true;
					}
				}
				age +=  TimeManager.GetGameFractionalYearsForRealSeconds( GetDailyRoutineDurationSeconds() );
			}
		}
		
		return false;
	}
	
	private void ProcessDeath()
	{
		Debug.Log( "DEAD DEAD DEAD" );
		// Trigger removal next frame
		m_deadNextFrame = true;
	}

	/// <summary>
	/// The product of a gender score and an age score, each from 0 to 1. The gender score doubles
	/// the capped leaning toward the suitor's sex: sexuality 0.3 gives 0.6 for a male suitor and
	/// 1.0 for a female one.
	/// </summary>
	public float GetDatingInterestFraction( PersonBehaviour suitor )
	{
		// Look at gender
		float suitorGender = suitor.m_charData.isMale ? 1.0f : 0.0f; 
		float desireBias =  Mathf.Min( 0.5f, m_charData.sexuality );
		float againstBias = Mathf.Min( 0.5f, 1.0f - m_charData.sexuality );
		float genderScore = Mathf.Min( 1.0f, ( suitorGender * desireBias + ( 1.0f - suitorGender ) * againstBias ) * 2.0f );
		
		// Look at age
		float optimalMin = 0.0f;
		float optimalMax = 0.0f;
		// The preferred age band differs by sex: 22 to 32 for a 30-year-old man and 27 to 40 for a
		// 30-year-old woman. Outside the band the score ramps up to 0.25 at the bound, starting
		// from 0 at 75% of the lower bound or at 125% of the upper bound.
		if ( m_charData.isMale )
		{
			optimalMin = m_ageYears > 50.0f ? m_ageYears - 15.0f : ( m_ageYears * 0.5f ) + 7.0f;
			optimalMax = ( m_ageYears * 0.7f ) + 11.0f;
		}
		else
		{
			optimalMin = m_ageYears - 3.0f;
			optimalMax = m_ageYears + 10.0f;
		}
		
		float proximityBonus = 0.0f;
	
		if ( suitor.AgeYears < optimalMin )
		{
			if ( suitor.AgeYears > optimalMin * 0.75f )
			{
				proximityBonus = ( ( suitor.AgeYears - ( optimalMin * 0.75f ) ) / ( optimalMin * 0.25f ) ) * 0.25f;
			}
		}
		else if ( suitor.AgeYears > optimalMax )
		{
			if ( suitor.AgeYears < optimalMax * 1.25f )
			{
				proximityBonus = ( ( optimalMax * 1.25f - suitor.AgeYears ) / ( optimalMax * 0.25f ) ) * 0.25f;
			}
		}
		else
		{
			// In ideal range, the full 0.25f to 1.0f is skewed across the outer quarters of the range
			if ( suitor.AgeYears < optimalMin + ( optimalMax - optimalMin ) * .25f )
			{
				// Inside the band, the outer quarters ramp from 0.25 at the edge up to 1.0. A
				// suitor of 23 against a band of 22 to 32 gets (1 + (23 - 24.5) / 2.5) × 0.75 +
				// 0.25 = 0.55.
				proximityBonus = ( ( 1.0f + ( ( suitor.AgeYears - ( optimalMin + ( optimalMax - optimalMin ) * .25f ) ) / ( ( optimalMax - optimalMin ) * .25f ) ) ) * 0.75f ) + 0.25f;
			}
			else if ( suitor.AgeYears > optimalMax - ( optimalMax - optimalMin ) * .25f )
			{
				// Inverted
				proximityBonus = ( ( 1.0f + ( ( optimalMax - ( optimalMax - optimalMin ) * .25f - suitor.AgeYears ) / ( ( optimalMax - optimalMin ) * .25f ) ) ) * 0.75f ) + 0.25f;
			}
			else
			{
				proximityBonus = 1.0f;
			}
		}

		float interestFraction = proximityBonus * genderScore;
		
		return interestFraction;
	}
	
	public void AddJobExperienceForTime( float seconds )
	{
		// Don't grind exp when waiting for promotion collection
		if ( m_collectAlert == null )
		{
			// The given seconds are scaled by 0.375 before the normal rate and compatibility
			// apply, so 1,000 s counts as 375 s of work.
			float modSeconds = seconds * 0.375f;
			
			int jobIndex = (int)m_charData.job;
			
			m_charData.jobExperience[ jobIndex ] += WORK_EXPERIENCE_RATE * modSeconds * GetJobCompatibility( m_charData.job );
			
			CheckPromotion();
		}
	}
	
	/// <summary>
	/// After four game years with a baby, the parent returns to PARTNER or SINGLE depending on
	/// whether a partner is linked. A child is spawned at this position with the partner's surname
	/// if there is one, otherwise this person's, and is passed the years elapsed.
	/// </summary>
	private void CheckSpawnChild()
	{
		if ( m_charData.relationship == Relationship.WITH_BABY )
		{
			float fractionalYears = TimeManager.GetGameFractionalYearsSinceTimestamp( m_charData.relationshipStageStartedTime );
			
			if ( fractionalYears > 4.0f )
			{
				m_charData.relationship = ( m_partner == null ) ? Relationship.SINGLE : Relationship.PARTNER;
				m_babySprite.gameObject.SetActive( false );
				m_peopleManager.SpawnNewChild( m_partner != null ? m_partner.Surname : Surname, transform.position, fractionalYears );
				m_objectivesManager.ProcessObjectiveEvent( ObjectivesManager.ObjectiveEvent.NEW_RELATIONSHIP );
			}
		}
	}
	
	/// <summary>
	/// Only the six WORK_ activities count as jobs.
	/// </summary>
	public static bool IsActivityAJob( CrewActivity activity )
	{
		switch ( activity )
		{
			case CrewActivity.WORK_NAVIGATION:
			case CrewActivity.WORK_ENGINEER:
			case CrewActivity.WORK_MINING:
			case CrewActivity.WORK_PERFORMING:
			case CrewActivity.WORK_TEACHING:
			case CrewActivity.WORK_RESEARCH:
				return true;
		}
		
		return false;
	}

	// Lazy way of determining if the character has had animations initialised yet, for loaded states
	public bool AreAnimsInitialised()
	{
		return m_bgAnims.ActiveAnimName != string.Empty;
	}

	public CrewJob AssignedJob { get { return m_charData.job; } }
	public CrewActivity CurrentActivity { get { return m_currentActivity; } }
	public float Condition { get { return m_condition; } }
	public TileBehaviour CurrentTile { get { return m_currentTile; } set { m_currentTile = value; } }
	public TileBehaviour SleepTile { get { return m_sleepTile; } set { m_sleepTile = value; } }
	/// <summary>
	/// The two mode setters exclude each other only when one is set to true; setting either to
	/// false leaves the other unchanged.
	/// </summary>
	public bool WorkMode { set { m_workMode = value; if ( m_workMode ) { m_recreationMode = false; } } }
	public bool RecreationMode { set { m_recreationMode = value; if ( m_recreationMode ) { m_workMode = false; } } }
	public PersonBehaviour Partner { get { return m_partner; } }
	public CollectAlert AttachedCollectAlert { get { return m_collectAlert; }  set { m_collectAlert = value; } }
	public RoomBehaviour InRoom { get { return m_inRoom; } }
	public CharacterData CharData { get { return m_charData; } }
	public int ID { get { return m_charData.id; } set { m_charData.id = value; } }
	public string Forename { get { return m_charData.forename; } set { m_charData.forename = value; } }
	public string Surname { get { return m_charData.surname; } set { m_charData.surname = value; } }
	public System.DateTime BirthTimestamp { get { return m_charData.birthDate; } set { m_charData.birthDate = value; } }
	public float AgeYears { get { return m_ageYears; } set { m_ageYears = value; } }
	public Relationship RelationshipStatus { get { return m_charData.relationship; } }
	public ThoughtsBehaviour Thoughts { get { return m_thoughts; } }
}
