/*
 * A contextual room button whose behaviour is set by SetButtonType. The enum's zero value is
 * CANCEL, so an unconfigured button cancels. OK confirms the ship manager's active tile or room,
 * and if the player can afford another of that tile, it re-enters placement with it. Update keeps
 * OK enabled only while the active tile or room has a valid placement. ROOM_ACTION opens the
 * overlay matching the active room's shop ID. SELL_ROOM asks for confirmation through the generic
 * popup, after which SellRoom refunds 75% of the price.
 */
using UnityEngine;

public class RoomButton : MonoBehaviour
{
    public enum ButtonType
    {
        CANCEL,
        ROOM_ACTION,
        OK,
        SELL_ROOM,
        /// <summary>
        /// A count marker, not a real type; passing it reaches the default branches, which log an
        /// error.
        /// </summary>
        NUM_BUTTONTYPES
    }

    private ShipManager m_shipManager;
    private UIManager m_uiManager;
    private ShopManager m_shopManager;
    private UILabel m_text;
    private UISprite m_icon;
    private ButtonType m_buttonType;

    private void Awake()
    {
        m_shipManager = Camera.main.GetComponent<ShipManager>();
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_shopManager = Camera.main.GetComponent<ShopManager>();
    }

    // Update is called once per frame
    private void Update()
    {
        switch (m_buttonType)
        {
            case ButtonType.OK:
                // Unity's object-to-bool test treats a missing tile or room as false, so OK is
                // disabled when neither is active.
                GetComponent<UIButton>().isEnabled = (m_shipManager.ActiveTile && m_shipManager.ActiveTile.ValidPlacement)
                || (m_shipManager.ActiveRoom && m_shipManager.ActiveRoom.ValidPlacement);
                break;
            case ButtonType.ROOM_ACTION:
                break;
            default:
                break;
        }

    }

    private void OnClick()
    {
         // Plays for every type, so a UIPlaySound must be on the same object.
         GetComponent<UIPlaySound>().Play();
        switch (m_buttonType)
        {
            case ButtonType.OK:
                // Taken before confirming, so the placed tile is still at hand for the
                // repeat-placement check.
                TileBehaviour placedTile = m_shipManager.ActiveTile;
                m_shipManager.ConfirmRoomPosition();
                if (placedTile != null)
                {
                    int placedTilePrice = m_shopManager.GetPriceOfItem(placedTile.shopID);
                    // With a price of 200 and 150 coins, placement mode is not entered again.
                    if (CurrencyManager.Coins >= placedTilePrice)
                    {
                        m_shipManager.EnterPlacementMode(placedTile.gameObject, true, true);
                    }
                }

                break;
            case ButtonType.CANCEL:
                m_shipManager.CancelRoomPositioning(false);
                break;
            case ButtonType.ROOM_ACTION:
                    // This needs an ActiveRoom; a null room here would throw.
                    switch(m_shipManager.ActiveRoom.shopID)
                    {
                        case ShopManager.ShopID.ROOM_STASIS:
                            m_uiManager.stasisOverlay.Show(true);
                            break;
                        case ShopManager.ShopID.ROOM_BRIDGE:
                            m_uiManager.navOverlay.Show(true, m_shipManager.ActiveRoom);
                            break;
                        case ShopManager.ShopID.ROOM_CLUB:
                            m_uiManager.dateOverlay.Show(true);
                            break;
                        case ShopManager.ShopID.ROOM_PRIVATE:
                            m_uiManager.privateTimeOverlay.Show(true);
                            break;
                        case ShopManager.ShopID.ROOM_LAB:
                            m_uiManager.researchCollection.Show(true);
                            break;
                        case ShopManager.ShopID.ROOM_MINE:
                            m_uiManager.starcoinMinefieldScreen.Show();
                            break;
                        default:
                            Debug.LogError("Room action button is not supported by this room type");
                            break;
                    }
                break;
            case ButtonType.SELL_ROOM:
                // The active room takes priority over the tile; one of the two must be set.
                ShopManager.ShopID id = 
                    m_shipManager.ActiveRoom == null ?
                    m_shipManager.ActiveTile.shopID :
                    m_shipManager.ActiveRoom.shopID;
                // The cast truncates, so a price of 150 gives 112.5 and then 112.
                int refund =(int)(m_shopManager.GetPriceOfItem(id) * 0.75f);
                m_uiManager.genericPopup.Show("Salvage Room", 
                    "Salvaging this room will remove it from your ship and refund you " + refund + " Starcoins. Proceed?", "OK", SellRoom);
                //Generic popup window shown asking to confirm or cancel sale, if confirm then SellRoom()
                break;
            default:
                Debug.LogError("Unknown room button type");
                break;
        }
    }

    private void SellRoom()
    {
        ShopManager.ShopID id =
                    m_shipManager.ActiveRoom == null ?
                    m_shipManager.ActiveTile.shopID :
                    m_shipManager.ActiveRoom.shopID;
        // Recomputed from the current active item when the player confirms. It matches the amount
        // shown in the popup only if that item and its price have not changed.
        int refund = (int)(m_shopManager.GetPriceOfItem(id) * 0.75f);
        CurrencyManager.AddCoins(refund);
        m_shipManager.CancelRoomPositioning(true);
    }

    public void SetButtonType(ButtonType buttonType, string label)
    {
        // Looked up on the first call and reused afterwards, so it does not depend on Awake having
        // run.
        if (m_text == null)
        {
            m_text = transform.Find("Label").GetComponent<UILabel>();
        }
        if(m_icon == null)
        {
            m_icon = transform.Find("Icon").GetComponent<UISprite>();
        }
        m_buttonType = buttonType;

        switch (m_buttonType)
        {
            case ButtonType.OK:
                m_text.text = label;
                m_icon.gameObject.SetActive(false);
                break;
            case ButtonType.CANCEL:
                // CANCEL ignores label and hides the text, leaving the icon visible. The other
                // types show the label and hide the icon.
                m_text.gameObject.SetActive(false);
                break;
            case ButtonType.ROOM_ACTION:
                m_text.text = label;
                m_icon.gameObject.SetActive(false);
                break;
            case ButtonType.SELL_ROOM:
                m_text.text = label;
                m_icon.gameObject.SetActive(false);
                break;
            default:
                Debug.LogError("Unknown room button type");
                break;
        }
    }
}
