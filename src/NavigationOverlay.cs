/*
 * Drives the ship's navigation screen, which shows known space objects and deployed probes on a
 * circular radar. Objects are placed relative to the ship's position and bearing. Awake caches
 * scene references and Start sizes the radar. Show must then run with the bridge room before probe
 * requests: it places radar targets, rebuilds the probe icons from the manager's deployed probes,
 * collects the engine rooms and plays the opening tween. Update then keeps the targets, probe
 * icons and turn controls current each frame. ShowProbePopup checks the bridge staffing, the
 * navigator range and whether a probe is already heading to the target. DeployProbe creates the
 * probe, gives it an id and requests a profile save.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavigationOverlay : MonoBehaviour
{
    /// <summary>
    /// All four managers are components on the main camera, fetched once in Awake.
    /// </summary>
    private ShipManager m_shipManager;
    private SpaceObjectsManager m_spaceObjectsManager;
    private ObjectivesManager m_objectivesManager;
    private UIManager m_uiManager;

    // Radar targets
    private NavTargetButton[] m_targetButtons;

    // Main components
    private UISprite m_radarSprite;
    /// <summary>
    /// Half the radar sprite's width, in radar-local units; set in Start and used by
    /// GetRadarPosFromGalaxyPos as the rim distance.
    /// </summary>
    private float m_radarRadius;
    /// <summary>
    /// Hidden template that is cloned under the radar for each probe icon.
    /// </summary>
    private UISprite m_probeSprite;
    /// <summary>
    /// Icons linked to probes by ProbeID; Update drops an icon once its probe is gone or flagged
    /// for removal.
    /// </summary>
    private List<NavProbeIcon> m_probes;
    /// <summary>
    /// Filled only in debug builds by Update; Awake clears it so other builds show nothing.
    /// </summary>
    private UILabel m_shipCoordsLabel; // For testing

    // Ship control
    private UIButton m_turnLeftButton;
    private UIButton m_turnRightButton;
    /// <summary>
    /// Shown whenever no engine room is staffed, at the same time as both turn buttons are
    /// disabled.
    /// </summary>
    private UIWidget m_noEngineersWarning;

    // Misc views
    private ProbePopup m_probePopup;

    // Additional objects
    private RoomBehaviour m_bridge;
    /// <summary>
    /// Starts empty in Awake, so until Show fills it, Update finds no engineers and keeps the turn
    /// buttons disabled.
    /// </summary>
    private List<RoomBehaviour> m_engineRooms;

    // Animation
    private TweenPosition m_screenTween;
    private TweenPosition m_faderOffsetTween;
    private TweenColor m_faderColourTween;
    /// <summary>
    /// Built in Awake by method name, so renaming ExitScreen would leave the close tween with no
    /// callback.
    /// </summary>
    private EventDelegate m_exitCB;

    /// <summary>
    /// Lookups by child name throw a null reference here if any named child or component is missing
    /// from the prefab.
    /// </summary>
    private void Awake()
    {
        // Get GameObjects
        m_shipManager = Camera.main.GetComponent<ShipManager>();
        m_spaceObjectsManager = Camera.main.GetComponent<SpaceObjectsManager>();
        m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();
        m_uiManager = Camera.main.GetComponent<UIManager>();

        // Radar
        //==============================
        m_radarSprite = transform.Find("RadarSprite").GetComponent<UISprite>();

        // Targets
        m_targetButtons = new NavTargetButton[5];
        // Exactly five target slots exist, so only the first five known objects can ever appear on
        // the radar.
        m_targetButtons[0] = m_radarSprite.transform.Find("TargetButton1").GetComponent<NavTargetButton>();
        m_targetButtons[1] = m_radarSprite.transform.Find("TargetButton2").GetComponent<NavTargetButton>();
        m_targetButtons[2] = m_radarSprite.transform.Find("TargetButton3").GetComponent<NavTargetButton>();
        m_targetButtons[3] = m_radarSprite.transform.Find("TargetButton4").GetComponent<NavTargetButton>();
        m_targetButtons[4] = m_radarSprite.transform.Find("TargetButton5").GetComponent<NavTargetButton>();

        // Ship probes
        m_probeSprite = m_radarSprite.transform.Find("ProbeSprite").GetComponent<UISprite>();
        // Starts empty; probe icons are only created by Show or DeployProbe.
        m_probes = new List<NavProbeIcon>();

        // For testing
        m_shipCoordsLabel = transform.Find("ShipCoordsLabel").GetComponent<UILabel>();
        m_shipCoordsLabel.text = string.Empty;

        // Ship controls
        //==============================
        // Buttons
        m_turnLeftButton = transform.Find("TurnLeftButton").GetComponent<UIButton>();
        m_turnRightButton = transform.Find("TurnRightButton").GetComponent<UIButton>();

        // Warning
        m_noEngineersWarning = transform.Find("NoEngineerContainer").GetComponent<UIWidget>();

        // Popups
        m_probePopup = transform.Find("ProbePopup").GetComponent<ProbePopup>();

        // Anim objects
        m_engineRooms = new List<RoomBehaviour>();
        m_screenTween = GetComponent<TweenPosition>();
        // OnCloseButton attaches this to the screen tween's finish, and Show removes it before
        // playing forward.
        m_exitCB = new EventDelegate(this, "ExitScreen");
        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    /// <summary>
    /// The radius comes from the sprite's width here rather than in Awake. The template probe
    /// sprite and the popup start hidden until they are needed.
    /// </summary>
    private void Start()
    {
        m_radarRadius = m_radarSprite.width * 0.5f;

        // Probes
        m_probeSprite.gameObject.SetActive(false);
        m_probePopup.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Debug.isDebugBuild is also true in the editor, so the coordinates show there too.
        if (Debug.isDebugBuild)
        {
            string shipPosText = string.Format("({0:0.0}, {1:0.0})",
                                                m_spaceObjectsManager.ShipGalaxyPosition.x, m_spaceObjectsManager.ShipGalaxyPosition.y);
            m_shipCoordsLabel.text = "Current coordinates\n" + shipPosText;
        }

        // Ship controls
        bool hasEngineers = false;
        // A single staffed engine room is enough to enable turning.
        foreach (RoomBehaviour room in m_engineRooms)
        {
            if (room.GetIsRoomStaffed())
            {
                hasEngineers = true;
                break;
            }
        }
        m_turnLeftButton.isEnabled = hasEngineers;
        m_turnRightButton.isEnabled = hasEngineers;
        m_noEngineersWarning.gameObject.SetActive(!hasEngineers);

        // Update radar targets
        for (int i = 0; i < m_targetButtons.Length; i++)
        {
            // The check i + 1 <= Count means index i exists in KnownObjects, so empty slots are
            // hidden.
            if (i + 1 <= m_spaceObjectsManager.KnownObjects.Count)
            {
                m_targetButtons[i].gameObject.SetActive(true);

                Transform targetTrans = m_targetButtons[i].transform;
                SpaceObject spaceObject = m_spaceObjectsManager.KnownObjects[i];
                m_targetButtons[i].SpaceObjectAssociated = spaceObject;
                targetTrans.localPosition = GetRadarPosFromGalaxyPos(spaceObject.galaxyPosition);

                // Sort location colour and range text
                string rangeValueText = string.Empty;
                float distance = Vector2.Distance(spaceObject.galaxyPosition, m_spaceObjectsManager.ShipGalaxyPosition);
                // Range tiers: up to 5 is green, up to 10 yellow, up to 20 red, all with one
                // decimal except the 10–20 tier, which is rounded to whole units. Example: 7.34
                // shows "7.3" in yellow; 14.6 shows "15" in red; 23 shows ">20".
                if (distance <= 5.0f)
                {
                    rangeValueText = string.Format("{0:0.0}", distance);
                    m_targetButtons[i].SetColour(Color.green);
                }
                else if (distance <= 10.0f)
                {
                    rangeValueText = string.Format("{0:0.0}", distance);
                    m_targetButtons[i].SetColour(Color.yellow);
                }
                else if (distance <= 20.0f)
                {
                    rangeValueText = string.Format("{0:0}", distance);
                    m_targetButtons[i].SetColour(Color.red);
                }
                else
                {
                    rangeValueText = ">20";
                    m_targetButtons[i].SetColour(Color.red);
                }

                // Sort label
                UILabel valueLabel = targetTrans.Find("Label").GetComponent<UILabel>();
                valueLabel.text = rangeValueText;
                // Labels on the left half pivot on their right edge, so the text grows outward,
                // away from the radar centre.
                if (targetTrans.localPosition.x < 0.0f)
                {
                    valueLabel.pivot = UIWidget.Pivot.Right;
                }
                else
                {
                    valueLabel.pivot = UIWidget.Pivot.Left;
                }
            }
            else
            {
                m_targetButtons[i].gameObject.SetActive(false);
            }
        }

        // Update ship probes
        NavProbeIcon finishedIcon = null;
        // Only the first finished icon is found each frame. Icons after it are not repositioned
        // that frame, and further finished icons are removed on later frames.
        foreach (NavProbeIcon probe in m_probes)
        {
            ProbeObject p = m_spaceObjectsManager.GetProbeByID(probe.ProbeID);
            if (p == null || p.removeProbe == true)
            {
                finishedIcon = probe;
                break;
            }
            else
            {
                probe.transform.localPosition = GetRadarPosFromGalaxyPos(p.galaxyPosition);
            }
        }
        // The removal happens after the loop, because removing from m_probes while iterating it
        // would throw.
        if (finishedIcon != null)
        {
            m_probes.Remove(finishedIcon);
            NGUITools.Destroy(finishedIcon.gameObject);
        }
    }

    /// <summary>
    /// Reverses all three opening tweens. ExitScreen runs only when the screen tween finishes, so
    /// the screen stays active while it slides out.
    /// </summary>
    private void OnCloseButton()
    {
        // Animation
        m_screenTween.PlayReverse();
        m_faderOffsetTween.PlayReverse();
        m_faderColourTween.PlayReverse();

        m_screenTween.SetOnFinished(m_exitCB);
    }

    /// <summary>
    /// Passing a null bridge is harmless here, because Show only reads it when show is true.
    /// </summary>
    private void ExitScreen()
    {
        // Hide screen after anim
        Show(false, null);
    }

    /// <summary>
    /// The object's offset from the ship is normalized to the radar radius and then rotated by the
    /// ship bearing, with Mathf using radians. Objects within 10 units are scaled in linearly;
    /// farther ones sit on the rim. Example: radius 100, bearing 0, object 5 units east gives (100,
    /// 0) times 0.5, which is (50, 0). An object at the ship's own position normalizes to zero and
    /// sits at the centre.
    /// </summary>
    private Vector3 GetRadarPosFromGalaxyPos(Vector2 objGalaxyPos)
    {
        Vector2 radarPos = objGalaxyPos - m_spaceObjectsManager.ShipGalaxyPosition;
        radarPos = radarPos.normalized * m_radarRadius;

        float bearing = m_spaceObjectsManager.ShipBearing;
        float radarX = radarPos.x;
        float radarY = radarPos.y;
        float cos = Mathf.Cos(bearing);
        float sin = Mathf.Sin(bearing);
        radarPos.x = (radarX * cos) - (radarY * sin);
        radarPos.y = (radarX * sin) + (radarY * cos);

        // This distance is measured before the rotation, but rotation keeps lengths, so the scale
        // is unaffected.
        float objectDist = Vector2.Distance(objGalaxyPos, m_spaceObjectsManager.ShipGalaxyPosition);
        if (objectDist <= 10.0f)
        {
            radarPos *= (objectDist / 10.0f);
        }

        return new Vector3(radarPos.x, radarPos.y);
    }

    public void Show(bool show, RoomBehaviour bridgeRoom)
    {
        // Activating the object first lets the tweens and child lookups below run on an active
        // hierarchy.
        gameObject.SetActive(show);

        if (show)
        {
            // Stored for ShowProbePopup, which reads the bridge's staffing, so Show(true, ...)
            // must come before any probe request.
            m_bridge = bridgeRoom;
            m_shipManager.ConfirmRoomPosition();

            // Update radar targets
            for (int i = 0; i < m_targetButtons.Length; i++)
            {
                // This targets pass sets sprite colours directly and leaves the label pivots as
                // they are. Update overwrites all of these on the next frame.
                if (i + 1 <= m_spaceObjectsManager.KnownObjects.Count)
                {
                    Transform targetTrans = m_targetButtons[i].transform;
                    SpaceObject spaceObject = m_spaceObjectsManager.KnownObjects[i];
                    m_targetButtons[i].SpaceObjectAssociated = spaceObject;
                    targetTrans.localPosition = GetRadarPosFromGalaxyPos(spaceObject.galaxyPosition);

                    // Sort location colour and range text
                    string rangeValueText = string.Empty;
                    float distance = Vector2.Distance(spaceObject.galaxyPosition, m_spaceObjectsManager.ShipGalaxyPosition);
                    if (distance <= 5.0f)
                    {
                        rangeValueText = string.Format("{0:0.0}", distance);
                        targetTrans.GetComponent<UISprite>().color = Color.green;
                    }
                    else if (distance <= 10.0f)
                    {
                        rangeValueText = string.Format("{0:0.0}", distance);
                        targetTrans.GetComponent<UISprite>().color = Color.yellow;
                    }
                    else if (distance <= 20.0f)
                    {
                        rangeValueText = string.Format("{0:0}", distance);
                        targetTrans.GetComponent<UISprite>().color = Color.red;
                    }
                    else
                    {
                        rangeValueText = ">20";
                        targetTrans.GetComponent<UISprite>().color = Color.red;
                    }

                    // Sort label
                    UILabel valueLabel = targetTrans.Find("Label").GetComponent<UILabel>();
                    valueLabel.text = rangeValueText;
                }
                else
                {
                    m_targetButtons[i].gameObject.SetActive(false);
                }
            }

            // Update ship probes, dropping the icons of the last opening first
            foreach (NavProbeIcon oldIcon in m_probes)
            {
                // Icons are rebuilt from DeployedProbes on every opening, so probes added or
                // removed while the screen was closed are reflected.
                NGUITools.Destroy(oldIcon.gameObject);
            }
            m_probes.Clear();
            for (int i = 0; i < m_spaceObjectsManager.DeployedProbes.Count; i++)
            {
                NavProbeIcon probeIcon = NGUITools.AddChild(m_radarSprite.gameObject, m_probeSprite.gameObject).GetComponent<NavProbeIcon>();
                probeIcon.gameObject.SetActive(true);
                m_probes.Add(probeIcon);

                ProbeObject probeObj = m_spaceObjectsManager.DeployedProbes[i];
                probeIcon.transform.localPosition = GetRadarPosFromGalaxyPos(probeObj.galaxyPosition);
                // This id is what Update later passes to GetProbeByID to find the probe again.
                probeIcon.ProbeID = probeObj.id;
            }

            // Controls - get engineer rooms
            m_engineRooms = m_shipManager.GetAllRoomsOfType(ShopManager.ShopID.ROOM_ENGINE);

            // Inform the ObjectivesManager that we've accessed the system
            m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.ACCESS_NAVIGATION);

            // Has tutorial been seen?
            if (!SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.NAVIGATION])
            {
                // Only shown while the profile's navigation flag is false; nothing here sets that
                // flag.
                m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.NAVIGATION);
            }

            // Animation
            m_screenTween.RemoveOnFinished(m_exitCB);
            // Removing m_exitCB first keeps the forward finish from triggering ExitScreen and
            // closing the screen straight away.
            m_screenTween.PlayForward();
            m_faderOffsetTween.PlayForward();
            m_faderColourTween.PlayForward();
        }
    }

    public void ShowProbePopup(SpaceObject targetObject)
    {
        // Get the best navigator rank and probe deployment distance
        int bestNavigatorRank = 0;
        // The best rank is taken across every saved character whose job is navigator, not only
        // those in this bridge.
        foreach (CharacterData data in SaveManager.CharactersData.characterList)
        {
            if (data.job == PersonBehaviour.CrewJob.NAVIGATOR)
            {
                int navigatingAbility = data.jobRank[(int)PersonBehaviour.CrewJob.NAVIGATOR];
                if (navigatingAbility > bestNavigatorRank)
                {
                    bestNavigatorRank = navigatingAbility;
                }
            }
        }
        // Range grows 2.5 per rank from just over 5. Example: rank 0 gives 5.001 and rank 2 gives
        // 10.001, so a target exactly 10 away is reachable at rank 2.
        float deployDistance = bestNavigatorRank * 2.5f + 5.001f;

        // Deploy if bridge staffed
        if (m_bridge.GetIsRoomStaffed())
        {
            // Deploy if the object is within range
            if (Vector2.Distance(targetObject.galaxyPosition, m_spaceObjectsManager.ShipGalaxyPosition) <= deployDistance)
            {
                bool alreadyDeployed = false;
                // Matching on the target object by reference allows at most one probe in transit
                // per target.
                foreach (ProbeObject probeObj in m_spaceObjectsManager.DeployedProbes)
                {
                    if (probeObj.targetObject == targetObject)
                    {
                        alreadyDeployed = true;
                        break;
                    }
                }

                if (alreadyDeployed)
                {
                    m_uiManager.genericPopup.Show("Probe in Transit", "We already have a probe heading to this object.", "OK", null);
                }
                else
                {
                    m_probePopup.Show(targetObject);
                }
            }
            else
            {
                // The popup receives the computed range so it can report the limit.
                m_probePopup.ShowCanNotDeploy(deployDistance);
            }
        }
        else
        {
            m_uiManager.genericPopup.Show("Navigator Required", "This Bridge must be staffed by at least one navigator to deploy probes.",
                                            "OK", null);
        }
    }

    public void DeployProbe(SpaceObject targetObject)
    {
        // Add the icon
        UISprite iconSprite = NGUITools.AddChild(m_radarSprite.gameObject, m_probeSprite.gameObject).GetComponent<UISprite>();
        NavProbeIcon probeIcon = iconSprite.GetComponent<NavProbeIcon>();
        probeIcon.gameObject.SetActive(true);
        m_probes.Add(probeIcon);

        int bestEngineRank = 0;
        // Like the navigator search, this scans every saved engineer. For example, rank 2 gives a
        // speed modifier of 1.0.
        foreach (CharacterData data in SaveManager.CharactersData.characterList)
        {
            if (data.job == PersonBehaviour.CrewJob.ENGINEER)
            {
                int engineerAbility = data.jobRank[(int)PersonBehaviour.CrewJob.ENGINEER];
                if (engineerAbility > bestEngineRank)
                {
                    bestEngineRank = engineerAbility;
                }
            }
        }
        // Rank 0 gives 0.5 and rank 4 gives 1.5. With no engineers, the speed modifier is 0.5.
        float probeSpeedMod = bestEngineRank * 0.25f + 0.5f;

        // The probe starts at the ship's current galaxy position.
        ProbeObject probe = new ProbeObject(m_spaceObjectsManager.ShipGalaxyPosition.x, m_spaceObjectsManager.ShipGalaxyPosition.y, probeSpeedMod);
        // The scan restarts from the first probe whenever counter is taken, so it ends at the
        // smallest non-negative id not in use. Example: ids {0, 2, 1} go 0→1 on the first pass,
        // 1→2 on the next, then 2→3, and a final pass finds no match, so the new id is 3.
        int counter = 0;
        int lastCounter = -1;
        while (lastCounter != counter)
        {
            lastCounter = counter;
            foreach (ProbeObject p in m_spaceObjectsManager.DeployedProbes)
            {
                lastCounter = counter;
                if (p.id == counter)
                {
                    counter += 1;
                    break;
                }
            }
        }
        probe.id = counter;
        // The icon and the probe share this id, which is how Update pairs them.
        probeIcon.ProbeID = counter;
        probe.targetObject = targetObject;
        m_spaceObjectsManager.DeployedProbes.Add(probe);
        Debug.Log("Probe added id " + counter);

        // The flag is set both on the manager and in the profile data, so the save requested below
        // records it.
        if (!m_spaceObjectsManager.FirstProbeDeployed)
        {
            m_spaceObjectsManager.FirstProbeDeployed = true;
            SaveManager.ProfileData.firstProbeDeployed = true;
        }

        // Inform the ObjectivesManager
        m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.PROBE_IS_DEPLOYED);

        // Save
        SaveManager.RequestSaveProfile(true);
    }
}
