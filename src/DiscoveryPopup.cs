/*
 * Shows a popup describing a newly researched object. Show fills in the sprite, name and lore
 * text, then slides the screen and its fader in with three tweens, and OnCloseButton plays those
 * tweens in reverse. Hiding waits for ExitScreen, which the screen tween calls through a stored
 * EventDelegate only after the reverse play finishes. Once hidden, ExitScreen counts the profile's
 * researched flags. When all 15 are set, it asks the UIManager's reward popup to announce the
 * completed collection.
 */
using UnityEngine;

public class DiscoveryPopup : MonoBehaviour
{	
	private UIManager			m_uiManager;
	
	private UISprite 			m_itemSprite;
	private UILabel				m_nameLabel;
	private UILabel				m_descLabel;
	
	private TweenPosition		m_screenTween;
	private TweenPosition		m_faderOffsetTween;
	private TweenColor			m_faderColourTween;
	
	private EventDelegate		m_exitCB;
	
	/// <summary>
	/// Equals the number of research objects the lore switch covers (15). ExitScreen indexes the
	/// profile's researchedItems array from 0 to 14, so that array must hold at least this many
	/// entries.
	/// </summary>
	private const int			NUM_RESEARCH_ITEMS = 15;
	
	// ================================================================================================================
	void Awake()
	{
		// Needs a main camera that carries a UIManager; here it is only used to reach the reward
		// popup.
		m_uiManager	= Camera.main.GetComponent<UIManager>();
		
		// Get all the components
		m_itemSprite		= transform.Find("ItemSprite").GetComponent<UISprite>();
		m_nameLabel			= transform.Find("ItemNameLabel").GetComponent<UILabel>();
		m_descLabel			= transform.Find("DescLabel").GetComponent<UILabel>();
		
		m_screenTween		= GetComponent<TweenPosition>();
		
		// Whenever screen exits, hide it
		m_exitCB			= new EventDelegate(this, "ExitScreen");
		
		// Both fader tweens sit on the same Fader child and play in step with the screen tween,
		// but only the screen tween carries the exit callback.
		m_faderOffsetTween	= transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween	= transform.Find("Fader").GetComponent<TweenColor>();
	}
	
	// ================================================================================================================
	void Update()
	{
	}
	
	// ================================================================================================================
	public void OnCloseButton()
	{
		// Reversing animates the popup back out, and the object stays active until the reverse
		// play ends.
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		
		// The callback is attached only on close, so ExitScreen fires after the outgoing animation
		// and not the opening one. Show removes it again before the next forward play.
		m_screenTween.SetOnFinished(m_exitCB);
	}
	
	// ================================================================================================================
	private void ExitScreen()
	{
		// Deactivates first. The completion check below then runs on every close, so once all 15
		// flags are set the reward popup is shown each time this popup closes.
		Show(false);
		
		// Check if all items have been discovered!
		int numDiscovered = 0;
		for(int i = 0; i < NUM_RESEARCH_ITEMS; i++)
		{
			if(SaveManager.ProfileData.researchedItems[i])
			{
				numDiscovered++;
			}
		}
		
		// Example: with 14 of 15 flags set, numDiscovered ends at 14 and nothing is shown; the
		// 15th discovery makes it 15 and triggers the reward.
		if(numDiscovered == NUM_RESEARCH_ITEMS)
		{
			// Show popups!
			m_uiManager.rewardPopup.Show("Research Collection Complete",
				                     "You have researched every item type! The collection is complete, and our collective knowledge expanded.", 
				                     1000);
		}
	}
	
