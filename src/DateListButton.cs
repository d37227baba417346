/*
 * A character entry in the date overlay's list, using the same availability and label-colour rules
 * as the couple list. A click while available calls SelectCharacter with the public listIndex and
 * this button, so the overlay gets both the slot and the button. CharacterID is only stored for
 * callers to read back.
 */
using UnityEngine;

public class DateListButton : MonoBehaviour
{
    private UIManager m_uiManager;
    public int listIndex; //Which character in the list this is i.e. first, second etc    
    private UIButton m_button;
    private UILabel m_label;  
    private string m_blackSprite;  
    private int m_characterID;     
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
        // Reused as the disabled sprite once the entry is marked unavailable.
        m_blackSprite = m_button.normalSprite;
        m_available = true;
        m_unavailableColour = new Color(1, 0.25f, 0);
	}
	
	// Update is called once per frame
	private void Update ()
	{
        // Unavailable wins over the enabled state. Each branch writes the colour only when it
        // differs.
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
            m_uiManager.dateOverlay.SelectCharacter(listIndex, this);
        }	
	}

    public void SetUnavailable()
    {
        // Colour is set at once as well as in Update, so the change shows before the next frame.
        m_button.disabledSprite = m_blackSprite;
        m_label.color = m_unavailableColour;
        m_available = false;
    }
	
	//-------------------------
	// Getters and Setters
	//-------------------------


    public int CharacterID
    {
        get { return m_characterID; }
        set { m_characterID = value; }
    }
    
    public bool Available
	{
		get{return m_available;}		
	}
}
