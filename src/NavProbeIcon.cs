/*
 * Holds this icon's UISprite and the ID of the probe it shows. The ID starts at -1 until a caller
 * assigns one.
 */
using UnityEngine;

public class NavProbeIcon : MonoBehaviour
{
    private UISprite m_sprite;
    private int m_probeID;
    
    private void Awake()
    {
        m_sprite = GetComponent<UISprite>();
        m_probeID = -1;
    }

    private void Update()
    {
    }
    
    public UISprite Sprite
    {
        get { return m_sprite; }
    }

    public int ProbeID
    {
        get { return m_probeID; }
        set { m_probeID = value; }
    }
}
