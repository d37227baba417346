/*
 * Drives a modal tip panel. Show picks a header, tip text and sprite for a tutorial, marks it as
 * seen in the saved profile and plays the slide-in and fader tweens forward. A second Show
 * overload maps objective criteria onto tutorial types. Closing plays the same three tweens in
 * reverse and hooks ExitScreen onto the screen tween's finish, so the object is deactivated only
 * once the slide-out completes. Awake caches child widgets by hierarchy path, and Show relies on
 * that cache being filled before it writes text.
 */
using UnityEngine;

public class TutorialOverlay : MonoBehaviour
{
    /// <summary>
    /// Members are numbered from 0 in order, and Show casts a value to int to index the profile's
    /// tutorialsSeen flags, so reordering or inserting members shifts which flag each tutorial
    /// sets. NUM_TUTORIALTYPES has no text of its own and falls to Show's default case.
    /// </summary>
    public enum TutorialType
    {
        OBJECTIVES_BUTTONS = 0,
        CONNECTING_ROOMS,
        ASSIGNING_STAFF,
        STRUCTURAL_TILES,
        PLACING_ROOMS,
        INCREASING_POPULATION,
        MINING,
        STARTING_RELATIONSHIPS,
        NAVIGATION,
        MINEFIELD,
        PRIVATE_TIME,
        PASSAGE_OF_TIME,
        NUM_TUTORIALTYPES
    }

    /// <summary>
    /// Fetched in Awake and fetched again in Show when still null, since Show can be called while
    /// the object is inactive and Awake has not yet run.
    /// </summary>
    UIManager m_uiManager;
    UILabel m_headerLabel;
    UILabel m_tipLabel;
    UISprite m_tutorialImage;

    TweenPosition m_screenTween;
    TweenPosition m_faderOffsetTween;
    TweenColor m_faderColourTween;
    EventDelegate m_exitCB;

    /// <summary>
    /// Looks up children by fixed path names, so if a child is renamed or moved, Find returns null
    /// and the GetComponent call throws. The exit delegate is bound by the method name string, so
    /// renaming ExitScreen breaks closing without a compile error. Both fader tweens live on the
    /// same Fader child and are driven in step with the screen tween.
    /// </summary>
    void Awake()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_headerLabel = transform.Find("HeaderLabel").GetComponent<UILabel>();
        m_tipLabel = transform.Find("TipLabel").GetComponent<UILabel>();
        m_tutorialImage = transform.Find("BoxSprite/ImageSprite").GetComponent<UISprite>();
        m_screenTween = GetComponent<TweenPosition>();
        m_exitCB = new EventDelegate(this, "ExitScreen");
        m_faderOffsetTween = transform.Find("Fader").GetComponent<TweenPosition>();
        m_faderColourTween = transform.Find("Fader").GetComponent<TweenColor>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reverses all three tweens to slide the panel out and clear the fader. Registering m_exitCB
    /// here, rather than deactivating at once, keeps the object alive until the screen tween
    /// finishes its reverse play.
    /// </summary>
    void OnCloseButton()
    {
        m_screenTween.PlayReverse();
        m_faderOffsetTween.PlayReverse();
        m_faderColourTween.PlayReverse();
        m_screenTween.SetOnFinished(m_exitCB);
    }

    /// <summary>
    /// Called by NGUI through m_exitCB when the reversed screen tween finishes.
    /// </summary>
    void ExitScreen()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps an objective's criterion to the tutorial that explains it. Several criteria share one
    /// tutorial; for example, HAVE_WORKERS, UNEMPLOYMENT and HAVE_STUDENTS all open
    /// ASSIGNING_STAFF. Any criterion without a case shows nothing and marks nothing seen.
    /// </summary>
    public void Show(ObjectiveCriterion.CriterionType criterionType)
    {
        switch (criterionType)
        {
            case ObjectiveCriterion.CriterionType.CONNECT_2ROOMS:
                Show(TutorialType.CONNECTING_ROOMS);
                break;
            case ObjectiveCriterion.CriterionType.HAVE_WORKERS:
                Show(TutorialType.ASSIGNING_STAFF);
                break;
            case ObjectiveCriterion.CriterionType.HAVE_ROOMS:
                Show(TutorialType.PLACING_ROOMS);
                break;
            case ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS:
                Show(TutorialType.STARTING_RELATIONSHIPS);
                break;
            case ObjectiveCriterion.CriterionType.PROBES_ABROAD:
                Show(TutorialType.NAVIGATION);
                break;
            case ObjectiveCriterion.CriterionType.ARRANGE_DATE:
                Show(TutorialType.STARTING_RELATIONSHIPS);
                break;
            case ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE:
                Show(TutorialType.PRIVATE_TIME);
                break;
            case ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION:
                Show(TutorialType.NAVIGATION);
                break;
            case ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED:
                Show(TutorialType.NAVIGATION);
                break;
            case ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME:
                Show(TutorialType.MINEFIELD);
                break;
            case ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT:
                Show(TutorialType.PRIVATE_TIME);
                break;
            case ObjectiveCriterion.CriterionType.UNEMPLOYMENT:
                Show(TutorialType.ASSIGNING_STAFF);
                break;
            case ObjectiveCriterion.CriterionType.HAVE_STUDENTS:
                Show(TutorialType.ASSIGNING_STAFF);
                break;
        }
    }

