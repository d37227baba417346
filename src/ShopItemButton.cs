/*
 * Drives one row of the shop. It holds an item's identifier, price and lock state, and recolours
 * its name and price labels each frame by lock state and affordability. On click it either shows
 * an alert, or closes the shop and starts placing the bought item on the ship. SetInfo must run
 * before Update, because it finds the labels that Update reads. SetIsLocked relies on SetInfo
 * having found the info label.
 */
using UnityEngine;

public class ShopItemButton : MonoBehaviour {

	private UIManager 					m_uiManager;
	private ShipManager 				m_shipManager;
	private ShopManager 				m_shopManager;

	private UILabel 					m_nameLabel;
	private UILabel 					m_priceLabel;
	private UILabel 					m_infoLabel;
	private UISprite 					m_iconSprite;

	private int 						m_price;
	private ShopManager.ShopID 			m_itemID;
	private bool 						m_itemLocked;
	
	private Color						m_okColour;
	private Color						m_negColour;
	
	public ShopManager.ShopID ItemID { get { return m_itemID; } set { m_itemID = value; } }
	
	public ShopItemButton() { }
	
	void Awake() {
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_shopManager = Camera.main.GetComponent<ShopManager>();
		// Amber marks an unlocked or affordable value and red-orange a locked or unaffordable one.
		// Update tells them apart by whether the green channel (0.75 or 0.25) is above or below
		// 0.5.
		m_okColour = new Color(1.0f, 0.75f, 0.0f);
		m_negColour = new Color(1.0f, 0.25f, 0.0f);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The colour changes only when it disagrees with the lock state, judged by the green
		// channel.
		if(m_nameLabel.color.g < 0.5f && !m_itemLocked) {
			m_nameLabel.color = m_okColour;
		}
		else if(m_nameLabel.color.g > 0.5f && m_itemLocked) {
			m_nameLabel.color = m_negColour;
		}
		
		// The price turns red-orange when coins drop below it and back to amber once enough coins
		// are held.
		if(m_priceLabel.color.g < 0.5f && CurrencyManager.Coins >= m_price) {
			m_priceLabel.color = m_okColour;
		}
		else if(m_priceLabel.color.g > 0.5f && CurrencyManager.Coins < m_price) {
			m_priceLabel.color = m_negColour;
		}	
	}

	void OnClick() {
		if(m_itemLocked) {
			m_uiManager.shopScreen.ShowLockAlert();
			return;
		}

		if(CurrencyManager.Coins < m_price) {
			m_uiManager.shopScreen.ShowCantAffordAlert();
			return;
		}
		
		// The shop closes before placement; items in the upgrade category close it without
		// entering placement mode here.
		m_uiManager.shopScreen.gameObject.SetActive(false);

		Debug.Log("shop itemID = " + m_itemID);
		ShopManager.Category cat = m_shopManager.GetCategoryOfItem(m_itemID);
		if(cat != ShopManager.Category.UPGRADE) {
			// The structural tiles tutorial shows once, the first time a structural tile is bought.
			if(m_itemID == ShopManager.ShopID.TILE_STRUCTURE && SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.STRUCTURAL_TILES] == false) {
				m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.STRUCTURAL_TILES);
			}
			
			m_shipManager.EnterPlacementMode(m_shopManager.GetGameObjectForItem(m_itemID), true, true);
			
			m_uiManager.roomOverlay.GetComponent<UIPlaySound>().Play();
		}
	}
	
	public void SetInfo(string itemName, int coinPrice, string infoText) {
		if(m_nameLabel == null) {
			m_nameLabel = transform.Find("ItemLabel").GetComponent<UILabel>();
		}
		m_nameLabel.text = itemName;
		m_price = coinPrice;
		if(m_priceLabel == null) {
			m_priceLabel = transform.Find("PriceLabel").GetComponent<UILabel>();
		}
		m_priceLabel.text = coinPrice.ToString();
		
		if(m_infoLabel == null) {
			m_infoLabel = transform.Find("InfoLabel").GetComponent<UILabel>();
		}
		m_infoLabel.text = infoText;	
	}
	
	/// <summary>
	/// Sets the lock flag, which this class only ever sets to true, blackens the icon and shows the
	/// required ship grade in red-orange.
	/// </summary>
	public void SetIsLocked(int unlockLevel) {
		m_itemLocked = true;
		
		if(m_iconSprite == null) {
			m_iconSprite = transform.Find("Sprite").GetComponent<UISprite>();
		}
		m_iconSprite.color = Color.black;
		m_infoLabel.text = "Ship grade " + unlockLevel + " required";
		
		Color negColour = new Color(1.0f, 0.25f, 0.0f);
		m_nameLabel.color = negColour;
		m_priceLabel.color = negColour;
	}
}
