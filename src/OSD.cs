/*
 * Drives the in-game heads-up display built from NGUI widgets. Awake finds fixed-name child
 * widgets and the managers on the main camera, Start lays them out against the screen edges and
 * sets up slide tweens, and Update steps the coin counter toward the balance and shows the game
 * date. Objective buttons are kept in a list whose index is also their layout row and the slot
 * number passed to the objectives manager; m_showingObjectiveSlot records which row the detail
 * panel is open for. Start must run before the public Refresh and objective methods, since it
 * creates the button list and records the panel's top position.
 */
using System.Collections.Generic;
using UnityEngine;

public class OSD : MonoBehaviour
{
	/// <summary>
	/// Full width of the grade progress bar; RefreshGrade scales it by population over the next
	/// target, capped at 1, so 50 of 200 people gives (int)(290 * 0.25) = 72.
	/// </summary>
	private const int POPULATION_BAR_LENGTH = 290;

	private UIManager			m_uiManager;
	private ObjectivesManager	m_objectivesManager;
	private PeopleManager		m_peopleManager;

	private UISprite 		m_currencySprite;
	private UILabel 		m_coinsLabel;
	private UISprite 		m_timePanel;
	private UILabel 		m_timeLabel;

	private UISprite		m_gradeSprite;
	private UILabel			m_gradeLabel;
	private UILabel			m_targetsLabel;
	private UISprite		m_gradeProgressBar;

	private UIButton 		m_shopButton;

	private SettingsButton	m_settingsButton;

	private TweenPosition	m_shopBtnTween;
	private TweenPosition	m_settingsBtnTween;

	public UIProgressBar	buildProgress;
	public UIButton			collectAlert;

	public UILabel			coinCost;
	/// <summary>
	/// Offset added to the cost label's start position to get its tween end; Start sets it to 100
	/// units straight up.
	/// </summary>
	Vector3					costLabelTravel;

	private UIWidget		m_objectivesContainer;
	private ObjectiveButton	m_objectiveButtonBase;
	/// <summary>
	/// Clones of m_objectiveButtonBase, one per active objective; list order decides both the
	/// vertical row and the slot index used elsewhere.
	/// </summary>
	private List<ObjectiveButton>	m_objectiveButtons;
	private UISprite		m_objectivesPanel;
	private TweenPosition	m_objectivesTween;
	private UILabel			m_objectiveHeader;
	private UILabel			m_objectiveText;
	private UIButton		m_objectiveRewardButton;
	private UILabel			m_objectiveConfirmButtonText;

	/// <summary>
	/// Panel position captured in Start; buttons and the detail panel are placed in rows stepping
	/// down from here by 1.25 button heights.
	/// </summary>
	private Vector3			m_objectivePanelSlot0Pos;
	/// <summary>
	/// -1 means no objective panel is open.
	/// </summary>
	private int				m_showingObjectiveSlot;

