/*
 * A floating UI alert follows one person, child or room on screen, and when tapped grants that
 * target's reward and fades away. One of the three Attach methods must run first: it records the
 * single target, picks the image sprite and label colour, and places the alert. Each frame, Update
 * rescales the alert for camera zoom, moves it over the target, and destroys it if no target is
 * set. OnClick applies a promotion, an aptitude increase or a resource collection, copies
 * character changes into the save data, and starts a two-second fade, after which the alert
 * destroys itself.
 */
using UnityEngine;

public class CollectAlert : MonoBehaviour
{
	/// <summary>
	/// At most one of these three is non-null: each Attach method sets its own and clears the other
	/// two, and Update checks them in the order person, child, room.
	/// </summary>
	private PersonBehaviour m_attachedToPerson;
	private ChildBehaviour m_attachedToChild;
	private RoomBehaviour m_attachedToRoom;

	private UISprite m_backingSprite;
	/// <summary>
	/// Only the Attach methods assign this, so fading needs one of them to have run first.
	/// </summary>
	private UISprite m_imageSprite;
	private UILabel m_label;

	/// <summary>
	/// Set by OnClick. While it is true, further clicks are ignored and Update counts
	/// m_fadeOutTimer down from 2 seconds.
	/// </summary>
	private bool m_fadeOut;
	private float m_fadeOutTimer;

	void Awake()
	{
		m_backingSprite = transform.Find("BackingSprite").GetComponent<UISprite>();
		m_label = transform.Find("Label").GetComponent<UILabel>();
	}

	void Update ()
	{
		// The scale is 6 over the orthographic size, so a size of 6 gives 1 and zooming out to 12
		// halves the alert, keeping it in proportion to the world.
		float worldZoom = 6.0f / Camera.main.orthographicSize;
		transform.localScale = new Vector3( worldZoom, worldZoom, 1.0f );

		Vector3 attachPos = Vector3.zero;
		if ( m_attachedToPerson != null )
		{
			attachPos = m_attachedToPerson.transform.position;
		}
		else if ( m_attachedToChild != null )
		{
			attachPos = m_attachedToChild.transform.position;
		}
		else if ( m_attachedToRoom != null )
		{
			attachPos = m_attachedToRoom.transform.position;
		}

		// With no target set, the alert has nothing to follow and destroys itself.
		if ( m_attachedToPerson != null || m_attachedToChild != null || m_attachedToRoom != null )
		{
			SetPosition( attachPos );
		}
		else
		{
			Debug.Log ("Collect alert not attatched to any game object, clean up");
			NGUITools.Destroy( gameObject );
		}

		if ( m_fadeOut == true )
		{
			// The backing is hidden at once while image and label alpha track the remaining
			// seconds, falling from 2.0 toward 0; when the timer runs out the alert is destroyed.
			if ( m_fadeOutTimer > 0.0f )
			{
				m_fadeOutTimer -= Time.deltaTime;
				m_backingSprite.alpha = 0.0f;
				m_imageSprite.alpha = m_fadeOutTimer;
				m_label.alpha = m_fadeOutTimer;
			}
			else
			{
				NGUITools.Destroy( gameObject );
				m_fadeOut = false;
			}
		}
	}

	void OnClick()
	{
		// This guard makes the reward one-shot: once the fade starts, extra clicks do nothing.
		if ( m_fadeOut == false )
		{
			m_fadeOut = true;
			m_fadeOutTimer = 2.0f;

			if ( m_attachedToPerson != null )
			{
				int jobID = (int)m_attachedToPerson.AssignedJob;
				// Promotion applies only below rank 2, so ranks stop at 2; at rank 2 the click
				// still fades the alert, but the label stays empty and nothing changes.
				if ( m_attachedToPerson.CharData.jobRank[jobID] < 2 )
				{
					m_label.text = "Promotion";
					
					m_attachedToPerson.CharData.jobRank[jobID]++;
					m_attachedToPerson.CharData.jobExperience[jobID] = 0.0f;
					
					// The new rank is copied into the matching character in
					// SaveManager.CharactersData before a save is requested, so the saved data
					// holds it.
					SaveManager.CharactersData.GetCharacterByID(m_attachedToPerson.CharData.id).jobRank[jobID] = m_attachedToPerson.CharData.jobRank[jobID];
					SaveManager.RequestSaveCharacters();
				}
			}
			else if ( m_attachedToChild != null )
			{
				m_label.text = "Attribute\nIncrease";
				
				int randAptitude = UnityEngine.Random.Range( 0, 3 ); // 0-2
				m_attachedToChild.CharData.aptitudes[randAptitude]++;
				// The clamp caps each aptitude at 20: one already at 20 is raised to 21 and pulled
				// back to 20.
				m_attachedToChild.CharData.aptitudes[randAptitude] = Mathf.Min( m_attachedToChild.CharData.aptitudes[randAptitude], 20 );
				m_attachedToChild.CharData.jobExperience[0] = 0.0f;		// study progress starts again, as a promotion's does
				
				SaveManager.CharactersData.GetCharacterByID(m_attachedToChild.CharData.id).aptitudes[randAptitude] = m_attachedToChild.CharData.aptitudes[randAptitude];
				SaveManager.RequestSaveCharacters();
			}
			else if ( m_attachedToRoom != null )
			{
				if ( m_attachedToRoom.shopID == ShopManager.ShopID.ROOM_MINE )
				{
					// The cast truncates, so 37.9 accrued shows as 37.
					m_label.text = ((int)m_attachedToRoom.ResourceAccrued).ToString();
				}
				else if ( m_attachedToRoom.shopID == ShopManager.ShopID.ROOM_LAB )
				{
					m_label.text = "Research\nComplete";
				}
				
				m_attachedToRoom.CollectResource();
			}
		}
	}

