/*
 * Shows or hides a stasis revival overlay whose cost is 10 for each person in the PeopleManager's
 * list, and exposes that cost through RevivalCost. Opening plays the screen and fader tweens
 * forward; closing plays them back, then ExitScreen hides the overlay.
 */
using UnityEngine;

public class StasisOverlay : MonoBehaviour
{
	private ShipManager m_shipManager;
	private PeopleManager m_peopleManager;
	private UILabel m_costLabel;
	private int m_revivalCost;

	private TweenPosition m_screenTween;
	private TweenPosition m_faderOffsetTween;
	private TweenColor m_faderColourTween;
	private EventDelegate m_exitCB;

	void Awake()
	{
		m_shipManager = Camera.main.GetComponent<ShipManager>();
		m_peopleManager = Camera.main.GetComponent<PeopleManager>();

		m_screenTween = GetComponent<TweenPosition>();
		m_exitCB = new EventDelegate(this, "ExitScreen");

		m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
		m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
	}

	void Update()
	{
	}

	void OnCloseButton()
	{
		m_screenTween.PlayReverse();
		m_faderOffsetTween.PlayReverse();
		m_faderColourTween.PlayReverse();
		m_screenTween.SetOnFinished(m_exitCB);
	}

	void ExitScreen()
	{
		Show(false);
	}

	public void Show(bool show)
	{
		gameObject.SetActive(show);

		if (show)
		{
			m_shipManager.ConfirmRoomPosition();
			// Seven people cost 70. The value is recalculated on each opening, so RevivalCost
			// holds the cost from the most recent Show(true).
			m_revivalCost = m_peopleManager.PeopleList.Count * 10;
			// The label is looked up on the first opening and reused after that.
			if (m_costLabel == null) { m_costLabel = transform.Find("CostLabel").GetComponent<UILabel>(); }
			m_costLabel.text = m_revivalCost.ToString();

			m_screenTween.RemoveOnFinished(m_exitCB);
			m_screenTween.PlayForward();
			m_faderOffsetTween.PlayForward();
			m_faderColourTween.PlayForward();
		}
	}

	public int RevivalCost
	{
		get { return m_revivalCost; }
	}
}
