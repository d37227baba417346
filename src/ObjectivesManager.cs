/*
 * Tracks a small set of player objectives described in an XML text asset, keeps up to three of
 * them active in numbered slots, and marks their criteria met as the game reports events. Start
 * parses the XML into a master list, restores finished and active ids from the saved profile,
 * re-checks the restored objectives against the current ship state and fills any empty slots.
 * Other code reports events through ProcessObjectiveEvent, which maps each event to one or two
 * criterion types. ProcessObjectiveCompletion sends each type to a checker that walks the active
 * slots, sets matching completion criteria and asks each objective to update its own completion.
 * AwardObjectiveReward pays out a slot, records it as finished, closes gaps, refills the slots and
 * writes the slot ids back to the profile.
 */
using UnityEngine;

public class ObjectivesManager : MonoBehaviour {

    /// <summary>
    /// Sizes the slot array and bounds every slot loop in this class; AwardObjectiveReward indexes
    /// the saved profile array up to this bound, so that array must be at least this long, which
    /// the three-entry default written in Start provides.
    /// </summary>
    public const int MAX_ACTIVE_QUESTS = 3;

    /// <summary>
    /// Events reported by other code through ProcessObjectiveEvent; each one is mapped there to the
    /// criterion types it can affect, and NUM_EVENTS has no case of its own, so passing it does
    /// nothing.
    /// </summary>
    public enum ObjectiveEvent
    {
        /// <summary>
        /// Starting at zero makes the real events run from 0 to 12, so NUM_EVENTS ends up as 13,
        /// the number of real events.
        /// </summary>
        TILE_MADE_PATHABLE      = 0,
        ASSIGN_JOB,
        ADD_ROOM,
        NEW_COLONIST,
        ARRANGE_DATE,
        NEW_RELATIONSHIP,
        ARRANGE_PRIVATE,
        ACCESS_NAVIGATION,
        PROBE_IS_DEPLOYED,
        PROBE_RETURNED,
        MINEFIELD_GAME_END,
        BABY_BORN,              // included this so that the user doesn't have to wait 12 hrs for a single BABY BORN objective to pop
        CHILD_START_LESSON,     // same logic as idea up there
        NUM_EVENTS
    }

    /// <summary>
    /// Must contain an element named Objectives whose children describe one objective each;
    /// LoadFromXML reads only the first such element.
    /// </summary>
    public TextAsset objectivesXML;

    /// <summary>
    /// Sibling components fetched in Awake; GetComponent gives null when a component is absent, and
    /// of these only m_spaceObjectsManager is null-checked, in ProcessProbesAbroadCriterion.
    /// </summary>
    ShipManager m_shipManager;
    UIManager m_uiManager;
    PeopleManager m_peopleManager;
    SpaceObjectsManager m_spaceObjectsManager;
    /// <summary>
    /// Master list in XML order; ActivateNewObjective takes the first eligible entry, so the order
    /// in the asset sets activation priority. The slots hold the same instances, so flags set
    /// through a slot are seen here too.
    /// </summary>
    System.Collections.Generic.List<Objective> m_objectives;
    /// <summary>
    /// Length MAX_ACTIVE_QUESTS, with null meaning an empty slot; ActivateNewObjective fills the
    /// first empty slot it is allowed to use and AwardObjectiveReward shifts objectives forward to
    /// close gaps.
    /// </summary>
    Objective[] m_activeObjectives;

	// Use this for initialization
	void Awake ()
	{
        // Unity calls Awake on these objects before any Start runs, so the references are in place
        // when Start uses m_uiManager.osd.
        m_shipManager = GetComponent<ShipManager>();
        m_uiManager = GetComponent<UIManager>();
        m_peopleManager = GetComponent<PeopleManager>();
        m_spaceObjectsManager = GetComponent<SpaceObjectsManager>();
    }

    void Start()
    {
        // Until this runs m_activeObjectives is null, which ProcessObjectiveEvent checks, so
        // events reported before Start are ignored.
        m_objectives = new System.Collections.Generic.List<Objective>();
        m_activeObjectives = new Objective[MAX_ACTIVE_QUESTS];

        // Must come before the profile loops, because GetObjectiveFromID searches m_objectives and
        // finds nothing while it is empty.
        LoadFromXML();

        // set all completed ones from profile to complete
        foreach (int id in SaveManager.ProfileData.finishedObjectives) {
            // GetObjectiveFromID returns null for an unknown id and the result is used directly,
            // so every saved finished id must still exist in the XML.
            GetObjectiveFromID(id).completed = true;
        }

        // A profile with no active list gets three empty slots, which AwardObjectiveReward writes.
        if (SaveManager.ProfileData.activeObjectives == null) {
            SaveManager.ProfileData.activeObjectives = new int[]{-1, -1, -1};
        }

        // take all active ones from profile and activate those
        foreach (int id in SaveManager.ProfileData.activeObjectives) {
            if (id > -1) {
                // Every saved active objective is flagged before any empty slot is filled below,
                // so ActivateNewObjective's search cannot pick one that a later slot is about to
                // restore. With a saved list of -1, 7, -1, objective 7 is already excluded when
                // slot 0 is filled.
                GetObjectiveFromID(id).activated = true;
            }
        }

        // for each active objective
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            // Stays -1 when the saved array has no entry at index i.
            int id = -1;
            // The saved array may be shorter than three entries; missing entries count as -1 and
            // the slot gets a fresh objective.
            if (SaveManager.ProfileData.activeObjectives.Length > i) {
                id = SaveManager.ProfileData.activeObjectives[i];
            }

            // A restored objective is re-checked against the current state: each of its completion
            // criterion types is dispatched with viaTrigger false, so state-based criteria are
            // evaluated again and trigger-based ones (date, private, navigation, minefield) are
            // not set by this pass.
            if (id > -1) {
                // just put the active objectives in
                m_activeObjectives[i] = GetObjectiveFromID(id);

                // process their completion
                foreach (ObjectiveCriterion crit in m_activeObjectives[i].completionCriteria) {
                    // Each call walks every filled slot, not just slot i, so earlier slots are
                    // checked again; a type listed twice in one objective is dispatched twice.
                    ProcessObjectiveCompletion(crit.criterionType, false);
                }
                // The checkers already call ProcessCompletion on filled slots, but an objective
                // whose criteria are all trigger-based makes no checker run, so this call is the
                // only evaluation it gets at load time.
                m_activeObjectives[i].ProcessCompletion();
            }
            else {
                // activate new objective
                ActivateNewObjective();
            }
        }

