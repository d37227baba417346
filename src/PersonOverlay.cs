/*
 * Drives a Unity info overlay for one selected character, either an adult PersonBehaviour or a
 * ChildBehaviour. Awake caches every widget by its name in the hierarchy and then hides the
 * overlay. A Display overload stores the character, opens the status tab and has the camera follow
 * it. Update refreshes fast-changing values each frame, only for the panel that is visible.
 * ChangeTab writes the personality and job text once, when a tab is chosen. Hide is the only
 * method that clears both character references; it also restores the camera, the side buttons and
 * the ship's assignment mode.
 */
using System;

using UnityEngine;


public class PersonOverlay : MonoBehaviour
{
	// References
	private ShipManager m_shipManager = null;
	private CameraController m_cameraController = null;
	private UIManager m_uiManager = null;

	// Character container components
	private UIWidget m_characterContainer = null;

	// Tab buttons
	private UIButton m_statusTabButton = null;
	private UIButton m_personalityTabButton = null;
	private UIButton m_jobTabButton = null;

	// Character info panels
	private UISprite m_statusPanel = null;
	private UISprite m_personalityPanel = null;
	private UISprite m_jobPanel = null;

	// Name and age label
	private UILabel m_nameLabel = null;
	private UILabel m_ageLabel = null;

	// Shared status label
	private UILabel m_jobLabel = null;

	// Status panel labels
	private UILabel m_statusLabel = null;
	private UILabel m_conditionLabel = null;
	private UILabel m_relationshipLabel = null;
	private UILabel m_moodLabel = null;

	// Personality panel labels
	private UILabel m_aptitudesLabel = null;
	private UILabel m_dreamJobLabel = null;

	// Job panel labels
	private UILabel m_jobExperienceLabel = null;
	private UILabel m_altExperienceLabel = null;
	private UILabel m_secondaryExperienceLabel = null;
	private UISprite m_expBarSprite = null;

	// Job suitability labels
	private UILabel m_bestJobLabel = null;
	private UILabel m_suitabilitiesLabel = null;

	// Status panel backing button
	private UISprite m_backingSprite = null;

	// Assign button
	private UIButton m_assignButton = null;

	// Alert overlay
	private UISprite m_alertPanel = null;

	/// <summary>
	/// The character on show. Each Display overload sets only its own field, and Hide clears both.
	/// Update and Hide check the adult first, while the personality branch of ChangeTab checks the
	/// child first.
	/// </summary>
	private PersonBehaviour m_activePerson = null;
	private ChildBehaviour m_activeChild = null;



