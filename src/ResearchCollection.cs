/*
 * Shows a grid of 15 research items, five in each of three containers, lit or darkened by the
 * saved profile's researched flags. It slides in and out with a screen tween and a fader tween.
 */
using UnityEngine;

public class ResearchCollection : MonoBehaviour {

    UISprite[] m_itemIcons;
    UILabel[] m_itemLabels;

    //animations
    TweenPosition m_screenTween;
    TweenPosition m_faderOffsetTween;
    TweenColor m_faderColourTween;
    EventDelegate m_exitCB;

    void Awake()
    {
        int containerCount = 3;
        m_itemIcons = new UISprite[containerCount * 5];
        m_itemLabels = new UILabel[containerCount * 5];
        for (int i = 0; i < containerCount; i++)
        {
            Transform container = transform.Find("ScrollView/CollectionContainer" + (i + 1).ToString());

            for (int j = 0; j < 5; j++)
            {
                // Flat index for container i, item j. For example, the fourth item of the second
                // container is 1 * 5 + 3 = 8, the same index read from researchedItems.
                int itemIndex = (i * 5) + j;

                m_itemIcons[itemIndex] = container.Find("Item" + (j + 1).ToString() + "Sprite").GetComponent<UISprite>();
                m_itemLabels[itemIndex] = container.Find("Item" + (j + 1).ToString() + "Label").GetComponent<UILabel>();
            }
        }

        m_screenTween = GetComponent<TweenPosition>();
        m_exitCB = new EventDelegate(this, "ExitScreen");

        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    // Update is called once per frame
    void Update() {
    
    }

    public void OnCloseButton()
    {
        m_screenTween.PlayReverse();
        m_faderOffsetTween.PlayReverse();
        m_faderColourTween.PlayReverse();

        // The end of the reverse run calls ExitScreen, which hides the screen through Show(false).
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
            for (int i = 0; i < 3 * 5; i++)
            {
                // Unresearched items show as black silhouettes with their labels hidden.
                // researchedItems needs at least 15 entries.
                m_itemIcons[i].color = SaveManager.ProfileData.researchedItems[i] ? Color.white : Color.black;
                m_itemLabels[i].gameObject.SetActive(SaveManager.ProfileData.researchedItems[i]);
            }

            // Remove any exit hook left by an earlier close so the opening tween does not hide the
            // screen.
            m_screenTween.RemoveOnFinished(m_exitCB);
            m_screenTween.PlayForward();

            m_faderOffsetTween.PlayForward();
            m_faderColourTween.PlayForward();
        }
    }
}
