using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An objective with activation and completion criterion lists; completion needs every completion
/// criterion done.
/// </summary>
public class Objective
{
	public int id;
	public string subjectText;
	public string descText;
	public int coinReward;

	public bool activated;
	public bool completed;
	private bool m_newlyCompleted; //not saved/loaded

	public List<ObjectiveCriterion> activationCriteria; //if these are satisfied the objective will go into effect (instruction + room popups, etc)
	public List<ObjectiveCriterion> completionCriteria; //if these are satisfied the player is given the completion reward

	public Objective() {
		id = -1;
		coinReward = 0;
		activated = false;
		completed = m_newlyCompleted = false;

		activationCriteria = new List<ObjectiveCriterion>();
		completionCriteria = new List<ObjectiveCriterion>();
	}

	/// <summary>
	/// An empty completionCriteria list counts as satisfied and completes the objective at once.
	/// </summary>
	public void ProcessCompletion() {
		//check all completion criteria have been completed
		bool completelySatisfied = true;

		foreach (ObjectiveCriterion ocr in completionCriteria) {
			if (!ocr.completed) {
				completelySatisfied = false;
				break;
			}
		}

		if (completelySatisfied) {
			completed = true;
			m_newlyCompleted = true;

			//update the profile now so it's saved next time the game is loaded up
			SaveManager.RequestSaveProfile(false);
		}
	}

	public bool NewlyCompleted {
		get { return m_newlyCompleted; }
		set { m_newlyCompleted = value; }
	}
}