	/// <summary>
	/// Manager components are read from the main camera, and widgets are found by exact child name.
	/// If an object is renamed, Find returns null and the chained GetComponent call throws.
	/// Deactivating at the end keeps the overlay hidden until Display, and it delays Start until
	/// that first activation.
	/// </summary>
	private void Awake()
	{
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_cameraController = Camera.main.GetComponent<CameraController>();
		m_uiManager = Camera.main.GetComponent<UIManager>();

		m_characterContainer = transform.Find("CharacterContainer").GetComponent<UIWidget>();

		// Grab tab buttons
		m_statusTabButton = m_characterContainer.transform.Find("StatusTabButton").GetComponent<UIButton>();
		m_personalityTabButton = m_characterContainer.transform.Find("PersonalityTabButton").GetComponent<UIButton>();
		m_jobTabButton = m_characterContainer.transform.Find("JobTabButton").GetComponent<UIButton>();

		// Grab name and age
		m_nameLabel = m_characterContainer.transform.Find("NameLabel").GetComponent<UILabel>();
		m_ageLabel = m_characterContainer.transform.Find("AgeLabel").GetComponent<UILabel>();

		// Grab status panel
		m_statusPanel = m_characterContainer.transform.Find("StatusPanel").GetComponent<UISprite>();
		m_jobLabel = m_statusPanel.transform.Find("JobLabel").GetComponent<UILabel>();
		m_statusLabel = m_statusPanel.transform.Find("StatusLabel").GetComponent<UILabel>();
		m_conditionLabel = m_statusPanel.transform.Find("ConditionLabel").GetComponent<UILabel>();
		m_relationshipLabel = m_statusPanel.transform.Find("RelationshipLabel").GetComponent<UILabel>();
		m_moodLabel = m_statusPanel.transform.Find("MoodLabel").GetComponent<UILabel>();

		// Grab personality panel
		m_personalityPanel = m_characterContainer.transform.Find("PersonalityPanel").GetComponent<UISprite>();
		m_aptitudesLabel = m_personalityPanel.transform.Find("AptitudesLabel").GetComponent<UILabel>();
		m_dreamJobLabel = m_personalityPanel.transform.Find("DreamJobLabel").GetComponent<UILabel>();

		// Grab job panel
		m_jobPanel = m_characterContainer.transform.Find("JobPanel").GetComponent<UISprite>();
		m_jobExperienceLabel = m_jobPanel.transform.Find("ExperienceLabel").GetComponent<UILabel>();
		m_altExperienceLabel = m_jobPanel.transform.Find("AltExperienceLabel").GetComponent<UILabel>();
		m_secondaryExperienceLabel = m_jobPanel.transform.Find("SecondaryExperienceLabel").GetComponent<UILabel>();
		m_expBarSprite = m_jobPanel.transform.Find("ExpBarSprite").GetComponent<UISprite>();
		m_bestJobLabel = m_jobPanel.transform.Find("BestJobLabel").GetComponent<UILabel>();
		m_suitabilitiesLabel = m_jobPanel.transform.Find("SuitabilityLabel").GetComponent<UILabel>();

		m_backingSprite = m_characterContainer.transform.Find("OuterBackingSprite").GetComponent<UISprite>();

		m_assignButton = transform.Find("AssignButton").GetComponent<UIButton>();

		m_alertPanel = transform.Find("Alert").GetComponent<UISprite>();

		gameObject.SetActive(false);
	}


	/// <summary>
	/// Moves the character container to 48% of the screen width, in UI-root units rather than
	/// pixels. With activeHeight 1080 on a 1280x720 screen, uiScaling is 1.5 and containerX is
	/// 0.48*1280*1.5 = 921.6. This runs once, so later screen resizes are not applied.
	/// </summary>
	private void Start()
	{
		float activeUIHeight = m_uiManager.uiRoot.activeHeight;
		float uiScaling = activeUIHeight / Screen.height;
		float numScreenWidths = 0.48f;
		float containerX = numScreenWidths * Screen.width * uiScaling;
		m_characterContainer.transform.localPosition = new Vector3(containerX, m_characterContainer.transform.localPosition.y, m_characterContainer.transform.localPosition.z);
	}


