/*
 * Shows a coin reward with header and body text, then either pays it out or dismisses it. Show
 * stores the amount. The collect button adds it to the currency and hides at once, while the close
 * button plays the tweens in reverse and hides afterwards without paying.
 */
using UnityEngine;

public class RewardPopup : MonoBehaviour {

    UILabel m_headerLabel;
    UILabel m_bodyTextLabel;
    UILabel m_rewardLabel;

    int m_coinAward;

    //animations
    TweenPosition m_screenTween;
    TweenPosition m_faderOffsetTween;
    TweenColor m_faderColourTween;
    EventDelegate m_exitCB;

    void Awake()
    {
        m_headerLabel = transform.Find("HeaderLabel").GetComponent<UILabel>();
        m_bodyTextLabel = transform.Find("TextLabel").GetComponent<UILabel>();
        m_rewardLabel = transform.Find("RewardLabel").GetComponent<UILabel>();

        m_screenTween = GetComponent<TweenPosition>();
        m_exitCB = new EventDelegate(this, "ExitScreen");

        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    // Update is called once per frame
    void Update() {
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
        gameObject.SetActive(false);
    }

    void OnCollectButton()
    {
        CurrencyManager.AddCoins(m_coinAward);

        // Hides straight away, skipping the reverse animation.
        gameObject.SetActive(false);
    }

    public void Show( string headerText, string bodyText, int coinAward )
    {
        gameObject.SetActive(true);

        m_headerLabel.text = headerText;
        m_bodyTextLabel.text = bodyText;
        // An award of 25 reads "x 25".
        m_rewardLabel.text = "x " + coinAward;
        m_coinAward = coinAward;

        // Clear any exit hook left by an earlier close so the end of the opening tween does not
        // hide the popup.
        m_screenTween.RemoveOnFinished(m_exitCB);
        m_screenTween.PlayForward();

        m_faderOffsetTween.PlayForward();
        m_faderColourTween.PlayForward();
    }
}
