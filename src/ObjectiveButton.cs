/*
 * Button for one objective on the on-screen display. It shows a task icon picked from the
 * objective's first completion criterion and an optional badge marking the objective as new or
 * completed. A click clears a new badge but not a completed one, then passes the objective ID to
 * the OSD. The two flags record what the badge has shown.
 */
using UnityEngine;

public class ObjectiveButton : MonoBehaviour
{
    private UIManager m_uiManager;
    private ObjectivesManager m_objectivesManager;
    private UISprite m_starSprite;
    private UISprite m_taskSprite;
    private int m_objectiveID;
    private bool m_starShownForNew;
    private bool m_starShownForCompleted;
	
	//-----------
	// Functions
	//-----------
			
	private void Awake()
	{
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();
        m_starSprite = transform.Find("StarSprite").GetComponent<UISprite>();
        // The badge starts hidden until ShowStar(true, ...) is called.
        m_starSprite.gameObject.SetActive(false);
        m_taskSprite = transform.Find("TaskSprite").GetComponent<UISprite>();
        m_starShownForNew = false;
        m_starShownForCompleted = false;  
	}
	
	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
    {
		
	}
	
	private void OnClick()
	{
        // A completed badge survives clicks; only a new badge is hidden.
        if (m_starSprite.gameObject.activeSelf && !m_starShownForCompleted)
        {
            //Show no longer new
            ShowStar(false);
        }

        m_uiManager.osd.OnObjectiveButton(m_objectiveID);

        
	}

    public void ShowStar(bool show, bool completed = false)
    {
        //Don't override completed icon with new icon
        if ((!m_starShownForCompleted && completed) || (!m_starShownForNew || !show))
        {
            // Hiding always deactivates the badge. Showing activates it the first time, or when a
            // completed badge is first requested. A repeat ShowStar(true) after a click has hidden
            // a new badge does nothing, because m_starShownForNew stays true.
            m_starSprite.gameObject.SetActive(show);
        }
        
        if (show)
        {
            if (completed)
            {
                // Once set, this flag stops later calls from turning the tick back into newIcon.
                m_starShownForCompleted = true;
                m_starSprite.spriteName = "tickIcon";
                m_starSprite.color = new Color(0, 1, 0.25f);
            }
            else if (!m_starShownForCompleted)
            {
                m_starSprite.spriteName = "newIcon";
            }

            // Set for both kinds of badge, which blocks later plain show requests from
            // reactivating it.
            m_starShownForNew = true;
        }
    }

    public void CopyNotificationStatus(ObjectiveButton otherButton)
    {
        // Copies only the flags; this button's sprite and active state stay as they are.
        m_starShownForNew = otherButton.m_starShownForNew;
        m_starShownForCompleted = otherButton.m_starShownForCompleted;
    }
	
	//-------------------------
	// Getters and Setters
	//-------------------------
	
	public int ObjectiveID
	{
		get{return m_objectiveID;}
		set
        {
            m_objectiveID = value;

            // A negative ID skips the lookup and leaves the task icon unchanged.
            if (m_objectiveID >= 0)
            {
                // Only the first criterion is read, so the objective must have at least one.
                ObjectiveCriterion.CriterionType objectiveType = 
                    m_objectivesManager.GetObjectiveFromID(m_objectiveID).completionCriteria[0].criterionType;

                switch(objectiveType)
                {
                    case ObjectiveCriterion.CriterionType.CONNECT_2ROOMS:
                    case ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME:
                    // The default shares this branch, so any criterion not listed gets
                    // shopCatRoom.
                    default:
                        m_taskSprite.spriteName = "shopCatRoom";
                        break;
                    case ObjectiveCriterion.CriterionType.PROBES_ABROAD:
                    case ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED:
                    case ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION:
                        m_taskSprite.spriteName = "navTask";
                        break;
                    case ObjectiveCriterion.CriterionType.HAVE_WORKERS:
                    case ObjectiveCriterion.CriterionType.COMPLETED_OBJECTIVE:
                    case ObjectiveCriterion.CriterionType.UNEMPLOYMENT:
                    case ObjectiveCriterion.CriterionType.HAVE_STUDENTS:
                        m_taskSprite.spriteName = "staffTask";
                        break;
                    case ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS:
                    case ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT:
                    case ObjectiveCriterion.CriterionType.ARRANGE_DATE:
                    case ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE:
                        m_taskSprite.spriteName = "relationshipTask";
                        break;
                }
            }
        }
	}
}