	// ================================================================================================================
	public void Show(bool show, SpaceObjectsManager.ResearchObject itemDiscovered = SpaceObjectsManager.ResearchObject.INVALID_OBJECT)
	{
		// Show(false) only deactivates and plays nothing; Show(true) activates before populating
		// and animating.
		gameObject.SetActive(show);
		
		if(show)
		{
			// Bit of population
			if(itemDiscovered == SpaceObjectsManager.ResearchObject.INVALID_OBJECT)
			{
				// In this case the popup is still activated and animated, showing whatever sprite
				// and text the previous call left.
				Debug.LogError("Discovery popup needs to specify a research object to show");
			}
			else
			{
				// We found an item of some sort - display the text and image for that item!
				m_itemSprite.spriteName = SpaceObjectsManager.GetSpriteNameForResearchObject(itemDiscovered);
				m_nameLabel.text = SpaceObjectsManager.GetItemNameFromResearchObject(itemDiscovered);
				
				// Get the lore bits for the items!
				switch(itemDiscovered)
				{
				// Each of the 15 research objects has a fixed description, and any other value
				// falls through to the default.
				case SpaceObjectsManager.ResearchObject.ASTEROID_WATER:	m_descLabel.text = "The asteroid contained a large amount of ice providing water for the ship."; break;
				case SpaceObjectsManager.ResearchObject.ASTEROID_IRON:	m_descLabel.text = "The asteroid contained iron: valuable for structural ship work."; break;
				case SpaceObjectsManager.ResearchObject.ASTEROID_COBALT:	m_descLabel.text = "The asteroid contained cobalt: valuable for use in our power systems and producing superalloys."; break;
				case SpaceObjectsManager.ResearchObject.ASTEROID_PLATINUM:	m_descLabel.text = "The asteroid contained platinum: valuable for use in our laboratories."; break;
				case SpaceObjectsManager.ResearchObject.ASTEROID_GOLD:	m_descLabel.text = "The asteroid contained gold: valuable for electronics, medicine and luxury items."; break;
					
				case SpaceObjectsManager.ResearchObject.WRECK_PROBE:	m_descLabel.text = "The wreckage we found was a discarded probe, presumably deployed by another ship."; break;
				case SpaceObjectsManager.ResearchObject.WRECK_SHUTTLE:	m_descLabel.text = "The wreckage we found was from a small transport vessel."; break;
				case SpaceObjectsManager.ResearchObject.WRECK_FIGHTER:	m_descLabel.text = "The wreckage we found was from a small vessel equipped with weaponry... why they needed such firepower is unclear."; break;
				case SpaceObjectsManager.ResearchObject.WRECK_GSHULL:	m_descLabel.text = "The wreckage we found was from a part of a generation ship much like out own, long since abandoned."; break;
				case SpaceObjectsManager.ResearchObject.WRECK_ALIEN:	m_descLabel.text = "The wreckage we found appears to be an advanced vessel of extra-terrestrial origin."; break;
					
				case SpaceObjectsManager.ResearchObject.LIFE_FOSSIL:	m_descLabel.text = "The material we discovered contains a fossil of an unknown species."; break;
				case SpaceObjectsManager.ResearchObject.LIFE_BACTERIA:	m_descLabel.text = "The material we discovered bore an interesting species of bacteria."; break;
				case SpaceObjectsManager.ResearchObject.LIFE_PLANT:	m_descLabel.text = "The material we discovered contained an unknown plant species."; break;
				case SpaceObjectsManager.ResearchObject.LIFE_INSECT:	m_descLabel.text = "The material we discovered contained an unknown insect species, some sort of beetle."; break;
				case SpaceObjectsManager.ResearchObject.LIFE_BEAST:	m_descLabel.text = "We can confirm the latest discovery was of the remains of a small animal: a fascinating example of alien life."; break;
				
				// Clears the description so an unlisted object does not inherit the previous
				// item's lore.
				default:	m_descLabel.text = string.Empty; break;
				}
			}
			
			// Reset the callback each time
			m_screenTween.RemoveOnFinished(m_exitCB);
			
			// Play animations
			m_screenTween.PlayForward();
			// The fader offset and colour tweens start together with the screen tween, so the
			// backdrop fades in while the popup slides in.
			m_faderOffsetTween.PlayForward();
			m_faderColourTween.PlayForward();
		}
	}
}