	/// <summary>
	/// Only the label of the panel currently open is rewritten each frame. Text on the personality
	/// tab and most of the job tab comes from ChangeTab and stays fixed until the tab is chosen
	/// again.
	/// </summary>
	private void Update()
	{
		// Update shown character info
		if(m_characterContainer.gameObject.activeSelf)
		{
			if(m_activePerson != null)
			{
				// The job and age labels sit on shared widgets, so they are refreshed whichever
				// tab is open.
				m_jobLabel.text = "Job: " + PersonBehaviour.GetJobName(m_activePerson.AssignedJob);
				m_ageLabel.text = "Age: " + (int)m_activePerson.AgeYears;

				if(m_statusPanel.gameObject.activeSelf)
				{
					m_statusLabel.text = "Status: " + m_activePerson.GetActivityName();
					// Adding 0.99 before truncating rounds most fractions up. 42.3 becomes 43.29
					// and shows 43%, while exactly 42 shows 42%, so a small nonzero condition such
					// as 0.5 shows 1%.
					m_conditionLabel.text = "Condition: " + ((int)(m_activePerson.Condition + 0.99f)) + "%";

					// A null partner reads as single. A partner whose status is not DATING,
					// PARTNER, PREGNANT or WITH_BABY leaves the label blank.
					if(m_activePerson.Partner != null)
					{
						if(m_activePerson.RelationshipStatus == PersonBehaviour.Relationship.DATING)
						{
							m_relationshipLabel.text = "Dating: " + m_activePerson.Partner.Forename + " " + m_activePerson.Partner.Surname;
						}
						else if(m_activePerson.RelationshipStatus == PersonBehaviour.Relationship.PARTNER || m_activePerson.RelationshipStatus == PersonBehaviour.Relationship.PREGNANT || m_activePerson.RelationshipStatus == PersonBehaviour.Relationship.WITH_BABY)
						{
							m_relationshipLabel.text = "Partner: " + m_activePerson.Partner.Forename + " " + m_activePerson.Partner.Surname;
						}
						else
						{
							m_relationshipLabel.text = string.Empty;
						}
					}
					else
					{
						m_relationshipLabel.text = "Currently single";
					}

					m_moodLabel.text = "Mood: " + m_activePerson.CharData.GetMoodDescriptor();
				}

				if(m_jobPanel.gameObject.activeSelf)
				{
					// The bar width in pixels is the experience value for the assigned job,
					// truncated and capped at 290. For example, 120.7 gives 120 and 500 gives 290.
					// AssignedJob is used directly as an index into jobExperience.
					m_expBarSprite.width = ((int)Mathf.Min(m_activePerson.CharData.jobExperience[(int)m_activePerson.AssignedJob], 290.0f));
				}
			}
			else if(m_activeChild != null)
			{
				m_jobLabel.text = string.Empty;
				m_ageLabel.text = "Age: " + (int)m_activeChild.AgeYears;

				if(m_statusPanel.gameObject.activeSelf)
				{
					m_statusLabel.text = "Status: " + m_activeChild.GetActivityName();
					m_conditionLabel.text = "Condition: " + ((int)(m_activeChild.Condition + 0.99f)) + "%";
					m_relationshipLabel.text = string.Empty;
					m_moodLabel.text = "Mood: " + m_activeChild.CharData.GetMoodDescriptor();
				}

				if(m_jobPanel.gameObject.activeSelf)
				{
					// Children always read slot 0 of jobExperience, the same slot ChangeTab tests
					// to decide between "Student" and "Not being schooled".
					m_expBarSprite.width = ((int)Mathf.Min(m_activeChild.CharData.jobExperience[0], 290.0f));
				}
			}
		}


		// Assignment button should display correct string/enabled state
		if(m_assignButton.gameObject.activeSelf)
		{
			// The assign button is greyed out while assignment mode is on. In that state the alert
			// shows only when the ship reports zero assignment indicators. Once the button is
			// enabled again the alert keeps its last state until Display hides it.
			m_assignButton.isEnabled = !m_shipManager.AssignmentMode;

			if(!m_assignButton.isEnabled)
			{
				m_alertPanel.gameObject.SetActive(m_shipManager.GetNumAssignmentIndicators() == 0);
			}
		}
	}


	/// <summary>
	/// Closing goes through Hide, so the highlight, the camera follow, assignment mode and the side
	/// buttons are all reset together.
	/// </summary>
	private void OnCloseButton()
	{
		Hide();
	}


	/// <summary>
	/// Toggles the ship's assignment mode. Entering it stops the camera following the selected
	/// character, and leaving it does not restore the follow.
	/// </summary>
	private void OnAssignButton()
	{
		m_shipManager.AssignmentMode = !m_shipManager.AssignmentMode;

		if(m_shipManager.AssignmentMode)
		{
			m_cameraController.FollowTarget(null);
		}
	}


	/// <summary>
	/// Customisation opens only for adults; with a child shown the button does nothing.
	/// </summary>
	private void OnCustomiseButton()
	{
		if(m_activePerson != null)
		{
			m_uiManager.customisationScreen.Show(m_activePerson);
		}
	}


