using UnityEngine;
using System;

/// <summary>
/// A world-following bar that counts down on real clock time measured from m_timeStarted, so
/// progress continues while the game is not running.
/// </summary>
public class ObjectProgressBar : MonoBehaviour
{
    public float totalTime;
    public float currentTime;

    //Objects
    private UIManager m_uiManager;
    private UIProgressBar m_baseProgressBar;
    private UILabel m_timeLabel;
    //Parent world Transform
    private Transform m_followingGameTransform;

    private bool m_complete;
    private DateTime m_timeStarted;

    //-----------
    // Functions
    //-----------

    private void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_baseProgressBar = GetComponent<UIProgressBar>();
        m_timeLabel = m_baseProgressBar.thumb.transform.Find("Label").GetComponent<UILabel>();
        m_complete = false;

        // The start time defaults to now at creation. Setting TimeStarted afterwards resumes a
        // timer that began earlier.
        m_timeStarted = TimeManager.GetCurrentTimeWithOffset();
    }

    // Update is called once per frame
    private void Update()
    {
        if (totalTime > 0)
        {
            if (currentTime < totalTime)
            {
                currentTime = (float)TimeManager.GetCurrentTimeWithOffset().Subtract(m_timeStarted).TotalSeconds;
            }
            else
            {
                // Once finished, both times are set to zero, which stops later updates. This frame
                // shows the bar full.
                currentTime = totalTime = 0;
                m_complete = true;
            }

            m_baseProgressBar.value = totalTime > 0 ? currentTime / totalTime : 1f;

            int timeLeft = (int)(totalTime - currentTime);

            // Splits the remaining seconds for display. For example, 3725 gives 1h 2m 5s; minutes
            // show whenever hours do, even when minutes are zero.
            int hours = timeLeft / 3600;
            int mins = timeLeft / 60 - (hours * 60);
            int seconds = timeLeft - (hours * 3600) - (mins * 60);

            m_timeLabel.text = string.Empty;

            if (hours > 0)
            {
                m_timeLabel.text += hours + "h ";
            }
            if (hours > 0 || mins > 0)
            {
                m_timeLabel.text += mins + "m ";
            }

            m_timeLabel.text += seconds + "s";
        }

        // Scale is inverse to zoom so the bar keeps a steady size relative to the world. An
        // orthographic size of 6 gives scale 1.
        float myScale = 6.0f / Camera.main.orthographicSize;
        transform.localScale = new Vector3(myScale, myScale, 1);

        if (m_followingGameTransform != null)
        {
            SetPosition(m_followingGameTransform.position);
        }
    }

    private void SetPosition(Vector3 followingPos)
    {
        Vector3 newLocalPos = Camera.main.WorldToScreenPoint(followingPos);
        newLocalPos.x -= Screen.width * 0.5f; //align x and y to centre, not corner
        newLocalPos.y -= Screen.height * 0.5f;

        newLocalPos.z = transform.position.z;

        // The screen offset from centre is converted to UI units, where the screen height equals
        // 640.
        float uiScale = 640.0f / Screen.height; //ratio for converting UI pixel coord values to screen pixel coords

        transform.localPosition = newLocalPos * uiScale;
    }

    /// <summary>
    /// Positions the progress bar above the game object specified and follows its position changes
    /// </summary>
    /// <param name="objTransform">Transform of object to attach to</param>
    public void AttachToGameObject(Transform objTransform)
    {
        m_followingGameTransform = objTransform;
        SetPosition(m_followingGameTransform.position);

        // The first time any bar is attached, the passage-of-time tutorial is shown until it is
        // marked seen.
        if (!SaveManager.ProfileData.tutorialsSeen[(int)TutorialOverlay.TutorialType.PASSAGE_OF_TIME])
        {
            m_uiManager.tutorialOverlay.Show(TutorialOverlay.TutorialType.PASSAGE_OF_TIME);
        }
    }

    public bool Complete
    {
        get { return m_complete; }
        set { m_complete = value; }
    }

    public DateTime TimeStarted
    {
        get { return m_timeStarted; }
        set { m_timeStarted = value; }
    }
}
