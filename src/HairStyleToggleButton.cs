/*
 * Passes each click to the customisation screen's hair-style toggle, with toggleForwards (set on
 * the component) as the direction.
 */
using UnityEngine;

public class HairStyleToggleButton : MonoBehaviour
{
    public bool toggleForwards;

    private UIManager m_uiManager;

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnClick()
    {
        m_uiManager.customisationScreen.OnToggleHairStyle(toggleForwards);
    }
}
