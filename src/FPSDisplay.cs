/*
 * Frame-rate readout for debug builds. Each frame adds one instantaneous FPS sample, and every
 * half second the label shows the average and is coloured by it. Outside debug builds every method
 * does nothing and the label is never fetched.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	private const float FPS_UPDATE_INTERVAL = 0.5f;
	private float m_accum;
	private int m_frames;
	private float m_timeleft;

    private UILabel m_label;

	//-----------
	// Functions
	//-----------
			
	private void Awake ()
	{        
        if (Debug.isDebugBuild)
        {
            m_label = GetComponent<UILabel>();
        }
	}
	
	// Use this for initialization
	private void Start ()
	{
        if (Debug.isDebugBuild)
        {
            m_timeleft = FPS_UPDATE_INTERVAL;
        }
	}
	
	// Update is called once per frame
	private void Update ()
	{
        if (Debug.isDebugBuild)
        {
            m_timeleft -= Time.deltaTime;
            // Each sample is timeScale / deltaTime. A 0.0167 s frame at timeScale 1 adds about 60,
            // and at timeScale 0.5 adds about 30. Zero-length frames add 0 but are still counted.
            m_accum += Time.deltaTime > 0.0f ? Time.timeScale / Time.deltaTime : 0.0f;
            ++m_frames;

            //time to do an update?
            if (m_timeleft <= 0.0)
            {
                // For example, 30 samples summing 1800 give 60.00 FPS, shown green. Below 10 is
                // red, and 10 up to under 30 is yellow.
                float fps = m_accum / m_frames;
                m_label.text = System.String.Format("{0:F2} FPS", fps);

                if (fps < 10)
                {
                    m_label.color = Color.red;
                }

                else
                {
                    if (fps < 30)
                        m_label.color = Color.yellow;
                    else
                        m_label.color = Color.green;
                }

                //reset the counters
                m_timeleft = FPS_UPDATE_INTERVAL;
                m_accum = 0.0f;
                m_frames = 0;
            }
        }
	}
	
}
