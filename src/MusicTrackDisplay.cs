/*
 * Caption for debug builds naming the music now playing. ShowTrackPlaying sets the text and a
 * ten-second timer, and Update fades the label out over the last second. In other builds the
 * object deactivates itself in Awake.
 */
using UnityEngine;

public class MusicTrackDisplay : MonoBehaviour
{
	private UILabel m_label;
    private float m_displayTime;
	
    private void Awake()
    {
        if (Debug.isDebugBuild)
        {
            m_label = GetComponent<UILabel>();
            m_label.alpha = 0;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Debug.isDebugBuild &&
            m_displayTime > 0)
        {
            m_displayTime -= Time.deltaTime;

            if (m_displayTime < 1)
            {
                // Alpha follows the seconds left, so 0.4 s left gives 40% opacity.
                m_label.alpha = m_displayTime;
            }
        }
    }
	
    public void ShowTrackPlaying(bool isTransition, int trackIndex)
	{
        if (Debug.isDebugBuild)
        {
            m_label.text = "Music: ";
            m_label.text += isTransition ? "Transition" : "Track";
            // Shown 1-based and with no space: index 0 gives "Music: Track1".
            m_label.text += trackIndex + 1;

            m_displayTime = 10.0f;
            m_label.alpha = 1;
        }
	}
}