	/// <summary>
	/// The reference is stored before ChangeTab, because ChangeTab reads it to build the tab text.
	/// Adults get all three tabs and the assign button. The side buttons stay hidden until Hide
	/// shows them again.
	/// </summary>
	public void Display(PersonBehaviour activePerson)
	{
		m_uiManager.osd.CloseObjectivePanel();

		m_activePerson = activePerson;
		m_activePerson.ShowHighlight(true);

		gameObject.SetActive(true);
		m_alertPanel.gameObject.SetActive(false);
		m_nameLabel.text = m_activePerson.Forename + " " + m_activePerson.Surname;

		ChangeTab(CharacterTabButton.TabType.STATUS);

		m_jobTabButton.gameObject.SetActive(true);
		m_personalityTabButton.gameObject.SetActive(true);
		m_assignButton.gameObject.SetActive(true);
		m_cameraController.FollowTarget(m_activePerson.transform);

		GetComponent<UIPlaySound>().Play();

		m_uiManager.osd.ShowSideButtons(false);
	}


	/// <summary>
	/// Tabs appear as the child ages: the job tab once AgeYears passes 4 and the personality tab
	/// once it passes 6, matching the age-6 cut-off in ChangeTab. Hiding the assign button makes
	/// Update skip its assignment block.
	/// </summary>
	public void Display(ChildBehaviour activeChild)
	{
		m_uiManager.osd.CloseObjectivePanel();

		m_activeChild = activeChild;
		m_activeChild.ShowHighlight(true);

		gameObject.SetActive(true);
		m_alertPanel.gameObject.SetActive(false);
		m_nameLabel.text = m_activeChild.Forename + " " + m_activeChild.Surname;

		ChangeTab(CharacterTabButton.TabType.STATUS);

		m_jobTabButton.gameObject.SetActive(m_activeChild.AgeYears > 4.0f);
		m_personalityTabButton.gameObject.SetActive(m_activeChild.AgeYears > 6.0f);
		m_assignButton.gameObject.SetActive(false);
		m_cameraController.FollowTarget(m_activeChild.transform);

		GetComponent<UIPlaySound>().Play();

		m_uiManager.osd.ShowSideButtons(false);
	}


	/// <summary>
	/// Un-highlights the shown character before the references are cleared, then turns off
	/// assignment mode so it does not outlive the overlay.
	/// </summary>
	public void Hide()
	{
		// Unhighlight the currently active person
		if(m_activePerson != null)
		{
			m_activePerson.ShowHighlight(false);
		}
		else if(m_activeChild != null)
		{
			m_activeChild.ShowHighlight(false);
		}

		m_activePerson = null;
		m_activeChild = null;

		gameObject.SetActive(false);
		m_cameraController.FollowTarget(null);

		// Deactivate assignment mode
		if(m_shipManager.AssignmentMode)
		{
			m_shipManager.AssignmentMode = false;
		}

		m_uiManager.osd.ShowSideButtons(true);
	}


