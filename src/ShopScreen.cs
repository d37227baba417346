/*
 * Runs the in-game shop: it opens on a category view and can switch to a scrolling list of item
 * buttons for one category. Show resets the panel and plays the screen and fader tweens forward.
 * Closing plays them in reverse, and once the screen tween finishes, ExitScreen hides the object
 * and destroys the item buttons. ShowCategoryItems rebuilds the buttons from the ShopManager's
 * names, prices, colours and unlock levels. Update fades timed alerts and, only while the
 * categories are visible, checks Chartboost every five seconds to show or hide the rewarded video
 * button.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using ChartboostSDK;

public class ShopScreen : MonoBehaviour
{
	private UIManager m_uiManager;
	private ShopManager m_shopManager;
	private VideoAd m_videoAds;
	private GameObject m_menuPanelObj;
	private UIWidget m_categoriesContainer;
	private UISprite m_backingSprite;
	private UIButton m_closeButton;
	private UIButton m_backButton;
	private UILabel m_coinsLabel;
	private UISprite m_upgradeBox;
	private UIButton m_upgradeCatButton;
	private UIPanel m_scrollPanel;
	private UIButton m_videoButton;
	private UISprite m_alert;
	private UILabel m_alertLabel;
	/// <summary>
	/// Seconds left before the alert hides. Update also uses it as the alert's alpha once it drops
	/// below one second, so a 3-second alert stays fully opaque for two seconds and then fades out
	/// over the last one.
	/// </summary>
	private float m_alertTimer;
	private List<ShopItemButton> m_itemButtons;

	/// <summary>
	/// Counts up while the category view is showing. Once it passes 5 seconds, video availability
	/// is checked again and the timer goes back to zero.
	/// </summary>
	private float m_videoCacheTimer;

	/// <summary>
	/// Must be assigned in the inspector. Awake deactivates it, and CreateItemButton clones it
	/// under the menu panel once for each item.
	/// </summary>
	public GameObject itemButtonTemplate = null;

	private TweenPosition m_screenTween;
	private TweenPosition m_faderOffsetTween;
	private TweenColor m_faderColourTween;
	/// <summary>
	/// Attached to the screen tween only when closing, and removed again in Show, so the opening
	/// play never triggers ExitScreen.
	/// </summary>
	private EventDelegate m_exitCB;

	void Awake()
	{
		// The template stays inactive so it never shows among the items; each clone is activated
		// on its own.
		itemButtonTemplate.SetActive(false);
		
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_shopManager = Camera.main.GetComponent<ShopManager>();
		var masterDataObject = GameObject.Find("OnlineDataObject");
		// Show looks again when the online data object does not exist yet.
		if (masterDataObject != null)
		{
			m_videoAds = masterDataObject.GetComponent<VideoAd>();
		}

		m_menuPanelObj = transform.Find("ScrollMenuPanel").gameObject;
		// The item list starts hidden because the category view is what the shop shows first.
		m_menuPanelObj.SetActive(false);
		m_categoriesContainer = transform.Find("CategoriesContainer").GetComponent<UIWidget>();
		// Shown or hidden in Show and OnBackButton depending on the premium check.
		m_upgradeCatButton = m_categoriesContainer.transform.Find("CategoryButton3").GetComponent<UIButton>();
		m_scrollPanel = transform.Find("ScrollMenuPanel").GetComponent<UIPanel>();
		m_videoButton = m_categoriesContainer.transform.Find("VideoAdButton").GetComponent<UIButton>();
		m_backingSprite = transform.Find("BackingSprite").GetComponent<UISprite>();
		m_closeButton = transform.Find("CloseButton").GetComponent<UIButton>();
		m_backButton = transform.Find("BackButton").GetComponent<UIButton>();
		m_coinsLabel = transform.Find("CoinsLabel").GetComponent<UILabel>();
		m_upgradeBox = transform.Find("UpgradeBox").GetComponent<UISprite>();
		m_alert = transform.Find("Alert").GetComponent<UISprite>();
		m_alertLabel = m_alert.transform.Find("Label").GetComponent<UILabel>();

		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");

		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}

	void Start()
	{
		float activeHeight = m_uiManager.uiRoot.activeHeight;
		float height = (float)Screen.height;
		// Converts screen pixels into UI units; for example, an activeHeight of 720 on a screen
		// 1080 pixels high gives about 0.667 units per pixel.
		float unitsPerPixel = activeHeight / height;

		// The shop spans 96% of the screen width, so each edge sits 48% of the width from the
		// centre; a 1920-pixel screen at 0.667 units per pixel gives a width of 1280 with edges at
		// -640 and 640.
		float screenWidth = 0.96f * Screen.width * unitsPerPixel;
		float halfScreenW = 0.48f * Screen.width * unitsPerPixel;

		float leftEdge = -halfScreenW;
		float rightEdge = halfScreenW;

		Vector4 oldClip = m_menuPanelObj.GetComponent<UIPanel>().baseClipRegion;
		// The scroll clip is kept 20 units narrower than the backing, so item buttons are cut off
		// inside the frame.
		m_menuPanelObj.GetComponent<UIPanel>().baseClipRegion = new Vector4(oldClip.x, oldClip.y, (int)screenWidth - 20, oldClip.w);
		m_backingSprite.width = (int)screenWidth;
		m_backingSprite.transform.Find("Sprite").GetComponent<UISprite>().width = m_backingSprite.width - 40;
		float halfCloseW = m_closeButton.GetComponent<UISprite>().width * 0.5f;
		// Close and back buttons are inset 10 units from the right and left edges. Both use the
		// close sprite's half width, so they mirror each other only when the two sprites share a
		// width.
		m_closeButton.transform.localPosition = new Vector3(rightEdge - halfCloseW - 10, m_closeButton.transform.localPosition.y, m_closeButton.transform.localPosition.z);
		m_backButton.transform.localPosition = new Vector3(leftEdge + halfCloseW + 10, m_backButton.transform.localPosition.y, m_backButton.transform.localPosition.z);

		// The coins label and alert sit at fixed offsets from the left edge, so they follow the
		// screen width.
		m_coinsLabel.transform.localPosition = new Vector3(leftEdge + 135, m_coinsLabel.transform.localPosition.y, m_coinsLabel.transform.localPosition.z);
		m_alert.transform.localPosition = new Vector3(leftEdge + 162, m_alert.transform.localPosition.y, m_alert.transform.localPosition.z);
		m_videoButton.transform.localPosition = new Vector3(rightEdge - m_videoButton.GetComponent<UISprite>().width*0.5f - 10, m_videoButton.transform.localPosition.y, m_videoButton.transform.localPosition.z);
		
		// Created here rather than in Awake, which is why ClearItemButtons checks it for null.
		m_itemButtons = new List<ShopItemButton>();
	}

	void Update()
	{
		if (m_alertTimer > 0)
		{
			m_alertTimer -= Time.deltaTime;
			m_alert.alpha = Mathf.Min(m_alertTimer, 1.0f);

			if (m_alertTimer <= 0)
			{
				m_alert.gameObject.SetActive(false);
			}
		}

		// Polled only while the category view shows, since that view holds the video button.
		if (GetShowingCategories())
		{
			if (m_videoCacheTimer > 5.0f)
			{

				// The button changes only when its current state disagrees with whether Chartboost
				// has a rewarded video at the default location.
				if (!m_videoButton.gameObject.activeSelf && Chartboost.hasRewardedVideo(CBLocation.Default))
				{
					ShowVideoAdButton(true);
				}
				else if (m_videoButton.gameObject.activeSelf && !Chartboost.hasRewardedVideo(CBLocation.Default))
				{
					ShowVideoAdButton(false);
				}

				m_videoCacheTimer = 0.0f;
			}
			else
			{
				m_videoCacheTimer += Time.deltaTime;
			}
		}
	}

	void OnCloseButton()
	{
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		// The exit callback is set after the reverse plays start, so ExitScreen runs when the
		// screen tween is back at its start.
		m_screenTween.SetOnFinished(m_exitCB);
	}

	/// <summary>
	/// Restores the category view the same way Show does, and resets the poll timer so the next
	/// availability check is five seconds away.
	/// </summary>
	void OnBackButton()
	{
		m_menuPanelObj.gameObject.SetActive(false);
		m_categoriesContainer.gameObject.SetActive(true);
		m_upgradeCatButton.gameObject.SetActive(!SaveManager.SettingsDataVal.CheckIsPremium());
		m_videoButton.gameObject.SetActive(m_videoAds.CanShowVideo());
		m_backButton.gameObject.SetActive(false);
		m_coinsLabel.gameObject.SetActive(true);
		m_upgradeBox.gameObject.SetActive(false);
		m_videoCacheTimer = 0.0f;
	}

	void ExitScreen()
	{
		gameObject.SetActive(false);
		// Buttons are destroyed on exit, so the next visit to a category builds a fresh list.
		ClearItemButtons();
	}

	public void OnUpgradeButton()
	{
		Soomla.StoreInventory.BuyItem(SoomlaAssets.upgradeID);
		// Stamps the profile's lastAdSeen with the current offset time whenever the upgrade
		// purchase starts.
		SaveManager.ProfileData.lastAdSeen = TimeManager.GetCurrentTimeWithOffset();
	}

	public void OnVideoButton()
	{
		m_videoAds.PlayVideoAd();
		// After the video starts, the button's visibility follows CanShowVideo again, so it hides
		// once no video can be shown.
		m_videoButton.gameObject.SetActive(m_videoAds.CanShowVideo());
	}

	/// <summary>
	/// Lays buttons out left to right, 350 units apart and starting at -300, so the third button
	/// sits at x 400. Each button's text comes from the ShopManager, and the button is locked when
	/// the total grade is below the item's unlock level.
	/// </summary>
	void CreateItemButton(ShopManager.ShopID itemID, ShopManager.Category category)
	{
		var itemButton = NGUITools.AddChild(m_menuPanelObj, itemButtonTemplate).GetComponent<ShopItemButton>();
		// Uses the list's current count as this button's index, so the Add at the end must stay
		// after this line.
		float xPos = -300 + 350 * m_itemButtons.Count;
		itemButton.transform.localPosition = new Vector3(xPos, itemButtonTemplate.transform.localPosition.y, 0.0f);
		itemButton.ItemID = itemID;
		itemButton.SetInfo(m_shopManager.GetLongNameOfItem(itemID), m_shopManager.GetPriceOfItem(itemID), m_shopManager.GetInfoForItem(itemID));
		itemButton.gameObject.SetActive(true);
		UISprite categorySprite = itemButton.transform.Find("Sprite").GetComponent<UISprite>();
		if (category == ShopManager.Category.ROOMS)
		{
			categorySprite.spriteName = "shopCatRoom";
		}
		else if (category == ShopManager.Category.TILES)
		{
			categorySprite.spriteName = "shopCatTile";
		}
		else
		{
			// Categories other than rooms and tiles get no icon.
			categorySprite.gameObject.SetActive(false);
		}

		int unlockLevel = m_shopManager.GetUnlockLevelOfItem(itemID);
		// Unlocked items are tinted with their colour. Locked ones keep the template colour and
		// get the unlock level through SetIsLocked.
		if (ProgressionManager.TotalGrade >= unlockLevel)
		{
			categorySprite.color = m_shopManager.GetColourOfItem(itemID);
		}
		else
		{
			itemButton.SetIsLocked(unlockLevel);
		}
		m_itemButtons.Add(itemButton);
	}

	void ClearItemButtons()
	{
		if (m_itemButtons != null)
		{
			foreach (var itemButton in m_itemButtons)
			{
				NGUITools.Destroy(itemButton.gameObject);
			}
			m_itemButtons.Clear();
		}
	}

	public void ShowCategoryItems(ShopManager.Category category)
	{
		m_categoriesContainer.gameObject.SetActive(false);
		m_menuPanelObj.gameObject.SetActive(true);
		m_backButton.gameObject.SetActive(true);
		// Clearing first stops lists stacking and restarts positions at -300.
		ClearItemButtons();

		// Resets scroll position and clip offset, so a new list starts at its left end rather than
		// where the previous list was scrolled.
		m_scrollPanel.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
		m_scrollPanel.clipOffset = Vector2.zero;

		if (category == ShopManager.Category.ROOMS)
		{
			CreateItemButton(ShopManager.ShopID.ROOM_BRIDGE, category);
			CreateItemButton(ShopManager.ShopID.ROOM_ENGINE, category);
			CreateItemButton(ShopManager.ShopID.ROOM_SLEEPING, category);
			CreateItemButton(ShopManager.ShopID.ROOM_MINE, category);
			CreateItemButton(ShopManager.ShopID.ROOM_CLUB, category);
			CreateItemButton(ShopManager.ShopID.ROOM_PRIVATE, category);
			CreateItemButton(ShopManager.ShopID.ROOM_CLASS, category);
			CreateItemButton(ShopManager.ShopID.ROOM_LAB, category);
		}
		else if (category == ShopManager.Category.TILES)
		{
			CreateItemButton(ShopManager.ShopID.TILE_STRUCTURE, category);
			CreateItemButton(ShopManager.ShopID.TILE_DECK, category);
		}
		else if (category == ShopManager.Category.UPGRADE)
		{
			// The upgrade category builds no item buttons. It swaps the coins label for the
			// upgrade box.
			m_upgradeBox.gameObject.SetActive(true);
			m_coinsLabel.gameObject.SetActive(false);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		m_menuPanelObj.gameObject.SetActive(false);
		m_categoriesContainer.gameObject.SetActive(true);
		m_upgradeCatButton.gameObject.SetActive(!SaveManager.SettingsDataVal.CheckIsPremium());
		m_upgradeBox.gameObject.SetActive(false);

		// Retries the lookup that Awake could not complete.
		if (m_videoAds == null)
		{
			m_videoAds = GameObject.Find("OnlineDataObject").GetComponent<VideoAd>();
		}

		m_videoButton.gameObject.SetActive(m_videoAds.CanShowVideo());

		m_backButton.gameObject.SetActive(false);
		m_coinsLabel.gameObject.SetActive(true);
		// The coin count is refreshed only when the shop opens.
		m_coinsLabel.text = CurrencyManager.Coins.ToString();

		m_alert.gameObject.SetActive(false);
		m_alertTimer = 0.0f;

		m_videoCacheTimer = 0.0f;

		// Removed before playing forward; otherwise, finishing the open tween would call
		// ExitScreen and hide the screen at once.
		m_screenTween.RemoveOnFinished(m_exitCB);
		m_screenTween.PlayForward();
		m_faderOffsetTween.PlayForward();
		m_faderColourTween.PlayForward();
	}

	public void ShowStraightToUpgrade()
	{
		// Show runs first to reset everything to the category view; ShowCategoryItems then
		// switches to the upgrade box.
		Show();
		ShowCategoryItems(ShopManager.Category.UPGRADE);
	}

	public void ShowLockAlert()
	{
		m_alertLabel.text = "Higher ship grade required";
		m_alert.gameObject.SetActive(true);
		m_alert.alpha = 1.0f;
		// Three seconds in total; Update fades it out during the last second.
		m_alertTimer = 3;
	}

	public void ShowCantAffordAlert()
	{
		m_alertLabel.text = "More starcoins required";
		m_alert.gameObject.SetActive(true);
		m_alert.alpha = 1.0f;
		m_alertTimer = 3;
	}

	public bool GetShowingCategories()
	{
		// Returns false instead of throwing if Awake has not yet found the container.
		return m_categoriesContainer != null && m_categoriesContainer.gameObject.activeSelf == true;
	}

	public void ShowVideoAdButton(bool show)
	{
		m_videoButton.gameObject.SetActive(show);
	}
}
