/*
 * One entry in the couple list. Clicking an available entry hands the button itself to the
 * private-time overlay, and Update keeps the label colour matched to availability and the enabled
 * state. Once SetUnavailable runs, nothing in this class makes the entry available again.
 */
using UnityEngine;

public class CoupleListButton : MonoBehaviour
{
    private UIManager m_uiManager;
    private UIButton m_button;
    private UILabel m_label;
    private string m_blackSprite;
    private UISprite m_babySprite;
    private int m_buttonID;
    private bool m_available;    
    private Color m_unavailableColour;
	
	//-----------
	// Functions
	//-----------
			
	private void Awake()
	{
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_button = GetComponent<UIButton>();
        m_label = transform.Find("ItemLabel").GetComponent<UILabel>();
        // The normal sprite is kept so SetUnavailable can reuse it as the disabled sprite.
        m_blackSprite = m_button.normalSprite;
        m_babySprite = transform.Find("BabySprite").GetComponent<UISprite>();
        m_available = true;
        m_unavailableColour = new Color(1, 0.25f, 0);
	}
	
	// Update is called once per frame
	private void Update ()
	{
        // Priority order: an unavailable entry is always orange-red; otherwise the label is white
        // when enabled and black when disabled. The comparisons avoid reassigning the colour every
        // frame.
        if (!m_available)
        {
            if (m_label.color != m_unavailableColour)
            {
                m_label.color = m_unavailableColour;
            }
        }
        else
        {
            if (m_button.isEnabled)
            {
                if (m_label.color != Color.white)
                {
                    m_label.color = Color.white;
                }
            }
            else
            {
                if (m_label.color != Color.black)
                {
                    m_label.color = Color.black;
                }
            }
        }
	}
	
	private void OnClick()
	{
        if (m_available)
        {
            // Passes this button so the overlay can read ButtonID and Available.
            m_uiManager.privateTimeOverlay.SelectCouple(this);
        }	
	}

    public void SetUnavailable()
    {
        m_button.disabledSprite = m_blackSprite;
        m_label.color = m_unavailableColour;
        m_available = false;
    }

    /// <summary>
    /// True shows babyTick and false shows crossIcon. The sprite's active state is never changed
    /// here.
    /// </summary>
    public void SetBabyIconVisible(bool isVisible)
    {
        if(isVisible)
        {
            m_babySprite.spriteName = "babyTick";
        }
        else
        {
            m_babySprite.spriteName = "crossIcon";
        }
    }
	
	//-------------------------
	// Getters and Setters
	//-------------------------

    public int ButtonID
    {
        get { return m_buttonID; }
        set { m_buttonID = value; }
    }

    public bool Available
    {
        get { return m_available; }
    }
}