	/// <summary>
	/// The chosen tab's own button is disabled to mark it as current, and the other two are
	/// enabled. Each branch also activates one panel, which decides what Update refreshes.
	/// </summary>
	public void ChangeTab(CharacterTabButton.TabType tabType)
	{
		if(tabType == CharacterTabButton.TabType.STATUS)
		{
			m_statusPanel.gameObject.SetActive(true);
			m_personalityPanel.gameObject.SetActive(false);
			m_jobPanel.gameObject.SetActive(false);

			m_statusTabButton.isEnabled = false;
			m_personalityTabButton.isEnabled = true;
			m_jobTabButton.isEnabled = true;
		}
		else if(tabType == CharacterTabButton.TabType.PERSONALITY)
		{
			m_personalityPanel.gameObject.SetActive(true);
			m_statusPanel.gameObject.SetActive(false);
			m_jobPanel.gameObject.SetActive(false);

			m_statusTabButton.isEnabled = true;
			m_personalityTabButton.isEnabled = false;
			m_jobTabButton.isEnabled = true;

			// Clear string first
			m_aptitudesLabel.text = string.Empty;

			// Load aptitudes
			CharacterData data = null;

			int intelligence = 0;
			int understanding = 0;
			int creativity = 0;
			int patience = 0;
			int energy = 0;

			// Becomes false only for a child aged 6 or under. In that case both the aptitude list
			// and the dream job are left blank.
			bool canHaveDreamJob = true;

			if(m_activeChild != null)
			{
				data = m_activeChild.CharData;

				if(m_activeChild.AgeYears > 6.0f)
				{
					// A child's raw aptitudes are scaled by 12/(age-4) and capped at 20. At age 10
					// the factor is 2, so an aptitude of 7 shows as 14; at 16 it is 1; at 28 it is
					// 0.5. The age check keeps the divisor above 2.
					float progFraction = 12.0f / (m_activeChild.AgeYears - 4.0f);
					intelligence = (int)Mathf.Min(20.0f, data.aptitudes[(int)CharacterData.Aptitude.INTELLIGENCE] * progFraction);
					understanding = (int)Mathf.Min(20.0f, data.aptitudes[(int)CharacterData.Aptitude.UNDERSTANDING] * progFraction);
					creativity = (int)Mathf.Min(20.0f, data.aptitudes[(int)CharacterData.Aptitude.CREATIVITY] * progFraction);
					patience = (int)Mathf.Min(20.0f, data.aptitudes[(int)CharacterData.Aptitude.PATIENCE] * progFraction);
					energy = (int)Mathf.Min(20.0f, data.aptitudes[(int)CharacterData.Aptitude.ENERGY] * progFraction);
				}
				else
				{
					canHaveDreamJob = false;

					m_dreamJobLabel.text = string.Empty;
				}
			}
			else if(m_activePerson != null)
			{
				data = m_activePerson.CharData;

				intelligence = data.aptitudes[(int)CharacterData.Aptitude.INTELLIGENCE];
				understanding = data.aptitudes[(int)CharacterData.Aptitude.UNDERSTANDING];
				creativity = data.aptitudes[(int)CharacterData.Aptitude.CREATIVITY];
				patience = data.aptitudes[(int)CharacterData.Aptitude.PATIENCE];
				energy = data.aptitudes[(int)CharacterData.Aptitude.ENERGY];
			}

			if(canHaveDreamJob)
			{
				// Each aptitude falls into one of three bands: above 15, 11 to 15, or 5 and below.
				// Values 6 to 10 add no line, so an average character can end up with an empty
				// list.
				for(int i = 0; i < (int)CharacterData.Aptitude.NUM_APTITUDES; ++i)
				{
					switch((CharacterData.Aptitude)i)
					{
						case CharacterData.Aptitude.INTELLIGENCE:
						{
							if(intelligence > 15)
							{
								m_aptitudesLabel.text += "-Very intelligent\n";
							}
							else if(intelligence > 10)
							{
								m_aptitudesLabel.text += "-Smart\n";
							}
							else if(intelligence <= 5)
							{
								m_aptitudesLabel.text += "-Slow\n";
							}
						}
						break;

						case CharacterData.Aptitude.UNDERSTANDING:
						{
							if(understanding > 15)
							{
								m_aptitudesLabel.text += "-Very knowledgeable\n";
							}
							else if(understanding > 10)
							{
								m_aptitudesLabel.text += "-Well-read\n";
							}
							else if(understanding <= 5)
							{
								m_aptitudesLabel.text += "-Naive\n";
							}
						}
						break;

						case CharacterData.Aptitude.CREATIVITY:
						{
							if(creativity > 15)
							{
								m_aptitudesLabel.text += "-A true artist\n";
							}
							else if(creativity > 10)
							{
								m_aptitudesLabel.text += "-Creative\n";
							}
							else if(creativity <= 5)
							{
								m_aptitudesLabel.text += "-Unimaginative\n";
							}
						}
						break;

						case CharacterData.Aptitude.PATIENCE:
						{
							if(patience > 15)
							{
								m_aptitudesLabel.text += "-Very patient\n";
							}
							else if(patience > 10)
							{
								m_aptitudesLabel.text += "-Calm\n";
							}
							else if(patience <= 5)
							{
								m_aptitudesLabel.text += "-Restless\n";
							}
						}
						break;

						case CharacterData.Aptitude.ENERGY:
						{
							if(energy > 15)
							{
								m_aptitudesLabel.text += "-Full of life\n";
							}
							else if(energy > 10)
							{
								m_aptitudesLabel.text += "-Active\n";
							}
							else if(energy <= 5)
							{
								m_aptitudesLabel.text += "-Weak\n";
							}
						}
						break;

						default:
						{
							Debug.LogError("Unrecognised aptitude!");
						}
						break;
					}
				}


				// If it's an adult, dream is from the pool of all ship jobs
				if(m_activePerson != null)
				{
					m_dreamJobLabel.text = "Dream job: " + GetBestJobNameForActiveCharacter(false);
				}
				// If it's a child, any job is viable
				else
				{
					m_dreamJobLabel.text = "Dream job: " + GetDreamJobNameForActiveChild();
				}
			}
		}
		else if(tabType == CharacterTabButton.TabType.JOB)
		{
			m_jobPanel.gameObject.SetActive(true);
			m_statusPanel.gameObject.SetActive(false);
			m_personalityPanel.gameObject.SetActive(false);

			m_statusTabButton.isEnabled = true;
			m_personalityTabButton.isEnabled = true;
			m_jobTabButton.isEnabled = false;

			if(m_activePerson != null)
			{
				// Display two past experiences, if they exist
				if(m_activePerson.AssignedJob == PersonBehaviour.CrewJob.UNEMPLOYED)
				{
					// Explicitly show no experience
					m_jobExperienceLabel.gameObject.SetActive(true);
					m_altExperienceLabel.gameObject.SetActive(true);

					m_jobExperienceLabel.text = "No current position";


					// First secondary
					PersonBehaviour.CrewJob secondaryJob = m_activePerson.GetJobByExperienceRank(0);

					if(secondaryJob == PersonBehaviour.CrewJob.UNSPECIFIED)
					{
						m_altExperienceLabel.text = string.Empty;
					}
					else
					{
						m_altExperienceLabel.text = "Ex-";

						// jobRank maps to a title: 2 or more is Veteran, exactly 1 is Senior, and
						// anything else is Junior. The same mapping is repeated for every
						// experience label below.
						if(m_activePerson.CharData.jobRank[(int)secondaryJob] >= 2)
						{
							m_altExperienceLabel.text += "Veteran ";
						}
						else if(m_activePerson.CharData.jobRank[(int)secondaryJob] == 1)
						{
							m_altExperienceLabel.text += "Senior ";
						}
						else
						{
							m_altExperienceLabel.text += "Junior ";
						}
					
						m_altExperienceLabel.text += PersonBehaviour.GetJobName(secondaryJob);
					}


					// Tertiary
					PersonBehaviour.CrewJob tertiaryJob = m_activePerson.GetJobByExperienceRank(1);

					if(tertiaryJob == PersonBehaviour.CrewJob.UNSPECIFIED)
					{
						m_secondaryExperienceLabel.text = string.Empty;
					}
					else
					{
						m_secondaryExperienceLabel.text = "Ex-";

						if(m_activePerson.CharData.jobRank[(int)tertiaryJob] >= 2)
						{
							m_secondaryExperienceLabel.text += "Veteran ";
						}
						else if(m_activePerson.CharData.jobRank[(int)tertiaryJob] == 1)
						{
							m_secondaryExperienceLabel.text += "Senior ";
						}
						else
						{
							m_secondaryExperienceLabel.text += "Junior ";
						}
					
						m_secondaryExperienceLabel.text += PersonBehaviour.GetJobName(tertiaryJob);
					}
				}
				else
				{
					// With a current job, the alt label is hidden. The secondary label shows the
					// most experienced job other than the assigned one.
					m_jobExperienceLabel.gameObject.SetActive(true);
					m_altExperienceLabel.gameObject.SetActive(false);

					// Regular experience for main job
					if(m_activePerson.CharData.jobRank[(int)m_activePerson.AssignedJob] >= 2)
					{
						m_jobExperienceLabel.text = "Veteran ";
					}
					else if(m_activePerson.CharData.jobRank[(int)m_activePerson.AssignedJob] == 1)
					{
						m_jobExperienceLabel.text = "Senior ";
					}
					else
					{
						m_jobExperienceLabel.text = "Junior ";
					}
					
					m_jobExperienceLabel.text += PersonBehaviour.GetJobName(m_activePerson.AssignedJob);


					// First secondary
					PersonBehaviour.CrewJob secondaryJob = m_activePerson.GetJobByExperienceRank(0);

					if(secondaryJob == PersonBehaviour.CrewJob.UNSPECIFIED)
					{
						m_secondaryExperienceLabel.text = string.Empty;
					}
					else
					{
						// If the top-ranked job is the current one, rank 1 is used instead.
						// Otherwise rank 0 is shown even when the current job also ranks highly.
						if(secondaryJob == m_activePerson.AssignedJob)
						{
							// If main job is most experienced, use second one (which may be unspecified)
							secondaryJob = m_activePerson.GetJobByExperienceRank(1);
						}
					
						if(secondaryJob == PersonBehaviour.CrewJob.UNSPECIFIED)
						{
							m_secondaryExperienceLabel.text = string.Empty;
						}
						else
						{
							m_secondaryExperienceLabel.text = "Ex-";

							if(m_activePerson.CharData.jobRank[(int)secondaryJob] >= 2)
							{
								m_secondaryExperienceLabel.text += "Veteran ";
							}
							else if(m_activePerson.CharData.jobRank[(int)secondaryJob] == 1)
							{
								m_secondaryExperienceLabel.text += "Senior ";
							}
							else
							{
								m_secondaryExperienceLabel.text += "Junior ";
							}
					
							m_secondaryExperienceLabel.text += PersonBehaviour.GetJobName(secondaryJob);
						}
					}
				}


				// Suitability
				m_bestJobLabel.text = GetJobSuitabilityText(0);
				m_suitabilitiesLabel.text = GetJobSuitabilityText(1);

				if(GetJobSuitabilityText(2) != string.Empty)
				{
					m_suitabilitiesLabel.text += "\n" + GetJobSuitabilityText(2);
				}
			}
			else if(m_activeChild != null)
			{
				m_jobExperienceLabel.gameObject.SetActive(true);
				m_altExperienceLabel.gameObject.SetActive(false);

				// Any positive experience in slot 0 counts as schooling. Children get no
				// suitability readout.
				if(m_activeChild.CharData.jobExperience[0] > 0.0f)
				{
					m_jobExperienceLabel.text = "Student";
				}
				else
				{
					m_jobExperienceLabel.text = "Not being schooled";
				}

				m_secondaryExperienceLabel.text = string.Empty;

				// Display no suitability readout
				m_bestJobLabel.text = string.Empty;
				m_suitabilitiesLabel.text = string.Empty;
			}
		}
	}


