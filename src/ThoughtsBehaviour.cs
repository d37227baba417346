/*
 * Shows a thought bubble above its parent person, with a sprite chosen by ThoughtType. Awake
 * caches the child "thought" sprite and the parent PersonBehaviour. Show activates the object and
 * swaps the sprite, and Hide deactivates it. Update keeps the x scale positive while the parent
 * faces right and negative otherwise.
 */
using UnityEngine;

public class ThoughtsBehaviour : MonoBehaviour {

	public enum ThoughtType {
		NO_THOUGHT = -1,
		SLEEP = 0,
		DATE,
		RELAX,
		
		NUM_THOUGHTS
	}
	
	public Sprite thoughtSleep;
	public Sprite thoughtDate;
	public Sprite thoughtRelax;

	private PersonBehaviour m_parentPerson;
	private SpriteRenderer m_thoughtSprite;
	private ThoughtType m_currentThought;
	
	void Awake () {
		m_thoughtSprite = transform.Find("thought").GetComponent<SpriteRenderer>();
		m_parentPerson = transform.parent.GetComponent<PersonBehaviour>();
		m_currentThought = ThoughtType.NO_THOUGHT;
	}
	
	void Update () {
		// hack to ensure the thought is always facing right
		if(m_parentPerson.GetComponent<AnimLookup>().FacingRight && transform.localScale.x < 0 || !m_parentPerson.GetComponent<AnimLookup>().FacingRight && transform.localScale.x > 0) {
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}
	}
	
	/// <summary>
	/// NO_THOUGHT and NUM_THOUGHTS are recorded as the current thought but leave the previous
	/// sprite in place.
	/// </summary>
	public void Show(ThoughtType thoughtType) {
		gameObject.SetActive(true);
		m_currentThought = thoughtType;
		switch(thoughtType) {
			case ThoughtType.SLEEP:
				m_thoughtSprite.sprite = thoughtSleep;
				break;
			case ThoughtType.DATE:
				m_thoughtSprite.sprite = thoughtDate;
				break;
			case ThoughtType.RELAX:
				m_thoughtSprite.sprite = thoughtRelax;
				break;
			default:
				break;
		}
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	public void SetRenderOrder(int order) {
		GetComponent<SpriteRenderer>().sortingOrder = order;
		// This can run before Awake has cached the child, for example while the object is
		// inactive, so the child is looked up here.
		if(m_thoughtSprite == null) {
			m_thoughtSprite = transform.Find("thought").GetComponent<SpriteRenderer>();
		}
		m_thoughtSprite.sortingOrder = order;
	}
	
	/// <summary>
	/// This is the last value passed to Show; Hide does not reset it.
	/// </summary>
	public ThoughtType CurrentThought {
		get { return m_currentThought; }
	}
}
