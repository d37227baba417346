/*
 * Arranges a date between two colonists at the ship's active room. Show(true) builds two scrolling
 * lists of every person from template buttons, preselects the first available entry in each and
 * slides the panel in. A compatibility heart shows the pair's averaged mutual interest.
 * Show(false) destroys the generated buttons and clears the selections, and ExitScreen calls it
 * when the close tween ends. Each frame, Update rechecks whether the venue is still staffed and
 * has space, swapping the lists for a notice panel, and enables OK only for a valid pair.
 * SelectCharacter takes a list number, 1 or 2, and the button chosen in that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DateOverlay : MonoBehaviour {

	private ShipManager					m_shipManager;
	private PeopleManager				m_peopleManager;
	private ObjectivesManager			m_objectivesManager;
	
	private UILabel						m_char1Label;
	private UILabel						m_char2Label;
	private UILabel						m_info1Label;
	private UILabel						m_info2Label;
	private UIWidget					m_listContainer;
	private UIScrollView				m_scrollView1;
	private UIScrollView				m_scrollView2;
	/// <summary>
	/// Template rows, hidden in Awake; Show clones them once per person.
	/// </summary>
	private DateListButton				m_list1Button;
	private DateListButton				m_list2Button;
	/// <summary>
	/// Clones created by Show, kept so that Show(false) can destroy them.
	/// </summary>
	private List<DateListButton>		m_list1;
	private List<DateListButton>		m_list2;
	private UIButton					m_okButton;
	private UISprite					m_heart;
	private UILabel						m_heartText;

	private UISprite					m_unstaffedPanel;
	private UILabel						m_unavailableLabel;
	
	/// <summary>
	/// Current pick in each list; null until Show finds an available entry, and reset by
	/// Show(false).
	/// </summary>
	private DateListButton				m_selectedButton1;
	private DateListButton				m_selectedButton2;
	private RoomBehaviour				m_associatedRoom;
	/// <summary>
	/// Last percentage set by ShowCompatibility, capped at 100; HideCompatibility leaves it
	/// unchanged.
	/// </summary>
	private int							m_currentCompatibility;

	private TweenPosition				m_screenTween;
	private TweenPosition				m_faderOffsetTween;
	private TweenColor					m_faderColourTween;
	private EventDelegate				m_exitCB;

	// Use this for initialization
	void Awake () {
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_peopleManager = Camera.main.GetComponent<PeopleManager>();
		m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();
		
		m_listContainer = transform.Find("ListContainer").GetComponent<UIWidget>();
		m_char1Label = m_listContainer.transform.Find("Character1Label").GetComponent<UILabel>();
		m_char2Label = m_listContainer.transform.Find("Character2Label").GetComponent<UILabel>();
		m_info1Label = m_listContainer.transform.Find("Info1Label").GetComponent<UILabel>();
		m_info2Label = m_listContainer.transform.Find("Info2Label").GetComponent<UILabel>();
		
		m_scrollView1 = m_listContainer.transform.Find("ScrollView1").GetComponent<UIScrollView>();
		m_scrollView2 = m_listContainer.transform.Find("ScrollView2").GetComponent<UIScrollView>();
		
		m_list1Button = m_scrollView1.transform.Find("Item1Button").GetComponent<DateListButton>();
		m_list1Button.gameObject.SetActive(false);
		m_list2Button = m_scrollView2.transform.Find("Item2Button").GetComponent<DateListButton>();
		m_list2Button.gameObject.SetActive(false);
		
		m_list1 = new List<DateListButton>();
		m_list2 = new List<DateListButton>();
		
		m_okButton = transform.Find("OKButton").GetComponent<UIButton>();
		
		m_heart = transform.Find("Heart").GetComponent<UISprite>();
		m_heartText = m_heart.transform.Find("Label").GetComponent<UILabel>();
		m_heart.gameObject.SetActive(false);

		m_unstaffedPanel = transform.Find("UnstaffedPanel").GetComponent<UISprite>();
		m_unavailableLabel = m_unstaffedPanel.transform.Find("Label").GetComponent<UILabel>();

		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");
		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateShowingList();
		// A date needs the list shown this frame (the venue staffed with room left), two different
		// colonists and a compatibility above 50 percent.
		m_okButton.isEnabled = m_listContainer.gameObject.activeSelf && m_currentCompatibility > 50 && m_selectedButton1 != null && m_selectedButton2 != null && m_selectedButton1.CharacterID != m_selectedButton2.CharacterID;
	}

	/// <summary>
	/// A showing list is hidden when the room loses its staff, or when it has more than 5 occupants
	/// and more than 4 active props besides the desk. A hidden list is shown again only when the
	/// room is staffed and has at most 5 occupants.
	/// </summary>
	private void UpdateShowingList() {
		if(m_listContainer.gameObject.activeSelf) {
			//is it still staffed, or still got room
			if(!m_associatedRoom.GetIsRoomStaffed()) {
				m_listContainer.gameObject.SetActive(false);
				m_unstaffedPanel.gameObject.SetActive(true);
				m_unavailableLabel.text = "There is currently no show playing at this venue";
				HideCompatibility();
				return;
			}
			else {
				if(m_associatedRoom.Occupants.Count > 5) {

					// Counts active, non-null props and then takes one off for the desk; 6 active
					// props give 5, which exceeds 4 and closes the venue. More than 5 occupants
					// with 4 or fewer such props leaves the list open.
					int numInRoom = 0;
					foreach(GameObject prop in m_associatedRoom.props) {
						if(prop != null && prop.activeSelf) {
							++numInRoom;
						}
					}
					--numInRoom; //removed desk which counts as a prop

					if(numInRoom > 4) {
						m_listContainer.gameObject.SetActive(false);
						m_unstaffedPanel.gameObject.SetActive(true);
						m_unavailableLabel.text = "This venue does not have enough room left";
						HideCompatibility();
					}
				}
			}
		}
		else if(m_associatedRoom.GetIsRoomStaffed() && m_associatedRoom.Occupants.Count <= 5) {
			m_listContainer.gameObject.SetActive(true);
			m_unstaffedPanel.gameObject.SetActive(false);
		}
	}

	private void OnCloseButton() {
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		m_screenTween.SetOnFinished(m_exitCB);
	}

	private void ExitScreen() {
		Show(false);
	}

	/// <summary>
	/// Uses both picks directly; Update enables OK only when both are set and refer to different
	/// people.
	/// </summary>
	private void OnOKButton() {
		PersonBehaviour person1 = m_peopleManager.GetPersonFromID(m_selectedButton1.CharacterID);
		PersonBehaviour person2 = m_peopleManager.GetPersonFromID(m_selectedButton2.CharacterID);
		
		// Both people are sent to the venue, put in recreation mode and linked to each other as
		// dating. The objective event then fires and a save is requested before the overlay
		// closes.
		person1.MoveToRoom(m_associatedRoom, true, true);
		person2.MoveToRoom(m_associatedRoom, true, true);
		
		person1.RecreationMode = true;
		person2.RecreationMode = true;
		person1.SetDating(person2);
		person2.SetDating(person1);
		
		m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.ARRANGE_DATE);
		
		SaveManager.RequestSaveCharacters (false);
		
		Show(false);
	}

	private void ShowCompatibility(PersonBehaviour person1, PersonBehaviour person2) {
		m_heart.gameObject.SetActive(true);
		
		// Averages each person's interest in the other and rounds it to a percentage. Fractions
		// 0.6 and 0.75 average to 0.675, giving (int)(67.5 + 0.5) = 68. Results above 100 are
		// capped.
		float compat = (person1.GetDatingInterestFraction(person2) + person2.GetDatingInterestFraction(person1)) * 0.5f;
		m_currentCompatibility = Mathf.Min(100, (int)(100.0f * compat + 0.5f));
		m_heartText.text = m_currentCompatibility + "%";
		// A value of 50 or less turns the heart blue, the same threshold below which Update keeps
		// OK disabled.
		if(m_currentCompatibility <= 50) {
			m_heart.color = Color.blue;
		}
		else {
			m_heart.color = Color.white;
		}
	}

	private void HideCompatibility() {
		m_heart.gameObject.SetActive(false);
	}

	public void Show(bool show) {
		gameObject.SetActive(show);
		
		if(show) {	

			//force list to be shown
			m_listContainer.gameObject.SetActive(true);
			m_unstaffedPanel.gameObject.SetActive(false);
		
			//get the room the date will take place in
			m_associatedRoom = m_shipManager.ActiveRoom;

			//position of room to show near as may be outside camera
			m_shipManager.ConfirmRoomPosition();

			// Each person gets a row in both lists at the same height, stepping down from the
			// template's position by the second clone's sprite height.
			if(m_peopleManager.PeopleList != null) {
				float yPos = m_list1Button.transform.localPosition.y;
				
				foreach(PersonBehaviour person in m_peopleManager.PeopleList) {
					string name = person.Forename + " " + person.Surname;
					
					GameObject ddButtonClone1 = NGUITools.AddChild(m_scrollView1.gameObject, m_list1Button.gameObject);
					ddButtonClone1.SetActive(true);
					ddButtonClone1.transform.localPosition = new Vector3(0, yPos, 0);
					ddButtonClone1.transform.Find("ItemLabel").GetComponent<UILabel>().text = name;
					DateListButton dateButton = ddButtonClone1.GetComponent<DateListButton>();
					dateButton.CharacterID = person.ID;

					// A row is marked unavailable for anyone who is neither single nor dating, and
					// for anyone currently working in the venue itself.
					if(person.RelationshipStatus != PersonBehaviour.Relationship.SINGLE && person.RelationshipStatus != PersonBehaviour.Relationship.DATING) {
						dateButton.SetUnavailable();
					}
					else if(person.InRoom == m_associatedRoom && person.CurrentActivity == PersonBehaviour.CrewActivity.WORK_PERFORMING) {
						dateButton.SetUnavailable();
					}

					m_list1.Add(dateButton);
					
					GameObject ddButtonClone2 = NGUITools.AddChild(m_scrollView2.gameObject, m_list2Button.gameObject);
					ddButtonClone2.SetActive(true);
					ddButtonClone2.transform.localPosition = new Vector3(0, yPos, 0);
					ddButtonClone2.transform.Find("ItemLabel").GetComponent<UILabel>().text = name;
					dateButton = ddButtonClone2.GetComponent<DateListButton>();
					dateButton.CharacterID = person.ID;	
					
					if(person.RelationshipStatus != PersonBehaviour.Relationship.SINGLE && person.RelationshipStatus != PersonBehaviour.Relationship.DATING) {
						dateButton.SetUnavailable();
					}
					else if(person.InRoom == m_associatedRoom && person.CurrentActivity == PersonBehaviour.CrewActivity.WORK_PERFORMING) {
						dateButton.SetUnavailable();
					}

					m_list2.Add(dateButton);
					
					yPos -= ddButtonClone2.GetComponent<UISprite>().height;
				}
			}
			
			// Preselects the first available row of list 1 and disables its button to mark it as
			// chosen; if no row is available, the label says so.
			PersonBehaviour checkPerson1 = null;
			if(m_list1.Count > 0) {
				foreach(DateListButton item in m_list1) {
					if(item.Available) {
						m_char1Label.text = item.transform.Find("ItemLabel").GetComponent<UILabel>().text;
						item.GetComponent<UIButton>().isEnabled = false;
						m_selectedButton1 = item;

						checkPerson1 = m_peopleManager.GetPersonFromID(item.CharacterID);
						m_info1Label.text = "Age: " + (int)checkPerson1.AgeYears;
						break;
					}
				}

				if(checkPerson1 == null) {
					m_char1Label.text = "<No available colonists>";
					m_info1Label.text = string.Empty;
				}
			}
			else {
				m_char1Label.text = "<No available colonists>";
				m_info1Label.text = string.Empty;
			}

			// List 2 is preselected the same way, so with only one available person both lists
			// land on the same ID and the heart stays hidden.
			PersonBehaviour checkPerson2 = null;
			if(m_list2.Count > 0) {
				foreach(DateListButton item in m_list2) {
					if(item.Available) {
						m_char2Label.text = item.transform.Find("ItemLabel").GetComponent<UILabel>().text;
						item.GetComponent<UIButton>().isEnabled = false;
						m_selectedButton2 = item.GetComponent<DateListButton>();

						checkPerson2 = m_peopleManager.GetPersonFromID(item.CharacterID);
						m_info2Label.text = "Age: " + (int)checkPerson2.AgeYears;
						break;
					}
				}

				if(checkPerson2 == null) {
					m_char2Label.text = "<No available colonists>";
					m_info2Label.text = string.Empty;
				}
			}
			else {
				m_char2Label.text = "<No available colonists>";
				m_info2Label.text = string.Empty;
			}

			// Runs the staffing and space check at once, so a closed venue shows its notice as
			// soon as the panel opens.
			UpdateShowingList ();

			if(checkPerson1 != null && checkPerson2 != null && checkPerson1.ID != checkPerson2.ID) {
				ShowCompatibility(checkPerson1, checkPerson2);
			}
			else {
				HideCompatibility();
			}
			
			// Clears the exit callback from a previous close so the forward slide does not hide
			// the overlay.
			m_screenTween.RemoveOnFinished(m_exitCB);
			m_screenTween.PlayForward();
			m_faderOffsetTween.PlayForward();
			m_faderColourTween.PlayForward();
		}
		else {

			// Closing destroys every cloned row and drops both picks, so the next Show(true)
			// rebuilds from the current people list.
			foreach(DateListButton button in m_list1) {
				NGUITools.Destroy(button.gameObject);
			}
			m_list1.Clear();
			
			foreach(DateListButton button in m_list2) {
				NGUITools.Destroy(button.gameObject);
			}
			m_list2.Clear();
			
			m_selectedButton1 = null;
			m_selectedButton2 = null;
		}
	}
	
	/// <summary>
	/// Re-enables the previous pick in the given list, disables the new one and shows its name and
	/// age. Compatibility is then recomputed against the other list's pick. Both picks must already
	/// be set, and the list number must be 1 or 2.
	/// </summary>
	public void SelectCharacter(int listIndex, DateListButton buttonClicked) {
		PersonBehaviour person1 = null;
		PersonBehaviour person2 = null;
		
		if(listIndex == 1) {
			m_selectedButton1.GetComponent<UIButton>().isEnabled = true;
			m_selectedButton1 = buttonClicked;
			m_char1Label.text = m_selectedButton1.transform.Find("ItemLabel").GetComponent<UILabel>().text;
			m_selectedButton1.GetComponent<UIButton>().isEnabled = false;			

			person1 = m_peopleManager.GetPersonFromID(m_selectedButton1.CharacterID);
			m_info1Label.text = "Age: " + (int)person1.AgeYears;

			person2	= m_peopleManager.GetPersonFromID(m_selectedButton2.CharacterID);
		}
		else if(listIndex == 2) {
			m_selectedButton2.GetComponent<UIButton>().isEnabled = true;
			m_selectedButton2 = buttonClicked;
			m_char2Label.text = m_selectedButton2.transform.Find("ItemLabel").GetComponent<UILabel>().text;
			m_selectedButton2.GetComponent<UIButton>().isEnabled = false;
			
			person2 = m_peopleManager.GetPersonFromID(m_selectedButton2.CharacterID);
			m_info2Label.text = "Age: " + (int)person2.AgeYears;
			
			person1 	= m_peopleManager.GetPersonFromID(m_selectedButton1.CharacterID);
		}
		
		// The same colonist in both lists hides the heart, and Update keeps OK disabled in that
		// case as well.
		if(m_selectedButton1.CharacterID == m_selectedButton2.CharacterID) {
			HideCompatibility();
		}
		else {
			ShowCompatibility(person1, person2);
		}
	}
}