	/// <summary>
	/// Only the adult's compatibility is read, so this is only valid while m_activePerson is set.
	/// The strict &gt; starting from 0 means ties go to the lower job value. If no job scores above
	/// 0, the name for UNSPECIFIED is returned. With onlyAvailableJobs true, jobs absent from the
	/// ship are skipped.
	/// </summary>
	private string GetBestJobNameForActiveCharacter(bool onlyAvailableJobs)
	{
		PersonBehaviour.CrewJob bestJob = PersonBehaviour.CrewJob.UNSPECIFIED;
		float bestCompatibility = 0.0f;
		for(int i = ((int)PersonBehaviour.CrewJob.UNSPECIFIED) + 1; i < ((int)PersonBehaviour.CrewJob.NUM_JOBS); ++i)
		{
			PersonBehaviour.CrewJob job = (PersonBehaviour.CrewJob)i;

			if(!onlyAvailableJobs || m_shipManager.GetDoesJobExistOnShip(job))
			{
				float jobCompat = 0.0f;
				jobCompat = m_activePerson.GetJobCompatibility(job);

				if(jobCompat > bestCompatibility)
				{
					bestJob = job;
					bestCompatibility = jobCompat;
				}
			}
		}

		return PersonBehaviour.GetJobName(bestJob);
	}


