/*
 * Offers one randomly generated colonist for revival from stasis and charges coins to start the
 * revival. OnEnable creates the character once and draws its name, head and hair. Update enables
 * the button only while coins cover the stasis overlay's revival cost. OnClick hands the character
 * to the stasis room nearest the origin, starts its production bar, spends the cost and saves the
 * ship. It then clears the character, so the next enable generates a new one.
 */
using UnityEngine;

public class StasisReviveButton : MonoBehaviour {

	private ShipManager			m_shipManager;
	private UIManager			m_uiManager;

	private CharacterData		m_character;

	private UIButton			m_button;
	private UISprite			m_headSprite;
	private UISprite			m_hairSprite;

	// Use this for initialization
	void Awake () {
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_button = GetComponent<UIButton>();
		m_headSprite = transform.Find("HeadSprite").GetComponent<UISprite>();
		m_hairSprite = transform.Find("HairSprite").GetComponent<UISprite>();
	}
	
	void OnEnable() {
		// A character is generated only when none is held, so re-enabling keeps the same offer
		// until OnClick clears it.
		if(m_character == null) {
			m_character = new CharacterData();
			m_character.GenerateNew(SaveManager.CharactersData.MaleForenames(), SaveManager.CharactersData.FemaleForenames(), SaveManager.CharactersData.Surnames(), false);
			m_character.atStasis = true;

			UILabel nameLabel = transform.Find("NameLabel").GetComponent<UILabel>();
			nameLabel.text = m_character.forename + " " + m_character.surname;
			
			m_headSprite.color = Color.white * m_character.skinLightness;
			
			// Hair sprite names use the same scheme: unisex numbering first, then gendered
			// numbering above NUM_UNISEX_HAIRSTYLES.
			char prefix = 'U';
			int hairIndex = m_character.hairStyle;
			if(hairIndex > CharacterData.NUM_UNISEX_HAIRSTYLES) {
				hairIndex -= CharacterData.NUM_UNISEX_HAIRSTYLES;
				prefix = m_character.isMale ? 'M' : 'F';
			}
			
			m_hairSprite.spriteName = "customHair" + prefix + hairIndex;
			m_hairSprite.color = m_character.hairColour;
		}

	}

	void Update() {

		// The button flips only when affordability disagrees with its current state, so coin
		// changes are picked up within a frame.
		if(m_button.isEnabled) {
			if(CurrencyManager.Coins < m_uiManager.stasisOverlay.RevivalCost) {
				m_button.isEnabled = false;
			}
		}
		else {
			if(CurrencyManager.Coins >= m_uiManager.stasisOverlay.RevivalCost) {
				m_button.isEnabled = true;
			}
		}

	}

	private void OnClick() {
		RoomBehaviour stasisRoom = m_shipManager.GetNearestRoomToPos(Vector3.zero, ShopManager.ShopID.ROOM_STASIS, null);
		stasisRoom.CharacterHoldingData = m_character;
		// Production time grows with the cost: a cost of 50 gives 50 * 2 + 30 = 130.
		stasisRoom.StartRoomProductionBar(m_uiManager.stasisOverlay.RevivalCost * 2.0f + 30.0f);
		
		m_shipManager.UpdateRoomsInData();
		CurrencyManager.SpendCoins (m_uiManager.stasisOverlay.RevivalCost);
		SaveManager.RequestSaveShip(false);
		
		// The overlay is hidden before the character reference is dropped; the room keeps its own
		// reference through CharacterHoldingData.
		m_uiManager.stasisOverlay.Show(false);
		
		m_character = null;
	}
}