	/// <summary>
	/// Value shown in the coin label, stepped toward CurrencyManager.Coins each frame instead of
	/// jumping.
	/// </summary>
	private int				m_displayedCoins		= 0;
	// Use this for initialization
	void Awake() 
	{
		// Find managers
		m_uiManager			= Camera.main.GetComponent<UIManager>();
		// These managers must be components on Camera.main when Awake runs, or every later call
		// through them fails.
		m_objectivesManager	= Camera.main.GetComponent<ObjectivesManager>();
		m_peopleManager		= Camera.main.GetComponent<PeopleManager>();

		// Get header components
		m_currencySprite	= transform.Find("CurrencyPanel").GetComponent<UISprite>();
		// Lookups use fixed child names; renaming a child in the hierarchy makes Find return null
		// and the GetComponent call throw.
		m_coinsLabel		= m_currencySprite.transform.Find("CoinsLabel").GetComponent<UILabel>();

		m_timePanel			= transform.Find("TimePanel").GetComponent<UISprite>();
		m_timeLabel			= m_timePanel.transform.Find("TimeLabel").GetComponent<UILabel>();
		
		m_gradeSprite		= transform.Find("RankSprite").GetComponent<UISprite>();
		m_gradeLabel		= m_gradeSprite.transform.Find("RankLabel").GetComponent<UILabel>();
		m_targetsLabel		= m_gradeSprite.transform.Find("TargetsLabel").GetComponent<UILabel>();
		m_gradeProgressBar	= m_gradeSprite.transform.Find("ProgressSprite").GetComponent<UISprite>();

		// Bottom-right buttons
		m_shopButton		= transform.Find("ShopButton").GetComponent<UIButton>();
		m_settingsButton	= transform.Find("SettingsButton").GetComponent<SettingsButton>();

		m_shopBtnTween		= m_shopButton.GetComponent<TweenPosition>();
		m_settingsBtnTween	= m_settingsButton.GetComponent<TweenPosition>();

		// Left-hand side objectives
		m_objectivesContainer	= transform.Find("ObjectivesContainer").GetComponent<UIWidget>();
		m_objectiveButtonBase	= m_objectivesContainer.transform.Find("ObjectiveButton").GetComponent<ObjectiveButton>();
		m_objectivesPanel		= m_objectivesContainer.transform.Find("ObjectivesPanel").GetComponent<UISprite>();
		m_objectivesTween		= m_objectivesContainer.GetComponent<TweenPosition>();

		m_objectiveHeader		= m_objectivesPanel.transform.Find("ObjectiveHeader").GetComponent<UILabel>();
		m_objectiveText			= m_objectivesPanel.transform.Find("ObjectiveLabel").GetComponent<UILabel>();
		m_objectiveRewardButton	= m_objectivesPanel.transform.Find("ObjectiveRewardButton").GetComponent<UIButton>();
		m_objectiveConfirmButtonText = m_objectiveRewardButton.transform.Find("Label").GetComponent<UILabel>();

		// The grade starts hidden
		m_gradeSprite.gameObject.SetActive(false);
	}

	void Start()
	{
		// Converts screen pixels to UI-root units: with activeHeight 640 on a 1280-pixel-high
		// screen the scale is 0.5, so a 1920-wide screen gives edges at ±480.
		float screenHeight = m_uiManager.uiRoot.activeHeight;
        float scale = screenHeight / Screen.height;

		// Ger some positions that we need for reference
		float settingsX	= (0.48f * Screen.width) * scale;
		float objectivesX	= -(0.46f * Screen.width) * scale;
		float leftEdgeX		= -(0.50f * Screen.width) * scale;
		float rightEdgeX	= (0.50f * Screen.width) * scale;

		// Header children
		float gradeWidth	= m_gradeSprite.width * 0.5f;
		// Offsetting by half the sprite width puts a centre-pivoted grade sprite flush against the
		// left screen edge.
		m_gradeSprite.transform.localPosition = new Vector3(leftEdgeX + gradeWidth, m_gradeSprite.transform.localPosition.y, m_gradeSprite.transform.localPosition.z);

		// Sidebar
		m_objectivesContainer.transform.localPosition	= new Vector3(objectivesX, m_objectivesContainer.transform.localPosition.y, m_objectivesContainer.transform.localPosition.z);

		// Time Panel
		m_timePanel.transform.localPosition = new Vector3(leftEdgeX, m_timePanel.transform.localPosition.y, m_timePanel.transform.localPosition.z);

		// Currency Panel
		m_currencySprite.transform.localPosition = new Vector3(rightEdgeX, m_currencySprite.transform.localPosition.y, m_currencySprite.transform.localPosition.z);

		// Right-hand button
		float shopWidth = m_shopButton.GetComponent<UISprite>().width * 0.5f;
		// The shop button's right side meets the screen edge; the settings button below is placed
		// the same way but at 48% of the width, just inboard.
		m_shopButton.transform.localPosition	= new Vector3(rightEdgeX - shopWidth, m_shopButton.transform.localPosition.y, m_shopButton.transform.localPosition.z);

		float settingsWidth = m_settingsButton.GetComponent<UISprite>().width * 0.5f;
		m_settingsButton.transform.localPosition	= new Vector3(settingsX - settingsWidth, m_settingsButton.transform.localPosition.y, m_settingsButton.transform.localPosition.z);

		// Sideways button tweens
		m_shopBtnTween.to			= m_shopButton.transform.localPosition;
		// From sits 240 units off to the right, so PlayForward slides the button in to its
		// laid-out spot and PlayReverse slides it out.
		m_shopBtnTween.from			= m_shopButton.transform.localPosition + new Vector3(240, 0, 0);

		m_settingsBtnTween.to		= m_settingsBtnTween.transform.localPosition;
		m_settingsBtnTween.from		= m_settingsBtnTween.transform.localPosition + new Vector3(120, 0, 0);

		// Hide it if no objectives complete yet
		if(SaveManager.ProfileData.finishedObjectives.Count == 0)
		{
			// Shop and settings stay hidden until an objective has been finished; collecting a
			// reward turns them on and slides them in.
			m_settingsButton.gameObject.SetActive(false);
			m_shopButton.gameObject.SetActive(false);
		}

		m_objectivesTween.to		= m_objectivesContainer.transform.localPosition;
		// The objectives column slides in from 120 units to the left.
		m_objectivesTween.from		= m_objectivesContainer.transform.localPosition - new Vector3(120, 0, 0);

		// Objectives Container
		m_objectivesPanel.gameObject.SetActive(false);
		// The base button is only a template for cloning and stays inactive.
		m_objectiveButtonBase.gameObject.SetActive(false);

		m_objectiveButtons				= new List<ObjectiveButton>();

		// Read after the container is positioned and before any RefreshObjectiveButtons call,
		// which depends on it for row placement.
		m_objectivePanelSlot0Pos		= m_objectivesPanel.transform.localPosition;
		m_showingObjectiveSlot			= -1;

		costLabelTravel.x		= 0;
		costLabelTravel.y		= 100;
		costLabelTravel.z		= 0;
    }
	
