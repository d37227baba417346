/*
 * A navigation target button linked to a SpaceObject. A click asks the nav overlay to show the
 * probe popup for that object, passing whatever was assigned, including null. SetColour tints
 * every button state and makes the glow tween fade in from a transparent copy of the same colour.
 */
using UnityEngine;

public class NavTargetButton : MonoBehaviour
{
    private UIManager m_uiManager;
    private UIButton m_button;
    private UISprite m_glow;
    private TweenColor m_glowTween;
    private SpaceObject m_spaceObject; //The space object associated with this button

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_button = GetComponent<UIButton>();
        m_glow = transform.Find("Sprite").GetComponent<UISprite>();
        m_glowTween = m_glow.GetComponent<TweenColor>();
    }

    private void Update()
    {
    }

    private void OnClick()
    {
        m_uiManager.navOverlay.ShowProbePopup(m_spaceObject);
    }

    public void SetColour(Color newColour)
    {
        m_button.defaultColor = m_button.hover = m_button.pressed = newColour;
        m_button.UpdateColor(false);

        m_glowTween.to = newColour;

        // Color is a struct, so changing alpha here leaves the value already stored in to
        // untouched. Red (1,0,0,1) gives a from of (1,0,0,0).
        newColour.a = 0;
        m_glowTween.from = newColour;
    }

    //-------------------------
    // Getters and Setters
    //-------------------------

    public SpaceObject SpaceObjectAssociated
    {
        get { return m_spaceObject; }
        set { m_spaceObject = value; }
    }
}
