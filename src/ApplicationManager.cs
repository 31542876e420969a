/*
 * Keeps one manager object alive across scene loads and exposes its serialized config, asset and
 * save-data objects through static properties, so any script can reach them. Awake makes the first
 * instance the singleton and destroys later ones. It then initializes the config, loads saved data
 * and builds the menu and game key maps, and on a first launch it also creates the world saves and
 * saves. Start fills the mission-description dictionaries. The static icon helpers turn a joystick
 * key name into an index into the asset icon array, and InputIconExists must pass before
 * ShowInputIcon is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class ApplicationManager : MonoBehaviour
{

    #region properties

    #region singleton

    /// <summary>
    /// Stays null until the first Awake, so config, data, assets, transitionTime, LaunchAnimation
    /// and SavePreviousGUN throw NullReferenceException before then; isInitialized lets callers
    /// check first.
    /// </summary>
    private static ApplicationManager instance { get; set; }
    public static bool isInitialized
    {
        get { return instance != null; }
    }
    #endregion

    #region manager components

    public static GameConfig config { get { return instance.m_gameConfig; } }
    public static DallaNoData data { get { return instance.m_gameData; } }
    public static GameAssets assets { get { return instance.m_gameAssets; } }

    #endregion

    #region scene

    public static string currentScene {
        get
        {
            return SceneManager.GetActiveScene().name;
        }
    }

    /// <summary>
    /// Normalized time of the current state on layer 0: the whole part counts completed loops and
    /// the fraction is progress, so 1 or more means a non-looping state has played through.
    /// </summary>
    public static float transitionTime
    {
        get
        {
            return instance.m_transitionAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
    }

    #endregion

    #endregion

    #region fields

    #region public/serialized

    [SerializeField] private GameConfig m_gameConfig;
    [SerializeField] private GameAssets m_gameAssets;
    [SerializeField] private DallaNoData m_gameData;
    [SerializeField] private Animator m_transitionAnimator;

    #endregion

    #region internal/private
    public static GameObject previousGUN;
    public static int previousGUNCost;
    public static bool isFromLevel;
    public static bool isFromCredits;
    #endregion

    #endregion

    #region methods

    #region Awake/Update

    private void Awake()
    {
        // A later manager, such as one placed in a scene loaded afterwards, removes itself before
        // registering, so the sceneLoaded subscription and the setup below run once.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;

        // Data must be loaded before SetupKeys copies its saved keys into the maps and before
        // firstLaunch is read.
        config.Initialize();
        data.LoadData();
        SetupKeys();

        if (data.firstLaunch)
        {
            SetupWorldSaves();
            data.firstLaunch = false;
            data.SaveData();
        }
    }

    public static void SaveData()
    {
        data.SaveData();
    }

    #endregion

    #region load/save

    private void Load()
    {
        data.LoadSettings();
        data.LoadData();

        Application.targetFrameRate = config.application.targetFrameRate;
        QualitySettings.vSyncCount = 1;
    }

    private void OnApplicationQuit()
    {
        Debug.Log("Quit");
    }

    #endregion

    #region Scene Management

    private static void LoadScene(string name)
    {
        SceneManager.LoadSceneAsync(name);        
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    public static void Quit()
    {
        Application.Quit();
    }

    public static void LaunchAnimation(string trigger = "Show")
    {
        instance.m_transitionAnimator.SetTrigger(trigger);
    }

    #endregion

    #region test Trigger Menu
    public static void SavePreviousGUN(GameObject cluster, int cost)
    {
        // The copy is parented under the persistent manager so it survives scene changes, and it
        // stays inactive as a template. It replaces the copy of an earlier save.
        if (previousGUN != null)
            Destroy(previousGUN);
        previousGUN = Instantiate(cluster, instance.transform);
        previousGUNCost = cost;
        previousGUN.SetActive(false);
    }
    #endregion

    void Start()
    {
        SetupMissionsNamesAndDescriptions();
    }

    void Update()
    {

    }

    /// <summary>
    /// Pairs mission types with text by position: GOTO with mainMissionsText[0], KILL with [1], and
    /// WITHOUT, ONLYWITH, ONETRIGGER, LOWCOST with secondaryMissionsText[0] to [3]. The arrays need
    /// at least 2 and 4 entries, and Dictionary.Add throws if a type is already present.
    /// </summary>
    private void SetupMissionsNamesAndDescriptions()
    {
        // main missions descriptions
        assets.mainMissionsDescriptions.Add(GameAssets.missionType.GOTO, assets.mainMissionsText[0]);
        assets.mainMissionsDescriptions.Add(GameAssets.missionType.KILL, assets.mainMissionsText[1]);

        // secondary missions
        assets.bonusMissionsDescriptions.Add(GameAssets.secondaryMissionType.WITHOUT, assets.secondaryMissionsText[0]);
        assets.bonusMissionsDescriptions.Add(GameAssets.secondaryMissionType.ONLYWITH, assets.secondaryMissionsText[1]);
        assets.bonusMissionsDescriptions.Add(GameAssets.secondaryMissionType.ONETRIGGER, assets.secondaryMissionsText[2]);
        assets.bonusMissionsDescriptions.Add(GameAssets.secondaryMissionType.LOWCOST, assets.secondaryMissionsText[3]);
    }

    /// <summary>
    /// Adds one save entry per world, sized by that world's level count, and unlocks the first:
    /// worlds with 5, 8 and 10 levels give World(5), World(8), World(10). Existing saves are kept,
    /// and an empty world list makes the index 0 access throw.
    /// </summary>
    private void SetupWorldSaves()
    {
        if (data.worldsSaves == null)
        {
            data.worldsSaves = new List<DallaNoData.World>();
            for (int i = 0; i < assets.worldList.Length; i++)
            {
                Debug.Log(data.worldsSaves.Count);
                data.worldsSaves.Add(new DallaNoData.World(assets.worldList[i].levelList.Length));
            }
            data.worldsSaves[0].unlocked = true;
        }
    }

    /// <summary>
    /// Rebuilds both name-to-key maps from the saved key fields; these strings, such as "interact"
    /// or "trigger1", are the keys UI scripts look up, and any other name makes those lookups
    /// throw.
    /// </summary>
    private void SetupKeys()
    {
        data.inputListMenu = new Dictionary<string, DallaNoData.SavedInputKey>
        {
            { "select", data.select },
            { "cancel", data.cancel },
            { "interact", data.interact },
            { "launch menu", data.launchMenu }
        };

        data.inputListGame = new Dictionary<string, DallaNoData.SavedInputKey>
        {
            { "pause", data.pause },
            { "trigger1", data.trigger1 },
            { "trigger2", data.trigger2 },
            { "trigger3", data.trigger3 },
            { "trigger4", data.trigger4 }
        };
    }

    /// <summary>
    /// True only for joystick key names whose number at the end is below the icon count. A name
    /// ending in a letter throws instead of returning false.
    /// </summary>
    public static bool InputIconExists(string keyName)
    {
        if (keyName.Contains("Joystick"))
        {
            // Only the trailing digits count, so "Joystick1Button3" and "Joystick2Button3" both
            // give 3 and the same icon; names without "Joystick", such as "Space", return false
            // without parsing.
            string buttonNumber = System.Text.RegularExpressions.Regex.Match(keyName, @"\d+$").Value;
            if(int.Parse(buttonNumber) < assets.keysIcons.Length)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }     
    }

    /// <summary>
    /// Call only after InputIconExists has returned true; the same end-number rule is applied with
    /// no range check.
    /// </summary>
    public static Sprite ShowInputIcon(string keyName)
    {
        string buttonNumber = System.Text.RegularExpressions.Regex.Match(keyName, @"\d+$").Value;
        return assets.keysIcons[int.Parse(buttonNumber)];
    }
    #endregion
}
