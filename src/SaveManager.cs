/*
 * Keeps the game's four saved data sets (profile, ship layout, characters, settings) as static
 * state and loads them from XML files under Unity's persistent data path. Changes are written back
 * either at once or through a pending flag that Update flushes once a 5-second per-file cooldown
 * has run out. Every profile write also marks a cloud save pending, which Update sends to a Parse
 * "SaveObject" row at most once per 10 seconds; a successful save updates the time offset and
 * profile timestamps. On the "Loading" scene, Start builds the paths, loads profile and settings,
 * and fetches or creates the cloud row, and Initialising stays true until the first cloud save
 * finishes or a Parse call fails. Ship and character data are not loaded here, and a save made
 * before their Load method has run writes fresh defaults over the file.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Threading.Tasks;
using System;
using Parse;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between cloud save attempts; Update rearms m_parseSaveTimer with it both when a
    /// request starts and again when one succeeds.
    /// </summary>
    private const float PARSE_SAVE_INTERVAL = 10f;

    /// <summary>
    /// Assigned in the Inspector; Awake copies it to staticCharactersXML so the static load and
    /// save methods can pass it to Characters.Initialise.
    /// </summary>
    public TextAsset charactersXML;

    // the paths to the saved data files
    private static string s_profileFilePath;
    private static string s_shipFilePath;
    private static string s_charactersFilePath;
    private static string s_settingsFilePath;

    /// <summary>
    /// The live data objects; the public getters return these same references, so callers change
    /// them in place and then request a save.
    /// </summary>
    private static Profile s_profileData;
    private static ShipLayout s_shipLayout;
    private static Characters s_charactersData;
    private static SettingsData s_settingsData;
    /// <summary>
    /// The Parse row holding the cloud copy; null until InitialiseParseData fetches it or Update
    /// creates one for the first cloud save.
    /// </summary>
    private static ParseObject s_parseSaveObj;

    /// <summary>
    /// True from Start on the "Loading" scene until the first cloud save task completes or
    /// FailParseLoad runs; other scenes set it false in Start.
    /// </summary>
    private static bool m_initialising;
    private static bool m_loadFailed;
    /// <summary>
    /// Most recent cloud save task; on the Loading scene Update ends initialisation from its
    /// completion state, and null there means no cloud save has started yet.
    /// </summary>
    private static Task m_parseSaveTask;
    /// <summary>
    /// Set once the cloud row is deleted, or at once when there is none; Update then rewrites every
    /// file with defaults and loads scene 0.
    /// </summary>
    private static bool m_reenterScreen;

    /// <summary>
    /// Countdown until the next cloud save may start; m_parseSavePending is set by every profile
    /// write.
    /// </summary>
    private static float m_parseSaveTimer;
    private static bool m_parseSavePending;
    /// <summary>
    /// Per-file cooldowns, each set to 5 seconds by its Save method; while one runs, non-forced
    /// Request calls only mark the file pending, so several changes within 5 seconds produce one
    /// later write.
    /// </summary>
    private static float m_profileSaveTimer;
    private static float m_shipSaveTimer;
    private static float m_characterSaveTimer;

    /// <summary>
    /// Set by non-forced Request calls and cleared by the matching Save method, whether or not the
    /// stream could be written.
    /// </summary>
    private static bool m_pendingProfileSave;
    private static bool m_pendingShipSave;
    private static bool m_pendingCharacterSave;

    /// <summary>
    /// Set through QueueUpgradeConfirm and consumed by the next Update, which shows the popup once.
    /// </summary>
    private static bool m_queueUpgradeConfirm;

    /// <summary>
    /// Device model string sent with each cloud save.
    /// </summary>
    private string m_device;
    private UIManager m_uiManager;

    /// <summary>
    /// Static copy of charactersXML; null until an instance's Awake runs, so character loads or
    /// saves before then pass null to Initialise.
    /// </summary>
    private static TextAsset staticCharactersXML=null;

    void Awake()
    {
        staticCharactersXML = charactersXML;
        m_uiManager = GetComponent<UIManager>();
    }

    void Start ()
    {
        m_loadFailed = false;

        // The paths are static, so they are built once per process on the Loading scene; on any
        // other scene this block is skipped and initialisation is simply marked finished.
        if (Application.loadedLevelName == "Loading")
        {
            if (s_profileFilePath == null)
            {
                s_profileFilePath = System.IO.Path.Combine(Application.persistentDataPath, "profile.xml");
            }
            
            if (s_shipFilePath == null)
            {
                s_shipFilePath = System.IO.Path.Combine(Application.persistentDataPath, "ship_layout.xml");
            }

            if (s_charactersFilePath == null)
            {
                s_charactersFilePath = System.IO.Path.Combine(Application.persistentDataPath, "characters.xml");
            }

            if (s_settingsFilePath == null)
            {
                s_settingsFilePath = System.IO.Path.Combine(Application.persistentDataPath, "settings.xml");
            }

            // Profile must be loaded before InitialiseParseData reads its parseObjectID; every
            // failing branch of LoadProfileData saves a new Profile, so s_profileData is set
            // afterwards, and settings must be loaded before Update's cloud save reads
            // CheckIsPremium.
            LoadProfileData();
            LoadSettingsData();

            m_initialising = true;
            // Cleared so InitialiseParseData and Update see no cloud save in flight for this
            // start-up.
            m_parseSaveTask = null;
            InitialiseParseData();
        }
        else
        {
            m_initialising = false;
        }

        m_device = SystemInfo.deviceModel;
    }
	
    void Update()
    {
        // check pending stuff
        if (m_profileSaveTimer > 0f)
        {
            // A pending write waits until the timer reaches zero or below; for example, a write at
            // 0 s sets 5 s, so a Request made at 2 s is written on the first frame after about 5
            // s.
            m_profileSaveTimer -= Time.deltaTime;
        }
        else if (m_pendingProfileSave)
        {
            Debug.Log("Ready for pending profile save");
            SaveProfileData();
        }

        if (m_shipSaveTimer > 0f)
        {
            m_shipSaveTimer -= Time.deltaTime;
        }
        else if (m_pendingShipSave)
        {
            Debug.Log("Ready for pending ship save");
            SaveShipData();
        }

        if (m_characterSaveTimer > 0f)
        {
            m_characterSaveTimer -= Time.deltaTime;
        }
        else if (m_pendingCharacterSave)
        {
            Debug.Log("Ready for pending character save");
            SaveCharacterData();
        }

        if (Application.loadedLevelName == "Loading" && m_initialising)
        {
            // Once the fetched row and a stored ID are both present, writing the profile marks a
            // cloud save pending; the cloud block below starts it when m_parseSaveTimer allows,
            // after which m_parseSaveTask is non-null and this stops repeating.
            if (s_parseSaveObj != null && s_profileData != null && s_profileData.parseObjectID != null && m_parseSaveTask == null)
            {
                SaveProfileData();
            }

            // Initialisation ends on the first cloud save's outcome: a faulted or cancelled task
            // sets LoadFailed, any other completion clears it.
            if (m_parseSaveTask != null && m_parseSaveTask.IsCompleted)
            {
                if (m_parseSaveTask.IsFaulted || m_parseSaveTask.IsCanceled)
                {
                    m_initialising = false;
                    m_loadFailed = true;
                }
                else
                {
                    m_initialising = false;
                    m_loadFailed = false;
                }
            }
        }
        else if (m_reenterScreen)
        {
            // Cleared only once the cloud object is gone, so a failed deletion keeps the data.
            s_charactersData = null;
            // With each set null, the Save calls below build fresh defaults (a new profile, an
            // initialised ship layout, starting characters) and overwrite the three files;
            // settings are left as they are.
            s_shipLayout = null;
            s_profileData = null;

            SaveCharacterData();
            SaveShipData();
            SaveProfileData();

            Application.LoadLevel(0);

            m_reenterScreen = false;
        }

        // Cloud saves need a profile; without one the pending flag and timer wait untouched.
        if (s_profileData != null)
        {
            if (m_parseSaveTimer > 0f)
            {
                m_parseSaveTimer -= Time.deltaTime;
            }
            else if (m_parseSavePending)
            {
                if (s_parseSaveObj == null)
                {
                    // The first cloud save creates the row; its ObjectId is known only after
                    // SaveAsync succeeds.
                    s_parseSaveObj = new ParseObject("SaveObject");
                }

                Debug.Log("Do Parse save task");
                // s_settingsData must already be loaded here, which Start does on the Loading
                // scene.
                s_parseSaveObj["premium"] = s_settingsData.CheckIsPremium();
                s_parseSaveObj["device"] = m_device;
                // The continuation runs when the request ends, not within this frame; Update
                // observes the outcome through m_parseSaveTask on later frames.
                m_parseSaveTask = s_parseSaveObj.SaveAsync().ContinueWith(
                    task =>
                    {
                        Debug.Log("SaveAsync task continue...");
                        if (task.IsFaulted || task.IsCanceled)
                        {
                            Debug.Log("Parse save task did not complete!");
                            FailParseLoad();
                        }
                        else
                        {
                            // A newly created row has its ID stored in the profile with a deferred
                            // profile save, so later launches fetch this row instead of creating
                            // another; that write also marks one more cloud save pending.
                            if (s_profileData.parseObjectID == null)
                            {
                                Debug.Log("Store parse obj ID in profile - " + s_parseSaveObj.ObjectId);
                                s_profileData.parseObjectID = s_parseSaveObj.ObjectId;
                                RequestSaveProfile();
                            }

                            // update time offset
                            var parseSaveTime = ParseData.GetLastSaveTime();
                            // Offset is the cloud-reported last save time minus the local clock;
                            // if ParseData reports a time 30 seconds ahead of DateTime.Now, the
                            // offset passed to TimeManager is +30 seconds.
                            var offset = parseSaveTime.Subtract(DateTime.Now);
                            TimeManager.SetParseTimeOffset(offset);
                            ProfileData.gameStartTime = ParseData.GetGameStartTime();
                            ProfileData.lastSaveTime = parseSaveTime;

                            // Success rearms the same interval already set when the request
                            // started, measured from completion instead.
                            m_parseSaveTimer = PARSE_SAVE_INTERVAL;
                        }
                    });

                    // Cleared and rearmed right after starting the request, so a failing backend
                    // is retried at most once per PARSE_SAVE_INTERVAL seconds rather than every
                    // frame; a profile saved while it runs stays pending for the next request.
                    m_parseSavePending = false;
                    m_parseSaveTimer = PARSE_SAVE_INTERVAL;
            }
        }

        if (m_queueUpgradeConfirm)
        {
            // Raised from Update so the flag can be set from any code path; clearing it right
            // after means one popup per request.
            m_uiManager.genericPopup.Show(
                "Upgrade Complete",
                "Thank you for purchasing the premium upgrade for Generations Ship!\n\n" +
                "You will no longer see ads and have unlocked character customisation",
                "OK",
                null);
            m_queueUpgradeConfirm = false;
        }
    }

    /// <summary>
    /// Reads profile.xml; a missing, empty or unparseable file is replaced by a default Profile
    /// that is written straight back to disk.
    /// </summary>
    public static void LoadProfileData()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Profile));
        if (File.Exists(s_profileFilePath))
        {
            // Opened read-only with read sharing and a 16 KB buffer; the using block disposes the
            // stream even if deserialising throws something other than InvalidOperationException.
            using (FileStream stream = new FileStream(s_profileFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 16 * 1024))
            {
                if (stream.CanRead && stream.Length > 0)
                {
                    s_profileData = Deserialize<Profile>(serializer, stream);
                    if (s_profileData == null)
                    {
                        SaveProfileData();
                    }
                    else
                    {
                        Debug.Log("profile data loaded from " + s_profileFilePath);
                    }
                }
                else
                {
                    Debug.Log("profile data could not be loaded");
                    SaveProfileData();
                }
                stream.Close();
            }
        }
        else
        {
            Debug.Log("no profile save file found");
            SaveProfileData();
        }
    }

    /// <summary>
    /// A truncated or corrupt file (e.g. the app killed while writing it) reads as null, so the
    /// caller saves defaults in its place.
    /// </summary>
    private static T Deserialize<T>(XmlSerializer serializer, Stream stream) where T : class
    {
        try
        {
            return serializer.Deserialize(stream) as T;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Forced calls write at once whatever the cooldown; otherwise Update writes once
    /// m_profileSaveTimer has run out, so rapid calls collapse into one write.
    /// </summary>
    public static void RequestSaveProfile(bool force = false)
    {
        if (force)
        {
            SaveProfileData();
        }
        else
        {
            m_pendingProfileSave = true;
        }
    }

    /// <summary>
    /// Each call writes the file, flags a cloud save and restarts the 5-second cooldown; a null
    /// profile is replaced by a new one first.
    /// </summary>
    private static void SaveProfileData()
    {
        if (s_profileData == null)
        {
            s_profileData = new Profile();
        }

        // A profile with fewer tutorial flags than NUM_TUTORIALTYPES gets a new all-false array of
        // that size, so its stored flags are dropped rather than copied; for example, 3 stored
        // flags with 5 types become 5 false flags.
        if (s_profileData.tutorialsSeen.Length < (int)TutorialOverlay.TutorialType.NUM_TUTORIALTYPES)
        {
            s_profileData.tutorialsSeen = new bool[(int)TutorialOverlay.TutorialType.NUM_TUTORIALTYPES];
        }

        // Stamped with TimeManager's offset-adjusted time, so it follows the cloud clock once an
        // offset has been set.
        s_profileData.lastSaveTime = TimeManager.GetCurrentTimeWithOffset();

        XmlSerializer serializer = new XmlSerializer(typeof(Profile));
        // FileMode.Create truncates any existing file before Serialize writes the new contents.
        using (FileStream stream = new FileStream(s_profileFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 16 * 1024))
        {
            if (stream.CanWrite)
            {
                serializer.Serialize(stream, s_profileData);
                Debug.Log("profile data saved to " + s_profileFilePath);
            }
            else
            {
                Debug.Log("profile data could not be saved");
            }
            stream.Close();
        }

        // The cloud save is only flagged here; Update sends it once m_parseSaveTimer allows.
        m_parseSavePending = true;

        m_pendingProfileSave = false;
        m_profileSaveTimer = 5f;
    }

    /// <summary>
    /// Reads ship_layout.xml with the same fallbacks as the profile: missing, empty or unparseable
    /// data is replaced by a new initialised layout written to disk.
    /// </summary>
    public static void LoadShipData()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ShipLayout));
        if (File.Exists(s_shipFilePath))
        {
            using (FileStream stream = new FileStream(s_shipFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 16 * 1024))
            {
                if (stream.CanRead && stream.Length > 0)
                {
                    s_shipLayout = Deserialize<ShipLayout>(serializer, stream);
                    if (s_shipLayout == null)
                    {
                        SaveShipData();
                    }
                    else
                    {
                        Debug.Log("ship data loaded from " + s_shipFilePath);
                    }
                }
                else
                {
                    Debug.Log("ship data could not be loaded");
                    SaveShipData();
                }
                stream.Close();
            }
        }
        else
        {
            Debug.Log("no ship save file found");
            SaveShipData();
        }
    }

    /// <summary>
    /// Forced calls write at once; otherwise Update writes once m_shipSaveTimer has run out.
    /// </summary>
    public static void RequestSaveShip(bool force = false)
    {
        if (force)
        {
            SaveShipData();
        }
        else
        {
            m_pendingShipSave = true;
        }
    }

    /// <summary>
    /// An existing layout is refreshed from the ShipManager on the main camera before writing, so
    /// room changes in the scene reach the file; a null layout becomes a new initialised one
    /// without consulting the scene.
    /// </summary>
    private static void SaveShipData()
    {
        if (s_shipLayout == null)
        {
            s_shipLayout = new ShipLayout();
            s_shipLayout.Initialise();
        }
        else
        {
            var shipManager = Camera.main.GetComponent<ShipManager>();
            // Without a ShipManager on the main camera, the stored layout is written as it stands.
            if (shipManager != null)
            {
                shipManager.UpdateRoomsInData();
            }
        }
        XmlSerializer serializer = new XmlSerializer(typeof(ShipLayout));
        using (FileStream stream = new FileStream(s_shipFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 16 * 1024))
        {
            if (stream.CanWrite)
            {
                serializer.Serialize(stream, s_shipLayout);
                Debug.Log("ship data saved to " + s_shipFilePath);
            }
            else
            {
                Debug.Log("ship data could not be saved");
            }
            stream.Close();
        }

        m_pendingShipSave = false;
        m_shipSaveTimer = 5f;
    }

    /// <summary>
    /// Reads characters.xml; a deserialised set is given the bundled characters XML through
    /// Initialise, while missing or bad data becomes a new set with starting people.
    /// </summary>
    public static void LoadCharacterData()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Characters));
        if (File.Exists(s_charactersFilePath))
        {
            using (FileStream stream = new FileStream(s_charactersFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 16 * 1024))
            {
                if (stream.CanRead && stream.Length > 0)
                {
                    s_charactersData = Deserialize<Characters>(serializer, stream);
                    if (s_charactersData == null)
                    {
                        SaveCharacterData();
                    }
                    else
                    {
                        s_charactersData.Initialise(staticCharactersXML);
                        Debug.Log("character data loaded from " + s_charactersFilePath);
                    }
                }
                else
                {
                    Debug.Log("character data could not be loaded");
                    SaveCharacterData();
                }
                stream.Close();
            }
        }
        else
        {
            Debug.Log("no character save file found");
            SaveCharacterData();
        }
    }

    /// <summary>
    /// Forced calls write at once; otherwise Update writes once m_characterSaveTimer has run out.
    /// </summary>
    public static void RequestSaveCharacters(bool force = false)
    {
        if (force)
        {
            SaveCharacterData();
        }
        else
        {
            m_pendingCharacterSave = true;
        }
    }

    /// <summary>
    /// A null set is initialised from the bundled XML and seeded with starting people before the
    /// first write.
    /// </summary>
    private static void SaveCharacterData()
    {
        if (s_charactersData == null)
        {
            s_charactersData = new Characters();
            s_charactersData.Initialise(staticCharactersXML);
            s_charactersData.SpawnStartingPeople();
        }

        XmlSerializer serializer = new XmlSerializer(typeof(Characters));
        using (FileStream stream = new FileStream(s_charactersFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 16 * 1024))
        {
            if (stream.CanWrite)
            {
                // lastSavedTime is stamped only when the stream is writable, so a failed open
                // leaves the previous stamp in memory.
                s_charactersData.lastSavedTime = TimeManager.GetCurrentTimeWithOffset();
                serializer.Serialize(stream, s_charactersData);
                Debug.Log("character data saved to " + s_charactersFilePath);
            }
            else
            {
                Debug.Log("character data could not be saved");
            }
            stream.Close();
        }

        m_pendingCharacterSave = false;
        m_characterSaveTimer = 5f;
    }

    /// <summary>
    /// Reads settings.xml with the same fallbacks as the other files, replacing missing, empty or
    /// unparseable data with a new SettingsData written to disk.
    /// </summary>
    public static void LoadSettingsData()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
        if (File.Exists(s_settingsFilePath))
        {
            using (FileStream stream = new FileStream(s_settingsFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 16 * 1024))
            {
                if (stream.CanRead && stream.Length > 0)
                {
                    s_settingsData = Deserialize<SettingsData>(serializer, stream);
                    if (s_settingsData == null)
                    {
                        SaveSettingsData();
                    }
                    else
                    {
                        Debug.Log("settings data loaded from " + s_settingsFilePath);
                    }
                }
                else
                {
                    Debug.Log("settings data could not be loaded");
                    SaveSettingsData();
                }
                stream.Close();
            }
        }
        else
        {
            Debug.Log("no settings save file found");
            SaveSettingsData();
        }
    }

    /// <summary>
    /// Settings have no cooldown, pending flag or cloud save; each call writes at once.
    /// </summary>
    public static void SaveSettingsData()
    {
        if (s_settingsData == null)
        {
            s_settingsData = new SettingsData();
        }

        XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
        using (FileStream stream = new FileStream(s_settingsFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 16 * 1024))
        {
            if (stream.CanWrite)
            {
                serializer.Serialize(stream, s_settingsData);
                Debug.Log("settings data saved to " + s_settingsFilePath);
            }
            else
            {
                Debug.Log("settings data could not be saved");
            }
            stream.Close();
        }
    }

    /// <summary>
    /// Needs s_profileData loaded; with a stored ID it fetches that row, and with none it writes
    /// the profile to flag a cloud save, which creates the row and stores its ID.
    /// </summary>
    private void InitialiseParseData()
    {
        if (s_profileData.parseObjectID != null)
        {
            Debug.Log("load parse cloud data in object " + s_profileData.parseObjectID);

            // Uses the same "SaveObject" class name that Update uses when creating a row.
            var query = ParseObject.GetQuery("SaveObject");
            query.GetAsync(s_profileData.parseObjectID).ContinueWith(
                task =>
                {
                    Debug.Log("GetAsync task continue...");
                    Debug.Log("task complete? " + task.IsCompleted);
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        Debug.Log("Parse data not loaded!");
                        FailParseLoad();
                    }
                    else
                    {
                        // Once set, Update's Loading-scene check sees this row and the stored ID
                        // and starts the first cloud save, whose outcome ends initialisation.
                        s_parseSaveObj = task.Result;
                        Debug.Log("Parse data loaded, ID " + s_parseSaveObj.ObjectId);
                        // The profile's ID is changed only when it differs from the fetched row's;
                        // the change stays in memory until the next profile write.
                        if (s_profileData.parseObjectID != s_parseSaveObj.ObjectId)
                        {
                            s_profileData.parseObjectID = s_parseSaveObj.ObjectId;
                        }
                    }
                });
        }
        else if (m_parseSaveTask == null)
        {
            // need to save profile immediately to store parse object ID
            SaveProfileData();
        }
    }

    /// <summary>
    /// Ends initialisation with LoadFailed set; called when a cloud fetch, save or delete is
    /// faulted or cancelled.
    /// </summary>
    public static void FailParseLoad()
    {
        m_initialising = false;
        m_loadFailed = true;
    }

    /// <summary>
    /// The in-memory data is cleared and the files overwritten with defaults (in Update) only after
    /// the cloud object is deleted; a failed deletion leaves the old data and files and sets
    /// LoadFailed.
    /// </summary>
    public static void ResetAllSaveData()
    {
        // Without a cloud row the reset goes straight to the local rewrite in Update.
        if (s_parseSaveObj != null)
        {
            s_parseSaveObj.DeleteAsync().ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    Debug.Log("Parse object deletion failed!");
                    FailParseLoad();
                }
                else
                {
                    s_parseSaveObj = null;
                    m_reenterScreen = true;
                }
            });
        }
        else
        {
            m_reenterScreen = true;
        }
    }
    
    // getters

    public static Profile ProfileData
    {
        // Getters return the live static objects, which are null until the matching Load or Save
        // has run.
        get { return s_profileData; }
    }

    public static ShipLayout ShipLayoutData
    {
        get { return s_shipLayout; }
    }

    public static Characters CharactersData
    {
        get { return s_charactersData; }
    }

    public static SettingsData SettingsDataVal
    {
        get { return s_settingsData; }
    }

    public static ParseObject ParseSaveObj
    {
        get { return s_parseSaveObj; }
    }

    public static bool Initialising
    {
        get { return m_initialising; }
    }

    public static bool LoadFailed
    {
        get { return m_loadFailed; }
    }

    public static bool QueueUpgradeConfirm
    {
        // Write-only; setting true shows the upgrade popup on the next Update.
        set { m_queueUpgradeConfirm = value; }
    }
}
