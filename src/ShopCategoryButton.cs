using UnityEngine;

public class ShopCategoryButton : MonoBehaviour {

	public ShopManager.Category shopCategory;

	private UIManager 					m_uiManager;

	public ShopCategoryButton() { }

	// Use this for initialization
	void Start () {
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Opens the shop screen filtered to the category set on this button in the inspector.
	/// </summary>
	private void OnClick() {
		m_uiManager.shopScreen.ShowCategoryItems(shopCategory);
	}
}
