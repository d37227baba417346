/*
 * Lets the player pick a colour by pressing or dragging on a colour texture. Each touch is
 * converted from screen pixels into the texture's local UI space, the cursor sprite is moved
 * there, and the texel under the cursor becomes the selected colour. Awake resolves the parent
 * box, the texture and the cursor child. Start must set the UI scale before the first press
 * arrives. Callers read SelectedColor and poll CursorMoved, clearing it themselves through the
 * setter.
 */
using UnityEngine;

public class ColourPicker : MonoBehaviour
{
    private UISprite m_outerBox;
    private UITexture m_colourTexture;
    private UISprite m_cursor;
    /// <summary>
    /// Screen-to-UI factor for a 640-unit-tall UI. At a screen height of 1280 it is 0.5, so a touch
    /// at y 700 becomes 350 UI units.
    /// </summary>
    private float m_uiScale;
    private bool m_cursorMoved;
    private Color m_selectedColour;
	
	//-----------
	// Functions
	//-----------
			
	private void Awake()
	{
        m_outerBox = transform.parent.GetComponent<UISprite>();
        m_colourTexture = GetComponent<UITexture>();
        m_cursor = transform.Find("CursorSprite").GetComponent<UISprite>();
	}
	
	// Use this for initialization
	private void Start ()
	{
        //Ratio for converting uniform UI pixel values to actual screen pixel values
        m_uiScale = 640.0f / Screen.height;
        m_cursorMoved = false;        
	}
	
	// Update is called once per frame
	private void Update ()
	{
                
    }

    /// <summary>
    /// A press moves the cursor without the bounds test that OnDrag applies.
    /// </summary>
    private void OnPress()
    {
        // The touch is scaled, then shifted by the parent's and this widget's offsets and by half
        // the scaled screen. With a 720x1280 screen the half-screen shift is (180, 320), so a
        // touch at the exact screen centre lands on the widget's origin.
        Vector3 cursorPos = new Vector3(
            UICamera.lastTouchPosition.x * m_uiScale,
            UICamera.lastTouchPosition.y * m_uiScale,
            m_cursor.transform.localPosition.z);
        cursorPos -= m_outerBox.transform.localPosition;
        cursorPos -= transform.localPosition;
        cursorPos -= new Vector3(Screen.width * 0.5f * m_uiScale,
            Screen.height * 0.5f * m_uiScale, 0);

        MoveCursor(cursorPos);
    }

    private void OnDrag()
    {
        Vector3 cursorPos = new Vector3(
            UICamera.lastTouchPosition.x * m_uiScale,
            UICamera.lastTouchPosition.y * m_uiScale,
            m_cursor.transform.localPosition.z);
        cursorPos -= m_outerBox.transform.localPosition;
        cursorPos -= transform.localPosition;
        cursorPos -= new Vector3(Screen.width * 0.5f * m_uiScale,
            Screen.height * 0.5f * m_uiScale, 0);

        //Check whether dragged within colour texture
        if ((cursorPos.x > 0)
            && (cursorPos.x < m_colourTexture.width)
            && (cursorPos.y > 0)
            && (cursorPos.y < m_colourTexture.height))
        {
            // The bounds test uses strict comparisons. With a 256-wide texture, only x values
            // strictly between 0 and 256 are accepted, so a drag exactly on an edge is ignored.
            MoveCursor(cursorPos);
        }
    }

    //Repositions cursor to local position given and recalculate the selected colour
    private void MoveCursor(Vector3 newPos)
    {
        // Reactivates a cursor hidden by HideCursor on the next move.
        if (!m_cursor.gameObject.activeSelf)
        {
            m_cursor.gameObject.SetActive(true);
        }

        m_cursor.transform.localPosition = newPos;

        //Change selected colour to one at newPos
        Texture2D tex = m_colourTexture.mainTexture as Texture2D;
        // The local position is used directly as texel coordinates, truncated, so x 12.7 reads
        // texel 12. The texture must be a Texture2D, because the as-cast otherwise gives null.
        m_selectedColour = tex.GetPixel((int)m_cursor.transform.localPosition.x,
            (int)m_cursor.transform.localPosition.y);

        // Stays true until a caller resets it through CursorMoved.
        m_cursorMoved = true;
    }

    public void HideCursor()
    {
        m_cursor.gameObject.SetActive(false);
    }

    public bool IsCursorVisible()
    {
        return m_cursor.gameObject.activeSelf;
    }

	//-------------------------
	// Getters and Setters
	//-------------------------
	
	public bool CursorMoved
	{
		get{return m_cursorMoved;}
		set{m_cursorMoved = value;}		
	}

    public Color SelectedColor
    {
        get { return m_selectedColour; }        
    }
}
