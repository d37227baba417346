/*
 * Holds references to the overlays, hides them at start and answers whether any open UI should
 * block world input. It also turns the Escape key into a close-popup-or-confirm-exit action. A
 * three-step cancel sequence, when completed, settles any room or tile being placed and closes the
 * person and objective panels.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
    public UIRoot uiRoot;
    public LoadingScreen loadingScreen;
    public OSD osd;
    public RoomOverlay roomOverlay;
    public PersonOverlay personOverlay;
    public ShopScreen shopScreen;
    public StasisOverlay stasisOverlay;
    public NavigationOverlay navOverlay;
    public DateOverlay dateOverlay;
    public SettingsScreen settingsScreen;
    public TutorialOverlay tutorialOverlay;
    public GenericPopup genericPopup;
    public CustomisationScreen customisationScreen;
    public RewardPopup rewardPopup;
    public PrivateTimeOverlay privateTimeOverlay;
    public ResearchCollection researchCollection;
    public DiscoveryPopup discoveryPopup;
    public CreditsScreen creditsScreen;
    public StarcoinMinefieldScreen starcoinMinefieldScreen;
    public IntroOverlay introOverlay;

    public GameObject blockerPanel;

    ShipManager m_shipManager;
    /// <summary>
    /// Written only through the ComponentUIBlocking property and folded into IsUIBlocking.
    /// </summary>
    bool m_componentUIBlocking = false;
    /// <summary>
    /// Armed by StartUICancel, and cleared by BreakUICancel or after FinishUICancel acts.
    /// </summary>
    bool m_pendingUICancel = false;
    GenericPopup.GenericPopupCB m_exitCallback;

    void Awake()
    {
        m_shipManager = GetComponent<ShipManager>();
    }

    // Use this for initialization
    void Start()
    {
        // InitScreens also hides the intro overlay, so it must run before the intro is re-enabled
        // below.
        InitScreens();

        if (introOverlay != null && SaveManager.ProfileData.introEnabled)
        {
            introOverlay.gameObject.SetActive(true);
        }
        // Passed to the exit confirmation popup, so confirming it quits the application.
        m_exitCallback = new GenericPopup.GenericPopupCB(Application.Quit);
    }
	
	// Update is called once per frame
	void Update () {
        // Unity reports the Android back button as Escape, so both reach the same handler.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            HandleBackButton();
        }
    }

    /// <summary>
    /// Each overlay is null-checked, so a scene may leave any of these fields unassigned.
    /// roomOverlay, personOverlay and osd are not hidden here.
    /// </summary>
    void InitScreens()
    {
        if (shopScreen != null)
        {
            shopScreen.gameObject.SetActive(false);
        }
        
        if (stasisOverlay != null)
        {
            stasisOverlay.gameObject.SetActive(false);
        }

        if (navOverlay != null)
        {
            navOverlay.gameObject.SetActive(false);
        }

        if (dateOverlay != null)
        {
            dateOverlay.gameObject.SetActive(false);
        }

        if (settingsScreen != null)
        {
            settingsScreen.gameObject.SetActive(false);
        }
        
        if (tutorialOverlay != null)
        {
            tutorialOverlay.gameObject.SetActive(false);
        }

        if (genericPopup != null)
        {
            genericPopup.gameObject.SetActive(false);
        }

        if (customisationScreen != null)
        {
            customisationScreen.gameObject.SetActive(false);
        }

        if (rewardPopup != null)
        {
            rewardPopup.gameObject.SetActive(false);
        }

        if (privateTimeOverlay != null)
        {
            privateTimeOverlay.gameObject.SetActive(false);
        }

        if (researchCollection != null)
        {
            researchCollection.gameObject.SetActive(false);
        }

        if (discoveryPopup != null)
        {
            discoveryPopup.gameObject.SetActive(false);
        }

        if (creditsScreen != null)
        {
            creditsScreen.gameObject.SetActive(false);
        }

        if (starcoinMinefieldScreen != null)
        {
            starcoinMinefieldScreen.gameObject.SetActive(false);
        }

        if (introOverlay != null)
        {
            introOverlay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike InitScreens, this dereferences every field without a null check, so all listed
    /// overlays must be assigned before it is called. The room overlay blocks only while the ship
    /// manager is moving an object. The intro blocks only while IntroStage is below 2: stages 0 and
    /// 1 block, stage 2 does not.
    /// </summary>
    public bool IsUIBlocking()
    {
        bool blocking = (roomOverlay.gameObject.activeSelf && m_shipManager.MovingObjectNow) ||
            shopScreen.gameObject.activeSelf ||
            stasisOverlay.gameObject.activeSelf ||
            navOverlay.gameObject.activeSelf ||
            dateOverlay.gameObject.activeSelf ||
            settingsScreen.gameObject.activeSelf ||
            tutorialOverlay.gameObject.activeSelf ||
            genericPopup.gameObject.activeSelf ||
            customisationScreen.gameObject.activeSelf ||
            rewardPopup.gameObject.activeSelf ||
            privateTimeOverlay.gameObject.activeSelf ||
            researchCollection.gameObject.activeSelf ||
            discoveryPopup.gameObject.activeSelf ||
            creditsScreen.gameObject.activeSelf ||
            starcoinMinefieldScreen.gameObject.activeSelf ||
            (introOverlay.gameObject.activeSelf && introOverlay.IntroStage < 2) ||
            m_componentUIBlocking;
        return blocking;
    }

    public void StartUICancel()
    {
        m_pendingUICancel = true;
    }

    public void BreakUICancel()
    {
        m_pendingUICancel = false;
    }

    /// <summary>
    /// Acts only if no BreakUICancel came after StartUICancel. Because &amp;&amp; binds tighter
    /// than ||, a room or tile is confirmed when it is validly placed and already part of the ship,
    /// and one not yet part of the ship is cancelled. One that is part of the ship but in an
    /// invalid position is left as it is. The panels close in every armed case.
    /// </summary>
    public void FinishUICancel()
    {
        if (m_pendingUICancel)
        {
            if (m_shipManager.ActiveRoom && m_shipManager.ActiveRoom.ValidPlacement && m_shipManager.IsRoomPartOfShip(m_shipManager.ActiveRoom) ||
                (m_shipManager.ActiveTile && m_shipManager.ActiveTile.ValidPlacement && m_shipManager.IsTilePartOfShip(m_shipManager.ActiveTile)))
            {
                m_shipManager.ConfirmRoomPosition();
            }
            else if ((m_shipManager.ActiveRoom && !m_shipManager.IsRoomPartOfShip(m_shipManager.ActiveRoom)) || 
                (m_shipManager.ActiveTile && !m_shipManager.IsTilePartOfShip(m_shipManager.ActiveTile)))
            {
                m_shipManager.CancelRoomPositioning(false);
            }
            personOverlay.Hide();
            osd.CloseObjectivePanel();
            m_pendingUICancel = false;
        }
    }

    /// <summary>
    /// With the popup open, Escape closes it; otherwise it asks whether to exit. Nothing happens if
    /// no popup is assigned.
    /// </summary>
    public void HandleBackButton()
    {
        if (genericPopup != null)
        {
            if (genericPopup.gameObject.activeSelf)
            {
                genericPopup.OnCloseButton();
            }
            else
            {
                genericPopup.Show("Exit Game", "Really exit the game?", "Exit", m_exitCallback);
            }
        }
    }

    public bool ComponentUIBlocking
    {
        set
        {
            m_componentUIBlocking = value;
        }
    }
}
