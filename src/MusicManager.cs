using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays random tracks and, when transition clips exist, alternates a transition clip with a full
/// track.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public List<AudioClip> musicTracks; //normal tracks
	public List<AudioClip> musicTransitionTracks; //play a transition track on EVERY OTHER TRACK (transition then any full track)

	private AudioSource m_audioSource; //where to get the normal volume out of & set it to

	/// <summary>
	/// Nothing plays until SettingsDataVal exists, so the saved volume is applied first.
	/// </summary>
	private bool m_initialised; //basically have to wait for SaveManager to be initialised before changing the volume

	private bool m_playingTransition; //whether the current track is a transition track
	private int m_currentTrack;

	private float m_fadingOutTimer;
	private float m_fadingOutDuration;
	private float m_peakVolume;



	//debug
	private MusicTrackDisplay m_musicLabel;

	// Use this for initialization
	void Awake () {
		m_audioSource = GetComponent<AudioSource>();

		//attach the label (which MusicManager is awake much earlier than) if we're debug
		if (Debug.isDebugBuild) {
			UIManager uiManager = Camera.main.GetComponent<UIManager>();
			if (uiManager.osd != null) {
				m_musicLabel = uiManager.osd.transform.Find("MusicTrackLabel").GetComponent<MusicTrackDisplay>();
			}
		}
	}

	void Start() {
		m_initialised = false;

		m_fadingOutTimer = 0.0f;
	}

	// Update is called once per frame
	void Update () {
		if (!m_initialised) {
			//wait until we know what volume setting they want
			if (SaveManager.SettingsDataVal != null) {
				// musicVolume is expected to be 0-1, the range AudioSource.volume takes.
				m_audioSource.volume = SaveManager.SettingsDataVal.musicVolume; //floats saved (0.0f-1.0f)

				m_initialised = true;
			}
		} else {
			// The fade runs linearly from m_peakVolume to 0 over the duration; new tracks don't
			// start while it is active.
			if (m_fadingOutTimer > 0.0f) {
				SetVolume(m_peakVolume * m_fadingOutTimer / m_fadingOutDuration);
				m_fadingOutTimer -= Time.deltaTime;
			} else if (!m_audioSource.isPlaying && m_audioSource.volume > 0.0f) {
				//once a track ends, but the volume hasn't been set to 0 by SettingsWindow
				if (m_playingTransition) {
					// An empty musicTracks list would make Range return 0 and make the indexing
					// below throw.
					m_currentTrack = UnityEngine.Random.Range(0, musicTracks.Count);
					m_playingTransition = false;
					Debug.Log("Music: play track " + m_currentTrack);
				} else {
					if (musicTransitionTracks.Count > 0) {
						m_currentTrack = UnityEngine.Random.Range(0, musicTransitionTracks.Count);
						m_playingTransition = true;
						Debug.Log("Music: play transition " + m_currentTrack);
					} else { //if there are no transition tracks, you've gotta start the next standard track too
						m_currentTrack = UnityEngine.Random.Range(0, musicTracks.Count);
						m_playingTransition = false;
						Debug.Log("Music: play track " + m_currentTrack);
					}
				}
								
				m_audioSource.clip = m_playingTransition ? musicTransitionTracks[m_currentTrack] : musicTracks[m_currentTrack];
				m_audioSource.Play();

				//display the currently playing track if we're in debug
				if (m_musicLabel != null) {
					m_musicLabel.ShowTrackPlaying(m_playingTransition, m_currentTrack);
				}
			}
		}
		
	}

	public void SetVolume(float vol) {
		if (m_audioSource.volume != vol) {
			m_audioSource.volume = vol;
		}
	}

	public float GetVolume() {
		return m_audioSource.volume;
	}

	/// <summary>
	/// Captures the current volume as the start of the fade; the volume is left at that fade's last
	/// value, not restored.
	/// </summary>
	public void FadeOut(float duration) {
		m_peakVolume = GetVolume();
		m_fadingOutTimer = duration;
		m_fadingOutDuration = duration;
	}
}