	/// <summary>
	/// Works like the adult search but reads the child's compatibility and never filters by ship
	/// jobs.
	/// </summary>
	private string GetDreamJobNameForActiveChild()
	{
		PersonBehaviour.CrewJob bestJob = PersonBehaviour.CrewJob.UNSPECIFIED;
		float bestCompatibility = 0.0f;
		for(int i = ((int)PersonBehaviour.CrewJob.UNSPECIFIED) + 1; i < ((int)PersonBehaviour.CrewJob.NUM_JOBS); ++i)
		{
			PersonBehaviour.CrewJob job = (PersonBehaviour.CrewJob)i;

			float jobCompat = 0.0f;
			jobCompat = m_activeChild.GetJobCompatibility(job);

			if(jobCompat > bestCompatibility)
			{
				bestJob = job;
				bestCompatibility = jobCompat;
			}
		}

		return PersonBehaviour.GetJobName(bestJob);
	}


	/// <summary>
	/// Ranks ship jobs by repeated selection. Pass i picks the most compatible job on the ship that
	/// is not already in topJobs, and the job at jobPrefIndex is then described. If compatibility
	/// is A=12, B=18 and C=4, index 0 gives B and index 1 gives "Well-suited as A". jobPrefIndex
	/// must be below 6, the array size. When no job with compatibility above 0 is left, the slot
	/// holds UNSPECIFIED and an empty string is returned.
	/// </summary>
	private string GetJobSuitabilityText(int jobPrefIndex)
	{
		PersonBehaviour.CrewJob[] topJobs = new PersonBehaviour.CrewJob[6];
		for(int i = 0; i < jobPrefIndex + 1; ++i)
		{
			PersonBehaviour.CrewJob bestJob = PersonBehaviour.CrewJob.UNSPECIFIED;
			float bestCompatibility = 0.0f;
			for(int j = ((int)PersonBehaviour.CrewJob.UNSPECIFIED) + 1; j < ((int)PersonBehaviour.CrewJob.NUM_JOBS); ++j)
			{
				PersonBehaviour.CrewJob job = (PersonBehaviour.CrewJob)j;

				// Only include jobs that exist on ship, and not within previous in limit
				if(!m_shipManager.GetDoesJobExistOnShip(job) || (Array.IndexOf(topJobs, job) >= 0))
				{
					continue;
				}

				float jobCompat = m_activePerson.GetJobCompatibility(job);
				if(jobCompat > bestCompatibility)
				{
					bestJob = job;
					bestCompatibility = jobCompat;
				}
			}

			topJobs[i] = bestJob;
		}

		PersonBehaviour.CrewJob readoutJob = topJobs[jobPrefIndex];
		string text = string.Empty;

		if(readoutJob == PersonBehaviour.CrewJob.UNSPECIFIED)
		{
			return text;
		}
		else
		{
			// Compatibility is turned into a phrase: above 15, above 10, above 5, and anything
			// else is poorly suited.
			float jobCompat = m_activePerson.GetJobCompatibility(readoutJob);
			if(jobCompat > 15.0f)
			{
				text = "Very well-suited as ";
			}
			else if(jobCompat > 10.0f)
			{
				text = "Well-suited as ";
			}
			else if(jobCompat > 5.0f)
			{
				text = "Somewhat suited as ";
			}
			else
			{
				text = "Poorly suited as ";
			}
		}

		text += PersonBehaviour.GetJobName(readoutJob);

		return text;
	}
	
	
	/// <summary>
	/// Fading out dims the container to 25% alpha, disables all three tabs and disables the backing
	/// sprite's collider. Fading in re-enables all three tabs, including the one ChangeTab had
	/// disabled to mark the current tab.
	/// </summary>
	public void FadeStatusPanel(bool fadeIn)
	{
		m_characterContainer.alpha = fadeIn ? 1.0f : 0.25f;
		
		m_statusTabButton.isEnabled = fadeIn;
		m_personalityTabButton.isEnabled = fadeIn;
		m_jobTabButton.isEnabled = fadeIn;
		m_backingSprite.GetComponent<BoxCollider>().enabled = fadeIn;
	}


	/// <summary>
	/// Reports the character container's own activeSelf flag, which is separate from the overlay
	/// root's active state.
	/// </summary>
	public bool IsInfoPanelShowing()
	{
		return m_characterContainer.gameObject.activeSelf;
	}


	/// <summary>
	/// Only the label changes here; the next Display call rebuilds the name from Forename and
	/// Surname.
	/// </summary>
	public void UpdateName(string charName)
	{
		m_nameLabel.text = charName;
	}
}