        // Called once, after all three slots have been restored or filled.
        m_uiManager.osd.RefreshObjectiveButtons();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Builds one Objective per child node of the first Objectives element. Each objective's child
    /// elements are matched by exact name: id, subject, text, activateWhen or completedWhen
    /// (criteria lists) and rewards; other names are skipped. int.Parse and Enum.Parse throw on
    /// text they cannot read, which stops the whole load.
    /// </summary>
    void LoadFromXML()
    {
        System.Xml.XmlDocument objectivesXMLFile = new System.Xml.XmlDocument();
        // With no resolver, external resources the document refers to are not fetched while
        // parsing.
        objectivesXMLFile.XmlResolver = null;
        objectivesXMLFile.LoadXml(objectivesXML.text);

        System.Xml.XmlNodeList objectives = objectivesXMLFile.GetElementsByTagName("Objectives");
        // Only the first Objectives element is read; any later ones in the asset are skipped.
        System.Xml.XmlNodeList listObjectives = objectives[0].ChildNodes;

        // for each object
        foreach (System.Xml.XmlNode objective in listObjectives) {

            Objective thisObjective = new Objective();
            System.Xml.XmlNodeList objectiveData = objective.ChildNodes;

            // Names are compared case-sensitively; a repeated element overwrites the earlier value
            // for id, subject, text and coins, while criteria accumulate.
            foreach (System.Xml.XmlNode dataHeader in objectiveData) {
           
                if (dataHeader.Name == "id") {
                    // GetObjectiveFromID returns the first match, so if two objectives share an id
                    // the later one cannot be looked up.
                    thisObjective.id = int.Parse(dataHeader.InnerText);
                }
                else if (dataHeader.Name == "subject") {
                    thisObjective.subjectText = dataHeader.InnerText;
                }
                else if (dataHeader.Name == "text") {
                    thisObjective.descText = dataHeader.InnerText;
                }
                else if (dataHeader.Name == "activateWhen" || dataHeader.Name == "completedWhen") {

                    // Both criteria sections share one parser; the header name decides whether
                    // each accepted criterion goes to activationCriteria or completionCriteria.
                    System.Xml.XmlNodeList criteria = dataHeader.ChildNodes;

                    foreach (System.Xml.XmlNode crit in criteria) {

                        // A fresh criterion per child element; it is added only when its branch
                        // accepts it, and an element name none of the branches knows is dropped
                        // without a log.
                        ObjectiveCriterion newCriterion = new ObjectiveCriterion();

                        if (crit.Name == "roomConnectionExists") {

                            // Collects room elements in document order; the checkers treat index 0
                            // and index 1 as the two ends of the connection.
                            var rooms = new System.Collections.Generic.List<ShopManager.ShopID>();

                            System.Xml.XmlNodeList conditions = crit.ChildNodes;
                            foreach (System.Xml.XmlNode condition in conditions) {
                                if (condition.Name == "room") {
                                    // Enum.Parse is case-sensitive here and throws on a name that
                                    // is not in ShopManager.ShopID.
                                    rooms.Add( (ShopManager.ShopID)System.Enum.Parse(typeof(ShopManager.ShopID), condition.InnerText) );
                                }
                            }

                            // Exactly two rooms are needed because the checkers read indices 0 and
                            // 1; one or three rooms log an error and the criterion is dropped.
                            if (rooms.Count == 2) {
                                newCriterion.criterionType = ObjectiveCriterion.CriterionType.CONNECT_2ROOMS;
                                newCriterion.shopIDVars = rooms;

                                if (dataHeader.Name == "activateWhen") {
                                    thisObjective.activationCriteria.Add(newCriterion);
                                }
                                else {
                                    thisObjective.completionCriteria.Add(newCriterion);
                                }
                            }
                            else {
                                Debug.LogError("connect rooms objective criterion does not specify 2 rooms");
                            }
                        }
                        else if (crit.Name == "numWorkers") {

                            // The first child element sets both values: its name picks the job and
                            // its text the count, so a numWorkers element with miners set to 2
                            // yields MINER and 2. An unrecognised name leaves jobVar at its
                            // default but still reads the count.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.HAVE_WORKERS;

                            System.Xml.XmlNodeList conditions = crit.ChildNodes;
                            foreach (System.Xml.XmlNode condition in conditions) {

                                if (condition.Name == "navigators") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.NAVIGATOR;
                                }
                                else if (condition.Name == "engineers") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.ENGINEER;
                                }
                                else if (condition.Name == "miners") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.MINER;
                                }
                                else if (condition.Name == "performers") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.PERFORMER;
                                }
                                else if (condition.Name == "teachers") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.TEACHER;
                                }
                                else if (condition.Name == "researchers") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.RESEARCHER;
                                }
                                else if (condition.Name == "any") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.UNSPECIFIED;
                                }
                                else if (condition.Name == "unemployed") {
                                    newCriterion.jobVar = PersonBehaviour.CrewJob.UNEMPLOYED;
                                }