    /// <summary>
    /// Shows nothing, and leaves the seen flag untouched, when tutorials are disabled in settings
    /// or while the intro overlay is active.
    /// </summary>
    public void Show(TutorialType tutorialType)
    {
        if (m_uiManager == null)
        {
            m_uiManager = Camera.main.GetComponent<UIManager>();
        }
        if (SaveManager.SettingsDataVal.tutorialsEnabled)
        {
            if (!m_uiManager.introOverlay.gameObject.activeSelf)
            {
                // Activating first matters. If the object has never been active, Unity runs Awake
                // now, filling the label, sprite and tween fields that the switch and tween calls
                // below dereference.
                gameObject.SetActive(true);

                switch (tutorialType)
                {
                    case TutorialType.OBJECTIVES_BUTTONS:
                        m_tutorialImage.spriteName = "objectivebuttons";
                        m_headerLabel.text = "Getting Started";
                        m_tipLabel.text = "Welcome to your Generation Ship!\n\nTo get started why not take a look at the objectives that appear on the left side of the screen.";
                        break;
                    case TutorialType.CONNECTING_ROOMS:
                        m_tutorialImage.spriteName = "connectingrooms";
                        m_headerLabel.text = "Connecting Rooms";
                        m_tipLabel.text = "Empty rooms can be moved next to eachother to connect them.\n\nDeck tiles purchased from the shop can also be placed between rooms to connect them.";
                        break;
                    case TutorialType.ASSIGNING_STAFF:
                        m_tutorialImage.spriteName = "assigningstaff";
                        m_headerLabel.text = "Assigning Staff";
                        m_tipLabel.text = "Many rooms require staff to fully operate. Assign colonists to a job by first selecting them then pressing the Assign button. You can then choose an available room.";
                        break;
                    case TutorialType.STRUCTURAL_TILES:
                        m_tutorialImage.spriteName = "structuretiles";
                        m_headerLabel.text = "Placing Structual Tiles";
                        m_tipLabel.text = "Structural tiles are the foundation of your ship.\n\nConnecting them to existing structural tiles extends the area you can build on.";
                        break;
                    case TutorialType.PLACING_ROOMS:
                        m_tutorialImage.spriteName = "placingrooms";
                        m_headerLabel.text = "Placing Rooms";

                        m_tipLabel.text = "To place rooms within the ship we require a free structural tile to " +
                            "\"anchor\" the centre of the room. More structural tiles can be bought from the shop to expand your available contruction space.";
                        break;
                    case TutorialType.INCREASING_POPULATION:
                        m_tutorialImage.spriteName = "increasepopulation";
                        m_headerLabel.text = "Population";
                        m_tipLabel.text = "Inreasing the population of your ship will lead to increasing the ship's grade and unlocking further facilities.\n\nThe easiest way to do this is by reviving colonists at the stasis chamber.";
                        break;
                    case TutorialType.MINING:
                        m_tutorialImage.spriteName = "mining";
                        m_headerLabel.text = "Starcoin Mining";
                        m_tipLabel.text = "Starcoin mines are where you can generate starcoins, the currency used to purchase structures from the shop.\n\nAssign staff and look out for the coin indicator to appear ready for collection.";
                        break;
                    case TutorialType.STARTING_RELATIONSHIPS:
                        m_tutorialImage.spriteName = "arrangingdates";
                        m_headerLabel.text = "Dating";
                        m_tipLabel.text = "Our colonists can be a little shy. Introduce them by arranging dates between suitable matches at the music club.\n\nSelect the music club and find the Dating button to access the dating screen.";
                        break;
                    case TutorialType.NAVIGATION:
                        m_tutorialImage.spriteName = "navigation";
                        m_headerLabel.text = "Navigation";
                        m_tipLabel.text = "Access navigation by selecting the bridge and pressing the Navigate button. When the engine room is staffed you can turn the ship. When an object is in range you can send a probe to retrieve it: but only while the bridge is staffed.";
                        break;
                    case TutorialType.MINEFIELD:
                        m_tutorialImage.spriteName = "minefield";
                        m_headerLabel.text = "Starcoin Minefield";
                        m_tipLabel.text = "Access the Minefield game from your starcoin mine. Entry costs 10 starcoins and each game gives the chance to win up to 50 coins. Be careful: if you uncover a mine you will lose your coins for that game. Press Collect to play it safe.";
                        break;
                    case TutorialType.PRIVATE_TIME:
                        m_tutorialImage.spriteName = "privatetime";
                        m_headerLabel.text = "Developing Relationships";
                        m_tipLabel.text = "Install a private quarters to book couples in for a little private time.\n\nThe use of this room can result in a pregnancy leading to a young new colonist!";
                        break;
                    case TutorialType.PASSAGE_OF_TIME:
                        m_tutorialImage.spriteName = "increasepopulation";
                        m_headerLabel.text = "The Passage of Time";
                        m_tipLabel.text = "In Generation Ship time passes continuosly at a rate of one game year per two real hours. Time continues to pass when you are not playing the game. There is no rush.";
                        break;
                    // Blanks both texts but leaves the sprite as whatever the previously shown
                    // tutorial set.
                    default:
                        m_headerLabel.text = string.Empty;
                        m_tipLabel.text = string.Empty;
                        break;
                }

                // Marked seen and a save requested every time a tutorial is shown, including
                // repeats of one already seen.
                SaveManager.ProfileData.tutorialsSeen[(int)tutorialType] = true;
                SaveManager.RequestSaveProfile(false);

                // Clears the exit callback left by a previous close. Without this, the forward
                // tween finishing would call ExitScreen and hide the panel right after it appears.
                m_screenTween.RemoveOnFinished(m_exitCB);
                m_screenTween.PlayForward();
                m_faderOffsetTween.PlayForward();
                m_faderColourTween.PlayForward();
            }
        }
    }
}
