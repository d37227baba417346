/*
 * Turns the ship while the button is held. OnPress sets a flag, and Update sends deltaTime ×
 * turnSpeed each frame, positive for left and negative for right. With turnSpeed 30 and a 0.02 s
 * frame that is 0.6 per frame. A completed click requests a profile save.
 */
using UnityEngine;

public class NavTurnButton : MonoBehaviour
{
    public float turnSpeed;
    public bool turnLeft;

    private SpaceObjectsManager m_spaceObjectsManager;
    private bool m_turning;

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_spaceObjectsManager = Camera.main.GetComponent<SpaceObjectsManager>();
    }

    private void Update()
    {
        if (m_turning)
        {
            float angleTurned = turnLeft ? Time.deltaTime * turnSpeed : -Time.deltaTime * turnSpeed;
            m_spaceObjectsManager.TurnShip(angleTurned);
        }
    }

    private void OnPress(bool isDown)
    {
        m_turning = isDown;
    }

    private void OnClick()
    {
        SaveManager.RequestSaveProfile(false);
    }
}