	private void SetPosition( Vector3 followingPos )
	{
		// The world position is made relative to screen centre, raised by 10% of screen height
		// times zoom, then scaled into a 640-unit-tall UI space. Example: with height 1280 and
		// zoom 1, a target at screen y 640 gives 640 - 512 = 128, times 0.5 = 64.
		float worldZoom = 6.0f / Camera.main.orthographicSize;
		Vector3 screenPoint = Camera.main.WorldToScreenPoint( followingPos );
		screenPoint.x -= Screen.width * 0.5f;
		screenPoint.y -= (Screen.height * 0.5f) - ( Screen.height * 0.1f * worldZoom ); // offset for icon
		screenPoint.z = transform.position.z;
		
		float sizeFactor = 640.0f / Screen.height;
		this.transform.localPosition = screenPoint * sizeFactor;
	}

	public void AttachToPerson( PersonBehaviour person )
	{
		m_attachedToPerson = person;
		m_attachedToChild = null;
		m_attachedToRoom = null;
		
		SetPosition( m_attachedToPerson.transform.position );
		
		m_imageSprite = transform.Find("ArrowSprite").GetComponent<UISprite>();
		
		transform.Find("CoinSprite").gameObject.SetActive( false );
		transform.Find("ResearchSprite").gameObject.SetActive( false );

		// Clearing m_fadeOut stops any fade in progress, so a reattached alert can be clicked
		// again.
		m_fadeOut = false;
		
		m_label.text = string.Empty;
		// Person and child alerts use the arrow image with a light blue label; room alerts use a
		// coin or research image with an amber label.
		m_label.color = new Color(0.25f, 0.75f, 1.0f);
	}

	public void AttachToChild( ChildBehaviour child )
	{
		m_attachedToChild = child;
		m_attachedToPerson = null;
		m_attachedToRoom = null;
		
		SetPosition( m_attachedToChild.transform.position );
		
		m_imageSprite = transform.Find("ArrowSprite").GetComponent<UISprite>();
		
		transform.Find("CoinSprite").gameObject.SetActive( false );
		transform.Find("ResearchSprite").gameObject.SetActive( false );
		
		m_fadeOut = false;
		
		m_label.text = string.Empty;
		m_label.color = new Color(0.25f, 0.75f, 1.0f);
	}

	public void AttachToRoom( RoomBehaviour room )
	{
		m_attachedToChild = null;
		m_attachedToPerson = null;
		m_attachedToRoom = room;
		
		SetPosition( m_attachedToRoom.transform.position );
		
		if ( m_attachedToRoom.shopID == ShopManager.ShopID.ROOM_MINE )
		{
			m_imageSprite = transform.Find("CoinSprite").GetComponent<UISprite>();
			
			transform.Find("ResearchSprite").gameObject.SetActive( false );
		}
		else if ( m_attachedToRoom.shopID == ShopManager.ShopID.ROOM_LAB )
		{
			m_imageSprite = transform.Find("ResearchSprite").GetComponent<UISprite>();
			
			transform.Find("CoinSprite").gameObject.SetActive( false );
		}

		transform.Find("ArrowSprite").gameObject.SetActive( false );
		
		m_fadeOut = false;
		
		m_label.text = string.Empty;
		m_label.color = new Color(1.0f, 0.75f, 0.0f);
	}
}
