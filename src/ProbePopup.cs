/*
 * Popup for a navigation target with two modes. Show states that the object is in range and offers
 * a deploy button, which passes the stored SpaceObject to the nav overlay's DeployProbe.
 * ShowCanNotDeploy hides that button, clears the stored object and gives the range needed. Closing
 * and deploying both deactivate the popup.
 */
using UnityEngine;

public class ProbePopup : MonoBehaviour
{
    private UIManager m_uiManager;
    private UILabel m_text;
    private UIButton m_deployButton;

    private SpaceObject m_spaceObject;

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_text = transform.Find("TextLabel").GetComponent<UILabel>();
        m_deployButton = transform.Find("OKButton").GetComponent<UIButton>();
    }

    private void Update()
    {
    }

    private void OnCloseButton()
    {
        gameObject.SetActive(false);
    }

    private void OnDeployButton()
    {
        m_uiManager.navOverlay.DeployProbe(m_spaceObject);
        gameObject.SetActive(false);
    }

    public void Show(SpaceObject targetObject)
    {
        gameObject.SetActive(true);
        m_deployButton.gameObject.SetActive(true);
        m_text.text = "This object is now within range of our probes." +
        	"\n\nBy deploying a probe we may be able to recover valuable materials.";

        // Stored for OnDeployButton to pass on.
        m_spaceObject = targetObject;
    }

    public void ShowCanNotDeploy(float range)
    {
        gameObject.SetActive(true);
        m_deployButton.gameObject.SetActive(false);
        m_text.text = "This object is currently too far away to deploy a probe to." +
        "\n\nPlease approach within " + range.ToString("0.0") + " AU of the object.";

        // Cleared so a stale target is not kept while the deploy button is hidden.
        m_spaceObject = null;
    }
}
