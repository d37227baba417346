/*
 * Lets the player pick one couple and send both partners on a date to the ship's active room.
 * Show(true) binds the overlay to that room and rebuilds two parallel lists in which entry i of
 * m_charList1 and entry i of m_charList2 are partners. It then spawns one clone of the template
 * button per pair, with ButtonID set to that index. SelectCouple and OnOKButton read the choice
 * back through that ID, and Show(false) destroys the clones and clears the selection. Closing
 * plays the opening tweens in reverse and hides the screen only when the screen tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrivateTimeOverlay : MonoBehaviour
{
    private ShipManager m_shipManager;
    private PeopleManager m_peopleManager;
    private ObjectivesManager m_objectivesManager;

    private UIScrollView m_scrollView;
    private CoupleListButton m_listButton;
    /// <summary>
    /// Buttons spawned by Show(true). Only Show(false) destroys and empties them.
    /// </summary>
    private List<CoupleListButton> m_list;
    private UIButton m_okButton;
    private UILabel m_noCouplesLabel;
    private UILabel m_unavailableLabel;
    /// <summary>
    /// The chosen couple's button, drawn disabled to mark the choice. Null means nothing is chosen.
    /// </summary>
    private CoupleListButton m_selectedButton;

    private RoomBehaviour m_associatedRoom;

    //list of couples available
    private List<PersonBehaviour> m_charList1;
    private List<PersonBehaviour> m_charList2;

    //animations
    TweenPosition m_screenTween;
    TweenPosition m_faderOffsetTween;
    TweenColor m_faderColourTween;
    EventDelegate m_exitCB;

    void Awake()
    {
        m_shipManager = Camera.main.GetComponent<ShipManager>();
        m_peopleManager = Camera.main.GetComponent<PeopleManager>();
        m_objectivesManager = Camera.main.GetComponent<ObjectivesManager>();

        m_scrollView = transform.Find("ScrollView").GetComponent<UIScrollView>();
        m_listButton = m_scrollView.transform.Find("ItemButton").GetComponent<CoupleListButton>();
        // The scene's own button is only a template for the clones, so it stays hidden.
        m_listButton.gameObject.SetActive(false);
        m_list = new List<CoupleListButton>();
        m_okButton = transform.Find("OKButton").GetComponent<UIButton>();
        m_noCouplesLabel = transform.Find("NoCouplesLabel").GetComponent<UILabel>();
        m_unavailableLabel = transform.Find("UnavailableLabel").GetComponent<UILabel>();

        m_screenTween = GetComponent<TweenPosition>();
        // Hooked to the screen tween's finish, so the overlay hides only after the close animation
        // ends.
        m_exitCB = new EventDelegate(this, "ExitScreen");

        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only while the overlay is active. OK stays disabled when the room is occupied or no
        // couple exists, because no button is selected in either case.
        m_okButton.isEnabled = m_selectedButton != null;
    }

    void OnCloseButton()
    {
        m_screenTween.PlayReverse();
        m_faderOffsetTween.PlayReverse();
        m_faderColourTween.PlayReverse();

        // Hooked after playing, so the end of the reverse run calls ExitScreen. Show(true) removes
        // the hook again before opening.
        m_screenTween.SetOnFinished(m_exitCB);
    }

    void ExitScreen()
    {
        Show(false);
    }

    void OnOKButton()
    {
        //move the couple together for some nighttime luvvvvv
        int index = m_selectedButton.ButtonID;

        PersonBehaviour char1 = m_charList1[index];
        PersonBehaviour char2 = m_charList2[index];

        char1.MoveToRoom(m_associatedRoom, true, true);
        char2.MoveToRoom(m_associatedRoom, true, true);

        char1.Thoughts.Show(ThoughtsBehaviour.ThoughtType.DATE);
        char2.Thoughts.Show(ThoughtsBehaviour.ThoughtType.DATE);

        char1.RecreationMode = true;
        char2.RecreationMode = true;

        m_objectivesManager.ProcessObjectiveEvent(ObjectivesManager.ObjectiveEvent.ARRANGE_PRIVATE);

        // Hides at once without the reverse animation, which also destroys the list buttons.
        Show(false);
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);

        if (show)
        {
            // Kept so OnOKButton sends the couple to the room that was active when the overlay
            // opened.
            m_associatedRoom = m_shipManager.ActiveRoom;
            m_shipManager.ConfirmRoomPosition();

            //do couple check
            if (m_peopleManager.PeopleList != null)
            {
                // An occupied room cannot host a date. The unavailable label shows, no buttons are
                // built, and the selection stays null.
                if (m_associatedRoom.Occupants.Count > 0)
                {
                    m_unavailableLabel.gameObject.SetActive(true);
                    m_noCouplesLabel.gameObject.SetActive(false);
                }
                else
                {                
                    if (m_charList1 == null)
                        m_charList1 = new List<PersonBehaviour>();
                    else
                        m_charList1.Clear();

                    if (m_charList2 == null)
                        m_charList2 = new List<PersonBehaviour>();
                    else
                        m_charList2.Clear();

                    foreach (PersonBehaviour person in m_peopleManager.PeopleList)
                    {
                        bool add = true;
                        // Skip anyone already recorded as a partner, so each couple is listed
                        // once. For partners A and B met in that order, A goes into list 1 and B
                        // into list 2, and B is skipped when reached.
                        foreach (PersonBehaviour addedPartner in m_charList2)
                        {
                            if (person == addedPartner)
                                add = false;
                        }

                        if (add && person.RelationshipStatus == PersonBehaviour.Relationship.PARTNER && person.Partner != null)
                        {
                            m_charList1.Add(person);
                            m_charList2.Add(person.Partner);
                        }
                    }

                    m_unavailableLabel.gameObject.SetActive(false);
                    m_noCouplesLabel.gameObject.SetActive(m_charList1.Count == 0);

                    // Buttons stack downward from the template's height, each one lower by the
                    // sprite height of the button above it.
                    float yPos = m_listButton.transform.localPosition.y;

                    for (int i = 0; i < m_charList1.Count; i++)
                    {
                        string label = m_charList1[i].Forename + " and " + m_charList2[i].Forename;

                        GameObject objButton = NGUITools.AddChild(m_scrollView.gameObject, m_listButton.gameObject);
                        objButton.SetActive(true);

                        objButton.transform.localPosition = new Vector3(0.0f, yPos, 0.0f);
                        objButton.transform.Find("ItemLabel").GetComponent<UILabel>().text = label;

                        CoupleListButton button = objButton.GetComponent<CoupleListButton>();
                        // Links the button to index i of both lists.
                        button.ButtonID = i;
                        m_list.Add(button);

                        yPos -= objButton.GetComponent<UISprite>().height;

                        CharacterData data1 = m_charList1[i].CharData;
                        CharacterData data2 = m_charList2[i].CharData;

                        bool showBrigettaButton = false;
                        // The baby icon shows when one partner is female and under 50 and the
                        // other is male. For example, a 49-year-old female in list 2 with a male
                        // in list 1 passes the second clause.
                        if ( ( !data1.isMale && data2.isMale && m_charList1[i].AgeYears < 50.0f )
                            || ( !data2.isMale && data1.isMale && m_charList2[i].AgeYears < 50.0f ) )
                        {
                            showBrigettaButton = true;
                        }

                        button.SetBabyIconVisible( showBrigettaButton );
                    }

                    if (m_list.Count > 0)
                    {
                        // Preselect the first couple and disable its button as the selection mark.
                        // This lets OK work at once and gives SelectCouple a previous button to
                        // re-enable.
                        m_selectedButton = m_list[0];
                        m_selectedButton.GetComponent<UIButton>().isEnabled = false;
                    }
                }
            }
            else
            {
                m_unavailableLabel.gameObject.SetActive(false);
                m_noCouplesLabel.gameObject.SetActive(true);
            }

            // Drop any pending exit hook so the finish of the opening tween does not hide the
            // screen.
            m_screenTween.RemoveOnFinished(m_exitCB);
            m_screenTween.PlayForward();

            m_faderOffsetTween.PlayForward();
            m_faderColourTween.PlayForward();

        }
        else
        {
            foreach (CoupleListButton button in m_list)
            {
                NGUITools.Destroy(button.gameObject);
            }
            m_list.Clear();
            m_selectedButton = null;
        }
    }

    public void SelectCouple(CoupleListButton buttonClicked)
    {
        // Needs a current selection, which exists whenever a button was built. The old button is
        // re-enabled and the clicked one disabled to show it is chosen.
        m_selectedButton.GetComponent<UIButton>().isEnabled = true;
        m_selectedButton = buttonClicked;
        m_selectedButton.GetComponent<UIButton>().isEnabled = false;
    }
}