	// Update is called once per frame
	void Update() 
	{
		int gameYearsSinceStart = TimeManager.GetGameYearsSinceStart();
		int gameMonthsRemainder = TimeManager.GetGameMonthsRemainder();
		// Year is years since start plus 3000 and month is the remainder plus 1, so 5 years and 2
		// months shows "3005 Mar"; a remainder outside 0 to 11 makes DateTime throw.
		System.DateTime gameTime = new System.DateTime(gameYearsSinceStart + 3000, gameMonthsRemainder + 1, 1);
		m_timeLabel.text = gameTime.Year + " " + gameTime.ToString("MMM");

		if (m_displayedCoins < CurrencyManager.Coins)
		{
			// Step is at least one coin per frame, otherwise deltaTime times 100 truncated: at
			// 0.05 s per frame it moves 5, at 60 fps it moves 1; the clamp below stops overshoot.
			int increment = Mathf.Max(1, (int)(Time.deltaTime * 100));
			m_displayedCoins += increment;
			if (m_displayedCoins > CurrencyManager.Coins)
				m_displayedCoins = CurrencyManager.Coins;

			m_coinsLabel.text = m_displayedCoins.ToString();
		}
		else if (m_displayedCoins > CurrencyManager.Coins)
		{
			// Same stepping downward when coins were spent.
			int increment = Mathf.Max(1, (int)(Time.deltaTime * 100));
			m_displayedCoins -= increment;
			if (m_displayedCoins < CurrencyManager.Coins)
				m_displayedCoins = CurrencyManager.Coins;

			m_coinsLabel.text = m_displayedCoins.ToString();
		}

		// Hide?
		if (m_uiManager.introOverlay.gameObject.activeSelf)
		{
			// While the intro overlay is up the shop button and objectives column are hidden; the
			// else branch only brings the objectives column back.
			if (m_shopButton.gameObject.activeSelf) 
				m_shopButton.gameObject.SetActive(false);
			if (m_objectivesContainer.gameObject.activeSelf)
				m_objectivesContainer.gameObject.SetActive(false);

		}
		else
		{
			if (!m_objectivesContainer.gameObject.activeSelf)
				m_objectivesContainer.gameObject.SetActive(true);


		}

	}

	public void OnShopButton()
	{
		m_uiManager.shopScreen.Show();
	}

