/*
 * Raises a saved population grade, from 0 to 4, as the total population passes the thresholds 4,
 * 8, 15 and 25. The grade is static, so all instances share it. The threshold array is built in
 * Start, so Start must run before the grade methods. Each rise is saved to the profile and
 * announced in a popup.
 */
using UnityEngine;

public class ProgressionManager : MonoBehaviour 
{
	private UIManager				m_uiManager;

	private static int[]			s_populationRequirements;
	
	private static int 				s_populationGrade = 0;
	
	#region Startup

	void Awake () 
	{
		m_uiManager = GetComponent<UIManager>();
	}

	// Use this for initialization
	void Start ()
	{
		s_populationGrade = SaveManager.ProfileData.populationGrade;
		s_populationRequirements = new int[]{4, 8, 15, 25 };
		m_uiManager.osd.RefreshGrade();
	}

	#endregion Startup

	#region Update

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void ProcessPopulationIncrease(int numPeople)
	{
		bool gradeChanged = false;
		if (s_populationGrade < 4)
		{
			// Several thresholds can pass at once: from grade 0 with 9 people, 9>=4 and 9>=8 give
			// grade 2, then 9<15 stops.
			while (s_populationGrade < 4 && numPeople >= s_populationRequirements[s_populationGrade])
			{
				s_populationGrade++;
				gradeChanged = true;
			}
		}

		m_uiManager.osd.RefreshGrade();
		
		// display notify if grade increased
		if (gradeChanged)
		{
			SaveManager.ProfileData.populationGrade = s_populationGrade;
			SaveManager.RequestSaveProfile(true);
			m_uiManager.genericPopup.Show("New Grade Achieved", "Your ship has been classified as a grade " + TotalGrade + " Generation Ship due to its increased active population. Good job!", "OK", null);
		}
	}

	#endregion Update

	public static int GetNextPopulationTarget()
	{
		// At grade 4 this returns the last threshold, 25.
		return (s_populationGrade < s_populationRequirements.Length) ? s_populationRequirements[s_populationGrade] : s_populationRequirements[s_populationRequirements.Length - 1];
	}

	public static int TotalGrade
	{
		// Grade 2 displays as 3.
		get { return 1 + s_populationGrade; }
	}
}