                                // Parses the text of that first child whatever its name, so a
                                // non-numeric value throws and stops the load.
                                newCriterion.numVal = int.Parse(condition.InnerText);

                                // Adding happens inside the loop, so a numWorkers element with no
                                // children adds no criterion and reaches the error below with
                                // numVal still zero.
                                if (dataHeader.Name == "activateWhen") {
                                    thisObjective.activationCriteria.Add(newCriterion);
                                }
                                else {
                                    thisObjective.completionCriteria.Add(newCriterion);
                                }
                                // Ends the loop after the first child element; any further job
                                // elements inside the same numWorkers are ignored.
                                break;  // the above will only go once
                            }

                            // Also fires for an explicit count of 0, in which case the criterion
                            // has already been added above.
                            if (newCriterion.numVal == 0) {
                                Debug.LogError("assigned workers objective criterion failed to specify workers");
                            }
                        }
                        else if (crit.Name == "haveRooms") {

                            // Takes a count and one or more room types; the checkers compare the
                            // count against rooms of the type at index 0 only, so listing two room
                            // types still checks just the first.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.HAVE_ROOMS;

                            int numRooms = 0;
                            // Keeps the most recent parsed room; the value actually used later is
                            // the list in shopIDVars.
                            ShopManager.ShopID requiredRoom = ShopManager.ShopID.NO_ITEM;

                            System.Xml.XmlNodeList conditions = crit.ChildNodes;
                            foreach (System.Xml.XmlNode condition in conditions) {

                                if (condition.Name == "numRooms") {
                                    numRooms = int.Parse(condition.InnerText);
                                    newCriterion.numVal = numRooms;
                                }
                                else if (condition.Name == "room") {
                                    requiredRoom = (ShopManager.ShopID)System.Enum.Parse(typeof(ShopManager.ShopID), condition.InnerText);
                                    // The list is created lazily on the first room element, so a
                                    // haveRooms element without any room element adds nothing to
                                    // shopIDVars.
                                    if (newCriterion.shopIDVars == null) {
                                        newCriterion.shopIDVars = new System.Collections.Generic.List<ShopManager.ShopID>();
                                    }
                                    newCriterion.shopIDVars.Add(requiredRoom);
                                }
                            }

                            // Both a non-zero count and at least one room are needed for the
                            // criterion to be kept; otherwise it is logged and dropped.
                            if (newCriterion.numVal == 0 || newCriterion.shopIDVars.Count == 0) {
                                Debug.LogError("have room criterion does not correctly specify room");
                            }
                            else if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "shipRank") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.SHIP_RANK;
                            // The whole text is the minimum rank; ProcessShipRankCriterion
                            // compares it with ProgressionManager.TotalGrade using
                            // greater-or-equal.
                            newCriterion.numVal = int.Parse(crit.InnerText);

                            // A rank of 0 is rejected, so the lowest usable rank value is 1.
                            if (newCriterion.numVal == 0) {
                                Debug.LogError("ship rank criterion does not correctly specify a valid rank");
                            }
                            else if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "arrangeDate") {

                            // Carries no data; in completion criteria it is met only when
                            // ProcessObjectiveEvent receives ARRANGE_DATE.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.ARRANGE_DATE;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "haveRelationships") {

                            // numVal counts couples, and relationshipVar stays SINGLE when no
                            // relationship element is given. A count of 2 needs at least 4 people
                            // with that status once the checker halves the head count.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS;

                            int numRelationships = 0;
                            PersonBehaviour.Relationship requiredRelationship = PersonBehaviour.Relationship.SINGLE;

                            System.Xml.XmlNodeList conditions = crit.ChildNodes;
                            foreach (System.Xml.XmlNode condition in conditions) {

                                if (condition.Name == "numRelationships") {
                                    numRelationships = int.Parse(condition.InnerText);
                                    newCriterion.numVal = numRelationships;
                                }
                                else if (condition.Name == "relationship") {
                                    requiredRelationship = (PersonBehaviour.Relationship)System.Enum.Parse(typeof(PersonBehaviour.Relationship), condition.InnerText);
                                    newCriterion.relationshipVar = requiredRelationship;
                                }
                            }

                            // Only the count is validated; an omitted relationship element still
                            // yields a kept criterion using SINGLE.
                            if (newCriterion.numVal == 0) {
                                Debug.LogError("have relationships criterion does not specify number of relationships required");
                            }
                            else if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "objectiveCompleted") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.COMPLETED_OBJECTIVE;
                            // Here numVal holds an objective id, not a count, and the checkers
                            // look it up with GetObjectiveFromID, so it must name an objective
                            // present in the XML.
                            newCriterion.numVal = int.Parse(crit.InnerText);

                            // No zero check on this branch, so an id of 0 is accepted.
                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "arrangePrivate") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "accessNavigation") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "probesAbroad") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.PROBES_ABROAD;
                            // Minimum number of probes deployed at the time of the check; a value
                            // of 0 is accepted here.
                            newCriterion.numVal = int.Parse(crit.InnerText);

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "probeEverDeployed") {

                            // Carries no data; the checker reads the FirstProbeDeployed flag of
                            // SpaceObjectsManager.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "finishMinefieldGame") {

                            // Carries no data; in completion criteria it is met only when
                            // ProcessObjectiveEvent receives MINEFIELD_GAME_END.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "haveBabyOrChild") {

                            // Carries no data; met while any child exists or any person has the
                            // WITH_BABY status.
                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT;

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "unemployment") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.UNEMPLOYMENT;
                            // Unlike the other counts this is a maximum: the checker passes when
                            // unemployed staff number at most this value, so 0 means no one
                            // unemployed.
                            newCriterion.numVal = int.Parse(crit.InnerText);

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                        else if (crit.Name == "haveStudents") {

                            newCriterion.criterionType = ObjectiveCriterion.CriterionType.HAVE_STUDENTS;
                            // Minimum number of children whose current activity is STUDYING.
                            newCriterion.numVal = int.Parse(crit.InnerText);

                            if (dataHeader.Name == "activateWhen") {
                                thisObjective.activationCriteria.Add(newCriterion);
                            }
                            else {
                                thisObjective.completionCriteria.Add(newCriterion);
                            }
                        }
                    }
                }
                else if (dataHeader.Name == "rewards") {

                    // Only coins is read; any other reward element is skipped and a repeated coins
                    // element overwrites the earlier value.
                    System.Xml.XmlNodeList rewards = dataHeader.ChildNodes;
                    foreach (System.Xml.XmlNode reward in rewards) {
                    
                        if (reward.Name == "coins") {
                            thisObjective.coinReward = int.Parse(reward.InnerText);
                        }
                    }
                }
            }

            // Added whatever fields were found, so an objective element with no id still takes a
            // place in the search order.
            m_objectives.Add(thisObjective);
        }
    }

    /// <summary>
    /// Picks the first objective in XML order that is neither completed nor activated and whose
    /// activation criteria all hold, then puts it in the first empty slot among the slots unlocked
    /// so far. When no slot in that range is empty the chosen objective is left unactivated and the
    /// call changes nothing.
    /// </summary>
    public void ActivateNewObjective()
    {
        Objective objectiveToActivate = null;

        // search for the first objective that can be activated from the list of objectives
        foreach (Objective objective in m_objectives) {
            if (!objective.completed && !objective.activated && GetCanActivateObjective(objective)) {
                objectiveToActivate = objective;
                break;
            }
        }

        if (objectiveToActivate != null) {

            bool doneActive = false;
            // Unlocked slots grow with the finished count: 0 finished objectives allow only slot
            // 0, 1 allows slots 0 and 1, and 2 or more allow all three.
            for (int i = 0; i < Mathf.Min(MAX_ACTIVE_QUESTS, SaveManager.ProfileData.finishedObjectives.Count+1); i++) {

                Objective activeObjective = m_activeObjectives[i];

                // doneActive stops a second slot being filled, so each call activates at most one
                // objective; the loop keeps running but does nothing further.
                if ( !doneActive && activeObjective == null) {
                    m_activeObjectives[i] = objectiveToActivate;
                    // Marking it activated keeps later calls, including the others in
                    // AwardObjectiveReward's refill loop, from picking the same objective again.
                    objectiveToActivate.activated = true;

                    // process every completion criterion - most of them will be 'false'
                    foreach (ObjectiveCriterion crit in objectiveToActivate.completionCriteria) {
                        // Checks the new objective at once with viaTrigger false, so state that
                        // already satisfies it counts immediately, while trigger-based criteria
                        // wait for their event.
                        ProcessObjectiveCompletion(crit.criterionType, false);
                    }

                    doneActive = true;
                }
            }
        }
        else {
            Debug.Log ("Tried to activate a new objective but none left!");
        }
    }

    // called only from within the class
    void ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType objCriterionToProcess, bool viaTrigger)
    {
        // State-based types are re-evaluated whatever viaTrigger says, because the current game
        // state can be read at any time. Trigger-based types have nothing to read, so they are set
        // only when viaTrigger is true, that is, when the event itself has just happened.
        switch (objCriterionToProcess) {

            case ObjectiveCriterion.CriterionType.CONNECT_2ROOMS:
                ProcessRoomConnectionCriterion();
                break;
            case ObjectiveCriterion.CriterionType.HAVE_WORKERS:
                ProcessStaffNumberCriterion();
                break;
            case ObjectiveCriterion.CriterionType.HAVE_ROOMS:
                ProcessRoomNumberCriterion();
                break;
            case ObjectiveCriterion.CriterionType.SHIP_RANK:
                ProcessShipRankCriterion();
                break;
            case ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS:
                ProcessRelationshipsCriterion();
                break;
            case ObjectiveCriterion.CriterionType.COMPLETED_OBJECTIVE:
                ProcessObjectiveCompletedCriterion();
                break;
            case ObjectiveCriterion.CriterionType.PROBES_ABROAD:
                ProcessProbesAbroadCriterion();
                break;
            case ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED:
                ProcessProbeEverDeployedCriterion();
                break;
            case ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT:
                ProcessBabyOrChildCriterion();
                break;
            case ObjectiveCriterion.CriterionType.UNEMPLOYMENT:
                ProcessUnemploymentCriterion();
                break;
            case ObjectiveCriterion.CriterionType.HAVE_STUDENTS:
                ProcessStudentsCriterion();
                break;

            // trigger based events below

            case ObjectiveCriterion.CriterionType.ARRANGE_DATE:
                // Skipped on the false calls from Start and ActivateNewObjective, so an objective
                // cannot complete a trigger criterion simply by being activated.
                if (viaTrigger) {
                    ProcessTriggerCriterion(ObjectiveCriterion.CriterionType.ARRANGE_DATE);
                }
                break;
            case ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE:
                if (viaTrigger) {
                    ProcessTriggerCriterion(ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE);
                }
                break;
            case ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION:
                if (viaTrigger) {
                    ProcessTriggerCriterion(ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION);
                }
                break;
            case ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME:
                if (viaTrigger) {
                    ProcessTriggerCriterion(ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME);
                }
                break;
            // Types without a case here are ignored.
            default:
                break;
        }
    }

    /// <summary>
    /// For each filled slot and each CONNECT_2ROOMS criterion, searches pairs of rooms of the two
    /// types for a path and stops at the first connected pair. Along the way it updates each
    /// visited room's connected-to-quarters flag. In this method criteria are set true and never
    /// cleared, so a later disconnection does not undo them.
    /// </summary>
    void ProcessRoomConnectionCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.CONNECT_2ROOMS) {

                        // Relies on LoadFromXML keeping only criteria of this type with exactly
                        // two room types.
                        ShopManager.ShopID shop1 = criterion.shopIDVars[0];
                        ShopManager.ShopID shop2 = criterion.shopIDVars[1];
                        bool bConnected = false;

                        System.Collections.Generic.List<RoomBehaviour> shop1Rooms = m_shipManager.GetAllRoomsOfType(shop1);
                        System.Collections.Generic.List<RoomBehaviour> shop2Rooms = m_shipManager.GetAllRoomsOfType(shop2);
                        foreach ( RoomBehaviour thisShop1Room in shop1Rooms ) {
                            // Each visited room is reset first and only the connected pair found
                            // below is set true, so a room visited without a path to the other
                            // type ends up false.
                            thisShop1Room.SetConnectedToQuarters(false);

                            TileBehaviour thisShop1Tile = thisShop1Room.AnchorTile;
                            // Falls back to another tile of the same room when the anchor tile
                            // cannot be walked on, so path finding starts from a reachable tile.
                            if (!thisShop1Tile.Pathable) {
                                thisShop1Tile = thisShop1Room.GetAnyPathableTile();
                            }
                            foreach (RoomBehaviour thisShop2Room in shop2Rooms) {
                                thisShop2Room.SetConnectedToQuarters(false);

                                TileBehaviour thisShop2Tile = thisShop2Room.AnchorTile;
                                if (!thisShop2Tile.Pathable) {
                                    thisShop2Tile = thisShop2Room.GetAnyPathableTile();
                                }

                                // A non-empty path list is taken as proof the two rooms are
                                // connected; an empty list means no route between the two tiles.
                                if (m_shipManager.GetPathFromTileToTile( thisShop1Tile, thisShop2Tile ).Count > 0) {

                                    bConnected = true;

                                    // label quarters as connected if the other room is connected to it
                                    if (thisShop1Room.shopID == ShopManager.ShopID.ROOM_SLEEPING) {
                                        thisShop2Room.SetConnectedToQuarters(true);
                                    }
                                    else if (thisShop2Room.shopID == ShopManager.ShopID.ROOM_SLEEPING) {
                                        thisShop1Room.SetConnectedToQuarters(true);
                                    }

                                    break;
                                }
                            }

                            // Leaves the outer loop too once a pair is found, so remaining rooms
                            // of the first type are neither reset nor checked.
                            if (bConnected) {
                                break;
                            }
                        }

                        if (bConnected) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                // The slot index tells the on-screen display which slot to flag; a completed
                // objective stays in its slot until AwardObjectiveReward clears it, so later
                // checks can show the notification again.
                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each HAVE_WORKERS criterion when the staff count for its job reaches the required
    /// number; jobVar UNSPECIFIED, from the any element, is passed to GetNumStaffWithJob unchanged.
    /// </summary>
    void ProcessStaffNumberCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.HAVE_WORKERS) {

                        PersonBehaviour.CrewJob job = criterion.jobVar;
                        int numRequired = criterion.numVal;

                        int numCrew = m_peopleManager.GetNumStaffWithJob(job);
                        // Greater-or-equal: requiring 2 miners passes with 2 or 3 of them, and
                        // once set the flag is not cleared by this method if staff later leave.
                        if (numCrew >= numRequired) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each HAVE_ROOMS criterion once the ship has at least the required number of rooms of
    /// the first listed type.
    /// </summary>
    void ProcessRoomNumberCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.HAVE_ROOMS) {

                        // Only index 0 is read, so further room types listed in the XML have no
                        // effect here.
                        ShopManager.ShopID shop = criterion.shopIDVars[0];
                        int numRequired = criterion.numVal;

                        System.Collections.Generic.List<RoomBehaviour> shopRooms = m_shipManager.GetAllRoomsOfType(shop);
                        if (shopRooms.Count >= numRequired) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each SHIP_RANK criterion once ProgressionManager.TotalGrade is at least the required
    /// rank.
    /// </summary>
    void ProcessShipRankCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.SHIP_RANK) {

                        if (ProgressionManager.TotalGrade >= criterion.numVal) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each HAVE_RELATIONSHIPS criterion once half the number of people with the required
    /// status reaches the required couple count.
    /// </summary>
    void ProcessRelationshipsCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS) {

                        PersonBehaviour.Relationship rel = criterion.relationshipVar;
                        int numRequired = criterion.numVal;

                        // recall that each couple counts double in this criterion because the criterion refers
                        // to the number of people with that relationship status (as used on the people tab)
                        if (m_peopleManager.GetNumPeopleWithRelationshipStatus(rel) / 2 >= numRequired) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each COMPLETED_OBJECTIVE criterion once the objective whose id is stored in numVal is
    /// flagged completed.
    /// </summary>
    void ProcessObjectiveCompletedCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.COMPLETED_OBJECTIVE) {

                        // GetObjectiveFromID returns null for an unknown id, so numVal must name
                        // an objective that LoadFromXML loaded.
                        if (GetObjectiveFromID( criterion.numVal ).completed) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each PROBES_ABROAD criterion when the number of currently deployed probes reaches the
    /// required count; a probe returning later does not clear a flag already set here.
    /// </summary>
    void ProcessProbesAbroadCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.PROBES_ABROAD) {
                        // The null checks keep a missing component or probe list from throwing; in
                        // that case the criterion simply stays unmet.
                        if (m_spaceObjectsManager != null && m_spaceObjectsManager.DeployedProbes != null &&
                            m_spaceObjectsManager.DeployedProbes.Count >= criterion.numVal) {

                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each PROBE_EVER_DEPLOYED criterion once SpaceObjectsManager reports that a first probe
    /// has been deployed.
    /// </summary>
    void ProcessProbeEverDeployedCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED) {

                        if (m_spaceObjectsManager.FirstProbeDeployed) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other checkers this one assigns the result outright, so the criterion goes back
    /// to false when no child exists and no one has the WITH_BABY status.
    /// </summary>
    void ProcessBabyOrChildCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT) {

                        // this is slightly different as a baby is a person not a child
                        if (m_peopleManager.ChildList.Count > 0) {
                            criterion.completed = true;
                        }
                        else {
                            // With no children, a single person whose relationship status is
                            // WITH_BABY is enough to set the flag.
                            criterion.completed = m_peopleManager.GetNumPeopleWithRelationshipStatus(PersonBehaviour.Relationship.WITH_BABY) > 0;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Meets each UNEMPLOYMENT criterion while the number of unemployed staff is at most the
    /// allowed value; with an allowed value of 1, two unemployed staff leave it unmet.
    /// </summary>
    void ProcessUnemploymentCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.UNEMPLOYMENT) {

                        int numAllowed = criterion.numVal;

                        // doesn't distinguish between children and others because children aren't UNEMPLOYED, they are UNSPECIFIED
                        // (which is why the job is not given by XML)
                        int unemployed = m_peopleManager.GetNumStaffWithJob(PersonBehaviour.CrewJob.UNEMPLOYED);
                        if (unemployed <= numAllowed) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Counts the children whose current activity is STUDYING and meets each HAVE_STUDENTS
    /// criterion when that count reaches the required number.
    /// </summary>
    void ProcessStudentsCriterion()
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion criterion in objective.completionCriteria) {

                    if (criterion.criterionType == ObjectiveCriterion.CriterionType.HAVE_STUDENTS) {

                        int numRequired = criterion.numVal;

                        // Recounted for every matching criterion, since each criterion compares
                        // the full count against its own requirement.
                        int students = 0;
                        foreach (ChildBehaviour child in m_peopleManager.ChildList) {
                            if (child.CurrentActivity == ChildBehaviour.ChildActivity.STUDYING) {
                                students++;
                            }
                        }

                        if (students >= numRequired) {
                            criterion.completed = true;
                        }
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Sets every completion criterion of the given type in every filled slot, so one event can
    /// advance several active objectives at once.
    /// </summary>
    void ProcessTriggerCriterion(ObjectiveCriterion.CriterionType criterionType)
    {
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            Objective objective = m_activeObjectives[i];
            if (objective != null) {

                foreach (ObjectiveCriterion crit in objective.completionCriteria) {

                    if (crit.criterionType == criterionType) {

                        crit.completed = true;
                    }
                }

                // process completion of the objective - which will complete the objective if required
                objective.ProcessCompletion();

                if (objective.completed) {
                    m_uiManager.osd.ShowActiveObjectiveNotification(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when every activation criterion holds; an objective with an empty
    /// activation list can be activated at any time. Once one criterion fails, the rest are
    /// skipped. The state checks mirror the completion checkers, without touching room quarters
    /// flags, and trigger-based types and BABY_OR_CHILD_PRESENT fall to the default case and do not
    /// block activation.
    /// </summary>
    bool GetCanActivateObjective(Objective objective)
    {
        bool bCanActivate = true;

        // only objectives whose activation conditions hold can be activated
        foreach (ObjectiveCriterion criterion in objective.activationCriteria) {

            // Lets the loop run on after a failure without doing further work, so the result stays
            // false.
            if (bCanActivate) {

                switch (criterion.criterionType) {

                    case ObjectiveCriterion.CriterionType.CONNECT_2ROOMS:

                        ShopManager.ShopID shop1 = criterion.shopIDVars[0];
                        ShopManager.ShopID shop2 = criterion.shopIDVars[1];
                        bool bConnected = false;

                        System.Collections.Generic.List<RoomBehaviour> shop1Rooms = m_shipManager.GetAllRoomsOfType(shop1);
                        System.Collections.Generic.List<RoomBehaviour> shop2Rooms = m_shipManager.GetAllRoomsOfType(shop2);
                        foreach ( RoomBehaviour thisShop1Room in shop1Rooms ) {

                            TileBehaviour thisShop1Tile = thisShop1Room.AnchorTile;
                            if (!thisShop1Tile.Pathable) {
                                thisShop1Tile = thisShop1Room.GetAnyPathableTile();
                            }
                            foreach (RoomBehaviour thisShop2Room in shop2Rooms) {

                                TileBehaviour thisShop2Tile = thisShop2Room.AnchorTile;
                                if (!thisShop2Tile.Pathable) {
                                    thisShop2Tile = thisShop2Room.GetAnyPathableTile();
                                }

                                // Same test as in ProcessRoomConnectionCriterion: any non-empty
                                // path between one room of each type counts as connected.
                                if (m_shipManager.GetPathFromTileToTile( thisShop1Tile, thisShop2Tile ).Count > 0) {
                                    bConnected = true;
                                    break;
                                }
                            }

                            if (bConnected) {
                                break;
                            }
                        }

                        if (!bConnected) {
                            bCanActivate = false;
                        }

                        break;
                    case ObjectiveCriterion.CriterionType.HAVE_WORKERS:

                        PersonBehaviour.CrewJob job = criterion.jobVar;
                        int numRequired = criterion.numVal;

                        int numCrew = m_peopleManager.GetNumStaffWithJob(job);
                        // The negated form of the completion check: fewer staff than required
                        // blocks activation, so exactly the required number is enough.
                        if (numCrew < numRequired) {
                            bCanActivate = false;
                        }
                        break;

                    case ObjectiveCriterion.CriterionType.HAVE_ROOMS:

                        ShopManager.ShopID shop = criterion.shopIDVars[0];
                        int numRoomsRequired = criterion.numVal;

                        System.Collections.Generic.List<RoomBehaviour> shopRooms = m_shipManager.GetAllRoomsOfType(shop);
                        if (shopRooms.Count < numRoomsRequired) {
                            bCanActivate = false;
                        }

                        break;
                    case ObjectiveCriterion.CriterionType.SHIP_RANK:

                        if (ProgressionManager.TotalGrade < criterion.numVal) {
                            bCanActivate = false;
                        }
                        break;
                    case ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS:

                        PersonBehaviour.Relationship rel = criterion.relationshipVar;
                        int numRelationshipsRequired = criterion.numVal;

                        // recall that each couple counts double in this criterion because the criterion refers
                        // to the number of people with that relationship status (as used on the people tab)
                        if (m_peopleManager.GetNumPeopleWithRelationshipStatus(rel) / 2 < numRelationshipsRequired) {
                            bCanActivate = false;
                        }
                        break;

                    case ObjectiveCriterion.CriterionType.COMPLETED_OBJECTIVE:

                        // Lets an objective unlock only after another one, named by id, has been
                        // completed.
                        if ( !GetObjectiveFromID( criterion.numVal ).completed ) {
                            bCanActivate = false;
                        }
                        break;
                    case ObjectiveCriterion.CriterionType.PROBES_ABROAD:
                        if (m_spaceObjectsManager.DeployedProbes.Count < criterion.numVal) {
                            bCanActivate = false;
                        }
                        break;
                    case ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED:
                        if (!m_spaceObjectsManager.FirstProbeDeployed) {
                            bCanActivate = false;
                        }
                        break;

                    case ObjectiveCriterion.CriterionType.UNEMPLOYMENT:

                        int numPermitted = criterion.numVal;

                        // doesn't distinguish between children and others because children aren't UNEMPLOYED, they are UNSPECIFIED
                        // (which is why the job is not given by XML)
                        int unemployed = m_peopleManager.GetNumStaffWithJob(PersonBehaviour.CrewJob.UNEMPLOYED);
                        // More unemployed staff than permitted blocks activation; exactly the
                        // permitted number still allows it.
                        if (unemployed > numPermitted) {
                            bCanActivate = false;
                        }
                        break;
                    case ObjectiveCriterion.CriterionType.HAVE_STUDENTS:

                        int students = 0;
                        foreach (ChildBehaviour child in m_peopleManager.ChildList) {
                            if (child.CurrentActivity == ChildBehaviour.ChildActivity.STUDYING) {
                                students++;
                            }
                        }

                        if (students < criterion.numVal) {
                            bCanActivate = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        return bCanActivate;
    }

    /// <summary>
    /// Valid slots run from 0 to MAX_ACTIVE_QUESTS - 1; an empty slot returns null, and before
    /// Start the array itself is null.
    /// </summary>
    public Objective GetActiveObjectiveInSlot(int slot)
    {
        return m_activeObjectives[slot];
    }

    /// <summary>
    /// Entry point for the rest of the game. Every criterion type is dispatched with viaTrigger
    /// true, so trigger-based criteria are set and state-based ones are re-evaluated against the
    /// current state.
    /// </summary>
    public void ProcessObjectiveEvent(ObjectiveEvent objEvent)
    {
        if (m_activeObjectives != null) {

            switch (objEvent) {

                case ObjectiveEvent.TILE_MADE_PATHABLE:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.CONNECT_2ROOMS, true);
                    break;
                // Assigning a job can change both the count for a job and the number of unemployed
                // staff, so both checks run.
                case ObjectiveEvent.ASSIGN_JOB:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.HAVE_WORKERS, true);
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.UNEMPLOYMENT, true);
                    break;
                case ObjectiveEvent.ADD_ROOM:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.HAVE_ROOMS, true);
                    break;
                // Only the worker counts are re-checked here; unemployment criteria wait for the
                // next ASSIGN_JOB event.
                case ObjectiveEvent.NEW_COLONIST:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.HAVE_WORKERS, true);
                    break;
                case ObjectiveEvent.ARRANGE_DATE:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.ARRANGE_DATE, true);
                    break;
                case ObjectiveEvent.NEW_RELATIONSHIP:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.HAVE_RELATIONSHIPS, true);
                    break;
                case ObjectiveEvent.ARRANGE_PRIVATE:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.ARRANGE_PRIVATE, true);
                    break;
                case ObjectiveEvent.ACCESS_NAVIGATION:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.ACCESS_NAVIGATION, true);
                    break;
                // A deployment can satisfy both the first-probe flag and the deployed-probe count,
                // so both are checked.
                case ObjectiveEvent.PROBE_IS_DEPLOYED:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.PROBE_EVER_DEPLOYED, true);
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.PROBES_ABROAD, true);
                    break;
                // A returning probe lowers the deployed count, but flags already set by
                // ProcessProbesAbroadCriterion remain true.
                case ObjectiveEvent.PROBE_RETURNED:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.PROBES_ABROAD, true);
                    break;
                case ObjectiveEvent.MINEFIELD_GAME_END:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.FINISH_MINEFIELD_GAME, true);
                    break;
                case ObjectiveEvent.BABY_BORN:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.BABY_OR_CHILD_PRESENT, true);
                    break;
                case ObjectiveEvent.CHILD_START_LESSON:
                    ProcessObjectiveCompletion(ObjectiveCriterion.CriterionType.HAVE_STUDENTS, true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The slot must hold an objective, because its reward and id are read first. Recording the id
    /// as finished before refilling matters: the higher finished count unlocks more slots in
    /// ActivateNewObjective, so finishing the first objective lets slot 1 be filled.
    /// </summary>
    public void AwardObjectiveReward(int slot)
    {
        CurrencyManager.AddCoins(m_activeObjectives[slot].coinReward);

        // The whole profile list is rewritten from the slots further down, so this value is also
        // set again there.
        SaveManager.ProfileData.activeObjectives[slot] = -1;
        SaveManager.ProfileData.finishedObjectives.Add(m_activeObjectives[slot].id);
        
        m_activeObjectives[slot] = null;

        // where applicable tighten up the array
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {

            // Each empty slot pulls forward the next filled slot after it. Awarding slot 1 of A,
            // B, C leaves A, null, C, which becomes A, C, null, so new objectives land at the end.
            if (m_activeObjectives[i] == null) {

                for (int j = i + 1; j < MAX_ACTIVE_QUESTS; j++) {
                    if (m_activeObjectives[j] != null) {

                        m_activeObjectives[i] = m_activeObjectives[j];
                        m_activeObjectives[j] = null;
                        break;
                    }
                }
            }
        }

        // Each call fills at most one slot, so three calls are enough to refill every unlocked
        // empty slot; calls that find no candidate only log.
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            ActivateNewObjective();
        }

        // Mirrors the compacted slots into the profile so the ids match the positions Start will
        // restore on the next load.
        for (int i = 0; i < MAX_ACTIVE_QUESTS; i++) {
            if (m_activeObjectives[i] == null) {
                SaveManager.ProfileData.activeObjectives[i] = -1;
            }
            else {
                SaveManager.ProfileData.activeObjectives[i] = m_activeObjectives[i].id;
            }
        }

        // Saving after the profile lists change keeps the reward and the new slot layout together
        // on disk.
        SaveManager.RequestSaveProfile(true);

        // The slots may have shifted and refilled, so every objective button is redrawn, not just
        // the awarded one.
        m_uiManager.osd.RefreshObjectiveButtons();
    }

    /// <summary>
    /// Linear search in XML order that returns the first objective with a matching id, or null when
    /// none matches.
    /// </summary>
    public Objective GetObjectiveFromID(int id)
    {
        foreach (Objective objective in m_objectives) {
            if (objective.id == id) {
                return objective;
            }
        }

        return null;
    }
}