	private void	OnObjectiveRewardButton()
	{
		// Reads the objective for the open panel row, so the panel must have been opened with a
		// valid slot first.
		Objective objective				= m_objectivesManager.GetActiveObjectiveInSlot(m_showingObjectiveSlot);
		if (objective.completed)
		{
			m_objectiveButtons[m_showingObjectiveSlot].ObjectiveID	= -1;
			NGUITools.Destroy(m_objectiveButtons[m_showingObjectiveSlot].gameObject);
			// Removing the row shifts later buttons down one list index, so each is moved up one
			// row height to keep row and index matching.
			m_objectiveButtons.RemoveAt(m_showingObjectiveSlot);

			for (int i = m_showingObjectiveSlot; i < m_objectiveButtons.Count; i++)
			{
				Debug.Log("Move objective button " + i + " up");
				m_objectiveButtons[i].transform.localPosition	+= new Vector3(0, m_objectiveButtons[i].GetComponent<UISprite>().height * 1.25f, 0);
			}


			// Passes the same slot number the removed button had.
			m_objectivesManager.AwardObjectiveReward(m_showingObjectiveSlot);
			// The first collected reward reveals the shop and settings buttons and slides them in.
			if (!m_shopBtnTween.gameObject.activeSelf)
			{
				m_shopBtnTween.gameObject.SetActive(true);
				m_settingsBtnTween.gameObject.SetActive(true);
				m_shopBtnTween.PlayForward();
				m_settingsBtnTween.PlayForward();
			}
		}
		else
		{
			// Only the first completion criterion chooses the tutorial; a worker criterion with no
			// specific job opens the population tutorial instead of the generic one for that
			// criterion type.
			ObjectiveCriterion completionCriterion = objective.completionCriteria[0];
			if (completionCriterion.criterionType == ObjectiveCriterion.CriterionType.HAVE_WORKERS && completionCriterion.jobVar == PersonBehaviour.CrewJob.UNSPECIFIED)
			{
				// Background tutorial thing.
				m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.INCREASING_POPULATION);
			}
			else
				// Get the tutorial screen for this criterion
				m_uiManager.tutorialOverlay.Show(completionCriterion.criterionType);
		}

