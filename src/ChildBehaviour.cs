/*
 * A Unity component that drives one child on the ship each frame: it tracks age, then runs a state
 * machine over ChildActivity in which condition drains while idle, walking or studying and refills
 * while sleeping. An idle child heads for the nearest built, staffed class room and walks a tile
 * path from ShipManager. It then claims a free tile there and gains study experience up to a cap.
 * Tiles (OccupiedByChild) and rooms (AddOccupant/RemoveOccupant) are shared occupancy state,
 * released before the child moves on. SetCharacterFromData must run before Start, and
 * GetDailyRoutineDurationSeconds before SetToPointInRoutine, because each later call reads what
 * the earlier one stored.
 */
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChildBehaviour : MonoBehaviour
{
    /// <summary>
    /// States of the per-frame switch in Update. NUM_ACTIVITIES has no case of its own, so Update
    /// handles it in the IDLE/default branch and GetActivityName reports it as "Unknown".
    /// </summary>
    public enum ChildActivity
    {
        IDLE,
        WALKING_BETWEENROOMS,
        WALKING_INROOM,
        SLEEPING,
        STUDYING,

        NUM_ACTIVITIES
    }

    //Members
    private UIManager m_uiManager;
    /// <summary>
    /// Along with the UI, objectives and input managers, these are fetched in Awake from components
    /// on the main camera object.
    /// </summary>
    private ShipManager m_shipManager;
    private ObjectivesManager m_objectivesManager;
    private InputManager m_inputManager;

    /// <summary>
    /// The plain renderers draw the child facing down and the "Up" renderers draw it facing up.
    /// SetUpDown keeps exactly one set active. Eyes have no up variant, so they are hidden while
    /// facing up.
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

    /// <summary>
    /// m_baseAnims lives on the root object and holds the FacingRight flag that the movement code
    /// reads. The bg, fg, hair and clothes lookups point at whichever layer set is active and are
    /// re-pointed by SetUpDown. m_eyesAnims always points at the down-facing eyes.
    /// </summary>
    private AnimLookup m_baseAnims;
    private AnimLookup m_bgAnims;
    private AnimLookup m_fgAnims;
    private AnimLookup m_hairAnims;
    private AnimLookup m_clothesAnims;
    private AnimLookup m_eyesAnims;

    /// <summary>
    /// Non-null only while the child is walking toward a room. SetOccupyingRoom clears it on
    /// arrival, and MoveToRoom ignores a request for the room already stored here unless that room
    /// is also m_inRoom.
    /// </summary>
    private RoomBehaviour m_destinationRoom;
    /// <summary>
    /// The room the child is registered in as an occupant. Sleeping and studying read its props and
    /// staffing, and DecayEnergy checks its shop type to decide whether to fall asleep on the spot.
    /// </summary>
    private RoomBehaviour m_inRoom;
    private TileBehaviour m_currentTile;
    private TileBehaviour m_nextTile;
    /// <summary>
    /// Tiles still to walk, with the next one at index 0. Update removes the front entry each time
    /// a tile is reached, so an empty list means the route is finished.
    /// </summary>
    private List<TileBehaviour> m_tilePath;
    private ChildActivity m_currentActivity;
    /// <summary>
    /// Kept between 0 and 100 by the clamps in Update and DecayEnergy. It falls by the decay
    /// constants per second and rises by SLEEP_CONDITION_REGEN per second while asleep.
    /// </summary>
    private float m_condition;
    /// <summary>
    /// Walk targets are raised by this amount above each tile's position. The movement code aims at
    /// that raised point and measures arrival against it.
    /// </summary>
    public static float TILE_POSY_OFFSET = 0.5f;

    /// <summary>
    /// Built from TILE_POSY_OFFSET in Start and added to tile positions in both walking states.
    /// </summary>
    private Vector3 m_tilePosOffset;
    /// <summary>
    /// The tile where the child last fell asleep or entered a sleeping room. It is saved as
    /// favouredSleepTile and preferred when the child arrives at a sleeping room that contains it.
    /// </summary>
    private TileBehaviour m_sleepTile;
    private bool m_facingUp;

    /// <summary>
    /// Created the first time study experience reaches the cap. While it is non-null, reaching the
    /// cap again creates no new alert.
    /// </summary>
    private CollectAlert m_collectAlert;

    /// <summary>
    /// All rates are per second of Time.deltaTime. At 0.4, a full condition of 100 lasts 250 s
    /// while idle or walking; at 0.5 it lasts 200 s while studying; at 1.0, sleep refills 0 to 100
    /// in 100 s.
    /// </summary>
    private const float WALK_SPEED = 1.0f;
    private const float IDLE_CONDITION_DECAY = 0.4f;
    private const float STUDY_CONDITION_DECAY = 0.5f;
    private const float SLEEP_CONDITION_REGEN = 1.0f;

    /// <summary>
    /// Study experience gained per second before the teacher's rank factor is applied.
    /// </summary>
    private const float STUDY_EXPERIENCE_RATE = 0.01f;
    /// <summary>
    /// Sort order is -y × 4 cast to int, so a child lower on screen draws in front. For example, y
    /// = 2.3 gives -9.2, which is truncated to -9.
    /// </summary>
    private const float renderSortMultiplier = 4f;

    /// <summary>
    /// Index into the teacher's jobRank array for the study rank factor, and index into this
    /// child's jobExperience array that study adds to.
    /// </summary>
    private const int TEACHER_RANK_INDEX = 5;
    private const int STUDY_EXPERIENCE_INDEX = 0;

    /// <summary>
    /// Filled by GetDailyRoutineDurationSeconds and read by SetToPointInRoutine to split a resumed
    /// day into walking, waking and sleeping spans.
    /// </summary>
    private float m_pathDuration;
    private float m_wakingDuration;
    private float m_sleepDuration;
    private float m_totalDayDuration;

    private CharacterData m_charData;
    /// <summary>
    /// Fractional age in game years. Update compares its integer part before and after recomputing
    /// it to find whole birthdays passed.
    /// </summary>
    private float m_ageYears;

    /// <summary>
    /// Clicks are handled in two steps. Mouse-down arms m_pendingSelection, and panning or zooming
    /// disarms it. Mouse-up sets m_selectNextTurn, and the next Update performs the selection.
    /// </summary>
    private bool m_pendingSelection;
    private bool m_selectNextTurn;


    //Runtime
    private void Awake()
    {
        // Every component fetched here must exist on Camera.main, and each named child object
        // below must exist under this transform; otherwise GetComponent is called on a null Find
        // result and throws.
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_shipManager = Camera.main.GetComponent<ShipManager>();
        m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();
        m_inputManager = Camera.main.GetComponent<InputManager>();
        
        m_hairSprite = transform.Find("hair").GetComponent<SpriteRenderer>();
        m_hairSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_clothesSprite = transform.Find("clothes").GetComponent<SpriteRenderer>();
        m_clothesSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_bodyFGSprite = transform.Find("bodyFG").GetComponent<SpriteRenderer>();
        m_bodyFGSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_bodyBGSprite = transform.Find("bodyBG").GetComponent<SpriteRenderer>();
        m_bodyBGSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_eyesSprite = transform.Find("eyes").GetComponent<SpriteRenderer>();
        m_eyesSprite.GetComponent<AnimLookup>().scaleDown = false;

        m_hairUpSprite = transform.Find("hairUp").GetComponent<SpriteRenderer>();
        m_hairUpSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_clothesUpSprite = transform.Find("clothesUp").GetComponent<SpriteRenderer>();
        m_clothesUpSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_bodyFGUpSprite = transform.Find("bodyFGUp").GetComponent<SpriteRenderer>();
        m_bodyFGUpSprite.GetComponent<AnimLookup>().scaleDown = false;
        m_bodyBGUpSprite = transform.Find("bodyBGUp").GetComponent<SpriteRenderer>();
        m_bodyBGUpSprite.GetComponent<AnimLookup>().scaleDown = false;

        // The highlight starts hidden; ShowHighlight toggles it.
        m_highlightSprite = transform.Find("highlight").GetComponent<SpriteRenderer>();
        m_highlightSprite.gameObject.SetActive(false);
        
        // All five layer lookups start on the down-facing set. Start's forced SetUpDown may swap
        // four of them to the up set.
        m_baseAnims = GetComponent<AnimLookup>();
        m_bgAnims = m_bodyBGSprite.GetComponent<AnimLookup>();
        m_fgAnims = m_bodyFGSprite.GetComponent<AnimLookup>();
        m_hairAnims = m_hairSprite.GetComponent<AnimLookup>();
        m_clothesAnims = m_clothesSprite.GetComponent<AnimLookup>();
        m_eyesAnims = m_eyesSprite.GetComponent<AnimLookup>();

        // With the durations at zero, a SetToPointInRoutine call made before
        // GetDailyRoutineDurationSeconds gives 0 seconds into the day. That fails both `< 0`
        // checks, so the child resumes sleeping.
        m_pathDuration = 0;
        m_wakingDuration = 0;
        m_sleepDuration = 0;
        m_totalDayDuration = 0f;
    }

    private void Start()
    {
        
                  
        // m_charData must already be set by SetCharacterFromData, since it is read here.
        m_currentTile = m_shipManager.GetTileAtPoint(transform.position);
        m_currentActivity = ChildActivity.IDLE;
        m_condition = 100.0f;
        m_tilePosOffset = new Vector3(0.0f, TILE_POSY_OFFSET, 0.0f);

        // Age starts at the value from the last attribute update rather than the real age, so the
        // first Update applies every whole year since then. For example, 7.9 stored and 9.2 now
        // gives AgeAttributes(2).
        m_ageYears = m_charData.ageAttributesLastUpdated;

        // Frames and frame times are registered on all nine layers. "walk" alternates frames 1 and
        // 2 every 0.25 s, and the other animations hold a single frame.
        RegisterAnimation("idle", new int[1] { 0 }, 1.0f);
        RegisterAnimation("walk", new int[2] { 1, 2 }, 0.25f);
        RegisterAnimation("sleep", new int[1] { 4 }, 1.0f);
        RegisterAnimation("work_sat", new int[1] { 5 }, 1.0f);
        // "idle" must be playing before SetUpDown, because SetUpDown reads the active animation
        // name and replays it on the swapped layers. Passing force = true applies the layer set
        // even when m_facingUp already matches.
        PlayAnimation("idle");
        SetUpDown(m_facingUp, true);

        m_selectNextTurn = false;
    }

    private void Update()
    {
        // The selection queued by OnMouseUp is applied one frame later, and only if the UI is not
        // blocking. The flag is cleared either way, so a blocked click is dropped rather than
        // retried.
        if (m_selectNextTurn)
        {
            if (!m_uiManager.IsUIBlocking())
            {
                m_shipManager.DeselectActivePerson();
                m_shipManager.SetActiveChild(this);
                // With the room overlay open, the room placement is confirmed before the person
                // overlay is shown for this child.
                if(m_uiManager.roomOverlay.gameObject.activeSelf)
                {
                    m_shipManager.ConfirmRoomPosition();
                }
                m_uiManager.personOverlay.Display(this);
            }
            m_selectNextTurn = false;

        }
        else if (m_pendingSelection)
        {
            // A drag that pans or zooms cancels the pending click, so releasing the mouse
            // afterwards selects nothing.
            if (m_inputManager.Panning || m_inputManager.Zooming)
            {
                m_pendingSelection = false;
            }
        }

        
        // Only whole-year changes trigger aging. For example, 9.95 becoming 10.02 gives a
        // difference of 1, and a long gap between frames passes several years at once.
        int oldAge = (int)m_ageYears;
        m_ageYears = TimeManager.GetGameFractionalYearsSinceTimestamp(m_charData.birthDate);
        int difInAge = ((int)m_ageYears - oldAge);
        if (difInAge > 0)
        {
            m_charData.AgeAttributes(difInAge);
        }

        switch (m_currentActivity)
        {
            case ChildActivity.SLEEPING:
                // Asleep, the child regains SLEEP_CONDITION_REGEN per second until condition
                // reaches 100. It is then clamped and set IDLE, and the wake time is written to
                // the saved record found by this child's id before a save is requested.
                if (m_condition >= 100.0f)
                {
                    m_condition = 100.0f;
                    SetActivity(ChildActivity.IDLE, true, false);

                    SaveManager.CharactersData.GetCharacterByID(m_charData.id).lastWokeTime = TimeManager.GetCurrentTimeWithOffset();
                    SaveManager.RequestSaveCharacters();

                }
                else
                {
                    m_condition += Time.deltaTime * SLEEP_CONDITION_REGEN;
                }
                break;

            // Any activity without its own case lands here. The child decays at the idle rate and
            // checks every frame for the nearest class room that is built and staffed. If
            // MoveToRoom finds no path, the activity stays IDLE and the check repeats next frame.
            case ChildActivity.IDLE:
            default:
                DecayEnergy(IDLE_CONDITION_DECAY);
                RoomBehaviour nearestStudyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_CLASS);
                if (nearestStudyRoom != null && !nearestStudyRoom.GetUnderConstruction() && nearestStudyRoom.GetIsRoomStaffed())
                {
                    MoveToRoom(nearestStudyRoom);
                }

                break;

            case ChildActivity.WALKING_BETWEENROOMS:
                // Walking between rooms does nothing while m_destinationRoom is null.
                if(m_destinationRoom != null)
                {
                    // With no next tile, the destination's anchor tile is used as the target, or
                    // any pathable tile of that room if the anchor is not pathable.
                    if (m_nextTile == null)
                    {
                        Debug.Log("Walking to room, had a null next tile...");
                        if (m_destinationRoom.AnchorTile.Pathable)
                        {
                            m_nextTile = m_destinationRoom.AnchorTile;
                        }
                        else
                        {
                            m_nextTile = m_destinationRoom.GetAnyPathableTile();
                        }
                    }
                    // The direction is flattened to the x/y plane and normalized, so speed is
                    // WALK_SPEED units per second whatever the distance. At 60 frames per second
                    // that is about 0.0167 units per frame.
                    Vector3 travelVec = (m_nextTile.transform.position - transform.position + m_tilePosOffset);
                    travelVec.z = 0.0f;
                    travelVec.Normalize();
                    transform.position += (travelVec * Time.deltaTime * WALK_SPEED);
                    // The sort order is refreshed every step so overlap stays correct while the
                    // child moves vertically.
                    SetRenderLayer((int)(-transform.position.y * renderSortMultiplier));

                    if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(m_nextTile.transform.position.x, m_nextTile.transform.position.y  + m_tilePosOffset.y)) < 0.1f)
                    {
                        // The child releases the old tile only if it holds it, and claims the new
                        // one only if it is empty. Tiles passed through that belong to someone
                        // else are never taken over.
                        if (m_currentTile.OccupiedByChild == this)
                        {
                            m_currentTile.OccupiedByChild = null;
                        }

                        m_currentTile = m_nextTile;
                        if (!m_currentTile.AnyOccupant())
                        {
                            m_currentTile.OccupiedByChild = this;
                        }
                        // The reached tile is always the front of the path, so removing index 0
                        // leaves the following tile at the front.
                        m_tilePath.RemoveAt(0);

                        if (m_tilePath.Count > 0)
                        {
                            m_nextTile = m_tilePath[0];
                            if(m_nextTile == null)
                            {
                                Debug.LogWarning("Next tile in path is null?!?");
                            }
                        }
                        else
                        {
                            // The route ends here. A target tile inside the destination is chosen,
                            // or the child is sent elsewhere.
                            m_nextTile = null;
                            // In a room whose activity is sleeping, the saved sleep tile is picked
                            // first when it lies in this room and is free. The loop below looks for
                            // the first free occupiable tile only when there is no such pick.
                            if(m_destinationRoom.otherActivity == PersonBehaviour.CrewActivity.SLEEPING)
                            {
                                if(m_sleepTile != null && m_destinationRoom.IsGridLocationWithinRoom(m_sleepTile.gridCol, m_sleepTile.gridRow))
                                {
                                    if(!m_sleepTile.AnyOccupant() || m_sleepTile.OccupiedByChild == this)
                                    {
                                        m_nextTile = m_sleepTile;
                                    }
                                }
                            }
                            // Because the loop condition tests m_nextTile, the loop is skipped
                            // when a sleep tile was already picked. Otherwise it takes the first
                            // occupiable tile that is free or held by this child.
                            for (int i = 0; m_nextTile == null && i < m_destinationRoom.BaseTiles.Count; ++i)
                            {
                                TileBehaviour tile = m_destinationRoom.BaseTiles[i];
                                if (m_destinationRoom.IsTileOccupiable(tile))
                                {
                                    {
                                        if (!tile.AnyOccupant() || tile.OccupiedByChild == this)
                                        {
                                            // Club and class rooms skip the tile at index 5.
                                            if ((m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLUB || m_destinationRoom.shopID == ShopManager.ShopID.ROOM_CLASS) && i == 5)
                                            {
                                                continue;
                                            }
                                            m_nextTile = tile;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Switching to WALKING_INROOM runs the exit step for
                            // WALKING_BETWEENROOMS. That step calls LeaveCurrentRoom, which
                            // removes the child from m_inRoom's occupants and frees the tile it
                            // holds.
                            if (m_nextTile != null)
                            {
                                SetActivity(ChildActivity.WALKING_INROOM);
                            }
                            else
                            {
                                // When the room is full, the child asks for the nearest room of
                                // the same shop type, passing the full room as the third argument.
                                // If there is none, it heads for a sleeping room.
                                RoomBehaviour nextNearestStudyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, m_destinationRoom.shopID, m_destinationRoom);
                                if (nextNearestStudyRoom != null)
                                {
                                    MoveToRoom(nextNearestStudyRoom);
                                }
                                else
                                {
                                    // Setting m_inRoom first lets MoveToRoom take its same-room
                                    // branch if the nearest sleeping room is this destination.
                                    // Otherwise the `newRoom != m_destinationRoom` check would
                                    // ignore the request.
                                    m_inRoom = m_destinationRoom;
                                    MoveToRoom(m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING));
                                }
                            }
                        }

                        // m_nextTile is still null here if MoveToRoom found no path; the child
                        // then stops where it is.
                        if (m_nextTile == null)
                        {
                            SetActivity(ChildActivity.IDLE);
                            break;
                        }
                        // The child turns up or down by vertical direction and flips left or right
                        // by horizontal direction. Equal coordinates leave facing unchanged.
                        if (m_nextTile.transform.position.y < transform.position.y)
                        {
                            SetUpDown(false);
                        }
                        else if (m_nextTile.transform.position.y > transform.position.y)
                        {
                            SetUpDown(true);
                        }

                        // The horizontal flip only happens when the current FacingRight disagrees
                        // with the direction of travel.
                        if (m_nextTile.transform.position.x - transform.position.x < 0.0f && m_baseAnims.FacingRight)
                        {
                            SetFacing(false);
                        }
                        else if (m_nextTile.transform.position.x - transform.position.x > 0.0f && !m_baseAnims.FacingRight)
                        {
                            SetFacing(true);
                        }
                    }
                    // Walking drains condition at the idle rate, so a walk can run condition to
                    // zero and trigger DecayEnergy's sleep handling.
                    DecayEnergy(IDLE_CONDITION_DECAY);
                }
                break;

            case ChildActivity.WALKING_INROOM:
                
                // This state is only entered after a target tile was chosen, so m_nextTile is
                // expected to be non-null here. Movement and arrival work as in the between-rooms
                // case.
                Vector3 walkVec = (m_nextTile.transform.position + m_tilePosOffset) - transform.position;
                walkVec.z = 0.0f;
                walkVec.Normalize();
                transform.position += (walkVec * Time.deltaTime * WALK_SPEED);
                SetRenderLayer((int)(-transform.position.y * renderSortMultiplier));

                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(m_nextTile.transform.position.x, m_nextTile.transform.position.y + m_tilePosOffset.y)) < 0.1f)
                {
                    if (m_currentTile.OccupiedByChild == this)
                    {
                        m_currentTile.OccupiedByChild = null;
                    }

                    m_currentTile = m_nextTile;
                    m_nextTile = null;
                    // Someone may have taken the target tile while the child walked. If so, the
                    // first pathable tile that is free or held by this child is chosen instead,
                    // with no index skip here.
                    if (m_currentTile.AnyOccupant())
                    {
                        foreach (TileBehaviour tile in m_destinationRoom.BaseTiles)
                        {
                            if (tile.Pathable)
                            {
                                {
                                    {
                                        if (!tile.AnyOccupant() || tile.OccupiedByChild == this)
                                        {
                                            m_nextTile = tile;                                           
                                            if (m_nextTile.transform.position.y < transform.position.y)
                                            {
                                                SetUpDown(false);
                                            }
                                            else if (m_nextTile.transform.position.y > transform.position.y)
                                            {
                                                SetUpDown(true);
                                            }

                                            if (m_nextTile.transform.position.x - transform.position.x < 0.0f && m_baseAnims.FacingRight)
                                            {
                                                SetFacing(false);
                                            }
                                            else if (m_nextTile.transform.position.x - transform.position.x > 0.0f && !m_baseAnims.FacingRight)
                                            {
                                                SetFacing(true);
                                            }
                                            // The activity is already WALKING_INROOM, so this
                                            // SetActivity call changes nothing. That is why facing
                                            // is set by hand just above.
                                            SetActivity(ChildActivity.WALKING_INROOM);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // If no pathable tile in the room is free, the same fallback as the
                        // between-rooms case applies: another room of this type, else the nearest
                        // sleeping room.
                        if(m_nextTile == null)
                        {
                            RoomBehaviour nextNearestStudyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, m_destinationRoom.shopID, m_destinationRoom);
                            if (nextNearestStudyRoom != null)
                            {
                                MoveToRoom(nextNearestStudyRoom);
                            }
                            else
                            {
                                MoveToRoom(m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING));
                            }
                        }                        
                    }
                    else
                    {
                        // The tile was free, so the child claims it and registers in the room.
                        // SetOccupyingRoom picks STUDYING for class rooms or the room's
                        // otherActivity otherwise, and clears m_destinationRoom.
                        m_currentTile.OccupiedByChild = this;
                        SetOccupyingRoom(m_destinationRoom, true, false);
                    }

                    
                }
                

                // Condition drains at the idle rate every frame of this state, including the frame
                // the child arrives.
                DecayEnergy(IDLE_CONDITION_DECAY);
                break;

            case ChildActivity.STUDYING:
                // gain stat experience and counteract condition decay
                if (m_inRoom.GetIsRoomStaffed())
                {
                    // Occupants[0] of the room supplies the rank. The factor is rank × 0.25 + 0.5,
                    // so rank 0 gives 0.5 (0.005 experience/s) and rank 2 gives 1.0 (0.01/s). At a
                    // factor of 1.0, reaching the cap from zero takes 29,000 s.
                    float rankFactor = (m_inRoom.Occupants[0].CharData.jobRank[TEACHER_RANK_INDEX] * 0.25f) + 0.5f;
                    m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] += Time.deltaTime * STUDY_EXPERIENCE_RATE * rankFactor;
                    // Experience is clamped to 290, and the collect alert is created the first
                    // time the cap is hit.
                    if(m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] > 290.0f)
                    {
                        m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] = 290.0f;
                        if(m_collectAlert == null)
                        {
                            m_collectAlert = m_uiManager.osd.CreateCollectAlertForChild(this);
                        }
                    }

                    DecayEnergy(STUDY_CONDITION_DECAY);
                }
                else
                {
                    // If the class room loses its staff, the child stops studying and walks to the
                    // nearest sleeping room.
                    MoveToRoom(m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING));
                }
                break;
        }
    }

    private void OnMouseDown()
    {
        // Unity calls this on a click on the child's collider. It only arms the selection;
        // OnMouseUp decides whether it goes ahead.
        m_pendingSelection = true;
    }

    private void OnMouseUp()
    {
        // Only a click that was not cancelled by panning or zooming counts. BreakUICancel runs
        // before the blocking check.
        if(m_pendingSelection)
        {
            m_uiManager.BreakUICancel();
            if (!m_uiManager.IsUIBlocking())
            {
                Debug.Log("Prepare to select character");
                m_selectNextTurn = true;
            }
        }
    }

    //end runtime

    private void DecayEnergy(float decayFactor)
    {
        // While condition is positive it drops by rate × deltaTime. It can dip just below zero for
        // one frame, and the next call clamps it to 0.
        if (m_condition > 0.0f)
        {
            m_condition -= (Time.deltaTime * decayFactor);
        }
        else
        {
            // At zero, a child in a sleeping room falls asleep where it stands. Otherwise it walks
            // to the nearest sleeping room, unless it is already heading to a room of another
            // type.
            m_condition = 0.0f;

            //sleep if required to
            bool shouldSleep = m_inRoom && m_inRoom.shopID == ShopManager.ShopID.ROOM_SLEEPING;
            // When the destination is already a sleeping room, MoveToRoom is called again each
            // frame. It ignores that room, because it equals m_destinationRoom and is not
            // m_inRoom.
            bool headingElsewhere = (m_destinationRoom != null) && (m_destinationRoom.shopID != ShopManager.ShopID.ROOM_SLEEPING);
            if (shouldSleep)
            {
                // The sleep tile is stored and saved only on the transition into SLEEPING, not on
                // every frame at zero condition.
                if (m_currentActivity != ChildActivity.SLEEPING)
                {
                    SetActivity(ChildActivity.SLEEPING);
                    // The tile's world position and grid column and row are saved under this
                    // child's id as its favoured sleep tile, which m_sleepTile also mirrors for
                    // the arrival logic in Update.
                    m_sleepTile = m_currentTile;

                    TileData tileData = new TileData();
                    tileData.tilePos = m_sleepTile.transform.position;
                    tileData.gridCol = m_sleepTile.gridCol;
                    tileData.gridRow = m_sleepTile.gridRow;
                    SaveManager.CharactersData.GetCharacterByID(m_charData.id).favouredSleepTile = tileData;
                    SaveManager.RequestSaveCharacters();
                    Debug.Log(m_charData.forename + " now sleeping at (" + m_sleepTile.gridCol + ", " + m_sleepTile.gridRow + ")");
                }
            }
            else if(!headingElsewhere)
            {
                MoveToRoom(m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING));

            }
        }
    }

    private void SetOccupyingRoom(RoomBehaviour newRoom, bool allowSleep = true, bool restartActivity = false)
    {
        // The old room is left only when a new room is given. Passing null clears m_inRoom without
        // calling RemoveOccupant on the previous room.
        if(newRoom != null)
        {
            if (m_inRoom != null)
            {
                m_inRoom.RemoveOccupant(this);
            }
        }
        // If an occupant is added, ship assignment mode is switched off.
        m_inRoom = newRoom;
        if (m_inRoom != null)
        {
            m_inRoom.AddOccupant(this);
            // AssignmentMode is turned off whenever a child settles into a room.
            if (m_shipManager.AssignmentMode)
            {
                m_shipManager.AssignmentMode = false;
            }

            // Class rooms always mean STUDYING. Other rooms map their otherActivity through the
            // CrewActivity overload, where allowSleep = false drops a SLEEPING request.
            if(m_inRoom.shopID == ShopManager.ShopID.ROOM_CLASS)
            {
                SetActivity(ChildActivity.STUDYING, false, restartActivity);
            }
            else
            {
                SetActivity(m_inRoom.otherActivity, allowSleep, restartActivity);
            }

            // Entering a sleeping room with allowSleep records the current tile as the sleep tile
            // and saves it. MoveToRoom's teleport passes false here.
            if (allowSleep)
            {
                if (m_inRoom.otherActivity == PersonBehaviour.CrewActivity.SLEEPING)
                {
                    m_sleepTile = m_currentTile;

                    TileData tileData = new TileData();
                    tileData.tilePos = m_sleepTile.transform.position;
                    tileData.gridCol = m_sleepTile.gridCol;
                    tileData.gridRow = m_sleepTile.gridRow;
                    SaveManager.CharactersData.GetCharacterByID(m_charData.id).favouredSleepTile = tileData;
                    SaveManager.RequestSaveCharacters();
                    Debug.Log(m_charData.forename + " now sleeping at (" + m_sleepTile.gridCol + ", " + m_sleepTile.gridRow + ")");
                }
            }
            // The current tile is saved as lastTile every time the child settles in a room.
            // SetToPointInRoutine later reads it to test whether the child's route still exists.
            TileData lastTileData = new TileData();
            lastTileData.tilePos = m_currentTile.transform.position;
            lastTileData.gridCol = m_currentTile.gridCol;
            lastTileData.gridRow = m_currentTile.gridRow;
            m_charData.lastTile = lastTileData;
            SaveManager.RequestSaveCharacters();
        }

        // These are cleared last, after SetActivity has run, which ends any walk in progress.
        m_nextTile = null;
        m_destinationRoom = null;
    }

    private void LeaveCurrentRoom()
    {
        // m_inRoom itself is left set; only the room's occupant list and this child's tile claim
        // are released.
        if (m_inRoom)
        {
            m_inRoom.RemoveOccupant(this);
        }

        if (m_currentTile && m_currentTile.OccupiedByChild == this)
        {
            m_currentTile.OccupiedByChild = null;
        }
    }

    private void SetRenderLayer(int order)
    {
        // Both the down and up renderers get the same order, so swapping sets in SetUpDown keeps
        // the child at the right depth. The highlight is not re-sorted.
        m_hairSprite.sortingOrder = order;
        m_hairUpSprite.sortingOrder = order;

        m_clothesSprite.sortingOrder = order;
        m_clothesUpSprite.sortingOrder = order;

        m_bodyFGSprite.sortingOrder = order;
        m_bodyFGUpSprite.sortingOrder = order;

        m_bodyBGSprite.sortingOrder = order;
        m_bodyBGUpSprite.sortingOrder = order;

        m_eyesSprite.sortingOrder = order;
    }

    private void RegisterAnimation(string name, int[] frames, float frameTime)
    {
        // Animations go onto all nine layers, so either facing set can play any registered name
        // after a swap.
        m_bodyBGSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_bodyFGSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_hairSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_clothesSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_eyesSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);

        m_bodyBGUpSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_bodyFGUpSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_hairUpSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
        m_clothesUpSprite.GetComponent<AnimLookup>().RegisterAnimation(name, frames, frameTime);
    }

    private void PlayAnimation(string animName)
    {
        // Only the five currently active lookups are played. The inactive set catches up when
        // SetUpDown replays the animation name after swapping.
        m_bgAnims.PlayAnimation(animName, true);
        m_fgAnims.PlayAnimation(animName, true);
        m_hairAnims.PlayAnimation(animName, true);
        m_clothesAnims.PlayAnimation(animName, true);
        m_eyesAnims.PlayAnimation(animName, true);
    }

    private void SetFacing(bool faceRight)
    {
        // The root lookup's flag is the one the movement code compares against; the five active
        // layer lookups are set alongside it.
        m_baseAnims.FacingRight = faceRight;

        m_bgAnims.FacingRight = faceRight;
        m_fgAnims.FacingRight = faceRight;
        m_hairAnims.FacingRight = faceRight;
        m_clothesAnims.FacingRight = faceRight;
        m_eyesAnims.FacingRight = faceRight;
    }

    private void SetUpDown(bool faceUp, bool force = false)
    {
        // Nothing happens unless the facing actually changes or force is set. This lets the
        // movement code call it freely every tile.
        if(force || m_facingUp != faceUp)
        {
            m_facingUp = faceUp;

            // The name is read from the old active background layer before the swap. It is then
            // replayed on the new set so the current animation carries over.
            string animName = m_bgAnims.ActiveAnimName;

            // Facing up hides the eyes, since the up set has none. m_eyesAnims stays pointed at
            // the hidden down-facing eyes.
            if (m_facingUp)
            {
                m_bodyBGUpSprite.gameObject.SetActive(true);
                m_bodyFGUpSprite.gameObject.SetActive(true);
                m_hairUpSprite.gameObject.SetActive(true);
                m_clothesUpSprite.gameObject.SetActive(true);

                m_bodyBGSprite.gameObject.SetActive(false);
                m_bodyFGSprite.gameObject.SetActive(false);
                m_hairSprite.gameObject.SetActive(false);
                m_clothesSprite.gameObject.SetActive(false);
                m_eyesSprite.gameObject.SetActive(false);

                m_bgAnims = m_bodyBGUpSprite.GetComponent<AnimLookup>();
                m_fgAnims = m_bodyFGUpSprite.GetComponent<AnimLookup>();
                m_hairAnims = m_hairUpSprite.GetComponent<AnimLookup>();
                m_clothesAnims = m_clothesUpSprite.GetComponent<AnimLookup>();
            }
            else
            {
                m_bodyBGSprite.gameObject.SetActive(true);
                m_bodyFGSprite.gameObject.SetActive(true);
                m_hairSprite.gameObject.SetActive(true);
                m_clothesSprite.gameObject.SetActive(true);
                m_eyesSprite.gameObject.SetActive(true);

                m_bodyBGUpSprite.gameObject.SetActive(false);
                m_bodyFGUpSprite.gameObject.SetActive(false);
                m_hairUpSprite.gameObject.SetActive(false);
                m_clothesUpSprite.gameObject.SetActive(false);

                m_bgAnims = m_bodyBGSprite.GetComponent<AnimLookup>();
                m_fgAnims = m_bodyFGSprite.GetComponent<AnimLookup>();
                m_hairAnims = m_hairSprite.GetComponent<AnimLookup>();
                m_clothesAnims = m_clothesSprite.GetComponent<AnimLookup>();
            }

            

            PlayAnimation(animName);
        }
    }

    public void SetActivity(PersonBehaviour.CrewActivity newActivity, bool allowSleep = true, bool forceReset = false)
    {
        // WATCHING, and any crew activity not listed, becomes IDLE for a child.
        ChildActivity translatedNewActivity = ChildActivity.IDLE;

        switch (newActivity)
        {
            case PersonBehaviour.CrewActivity.SLEEPING: translatedNewActivity = ChildActivity.SLEEPING; break;
            case PersonBehaviour.CrewActivity.WALKING_BETWEENROOMS: translatedNewActivity = ChildActivity.WALKING_BETWEENROOMS; break;
            case PersonBehaviour.CrewActivity.WALKING_INROOM: translatedNewActivity = ChildActivity.WALKING_INROOM; break;
            case PersonBehaviour.CrewActivity.WATCHING: translatedNewActivity = ChildActivity.IDLE; break;
            default: break;
        }

        SetActivity(translatedNewActivity, allowSleep, forceReset);
    }

    public void SetActivity(ChildActivity newActivity, bool allowSleep = true, bool forceReset = false)
    {
        // A SLEEPING request with allowSleep false is dropped entirely, leaving the current
        // activity untouched. forceReset is passed along but this method never reads it.
        if(!allowSleep && newActivity == ChildActivity.SLEEPING)
        {
            return;
        }
        // Setting the activity the child already has does nothing: no animation restart, prop
        // change or objective event.
        if (m_currentActivity != newActivity)
        {
            // Exit actions for the old activity run before the new one is stored. Leaving sleep or
            // study turns off the prop at the current tile, so m_inRoom and m_currentTile must be
            // set.
            switch (m_currentActivity)
            {
                case ChildActivity.SLEEPING:
                    PlayAnimation("idle");
                    m_inRoom.ActivatePropAtTile(m_currentTile, false);
                    break;
                case ChildActivity.WALKING_BETWEENROOMS:
                    LeaveCurrentRoom();
                    PlayAnimation("idle");
                    break;
                case ChildActivity.WALKING_INROOM:
                    PlayAnimation("idle");
                    break;
                case ChildActivity.STUDYING:
                    PlayAnimation("idle");
                    m_inRoom.ActivatePropAtTile(m_currentTile, false);
                    break;
                default:
                    break;
            }

            m_currentActivity = newActivity;

            // Entry actions for the new activity.
            switch (m_currentActivity)
            {
                // Sleep always shows facing right and down, and switches on the prop at the
                // child's tile.
                case ChildActivity.SLEEPING:
                    PlayAnimation("sleep");
                    if (!m_baseAnims.FacingRight)
                    {
                        SetFacing(true);
                    }
                    SetUpDown(false);
                    m_inRoom.ActivatePropAtTile(m_currentTile, true);
                    break;
                // Both walking states need m_nextTile set before this call, since facing is taken
                // from its position.
                case ChildActivity.WALKING_BETWEENROOMS:
                case ChildActivity.WALKING_INROOM:
                    PlayAnimation("walk");

                    if (m_nextTile.transform.position.y < transform.position.y)
                    {
                        SetUpDown(false);
                    }
                    else if (m_nextTile.transform.position.y > transform.position.y)
                    {
                        SetUpDown(true);
                    }

                    if (m_nextTile.transform.position.x - transform.position.x < 0.0f && m_baseAnims.FacingRight)
                    {
                        SetFacing(false);
                    }
                    else if (m_nextTile.transform.position.x - transform.position.x > 0.0f && !m_baseAnims.FacingRight)
                    {
                        SetFacing(true);
                    }
                    break;

                // Study always shows facing right and up. Each entry into studying raises the
                // CHILD_START_LESSON objective event.
                case ChildActivity.STUDYING:
                    PlayAnimation("work_sat");
                    if (!m_baseAnims.FacingRight)
                    {
                        SetFacing(true);
                    }
                    SetUpDown(true);
                    m_inRoom.ActivatePropAtTile(m_currentTile, true);
                    m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.CHILD_START_LESSON);
                    break;
                default:
                    break;
            }
        }
    }

    public string GetActivityName()
    {
        // Both walking states report "Walking".
        switch (m_currentActivity)
        {
            case ChildActivity.IDLE: return "Idle";
            case ChildActivity.WALKING_BETWEENROOMS:
            case ChildActivity.WALKING_INROOM: return "Walking";
            case ChildActivity.SLEEPING: return "Sleeping";
            case ChildActivity.STUDYING: return "Studying";
            default: return "Unknown";
        }
    }

    public ChildActivity CurrentActivity { get { return m_currentActivity; } }
    public float Condition { get { return m_condition; } }
    /// <summary>
    /// This setter only replaces the reference; tile occupancy is not updated.
    /// SetCurrentTileAndMove handles that.
    /// </summary>
    public TileBehaviour CurrentTile { get { return m_currentTile; } set { m_currentTile = value; } }
    public TileBehaviour SleepTile { get { return m_sleepTile; } set { m_sleepTile = value; } }
    public RoomBehaviour InRoom { get { return m_inRoom; } }
    public CharacterData CharData { get { return m_charData; } }

    public void MoveToRoom(RoomBehaviour newRoom, bool navigateThere= true, bool occupyDestination = true)
    {
        // With navigateThere the child walks along a fresh path. Without it, the child is placed
        // in the room at once and no path is used.
        if (navigateThere)
        {
            // A request for the current room always re-paths, even if it is the current
            // destination. Here the path's first entry is used without checking the list length.
            if (newRoom == m_inRoom)
            {
                TileBehaviour targetTile = newRoom.AnchorTile;
                if (!newRoom.AnchorTile.Pathable)
                {
                    targetTile = newRoom.GetAnyPathableTile();
                }

                if (m_currentTile == null)
                {
                    Debug.LogError("Child current tile is null!!");
                    m_currentTile = m_shipManager.GetTileAtPoint(transform.position);
                    if(m_currentTile.shopID == ShopManager.ShopID.TILE_DECK)
                    {
                        m_currentTile = m_currentTile.TileBelow;
                    }
                }


                m_tilePath = m_shipManager.GetPathFromTileToTile(m_currentTile, targetTile);

                m_destinationRoom = newRoom;
                // m_nextTile is set before SetActivity, because entering WALKING_BETWEENROOMS
                // reads it to choose facing.
                m_nextTile = m_tilePath[0];
                SetActivity(ChildActivity.WALKING_BETWEENROOMS);
            }
            else if (newRoom != m_destinationRoom)
            {
                // A request for a different room that is already the destination is ignored, so
                // repeated calls don't restart the walk.
                TileBehaviour targetTile = newRoom.AnchorTile;
                if (!newRoom.AnchorTile.Pathable)
                {
                    targetTile = newRoom.GetAnyPathableTile();
                }

                // A missing current tile is recovered from the child's position. A TILE_DECK
                // result is replaced by the tile below it.
                if (m_currentTile == null)
                {
                    Debug.LogError("Child current tile is null!!");
                    m_currentTile = m_shipManager.GetTileAtPoint(transform.position);
                    if (m_currentTile.shopID == ShopManager.ShopID.TILE_DECK)
                    {
                        m_currentTile = m_currentTile.TileBelow;
                    }
                }


                // With an empty path nothing changes: the child keeps its activity and the call
                // only logs.
                List<TileBehaviour> generatedPath = m_shipManager.GetPathFromTileToTile(m_currentTile, targetTile);

                if(generatedPath.Count > 0)
                {
                    m_tilePath = generatedPath;

                    m_destinationRoom = newRoom;
                    m_nextTile = m_tilePath[0];
                    SetActivity(ChildActivity.WALKING_BETWEENROOMS);
                }
                else
                {
                    Debug.Log("Attempting to navigate with no path available");
                }
            }
        }
        else
        {
            // Teleport path. Any walk in progress is abandoned first.
            m_nextTile = null;
            // A new tile is chosen only when the child is not already standing in newRoom, going
            // by GetRoomAtGridLocation on its current grid cell.
            if(m_currentTile == null || m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.NO_ITEM, m_currentTile.gridCol, m_currentTile.gridRow, true) != newRoom)
            {
                if (occupyDestination && m_currentTile != null && m_currentTile.OccupiedByChild == this)
                {
                    m_currentTile.OccupiedByChild = null;
                }
                m_currentTile = newRoom.AnchorTile;
                // The anchor tile stays as a fallback if no tile qualifies. The first free tile
                // wins: stasis rooms skip index 4 and need no occupiable check, and club and class
                // rooms skip index 5.
                for (int i = 0; i < newRoom.BaseTiles.Count; ++i)
                {
                    TileBehaviour tile = newRoom.BaseTiles[i];
                    // The "free" checks in this loop compare OccupiedBy with this child, unlike
                    // the walking code, which compares OccupiedByChild.
                    if (newRoom.shopID == ShopManager.ShopID.ROOM_STASIS)
                    {
                        if (!tile.AnyOccupant() || tile.OccupiedBy == this)
                        {
                            if (i == 4)
                            {
                                continue;
                            }
                            SetCurrentTileAndMove(tile, occupyDestination);
                            break;
                        }
                    }
                    else if (newRoom.IsTileOccupiable(tile))
                    {
                        {
                            if (!tile.AnyOccupant() || tile.OccupiedBy == this)
                            {
                                if ((newRoom.shopID == ShopManager.ShopID.ROOM_CLUB || newRoom.shopID == ShopManager.ShopID.ROOM_CLASS) && i == 5)
                                {
                                    continue;
                                }
                                SetCurrentTileAndMove(tile, occupyDestination);
                                break;
                            }
                        }
                    }
                }
            }
            // Registering in the room passes allowSleep = false, so a teleport never starts sleep
            // and never overwrites the saved sleep tile.
            if(occupyDestination)
            {
                SetOccupyingRoom(newRoom, false, true);
            }

            //snap position
            Vector3 tilePos = m_currentTile.transform.position;
            // The child is placed half its own height above the tile. With a localScale.y of 1
            // that is 0.5, the same as TILE_POSY_OFFSET.
            transform.position = new Vector3(tilePos.x, tilePos.y + transform.localScale.y * 0.5f, transform.position.z);
            SetRenderLayer((int)(-transform.position.y * renderSortMultiplier));
        }
    }

    public void SetHairColour(Color colour)
    {
        // Both hair layers get the colour so facing changes don't alter it.
        m_hairSprite.color = colour;
        m_hairUpSprite.color = colour;
    }

    private void SetSkinTone(float lightness)
    {
        // The value is written back into the character data, then applied as a grey tint with
        // alpha 1 on the four body layers. A sprite's colour multiplies its texture, so 0.8 draws
        // the body at 80% brightness.
        m_charData.skinLightness = lightness;
        m_bodyFGSprite.color = new Color(lightness, lightness, lightness);
        m_bodyFGUpSprite.color = new Color(lightness, lightness, lightness);
        m_bodyBGSprite.color = new Color(lightness, lightness, lightness);
        m_bodyBGUpSprite.color = new Color(lightness, lightness, lightness);
    }

    public float GetDailyRoutineDurationSeconds()
    {
        // The day is modelled as: walk to class, stay awake until condition runs out at the idle
        // rate, walk back, then sleep. Path length uses the nearest class room, or the nearest
        // sleeping room when there is no class room.
        RoomBehaviour studyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_CLASS);
        List<TileBehaviour> pathToStudyRoom = studyRoom == null ? null : m_shipManager.GetPathFromTileToTile(m_currentTile, studyRoom.AnchorTile);
        if(pathToStudyRoom == null)
        {
            RoomBehaviour sleepingRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
            pathToStudyRoom = m_shipManager.GetPathFromTileToTile(m_currentTile, sleepingRoom.AnchorTile);
        }
        // With WALK_SPEED 1 this gives 1.6 s per tile.
        float estimatedSecondsPerTile = 1 / WALK_SPEED * 1.6f;//not exact, becuase staggered tiles travel
        m_pathDuration = (pathToStudyRoom.Count * estimatedSecondsPerTile);
        float decayDuringPath = m_pathDuration * IDLE_CONDITION_DECAY;
        // The waking span is the condition left after the walk, divided by the idle decay rate.
        // For example, 10 tiles is 16 s and costs 6.4 condition, leaving (100 − 6.4) / 0.4 = 234 s
        // awake.
        m_wakingDuration = (100.0f - (decayDuringPath)) / IDLE_CONDITION_DECAY;
        // Sleep always counts as 100 s, the time to refill condition from 0 at 1 per second.
        m_sleepDuration = 100.0f;
        // Two walks plus waking plus sleep. With the 10-tile example: 32 + 234 + 100 = 366 s. The
        // parts stay stored for SetToPointInRoutine.
        m_totalDayDuration = (m_pathDuration * 2f) + m_wakingDuration + m_sleepDuration;
        return m_totalDayDuration;
    }

    public void SetToPointInRoutine(float dayRoutineFraction, bool resumingSameDay, RoomBehaviour wasInRoom)
    {
        // The fraction is scaled by the total from the last GetDailyRoutineDurationSeconds call.
        // With the 366 s example, 0.5 gives 183 s.
        float secondsIntoDayRoutine = dayRoutineFraction * m_totalDayDuration;
        Debug.Log("Fraction through day to resume: " + secondsIntoDayRoutine);
        // The first span is the walk to class. The child restarts that walk with condition reduced
        // as if it had already walked this long.
        if (secondsIntoDayRoutine < m_pathDuration)
        {
            Debug.Log(m_charData.forename + ": resume walking to study");
            m_condition = 100.0f - (secondsIntoDayRoutine * IDLE_CONDITION_DECAY);
            Debug.Log("Condition at " + m_condition + "%");
            RoomBehaviour studyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_CLASS);
            if (studyRoom != null)
            {
                MoveToRoom(studyRoom);
            }            
        }
        else if (secondsIntoDayRoutine < m_pathDuration + m_wakingDuration)
        {
            // For the middle span, 183 s in the example is 167 s after arriving at class.
            Debug.Log(m_charData.forename + ": resume studying");
            float decayDuringPath = m_pathDuration * IDLE_CONDITION_DECAY;
            float secondsSinceArrival = secondsIntoDayRoutine - m_pathDuration;

            RoomBehaviour studyRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_CLASS);
            // In a staffed class room the condition is recomputed at the study rate, giving 100 −
            // 6.4 − 167 × 0.5 = 10.1 for the example.
            if (studyRoom != null && studyRoom.GetIsRoomStaffed())
            {
                m_condition = 100.0f - decayDuringPath - (secondsSinceArrival * STUDY_CONDITION_DECAY);
                Debug.Log("Condition at " + m_condition + "%");
                if (m_currentTile && m_currentTile.OccupiedByChild == this)
                {
                    m_currentTile.OccupiedByChild = null;
                }
                m_currentTile = studyRoom.AnchorTile;
                // The child is seated on the first occupiable tile with no child on it, skipping
                // index 5, and the tile is claimed before the teleport.
                for (int i = 0; i < studyRoom.BaseTiles.Count; ++i)
                {
                    if (i == 5)
                    {
                        //don't sit at terminal
                        continue;
                    }
                    TileBehaviour tile = studyRoom.BaseTiles[i];
                    if (studyRoom.IsTileOccupiable(tile))
                    {
                        if (tile.OccupiedByChild == null || tile.OccupiedByChild == this)
                        {
                            Debug.Log("Sit " + Forename + " at tile at " + tile.gridCol + "," + tile.gridRow);
                            m_currentTile = tile;
                            m_currentTile.OccupiedByChild = this;
                            break;
                        }
                    }
                }
                // MoveToRoom without navigation snaps the child onto that tile and registers it in
                // the room. The tile is already inside studyRoom, so its own tile search is
                // skipped.
                MoveToRoom(studyRoom, false);
            }
            else
            {
                // Without a staffed class room, the same span is recomputed at the idle rate,
                // since the child would not have been studying.
                m_condition = 100.0f - decayDuringPath - (secondsSinceArrival * IDLE_CONDITION_DECAY);
                Debug.Log("Condition at " + m_condition + "%");
                TileBehaviour estimatedLastTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.NO_ITEM, m_charData.lastTile.gridCol, m_charData.lastTile.gridRow, true);
                // If no path joins the saved lastTile to the current tile, the child is put back
                // in wasInRoom with zero condition.
                if (m_shipManager.GetPathFromTileToTile(estimatedLastTile, m_currentTile).Count == 0)
                {
                    m_condition = 0.0f;
                    MoveToRoom(wasInRoom, false);
                }
                else
                {
                    // The tile under the child's feet is found by removing the walking offset from
                    // its position. The sleeping room there, if any, is used before the nearest
                    // one.
                    TileBehaviour tileUnderMe = m_shipManager.GetTileAtPoint(transform.position - new Vector3(0.0f, PersonBehaviour.TILE_POSY_OFFSET, 0.0f));
                    RoomBehaviour roomUnderMe = m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.ROOM_SLEEPING, tileUnderMe.gridCol, tileUnderMe.gridRow, false);
                    // Outside a sleeping room the child moves to the first pathable tile with no
                    // crew occupant other than itself and no child. This only moves it; room
                    // registration is left unchanged.
                    if (m_inRoom == null || m_inRoom.shopID != ShopManager.ShopID.ROOM_SLEEPING)
                    {
                        if (roomUnderMe == null)
                        {
                            roomUnderMe = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
                        }

                        foreach (TileBehaviour tile in roomUnderMe.BaseTiles)
                        {
                            if (tile.Pathable)
                            {
                                if (tile.OccupiedBy == null || tile.OccupiedBy == this)
                                {
                                    if (tile.OccupiedByChild == null)
                                    {
                                        SetCurrentTileAndMove(tile);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (m_currentTile != null && m_currentTile.OccupiedBy == null)
                    {
                        // Inside a sleeping room the same tile search runs, but only when the
                        // current tile has no crew occupant and no other child on it.
                        if (m_currentTile.OccupiedByChild == null || m_currentTile.OccupiedByChild == this)
                        {
                            foreach (TileBehaviour tile in roomUnderMe.BaseTiles)
                            {
                                if (tile.Pathable)
                                {
                                    if (tile.OccupiedBy == null || tile.OccupiedBy == this)
                                    {
                                        if (tile.OccupiedByChild == null)
                                        {
                                            SetCurrentTileAndMove(tile);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        else
        {
            // The final span is sleep, entered directly rather than by walking.
            Debug.Log(m_charData.forename + ": resume sleeping");
            // Both values are durations in seconds: the two walks plus the
            // waking span, so the result is the seconds already spent asleep.
            float walkingSeconds = m_pathDuration * 2.0f;
            float wakingSeconds = m_wakingDuration;
            float secondsSpentAsleep = secondsIntoDayRoutine - (walkingSeconds + wakingSeconds);
            // Condition is seconds asleep times the regen rate. In the 366 s example a fraction of
            // 0.9 is 329.4 s, giving 329.4 − 266 = 63.4.
            m_condition = secondsSpentAsleep * SLEEP_CONDITION_REGEN;
            TileBehaviour estimatedLastTile = m_shipManager.GetTileAtGridLocation(ShopManager.ShopID.NO_ITEM, m_charData.lastTile.gridCol, m_charData.lastTile.gridRow, true);
            // An unreachable lastTile sends the child back to wasInRoom with zero condition, and
            // it sleeps there.
            if (m_shipManager.GetPathFromTileToTile(estimatedLastTile, m_currentTile).Count == 0)
            {
                Debug.LogWarning("Cannot path to sleeping quarters");
                m_condition = 0.0f;
                MoveToRoom(wasInRoom, false);
            }
            else if (wasInRoom != null && wasInRoom.shopID == ShopManager.ShopID.ROOM_SLEEPING)
            {
                // A child that was already in a sleeping room keeps its place and just falls
                // asleep.
                Debug.LogWarning("Already in sleeping room, stay here.");
            }
            else
            {
                // Otherwise the child looks for a bed in the sleeping room under its feet, or the
                // nearest one if there is none underneath.
                TileBehaviour tileUnderMe = m_shipManager.GetTileAtPoint(transform.position - new Vector3(0.0f, PersonBehaviour.TILE_POSY_OFFSET, 0.0f));
                RoomBehaviour roomUnderMe = m_shipManager.GetRoomAtGridLocation(ShopManager.ShopID.ROOM_SLEEPING, tileUnderMe.gridCol, tileUnderMe.gridRow, false);

                if (roomUnderMe == null)
                {
                    roomUnderMe = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING);
                }
                // The first pathable tile that is free or held by this child is used.
                // SetOccupyingRoom with its defaults also records and saves it as the sleep tile.
                bool sleepPositionFound = false;
                foreach (TileBehaviour tile in roomUnderMe.BaseTiles)
                {
                    if (tile.Pathable)
                    {
                        if (!tile.AnyOccupant() || tile.OccupiedByChild == this)
                        {
                            {
                                Debug.LogWarning("Sleep at " + tile.gridCol + "," + tile.gridRow);
                                SetCurrentTileAndMove(tile);
                                SetOccupyingRoom(roomUnderMe);
                                sleepPositionFound = true;
                                break;
                            }
                        }
                    }
                    // This log runs for every tile visited that was not taken, including tiles
                    // that are not pathable.
                    Debug.LogWarning("Tile at " + tile.gridCol + "," + tile.gridRow + " was occupied");
                }

                if (!sleepPositionFound)
                {
                    Debug.LogWarning("Could not find a free bed in nearest quarters!");
                    // When the first room is full, the search moves to the nearest sleeping room
                    // with the full room passed as the third argument. There, a free tile is one
                    // with no occupant or a crew occupant equal to this child.
                    RoomBehaviour newSleepingRoom = m_shipManager.GetNearestRoomToPos(this.transform.position, ShopManager.ShopID.ROOM_SLEEPING, roomUnderMe);
                    if(newSleepingRoom != null)
                    {
                        foreach (TileBehaviour tile in newSleepingRoom.BaseTiles)
                        {
                            if (tile.Pathable)
                            {
                                if (!tile.AnyOccupant() || tile.OccupiedBy == this)
                                {
                                    Debug.Log("Sleep at " + tile.gridCol + "," + tile.gridRow);
                                    SetCurrentTileAndMove(tile);
                                    SetOccupyingRoom(newSleepingRoom);
                                    sleepPositionFound = true;
                                    break;
                                }
                            }
                            Debug.Log("Tile at " + tile.gridCol + "," + tile.gridRow + " was occupied");
                        }
                    }

                    if (!sleepPositionFound)
                    {
                        Debug.LogWarning("Could not find a free bed in 2nd nearest quarters!");
                    }
                }
            }
            // Whatever happened above, the child ends up SLEEPING; with allowSleep true the
            // request is never dropped.
            SetActivity(ChildActivity.SLEEPING, true, true);
        }
    }



    public void SetCurrentTileAndMove(TileBehaviour tile, bool setOccupation = true)
    {
        // Moving to the tile the child already holds does nothing.
        if (m_currentTile != tile)
        {
            // Old occupancy is released only when this child holds it and setOccupation is true.
            if(setOccupation)
            {
                if (m_currentTile != null)
                {
                    if (m_currentTile.OccupiedByChild == this)
                    {
                        m_currentTile.OccupiedByChild = null;
                    }
                }
            }
            m_currentTile = tile;
            float zPos = transform.position.z;
            transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y + transform.localScale.y * 0.5f, zPos);
            SetRenderLayer((int)(-transform.position.y * renderSortMultiplier));
            // The new tile is claimed without checking for other occupants. Every caller in this
            // class checks the tile is free first.
            if(setOccupation)
            {
                m_currentTile.OccupiedByChild = this;
            }
        }
    }
    public void SetCharacterFromData(CharacterData data)
    {
        // This must run before Start, which reads the data for the child's age.
        m_charData = data;
        SetHairColour(m_charData.hairColour);

        // SetSkinTone also writes the same lightness back into m_charData.
        SetSkinTone(m_charData.skinLightness);
    }

    /// <summary>
    /// The score is a weighted sum of aptitudes, where the weights depend on the job.
    /// Diplomacy always has a weight of 0.
    /// </summary>
    public float GetJobCompatibility(PersonBehaviour.CrewJob job)
    {
        // Each job's weights sum to 1.0. ENGINEER uses 0.6 engineering + 0.4 research. NAVIGATOR
        // uses 0.4 engineering + 0.4 navigation + 0.2 research. MINER uses 0.2 engineering + 0.4
        // navigation + 0.2 mining + 0.2 research. Any other job scores 0, and all aptitudes equal
        // to 5 give 5 for the three listed jobs.
        float jobCompatibility = 0.0f;

        float engineerFactor = 0.0f;
        if (job == PersonBehaviour.CrewJob.ENGINEER)
        {
            engineerFactor = 0.6f;
        }
        else if (job == PersonBehaviour.CrewJob.NAVIGATOR)
        {
            engineerFactor = 0.4f;
        }
        else if (job == PersonBehaviour.CrewJob.MINER)
        {
            engineerFactor = 0.2f;
        }        
        // Each aptitude is read by casting the CrewAptitude value to an array index.
        jobCompatibility += engineerFactor * m_charData.aptitudes[(int)PersonBehaviour.CrewAptitude.ENGINEERING];

        float navigatorFactor = 0.0f;
        if (job == PersonBehaviour.CrewJob.NAVIGATOR || job == PersonBehaviour.CrewJob.MINER)
        {
            navigatorFactor = 0.4f;
        }
        jobCompatibility += navigatorFactor * m_charData.aptitudes[(int)PersonBehaviour.CrewAptitude.NAVIGATION];

        float minerFactor = 0.0f;
        if (job == PersonBehaviour.CrewJob.MINER)
        {
            minerFactor = 0.2f;
        }
        jobCompatibility += minerFactor * m_charData.aptitudes[(int)PersonBehaviour.CrewAptitude.MINING];

        float researcherFactor = 0.0f;
        if (job == PersonBehaviour.CrewJob.ENGINEER)
        {
            researcherFactor = 0.4f;
        }
        else if (job == PersonBehaviour.CrewJob.NAVIGATOR || job == PersonBehaviour.CrewJob.MINER)
        {
            researcherFactor = 0.2f;
        }
        jobCompatibility += researcherFactor * m_charData.aptitudes[(int)PersonBehaviour.CrewAptitude.RESEARCH];

        float diplomacyFactor = 0.0f;
        jobCompatibility += diplomacyFactor * m_charData.aptitudes[(int)PersonBehaviour.CrewAptitude.DIPLOMACY];

        return jobCompatibility;
    }

    public void ShowHighlight(bool show)
    {
        // The highlight is a separate child object, so showing it does not affect the body layers
        // or their sort order.
        m_highlightSprite.gameObject.SetActive(show);
    }

    /// <summary>
    /// These setters write straight into the character data; no save is requested here.
    /// </summary>
    public string Forename { get { return m_charData.forename; } set { m_charData.forename = value; } }

    public string Surname { get { return m_charData.surname; } set { m_charData.surname = value; } }

    /// <summary>
    /// Update recomputes the age from birthDate every frame, so a value set here only shifts the
    /// next aging check. For example, setting 5.0 when the real age is 8.3 makes the next Update
    /// call AgeAttributes(3).
    /// </summary>
    public float AgeYears { get { return m_ageYears; } set { m_ageYears = value; } }

    public void AddStudyExperienceForTime(float seconds)
    {
        // Offline study counts three eighths of the elapsed time (0.75 × 0.5) and applies no
        // teacher rank factor. For example, 10,000 s gives 3,750 s of study, or 37.5 experience.
        float studySeconds = seconds * 0.75f * 0.5f;
        m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] += STUDY_EXPERIENCE_RATE * studySeconds;
        if (m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] > 290.0f)
        {
            m_charData.jobExperience[STUDY_EXPERIENCE_INDEX] = 290.0f;
            if (m_collectAlert == null)
            {
                m_collectAlert = m_uiManager.osd.CreateCollectAlertForChild(this);
            }
        }
    }

    public bool AreAnimsInitialised()
    {
        // Compares the active background layer's animation name with string.Empty; Start plays
        // "idle" on this layer before any Update runs.
        return m_bgAnims.ActiveAnimName != string.Empty;
    }

}
