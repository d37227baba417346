/*
 * Shows a row of context buttons for a room being placed or selected, and restores the side
 * buttons and room visuals when dismissed. Buttons are cloned from a hidden template into an array
 * of fixed slots: 0 cancel, 1 room action, 2 OK, 3 salvage. Slots are reused across calls until
 * DeactivateRoomOverlay destroys them. ShowPositionOSD picks which slots to fill from the room's
 * state, then spreads the row evenly around the template position.
 */
using UnityEngine;

public class RoomOverlay : MonoBehaviour {

    private ShipManager m_shipManager;
    private UIManager m_uiManager;

    UISprite m_preview;
    RoomButton m_roomButtonPrefab;
    RoomButton[] m_buttons;
    bool m_showingButtons;

    private RoomBehaviour m_associatedRoom;

    void Awake()
    {
        m_shipManager = Camera.main.GetComponent<ShipManager>();
        m_uiManager = Camera.main.GetComponent<UIManager>();

        m_roomButtonPrefab = transform.Find("RoomButton").GetComponent<RoomButton>();
        m_roomButtonPrefab.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {
        // ShowPositionOSD, HideButtons and DeactivateRoomOverlay all index this array, so it must
        // exist before any of them runs.
        m_buttons = new RoomButton[(int)RoomButton.ButtonType.NUM_BUTTONTYPES];
        gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {

    }

    void ActivateRoomOverlay()
    {
        gameObject.SetActive(true);

        if (m_shipManager.ActiveRoom != null)
        {
            m_shipManager.ActiveRoom.SetHighlighted(true);
        }
        // Side buttons stay hidden while the overlay is up, and DeactivateRoomOverlay shows them
        // again.
        m_uiManager.osd.ShowSideButtons(false);
    }

    public void DeactivateRoomOverlay()
    {
        m_shipManager.ClearArrows();
        m_shipManager.MakeRoomsTransparent( false );

        // Destroys each created button and nulls its slot, so the next ShowPositionOSD clones
        // fresh ones and lays out only those.
        for (int i = 0; i < (int)RoomButton.ButtonType.NUM_BUTTONTYPES; i++)
        {
            if (m_buttons[i] != null)
            {
                NGUITools.Destroy(m_buttons[i].gameObject);
                m_buttons[i] = null;
            }
        }
        m_showingButtons = false;

        gameObject.SetActive(false);

        if (m_shipManager.ActiveRoom != null)
        {
            m_shipManager.ActiveRoom.SetHighlighted(false);
        }

        m_uiManager.osd.ShowSideButtons(true);
    }

    public void ShowPositionOSD( TileBehaviour tile, bool includeCancel = true, bool includeSalvage = true)
    {
        // The tile is not used. The call goes on with no room, passing includeCancel as isNew, so
        // the action button never appears and salvage needs no CanSalvage check.
        RoomBehaviour room = null;
        
        ShowPositionOSD(room, includeCancel, includeSalvage);
    }

    public void ShowPositionOSD(RoomBehaviour room, bool isNew = true, bool includeSalvage = true)
    {
        m_uiManager.osd.CloseObjectivePanel();
       
        ActivateRoomOverlay();
       
        m_associatedRoom = room;

        int activeButtonCount = 0;

        //OK button = 2
        RoomButton okButton = m_buttons[2];
        if (okButton == null)
        {
            m_buttons[2] = NGUITools.AddChild(gameObject, m_roomButtonPrefab.gameObject).GetComponent<RoomButton>();
            okButton = m_buttons[2];
        }
        okButton.gameObject.SetActive(true);
        // Each reused button restarts at the template position before the layout loop adds its
        // offset.
        okButton.transform.localPosition = m_roomButtonPrefab.transform.localPosition;
        okButton.GetComponent<RoomButton>().SetButtonType(RoomButton.ButtonType.OK, "OK");
        activeButtonCount++;

        //Cancel button = 0
        if (isNew)
        {
            // Only a newly placed room gets Cancel. An existing room takes the salvage branch
            // instead.
            RoomButton cancelButton = m_buttons[0];
            if (cancelButton == null)
            {
                m_buttons[0] = NGUITools.AddChild(gameObject, m_roomButtonPrefab.gameObject).GetComponent<RoomButton>();
                cancelButton = m_buttons[0];
            }
            cancelButton.gameObject.SetActive(true);
            cancelButton.transform.localPosition = m_roomButtonPrefab.transform.localPosition;
            cancelButton.GetComponent<RoomButton>().SetButtonType(RoomButton.ButtonType.CANCEL, string.Empty);
            activeButtonCount++;
        }

        //Sell Room button = 3
        else if (includeSalvage)
        {
            // With no room, salvage is offered without asking the room.
            if (room == null || room.CanSalvage())
            {
                RoomButton salvageButton = m_buttons[3];
                if (salvageButton == null)
                {
                    m_buttons[3] = NGUITools.AddChild(gameObject, m_roomButtonPrefab.gameObject).GetComponent<RoomButton>();
                    salvageButton = m_buttons[3];
                }
                salvageButton.gameObject.SetActive(true);
                salvageButton.transform.localPosition = m_roomButtonPrefab.transform.localPosition;
                salvageButton.GetComponent<RoomButton>().SetButtonType(RoomButton.ButtonType.SELL_ROOM, "Salvage");
                activeButtonCount++;
            }
        }

        //Room state button (can be removed in special circumstances) = 1
        bool showActionButton = (m_associatedRoom != null 
            && !m_associatedRoom.GetUnderConstruction() 
            && !isNew 
            && m_associatedRoom.ValidPlacement
            && ( (m_associatedRoom.shopID == ShopManager.ShopID.ROOM_STASIS && !m_associatedRoom.HasProductionBar() )
                  || m_associatedRoom.shopID == ShopManager.ShopID.ROOM_BRIDGE //the bridge is the star point (flight map/navigation)
                  || m_associatedRoom.shopID == ShopManager.ShopID.ROOM_CLUB
                  || m_associatedRoom.shopID == ShopManager.ShopID.ROOM_PRIVATE
                  || m_associatedRoom.shopID == ShopManager.ShopID.ROOM_LAB
                  || m_associatedRoom.shopID == ShopManager.ShopID.ROOM_MINE)
            );


        // Shown only for an existing, finished, validly placed room of the listed types. A stasis
        // room qualifies only while it has no production bar.
        if (showActionButton)
        {
            RoomButton actionButton = m_buttons[1];
            if (actionButton == null)
            {
                m_buttons[1] = NGUITools.AddChild(gameObject, m_roomButtonPrefab.gameObject).GetComponent<RoomButton>();
                actionButton = m_buttons[1];
            }
            actionButton.gameObject.SetActive(true);
            actionButton.transform.localPosition = m_roomButtonPrefab.transform.localPosition;

            string actionString = "Action";

            // The label names the action for each qualifying room type.
            if (room.shopID == ShopManager.ShopID.ROOM_STASIS)
            {
                actionString = "Revive";
            }
            else if (room.shopID == ShopManager.ShopID.ROOM_BRIDGE)
            {
                actionString = "Navigate";
            }
            else if (room.shopID == ShopManager.ShopID.ROOM_CLUB)
            {
                actionString = "Dating";
            }
            else if (room.shopID == ShopManager.ShopID.ROOM_PRIVATE)
            {
                actionString = "Booking";
            } else if ( room.shopID == ShopManager.ShopID.ROOM_MINE )
            {
                actionString = "Minefield";
            } else if ( room.shopID == ShopManager.ShopID.ROOM_LAB )
            {
                actionString = "Research";
            }

            actionButton.GetComponent<RoomButton>().SetButtonType(RoomButton.ButtonType.ROOM_ACTION, actionString);
            activeButtonCount++;
        }

        // The k-th non-null slot moves by (1 - count + 2k) * 60 units, which centres the row on
        // the template. Three buttons get -120, 0 and +120; two get -60 and +60.
        int negShift = 1 - activeButtonCount;

        int currentButton = 0;

        float shiftPerButton = 60.0f;

        for (int i = 0; i < (int)RoomButton.ButtonType.NUM_BUTTONTYPES; i++)
        {
            if (m_buttons[i] != null)
            {
                m_buttons[i].transform.localPosition += new Vector3((negShift + (currentButton++ * 2)) * shiftPerButton, 0.0f, 0.0f );
            }
        }
        m_showingButtons = true;
    }

    public void HideButtons()
    {
        // Hides the buttons but keeps them in their slots and leaves ShowingButtons true. Only
        // DeactivateRoomOverlay destroys them and clears the flag.
        for (int i = 0; i < (int)RoomButton.ButtonType.NUM_BUTTONTYPES; i++)
        {
            if (m_buttons[i] != null)
            {
                m_buttons[i].gameObject.SetActive( false );
            }
        }
    }

    public bool ShowingButtons { get { return m_showingButtons; } }
}