		// Closes after both branches; m_showingObjectiveSlot is left as it was.
		CloseObjectivePanel();
	}

	/// <summary>
	/// Toggles the detail panel: closed opens it at the clicked row, the same row again closes it,
	/// another row moves and refills it. If no button has this id, slot stays -1 and the panel sits
	/// one row above the top.
	/// </summary>
	public void	OnObjectiveButton(int id)
	{
		// Get the objective
		Objective objective				= m_objectivesManager.GetObjectiveFromID(id);
		int slot						= -1;

		// Find the selected active objective
		foreach (ObjectiveButton objectiveButton in m_objectiveButtons)
		{
			if (objectiveButton.ObjectiveID == id)
			{
				// The button's list position is its row and slot.
				slot					= m_objectiveButtons.IndexOf(objectiveButton);
				break;
			}
		}

		if (!m_objectivesPanel.gameObject.activeSelf)
		{
			m_objectivesPanel.gameObject.SetActive(true);
			// Row offset is slot times 1.25 button heights, so slot 2 with 40-high buttons sits
			// 100 units below the top position.
			m_objectivesPanel.transform.localPosition	= m_objectivePanelSlot0Pos - new Vector3(0, slot * m_objectiveButtonBase.GetComponent<UISprite>().height * 1.25f, 0);
			m_objectiveHeader.text						= objective.subjectText;
			m_objectiveText.text						= objective.descText;
			// Completed objectives show gold text and "Collect"; others show white text and
			// "How?", which opens a tutorial in OnObjectiveRewardButton.
			m_objectiveText.color						= (objective.completed == true) ? new Color(1, 0.75f, 0) : Color.white;
			m_objectiveRewardButton.gameObject.SetActive(true);
			m_objectiveConfirmButtonText.text			= (objective.completed == true) ? "Collect" : "How?";
			m_showingObjectiveSlot						= slot;
		}
		else
		{
			if (slot == m_showingObjectiveSlot)
			{
				m_objectivesPanel.gameObject.SetActive(false);
				// Closing through the same button resets the slot; CloseObjectivePanel does not.
				m_showingObjectiveSlot						= -1;
			}
			else
			{
				m_objectivesPanel.transform.localPosition	= m_objectivePanelSlot0Pos - new Vector3(0, slot * m_objectiveButtonBase.GetComponent<UISprite>().height * 1.25f, 0);
				// This branch refills from the active slot rather than from the id lookup above.
				Objective showingObjective					= m_objectivesManager.GetActiveObjectiveInSlot(slot);
				m_objectiveHeader.text						= showingObjective.subjectText;
				m_objectiveText.text						= showingObjective.descText;
				m_objectiveText.color						= (showingObjective.completed == true) ? new Color(1, 0.75f, 0) : Color.white;
				m_objectiveRewardButton.gameObject.SetActive(true);
				m_objectiveConfirmButtonText.text			= (showingObjective.completed == true) ? "Collect" : "How?";
				m_showingObjectiveSlot						= slot;
			}
		}
	}
	public void RefreshCoins()
	{
		// Snaps the shown value to the balance, skipping the count animation in Update.
		m_displayedCoins		= CurrencyManager.Coins;
		m_coinsLabel.text		= m_displayedCoins.ToString();
	}

	public void RefreshGrade()
	{
		// The grade panel appears once the grade passes 1 and is not hidden again here.
		if (!m_gradeSprite.gameObject.activeSelf && IsProgressionOSDRevealed())
		{
			m_gradeSprite.gameObject.SetActive(true);
		}
		m_gradeLabel.text						= ProgressionManager.TotalGrade.ToString();
		m_targetsLabel.text						= "Population: " + m_peopleManager.GetTotalPopulation();
		m_gradeProgressBar.width				= (int)(POPULATION_BAR_LENGTH * Mathf.Min(1, (float)m_peopleManager.GetTotalPopulation() / (float)ProgressionManager.GetNextPopulationTarget()));
	}

	public void RefreshObjectiveButtons()
	{
		// First pass adds a button for each active objective that lacks one and stars newly
		// completed ones, clearing NewlyCompleted so that happens once; second pass re-lays every
		// button by list index.
		for (int i = 0; i < ObjectivesManager.MAX_ACTIVE_QUESTS; i++)
		{
			Objective objective					= m_objectivesManager.GetActiveObjectiveInSlot(i);
			if (objective != null)
			{
				// Look for it in the button list
				bool found						= false;
				foreach (ObjectiveButton button in m_objectiveButtons)
				{
					if (button.ObjectiveID == objective.id)
					{
						found					= true;

						// Newly completed
						if (objective.NewlyCompleted)
						{
							button.ShowStar(true, true);
							objective.NewlyCompleted	= false;
						}
						break;
					}
				}

				// Not found, so create
				if (!found)
				{
					// New buttons are appended, so their list index follows the order in which
					// objectives first appear.
					ObjectiveButton objectiveButton	= NGUITools.AddChild(m_objectivesContainer.gameObject, m_objectiveButtonBase.gameObject).GetComponent<ObjectiveButton>();
					objectiveButton.gameObject.SetActive(true);
					objectiveButton.ObjectiveID			= objective.id;

					objectiveButton.ShowStar(true, objective.completed);
					m_objectiveButtons.Add(objectiveButton);
				}

			}
		}

		// Objectives?
		for (int i = 0; i < m_objectiveButtons.Count; i++)
		{
			// Row i sits i times 1.25 button heights below the top position, then shifts by the
			// template's own x and y offset.
			m_objectiveButtons[i].transform.localPosition	= m_objectivePanelSlot0Pos - new Vector3(0, i * m_objectiveButtons[i].GetComponent<UISprite>().height * 1.25f, 0);
			m_objectiveButtons[i].transform.localPosition	+= new Vector3(m_objectiveButtonBase.transform.localPosition.x, m_objectiveButtonBase.transform.localPosition.y, 0);
		}
	}

	public void ShowActiveObjectiveNotification(int slot, bool forCompletion)
	{
		// Slots past the end of the button list are ignored.
		if (m_objectiveButtons.Count > slot)
			m_objectiveButtons[slot].ShowStar(true, forCompletion);
	}

	public ObjectProgressBar CreateProgressBarAtObject(Transform objTransform)
	{
		// Each call makes a new bar under this HUD attached to the given transform; the caller
		// keeps the returned component.
		GameObject instance			= NGUITools.AddChild(gameObject, buildProgress.gameObject);
		instance.SetActive(true);
		instance.GetComponent<ObjectProgressBar>().AttachToGameObject(objTransform);

		return instance.GetComponent<ObjectProgressBar>();
	}

	public CollectAlert CreateCollectAlertForPerson(PersonBehaviour person)
	{
		// The three collect-alert creators clone the same template and differ only in what the
		// alert is attached to.
		GameObject instance		= NGUITools.AddChild(gameObject, collectAlert.gameObject);
		instance.SetActive(true);
		CollectAlert collectA	= instance.GetComponent<CollectAlert>();

		collectA.AttachToPerson(person);

		return collectA;
	}

	public CollectAlert CreateCollectAlertForChild(ChildBehaviour child)
	{
		GameObject instance		= NGUITools.AddChild(gameObject, collectAlert.gameObject);
		instance.SetActive(true);
		CollectAlert collectA	= instance.GetComponent<CollectAlert>();
		
		collectA.AttachToChild(child);
		
		return collectA;
	}

	public CollectAlert CreateCollectAlertForRoom(RoomBehaviour room)
	{
		GameObject instance		= NGUITools.AddChild(gameObject, collectAlert.gameObject);
		instance.SetActive(true);
		CollectAlert collectA	= instance.GetComponent<CollectAlert>();
		
		collectA.AttachToRoom(room);
		
		return collectA;
	}

	public void CloseObjectivePanel()
	{
		m_objectivesPanel.gameObject.SetActive(false);
	}

	public void	ShowSideButtons(bool show)
	{
		if (show)
		{
			// Inactive shop and settings buttons are skipped, so hiding or showing the side
			// buttons never reveals them early.
			m_objectivesTween.PlayForward();
			if (m_shopBtnTween.gameObject.activeSelf)
				m_shopBtnTween.PlayForward();
			if (m_settingsBtnTween.gameObject.activeSelf)
				m_settingsBtnTween.PlayForward();
		}
		else
		{
			m_objectivesTween.PlayReverse();
			if (m_shopBtnTween.gameObject.activeSelf)
				m_shopBtnTween.PlayReverse();
			if (m_settingsBtnTween.gameObject.activeSelf)
				m_settingsBtnTween.PlayReverse();
		}
	}

	public bool IsProgressionOSDRevealed()
	{
		return (ProgressionManager.TotalGrade > 1);
	}

	public void DoCoinCostFromWorldPos(int coins, Vector3 startWorldPos)
	{
		// Turns a world point into HUD coordinates: screen pixels from the main camera, shifted so
		// the origin is the screen centre, then scaled to a 640-high space. On a 1280x720 screen
		// pixel (960, 540) becomes (320, 180) and then about (284, 160).
		Vector3 mainCamPosToHudSpace		= Camera.main.WorldToScreenPoint(startWorldPos);
		mainCamPosToHudSpace.x				-= Screen.width * 0.5f;
		mainCamPosToHudSpace.y				-= Screen.height * 0.5f;
		mainCamPosToHudSpace.z				= transform.position.z;
		
		float scale							= 640 / (float)Screen.height;
		Vector3 localPos					= mainCamPosToHudSpace * scale;
		
		DoCoinCostFromScreenPos(coins, localPos);

	}

	public void DoCoinCostFromScreenPos(int coins, Vector3 startScreenPos)
	{
		// One shared label is reused, so a new cost restarts both tweens and replaces any cost
		// still rising.
		coinCost.text							= coins.ToString();
		coinCost.gameObject.SetActive(true);
		TweenColor tweenColour					= coinCost.GetComponent<TweenColor>();
		tweenColour.ResetToBeginning();
		tweenColour.PlayForward();

		TweenPosition pos						= coinCost.GetComponent<TweenPosition>();
		pos.from								= startScreenPos;
		pos.to									= startScreenPos + costLabelTravel;
		pos.ResetToBeginning();
		pos.PlayForward();
	}
}
