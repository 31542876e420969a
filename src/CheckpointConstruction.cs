/*
 * Runs the checkpoint construction screen, where the player builds a cluster of blocs on a 7 by 5
 * grid around a fixed core and then launches it. OnEnable sets up costs and challenge text. On the
 * first enable it also builds the grid through CreateGrid, which can rebuild a saved cluster into
 * the static gridBlocs map. Each Update drives a small state machine: grid states read keys, place
 * or delete blocs through BlocManipulation and move the cursor, while menu and explore states hand
 * control to side menus or the camera. Placed blocs are linked to matching neighbours with paired
 * FixedJoints, and ValidateGun walks those joints from the core to confirm every bloc is connected
 * before passing the cluster on through static events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckpointConstruction : BaseMenu
{

    /// <summary>
    /// m_rows bounds the x index of a cell (0 to 6) and m_columns bounds its y index (0 to 4); a
    /// cursor x equal to m_rows means the cursor sits on the bloc selection menu beside the grid.
    /// </summary>
    int m_columns = 5, m_rows = 7;

    /// <summary>
    /// Multiplies every grid position computed in CreateGrid; saved blocs are matched on rounded
    /// coordinates, so they only map back to cells whose positions come out as whole numbers.
    /// </summary>
    [SerializeField] float m_gridCellSize = 1f;

    /// <summary>
    /// INGRID and INBUTTONS both let Update run grid editing. INBLOCSELECTION is set while one of
    /// the side menus is open and EXPLORING while the free camera is active; both skip grid input.
    /// </summary>
    public enum constructionState
    {
        INGRID,
        INBUTTONS,
        INBLOCSELECTION,
        EXPLORING
    }
    /// <summary>
    /// Z angle applied to new blocs and to the preview; the interact key steps it through 0, 90,
    /// 180 and 270, then back to 0.
    /// </summary>
    Vector3 m_currentBlocRotation = new Vector3(0, 0, 0);
    /// <summary>
    /// Added to each grid position before the cell size scaling.
    /// </summary>
    [SerializeField] Vector2 m_gridOffset;
     /// <summary>
     /// This and the other events used here are invoked without a null check, so a handler must be
     /// subscribed before they fire; this one receives the grid centre marker object.
     /// </summary>
     public static System.Action<GameObject> onCheckpointBuild;
    public static System.Action onCheckpointMenu;
    public static System.Action onLaunchNewGUN;
    /// <summary>
    /// Receives the bloc container, the cell-to-bloc map and the total cost when ValidateGun
    /// accepts a cluster.
    /// </summary>
    public static System.Action<GameObject, Dictionary<Vector2, GameObject>, int> onSaveNewGUN;
    /// <summary>
    /// Maps each cell index (x, y) to the local position used for the cursor and for blocs placed
    /// in that cell; filled by CreateGrid.
    /// </summary>
    [SerializeField] Dictionary<Vector2, Vector3> m_constructionGridPositions = new Dictionary<Vector2, Vector3>();

    public constructionState currentConstruction = constructionState.INGRID;

    [Header("Prefabs")]
    [SerializeField] GameObject m_gridCell;

    [Header("Objects in the scene")]
    [SerializeField] Transform m_selectBlocSlotUI;
    [SerializeField] Renderer m_cursorRenderer;
    [SerializeField] ShowCurrentTriggerButton m_triggerShowButton;
    [SerializeField] GameObject m_blocsContainer, m_grid, m_gridCursor, m_construction;
    [SerializeField] Transform m_previousClusterParent;
    [SerializeField] InGameCamera m_cameraBehaviour;
    [SerializeField] Text m_challengeText;
    /// <summary>
    /// Hidden while exploring and shown again when the camera returns.
    /// </summary>
    [SerializeField] GameObject[] m_disabledWhenExploring;
    [SerializeField] GameObject m_exploringUI;

    [SerializeField] GameObject[] m_firstLevelTexts;
    [SerializeField] GameObject[] m_secondLevelTexts;
    /// <summary>
    /// Camera local position saved on entering explore mode and restored on leaving it.
    /// </summary>
    Vector3 m_camBasePos;
    [SerializeField] Transform m_uiBlocList;
    [SerializeField] Animator m_warningAnimator, m_startScreenAnimator;
    [SerializeField] Text m_warningMessage;
    [SerializeField] Text m_currentCostText, m_maxCostText;
    /// <summary>
    /// Total weight of the placed blocs and the limit ValidateGun checks it against; the limit is
    /// 50 normally and 25 in the low cost challenge.
    /// </summary>
    int m_currentCost = 0, m_maxCost = 50;
    /// <summary>
    /// Static map from cell to placed bloc, shared with onSaveNewGUN handlers and kept between menu
    /// instances until OnEnable clears it for a new grid.
    /// </summary>
    public static System.Collections.Generic.Dictionary<Vector2, GameObject> gridBlocs = new Dictionary<Vector2, GameObject>();
    /// <summary>
    /// Container whose children CreateGrid copies back onto the grid on the next build.
    /// </summary>
    public static GameObject savedGUN;
    [SerializeField]
    public GameObject buildMenu;
    /// <summary>
    /// Cursor cell as (x, y) indices; x can equal m_rows or -1 when the cursor is off the grid.
    /// m_centerCell is where the core sits.
    /// </summary>
    Vector2 m_cursorCurrentCell, m_centerCell;
    public GameObject m_selectedBloc = null;

    public string m_selectedTrigger = null;
    /// <summary>
    /// Empty marker placed at the centre cell and passed to onCheckpointBuild handlers.
    /// </summary>
    GameObject gridCenter;
    GameObject core;

    /// <summary>
    /// gridAlreadyCreated keeps a re-enabled menu from rebuilding the grid.
    /// </summary>
    bool loadedSavedCluster = false, gridAlreadyCreated = false;

    /// <summary>
    /// Like m_backFromBlocs, these static flags block BlocManipulation until the key that closed a
    /// menu or explore mode is released. BlocManipulation reads held keys, so a press still held
    /// would otherwise place or delete a bloc.
    /// </summary>
    public static bool backfromReady = false;
    public static bool backFromCheck = false;
    bool m_backFromBlocs = false;
    /// <summary>
    /// Names of the game inputs other than pause, read by TriggerWasPressed.
    /// </summary>
    List<string> m_triggersNames;

    List<Vector3> savedValue = new List<Vector3>();

    //Check if menu is reactivated from pause or is begininng of level
    public override void OnEnable()
    {

        // Runs each time the menu becomes active. It resets the start screen, announces the build,
        // selects the first structure bloc and restores a previous cluster once outside challenge
        // mode. It then sets the challenge text and cost limit, and builds the grid only on the
        // first enable of this object.
        var lastLevelSelected = ApplicationManager.assets.worldList[ApplicationManager.data.lastSelectedWorld].levelList[ApplicationManager.data.lastSelectedLevel];
        m_triggersNames = new List<string>(ApplicationManager.data.inputListGame.Keys);
        m_triggersNames.Remove("pause");
        m_startScreenAnimator.SetTrigger("Reset");
        // On the first enable gridCenter is only created later in CreateGrid, so handlers get null
        // here; on later enables they get the marker from the earlier build.
        onCheckpointBuild(gridCenter);

        base.OnEnable();

        ChangeSelectedBloc(ApplicationManager.assets.structureBlocs[0].bloc);

        // Runs at most once per object because loadedSavedCluster stays true; it hands the
        // previous cluster to CreateGrid through savedGUN and restores its cost.
        if (ApplicationManager.previousGUN != null && loadedSavedCluster == false && !ApplicationManager.data.challengeMode)
        {
            //reloads last GUN
            loadedSavedCluster = true;
            ApplicationManager.previousGUN.SetActive(true);
            savedGUN = ApplicationManager.previousGUN;
            m_currentCost = ApplicationManager.previousGUNCost;
            m_currentCostText.text = m_currentCost.ToString();
            // Unity destroys the object only after the current frame's update, so when the grid is
            // built later in this same call, CreateGrid can still copy it.
            Destroy(ApplicationManager.previousGUN);
        }

        if (ApplicationManager.data.challengeMode)
        {
            m_challengeText.transform.parent.gameObject.SetActive(true);

            // The one trigger mission text has no bloc name appended; every other mission names
            // its bonus bloc.
            if (lastLevelSelected.secondaryMission == GameAssets.secondaryMissionType.ONETRIGGER)
            {
                m_challengeText.text = "Win " + ApplicationManager.assets.bonusMissionsDescriptions[lastLevelSelected.secondaryMission];
            }
            else
            {
                m_challengeText.text = "Win " + ApplicationManager.assets.bonusMissionsDescriptions[lastLevelSelected.secondaryMission] + " " + lastLevelSelected.bonusMissionBloc.name;
            }

            // Only the low cost mission lowers the limit; other challenge missions keep the
            // current limit and its text.
            if (lastLevelSelected.secondaryMission == GameAssets.secondaryMissionType.LOWCOST)
            {
                m_maxCostText.text = "25";
                m_maxCost = 25;
            }
        }
        else
        {
            m_challengeText.transform.parent.gameObject.SetActive(false);
            m_maxCostText.text = "50";
            m_maxCost = 50;
        }

        // A re-enable keeps the grid and its blocs; in the first tutorial level it swaps tutorial
        // texts instead.
        if (gridAlreadyCreated)
        {
            if (ApplicationManager.data.lastSelectedLevel == 0 && ApplicationManager.data.lastSelectedWorld == 0 && ApplicationManager.data.worldsSaves[0].levelList[0].mainMission == false)
            {
                m_firstLevelTexts[1].SetActive(false);
                m_firstLevelTexts[3].SetActive(true);
            }
        }
        else
        {
            if (ApplicationManager.data.lastSelectedLevel == 0 && ApplicationManager.data.lastSelectedWorld == 0 && ApplicationManager.data.worldsSaves[0].levelList[0].mainMission == false)
            {
                m_firstLevelTexts[0].SetActive(true);
            }
            // gridBlocs is static, so entries from an earlier instance are cleared here;
            // CreateGrid then finds it empty and places a new core.
            gridBlocs.Clear();
            CreateGrid();
            gridAlreadyCreated = true;
        }
    }

    private void OnDestroy()
    {
        gridAlreadyCreated = false;
    }

    /// <summary>
    /// Looks up the bloc's weight by its name with "(Clone)" removed, first among gun blocs and
    /// then among structure blocs. A name found in both uses the structure weight, and an unknown
    /// name costs 0. Weight times multiplier (1 on place, -1 on delete) is added to the total, and
    /// the text turns red above the limit: weights 20 and 35 under a limit of 50 give 55, shown in
    /// red.
    /// </summary>
    void AddCostToCluster(GameObject bloc, int multiplier = 1)
    {
        int cost = 0;
        for (int i = 0; i < ApplicationManager.assets.gunBlocs.Length; i++)
        {
            if (ApplicationManager.assets.gunBlocs[i].bloc.name == bloc.name.Replace("(Clone)", ""))
            {
                cost = ApplicationManager.assets.gunBlocs[i].weight;
            }
        }
        for (int i = 0; i < ApplicationManager.assets.structureBlocs.Length; i++)
        {
            if (ApplicationManager.assets.structureBlocs[i].bloc.name == bloc.name.Replace("(Clone)", ""))
            {
                cost = ApplicationManager.assets.structureBlocs[i].weight;
            }
        }
        m_currentCost += cost * multiplier;
        if (m_currentCost > m_maxCost)
        {
            m_currentCostText.color = Color.red;
        }
        else
        {
            m_currentCostText.color = Color.white;
        }
        m_currentCostText.text = m_currentCost.ToString();
    }

    public override void SetupListeners()
    {
    }

    /// <summary>
    /// Closes the ready menu and hands control to the free camera.
    /// </summary>
    public void StartMovingCam()
    {
        currentConstruction = constructionState.INGRID;
        menuList[1].menu.SetActive(false);
        MoveCameraAround(true);

    }

    /// <summary>
    /// With explore true it saves the camera position, hides the construction UI and enables
    /// exploring. With false it restores the camera position and returns to INBUTTONS, where grid
    /// editing resumes.
    /// </summary>
    void MoveCameraAround(bool explore)
    {
        if (explore)
        {
            currentConstruction = constructionState.EXPLORING;
            m_camBasePos = m_cameraBehaviour.transform.localPosition;
            // The cancel key that later ends exploring would otherwise still be held when grid
            // editing resumes, and would delete the bloc under the cursor.
            backFromCheck = true;
        }
        else
        {
            currentConstruction = constructionState.INBUTTONS;
            m_cameraBehaviour.transform.localPosition = m_camBasePos;
        }
        for (int i = 0; i < m_disabledWhenExploring.Length; i++)
        {
            m_disabledWhenExploring[i].SetActive(!explore);
        }

        m_exploringUI.SetActive(explore);
        m_cameraBehaviour.exploreMode = explore;
        m_cameraBehaviour.enabled = explore;
    }

    /// <summary>
    /// isFromLevel guards against starting the scene load twice.
    /// </summary>
    public void BackToLevelScreen()
    {
        if (ApplicationManager.isFromLevel == false)
        {
            ApplicationManager.isFromLevel = true;
            StartCoroutine(LoadYourAsyncScene());
        }
    }


    /// <summary>
    /// Starts the short transition, then waits at least one frame and until the transition time
    /// reaches 0.5 before loading the world map scene.
    /// </summary>
    IEnumerator LoadYourAsyncScene()
    {
        ApplicationManager.LaunchAnimation("Short");

        yield return null;
        while (ApplicationManager.transitionTime < 0.5f) { yield return null; }


        // Load the scene needed
        SceneManager.LoadScene("WorldMap");

    }


    /// <summary>
    /// Every hovered button also moves the cursor off the grid through NowLeftMenu.
    /// </summary>
    public override void AllowHoverOnButtons(ButtonHoverHandler[] buttonsList)
    {
        for (int i = 0; i < buttonsList.Length; i++)
        {
            buttonsList[i].onHover.AddListener(SelectOption);
            buttonsList[i].onHover.AddListener(NowLeftMenu);
        }
    }

    /// <summary>
    /// Setting x to m_rows makes the next Update open the bloc selection menu, as long as the state
    /// allows grid input.
    /// </summary>
    void NowLeftMenu(int unused)
    {
        m_cursorCurrentCell.x = m_rows;
        m_gridCursor.SetActive(false);
    }

    public void ExitMenu()
    {
        onLaunchNewGUN();

    }

    /// <summary>
    /// Opens the ready menu (menuList[1]); the INBLOCSELECTION state stops grid input while it is
    /// open.
    /// </summary>
    void ShowReadyMenu()
    {
        m_gridCursor.SetActive(false);
        menuList[1].menu.SetActive(true);
        currentConstruction = constructionState.INBLOCSELECTION;
    }
    /// <summary>
    /// Resets and closes the ready menu before showing the trigger menu (menuList[2]).
    /// </summary>
    void ShowTriggerSelectionMenu()
    {
        menuList[1].menu.GetComponent<BaseMenu>().BackToPreviousMenu();
        menuList[1].menu.SetActive(false);
        m_gridCursor.SetActive(false);
        menuList[2].menu.SetActive(true);
        currentConstruction = constructionState.INBLOCSELECTION;
    }
    /// <summary>
    /// Called from Update when the cursor reaches x == m_rows; in the first tutorial level it also
    /// hides the opening tutorial text.
    /// </summary>
    void ShowBlocSelectionMenu()
    {
        if (ApplicationManager.data.lastSelectedLevel == 0 && ApplicationManager.data.lastSelectedWorld == 0 && ApplicationManager.data.worldsSaves[0].levelList[0].mainMission == false)
        {
            m_firstLevelTexts[0].SetActive(false);
        }
        currentConstruction = constructionState.INBLOCSELECTION;
        m_gridCursor.SetActive(false);
        menuList[0].menu.SetActive(true);
    }

    /// <summary>
    /// Puts the cursor on the last grid column (m_rows - 1). It sets m_backFromBlocs so the select
    /// key that closed the menu places no bloc until it is released.
    /// </summary>
    public void BackFromBlocSelection()
    {
        if (ApplicationManager.data.lastSelectedLevel == 0 && ApplicationManager.data.lastSelectedWorld == 0 && ApplicationManager.data.worldsSaves[0].levelList[0].mainMission == false)
        {
            m_firstLevelTexts[1].SetActive(true);
            m_firstLevelTexts[2].SetActive(true);
        }
        currentConstruction = constructionState.INGRID;
        menuList[0].menu.SetActive(false);
        m_cursorCurrentCell.x = m_rows - 1;
        m_gridCursor.SetActive(true);
        m_backFromBlocs = true;
    }
    /// <summary>
    /// Grid editing resumes at the cell the cursor held before the ready menu opened.
    /// </summary>
    public void BackFromReadyMenu()
    {
        currentConstruction = constructionState.INGRID;
        menuList[1].menu.SetActive(false);
        m_gridCursor.SetActive(true);
    }



    /// <summary>
    /// Key releases clear the blocking flags before BlocManipulation reads them in the same frame.
    /// </summary>
    public override void Update()
    {
        if (currentConstruction != constructionState.INBLOCSELECTION && currentConstruction != constructionState.EXPLORING)
        {

            // A cursor moved off the grid, by MoveCursor or by a hover, opens the bloc selection
            // menu here.
            if (m_cursorCurrentCell.x == m_rows)
            {
                ShowBlocSelectionMenu();
            }
            else
            {
                if (Input.GetKeyUp(ApplicationManager.data.inputListMenu["select"].Value))
                {
                    backfromReady = false;
                    m_backFromBlocs = false;
                }
                if (Input.GetKeyUp(ApplicationManager.data.inputListMenu["cancel"].Value))
                {
                    backFromCheck = false;
                    m_backFromBlocs = false;
                }
                // ShowReadyMenu changes the state, but the rest of this branch still runs this
                // frame; grid input stops from the next frame.
                if (Input.GetKeyDown(ApplicationManager.data.inputListMenu["launch menu"].Value))
                {
                    ShowReadyMenu();
                }
                BlocManipulation();
                m_gridCursor.SetActive(true);
                MoveCursor();
                m_grid.SetActive(true);
            }


        }
        if (currentConstruction == constructionState.EXPLORING)
        {
            if (Input.GetKeyDown(ApplicationManager.data.inputListMenu["cancel"].Value))
            {
                MoveCameraAround(false);
            }
        }
        // Rotation works in every state, including menus and explore mode; from 270 one press
        // gives 360, which resets to 0.
        if (Input.GetKeyDown(ApplicationManager.data.inputListMenu["interact"].Value))
        {
            m_currentBlocRotation += new Vector3(0, 0, 90);
            if (Mathf.Abs(m_currentBlocRotation.z) >= 360)
            {
                m_currentBlocRotation = new Vector3(0, 0, 0);
            }
            m_selectBlocSlotUI.rotation = Quaternion.Euler(m_currentBlocRotation);
        }
    }

    /// <summary>
    /// Shows the chosen bloc as a preview under m_selectBlocSlotUI, destroying the first existing
    /// child, and gives the preview the same layer as placed blocs.
    /// </summary>
    public void ChangeSelectedBloc(GameObject newBloc)
    {
        m_selectedBloc = newBloc;
        if (m_selectBlocSlotUI.childCount > 0)
        {
            Destroy(m_selectBlocSlotUI.GetChild(0).gameObject);
        }
        GameObject buttonItem = Instantiate(newBloc, m_selectBlocSlotUI);
        SetBlocLayer(buttonItem.transform, 24);
    }
    public void ChangeSelectedTrigger(string inputName = "trigger1")
    {
        m_selectedTrigger = inputName;
        m_triggerShowButton.UpdateSelectedTrigger(inputName);
    }


    /// <summary>
    /// Acts only on the cursor cell and only when no blocking flag is set. Select and cancel are
    /// read as held keys, so holding select while moving fills each empty cell passed over. Holding
    /// cancel clears each filled cell except the core.
    /// </summary>
    void BlocManipulation()
    {
        if (m_backFromBlocs == false && backfromReady == false && backFromCheck == false)
        {
            if (m_cursorCurrentCell.x == m_rows || m_cursorCurrentCell.x == -1)
            {
                return;
            }
            if (Input.GetKey(ApplicationManager.data.inputListMenu["select"].Value) && gridBlocs.ContainsKey(m_cursorCurrentCell) == false)
            {
                //Create bloc
                GameObject newBloc = Instantiate(m_selectedBloc, m_constructionGridPositions[m_cursorCurrentCell], Quaternion.Euler(m_currentBlocRotation), m_blocsContainer.transform);
                // The position is set as local and rounded so CreateGrid can map it back to a cell
                // from whole-number coordinates when the cluster is reloaded.
                newBloc.transform.localPosition = m_constructionGridPositions[m_cursorCurrentCell];
                newBloc.transform.localPosition = new Vector3(Mathf.RoundToInt(newBloc.transform.localPosition.x),
                                                            Mathf.RoundToInt(newBloc.transform.localPosition.y),
                                                            Mathf.RoundToInt(newBloc.transform.localPosition.z));
                // The bloc must be in gridBlocs before the joint calls, which read it back from
                // the cursor cell.
                gridBlocs.Add(m_cursorCurrentCell, newBloc);
                BlocBehaviour blocBehaviour = newBloc.GetComponent<BlocBehaviour>();
                // Turn runs before the joint flags are read, so any change it makes to them is
                // seen below.
                blocBehaviour.Turn((int)m_currentBlocRotation.z);
                // Each open side joins its neighbour only if that bloc has the opposite side open.
                // Up checks (x, y - 1) for a down joint, right checks (x + 1, y) for left, down
                // checks (x, y + 1) for up, and left checks (x - 1, y) for right.
                if (blocBehaviour.m_jointUp)
                {
                    JointToClosestRigidbody(0, -1, "down");
                }
                if (blocBehaviour.m_jointRight)
                {
                    JointToClosestRigidbody(1, 0, "left");
                }
                if (blocBehaviour.m_jointDown)
                {
                    JointToClosestRigidbody(0, 1, "up");
                }
                if (blocBehaviour.m_jointLeft)
                {
                    JointToClosestRigidbody(-1, 0, "right");
                }
                // New gun blocs start bound to every trigger.
                if (newBloc.GetComponent<GunBloc>())
                {
                    newBloc.GetComponent<GunBloc>().AssignTrigger("ALL");
                }
                SetBlocLayer(newBloc.transform, 24);
                AddCostToCluster(m_selectedBloc, 1);
            }
            // Trigger keys pressed over a gun bloc rebind it, except in the one trigger challenge.
            // Pressing none returns "ALL" and leaves the binding as it is.
            if (gridBlocs.ContainsKey(m_cursorCurrentCell))
            {
                if (!ApplicationManager.data.challengeMode || GameManager.selectedLevel.secondaryMission != GameAssets.secondaryMissionType.ONETRIGGER)
                {
                    var currentBloc = gridBlocs[m_cursorCurrentCell];
                    // TriggerWasPressed is called twice, but key-down state holds for the whole
                    // frame, so both calls agree.
                    if (currentBloc.GetComponent<GunBloc>() && TriggerWasPressed() != "ALL") currentBloc.GetComponent<GunBloc>().AssignTrigger(TriggerWasPressed());
                }
            }
            //Delete bloc
            if (Input.GetKey(ApplicationManager.data.inputListMenu["cancel"].Value) && gridBlocs.ContainsKey(m_cursorCurrentCell))
            {


                var currentBloc = gridBlocs[m_cursorCurrentCell];
                AddCostToCluster(currentBloc, -1);
                // The core stays on the grid.
                if (currentBloc != core)
                {
                    // These remove the neighbours' joints to this bloc; the bloc's own joints go
                    // with it when it is destroyed. They run before the map entry is removed
                    // because they read the bloc from the cursor cell.
                    RemoveBlocAndJoints(-1, 0);
                    RemoveBlocAndJoints(0, -1);
                    RemoveBlocAndJoints(1, 0);
                    RemoveBlocAndJoints(0, 1);
                    gridBlocs.Remove(m_cursorCurrentCell);
                    Destroy(currentBloc);
                }
            }
        }
    }
    /// <summary>
    /// Checks the first four game input names. If several are pressed in one frame the last one
    /// checked wins, and with none pressed it returns "ALL"; m_triggersNames needs at least four
    /// entries.
    /// </summary>
    string TriggerWasPressed()
    {
        string pressedTrigger = "ALL";
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[0]].Value))
        {
            pressedTrigger = m_triggersNames[0];
        }
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[1]].Value))
        {
            pressedTrigger = m_triggersNames[1];
        }
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[2]].Value))
        {
            pressedTrigger = m_triggersNames[2];
        }
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[3]].Value))
        {

            pressedTrigger = m_triggersNames[3];
        }
        return pressedTrigger;
    }
    /// <summary>
    /// Sets the layer on the object, its children and its grandchildren; deeper descendants keep
    /// their own layer.
    /// </summary>
    public void SetBlocLayer(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            child.gameObject.layer = layer;
            if (child.childCount > 0)
            {
                foreach (Transform grandchild in child.transform)
                {
                    grandchild.gameObject.layer = layer;
                }
            }
        }
    }

    /// <summary>
    /// Accepts the cluster only when every bloc is joined to the core and the cost is within the
    /// limit. It then saves it through onSaveNewGUN, hides the container and launches. On failure
    /// one message is chosen in order: zero cost first, then connection, then cost.
    /// </summary>
    public void ValidateGun()
    {
        currentConstruction = constructionState.INGRID;
        menuList[1].menu.SetActive(false);
        if (CheckIfGUNisRight() && m_currentCost <= m_maxCost)
        {
            GameManager.blocCount = gridBlocs.Keys.Count;
            // savedGUN holds the live container itself; CreateGrid later instantiates a copy of
            // it.
            savedGUN = m_blocsContainer;
            onSaveNewGUN(savedGUN, gridBlocs, m_currentCost);
            m_blocsContainer.SetActive(false);
            onLaunchNewGUN();
            m_startScreenAnimator.SetTrigger("Start");
            menuList[0].menu.SetActive(false);
        }
        else
        {
            // A grid with only the core has cost 0 and also fails the connection check, so the
            // zero-cost message takes priority.
            if (m_currentCost == 0)
            {
                m_warningMessage.text = "The CORE can't be launched alone";
            }
            else if (CheckIfGUNisRight() == false)
            {
                m_warningMessage.text = "All the blocs must be connected";
            }
            else if (m_currentCost > m_maxCost)
            {
                m_warningMessage.text = "The cost of the Cluster is too high";
            }
            m_warningAnimator.SetTrigger("Show");
        }
    }

    /// <summary>
    /// Destroys the container's current children and fills m_constructionGridPositions for all 35
    /// cells. It places the cursor, the centre marker and, when gridBlocs is empty, a new core at
    /// the centre cell. If a saved cluster exists it then swaps in a copy, except in the second
    /// tutorial level, where the fresh core is kept and the cost reset.
    /// </summary>
    void CreateGrid()
    {
        m_constructionGridPositions.Clear();
        for (int i = 0; i < m_blocsContainer.transform.childCount; i++)
        {
            Destroy(m_blocsContainer.transform.GetChild(i).gameObject);
        }
        for (int y = 0; y < m_columns; y++)
        {
            for (int x = 0; x < m_rows; x++)
            {
                // Higher x and y both lower the position, shifted by half the grid. With the
                // object at the origin, no offset and cell size 1, cell (0, 0) sits at (3, 2, 0),
                // the centre (3, 2) at (0, 0, 0) and (6, 4) at (-3, -2, 0).
                Vector3 position = new Vector3(Mathf.RoundToInt(transform.localPosition.x - x) + (m_rows / 2) + m_gridOffset.x, Mathf.RoundToInt(transform.localPosition.y - y) + (m_columns / 2) + m_gridOffset.y, Mathf.RoundToInt(transform.localPosition.z)) * m_gridCellSize;
                m_constructionGridPositions.Add(new Vector2(x, y), position);
                // m_rows / 2 and m_columns / 2 are integer divisions (7 / 2 = 3, 5 / 2 = 2), so
                // the centre cell is (3, 2).
                if (x == Mathf.Round(m_rows / 2) && y == Mathf.Round(m_columns / 2))
                {
                    m_centerCell = new Vector2(x, y);
                    m_gridCursor.transform.localPosition = position;
                    m_cursorCurrentCell = new Vector2(x, y);
                    if (gridCenter != null)
                    {
                        Destroy(gridCenter);
                    }
                    // A new marker is made on each build, and any earlier one is destroyed first.
                    gridCenter = new GameObject();
                    gridCenter.transform.localPosition = m_gridCursor.transform.localPosition;

                    // OnEnable clears gridBlocs before calling this, so a first build places a new
                    // core here.
                    if (gridBlocs.Count == 0)
                    {
                        core = Instantiate(ApplicationManager.assets.coreBloc, m_constructionGridPositions[m_cursorCurrentCell], Quaternion.Euler(m_currentBlocRotation), m_blocsContainer.transform);
                        core.transform.localPosition = m_constructionGridPositions[m_cursorCurrentCell];
                        core.transform.localPosition = new Vector3(Mathf.RoundToInt(core.transform.localPosition.x),
                                                                Mathf.RoundToInt(core.transform.localPosition.y),
                                                                Mathf.RoundToInt(core.transform.localPosition.z));
                        gridBlocs.Add(m_cursorCurrentCell, core);
                    }
                }
            }
        }
        if (savedGUN != null)
        {
            if (ApplicationManager.data.lastSelectedLevel == 1 && ApplicationManager.data.lastSelectedWorld == 0 && ApplicationManager.data.worldsSaves[0].levelList[1].mainMission == false)
            {
                // For the tutorial 
                m_secondLevelTexts[0].SetActive(true);
                m_secondLevelTexts[1].SetActive(true);
                m_secondLevelTexts[2].SetActive(true);
                m_secondLevelTexts[3].SetActive(true);
                // Only the cost is reset here; the new grid keeps just the core created above.
                m_currentCost = 0;
                m_currentCostText.text = m_currentCost.ToString();

                // this is stopping the loading of the saved gun ! 
            }
            else
            {
                // Normal Saved Gun Loading
                Destroy(m_blocsContainer);
                // The copy replaces the container, so later placements, validation and saving all
                // use it.
                GameObject newGUN = Instantiate(savedGUN, m_previousClusterParent);
                newGUN.name = "BluePrintGrid";
                m_blocsContainer = newGUN;
                // Keys and their positions are copied into lists with matching indexes, so a
                // position's index gives back its cell.
                List<Vector2> keys = new List<Vector2>(m_constructionGridPositions.Keys);
                List<Vector3> valuesPosition = new List<Vector3>();
                for (int i = 0; i < m_constructionGridPositions.Count; i++)
                {
                    valuesPosition.Add(m_constructionGridPositions[keys[i]]);
                }
                savedValue = valuesPosition;
                for (int i = 0; i < m_blocsContainer.transform.childCount; i++)
                {
                    // Each child's rounded x and y are matched against the grid positions. The
                    // Vector2 converts to a Vector3 with z 0, so a match needs the grid position's
                    // z to be 0 too. Children at no grid position stay in the container but are
                    // not entered in gridBlocs.
                    Vector2 keyPos = new Vector2(Mathf.RoundToInt(m_blocsContainer.transform.GetChild(i).transform.localPosition.x), Mathf.RoundToInt(m_blocsContainer.transform.GetChild(i).transform.localPosition.y));
                    if (valuesPosition.Contains(keyPos))
                    {
                        Vector2 keyEquivalent = keys[valuesPosition.IndexOf(keyPos)];
                        gridBlocs[keyEquivalent] = m_blocsContainer.transform.GetChild(i).gameObject;
                        // The bloc found at the centre cell becomes the core and plays its opening
                        // animation.
                        if (keys[valuesPosition.IndexOf(keyPos)] == m_centerCell)
                        {
                            core = m_blocsContainer.transform.GetChild(i).gameObject;
                            var anim = core.GetComponent<Animator>();
                            anim.enabled = true;
                            anim.SetTrigger("Open");
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Acts only before the grid exists. It places a corner piece at each of the four corner cells,
    /// turned 270 degrees at (0, 0), 0 at (6, 0), 90 at (6, 4) and 180 at (0, 4).
    /// </summary>
    void PutGridCorners(Vector2 coord, Vector3 pos)
    {
        if (!gridAlreadyCreated)
        {
            if (coord.x == 0 && coord.y == 0)
            {
                GameObject gridCornerObject = Instantiate(m_gridCell, pos, Quaternion.identity, m_grid.transform);
                gridCornerObject.transform.localPosition = pos;
                gridCornerObject.transform.rotation = Quaternion.Euler(0, 0, 270f);
            }
            if ((int)coord.x == m_rows - 1 && (int)coord.y == m_columns - 1)
            {
                GameObject gridCornerObject = Instantiate(m_gridCell, pos, Quaternion.identity, m_grid.transform);
                gridCornerObject.transform.localPosition = pos;
                gridCornerObject.transform.rotation = Quaternion.Euler(0, 0, 90f);
            }
            if ((int)coord.x == m_rows - 1 && (int)coord.y == 0)
            {
                GameObject gridCornerObject = Instantiate(m_gridCell, pos, Quaternion.identity, m_grid.transform);
                gridCornerObject.transform.localPosition = pos;
                gridCornerObject.transform.rotation = Quaternion.Euler(0, 0, 0f);
            }
            if ((int)coord.x == 0 && (int)coord.y == m_columns - 1)
            {
                GameObject gridCornerObject = Instantiate(m_gridCell, pos, Quaternion.identity, m_grid.transform);
                gridCornerObject.transform.localPosition = pos;
                gridCornerObject.transform.rotation = Quaternion.Euler(0, 0, 180f);
            }
        }

    }

    /// <summary>
    /// True when every entry in gridBlocs is reached from the core through joints. The core is
    /// counted only when a neighbour's joint leads back to it, so the core alone gives 0 checked
    /// against 1 entry and fails.
    /// </summary>
    bool CheckIfGUNisRight()
    {
        List<GameObject> blocsNumberChecked = new List<GameObject>();
        BlocNumberCheckLoop(gridBlocs, blocsNumberChecked, core);
        if (blocsNumberChecked.Count == gridBlocs.Count)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Depth-first walk over a bloc's FixedJoints, adding each connected bloc that is in the map
    /// and not yet visited. With core C joined to A and A joined to B, C reaches A, then A reaches
    /// C and B, giving 3 of 3; a bloc D with no joints would leave 3 of 4.
    /// </summary>
    void BlocNumberCheckLoop(Dictionary<Vector2, GameObject> blocsArray, List<GameObject> checkedBlocs, GameObject blocToCheckJoints)
    {
        foreach (FixedJoint joint in blocToCheckJoints.GetComponents<FixedJoint>())
        {
            if (blocsArray.ContainsValue(joint.connectedBody.gameObject) && checkedBlocs.Contains(joint.connectedBody.gameObject) == false)
            {
                checkedBlocs.Add(joint.connectedBody.gameObject);
                BlocNumberCheckLoop(blocsArray, checkedBlocs, joint.connectedBody.gameObject);
            }
        }
    }

    /// <summary>
    /// Adds a FixedJoint to each of the two blocs, each pointing to the other's Rigidbody. Either
    /// side's joints then lead to the other in BlocNumberCheckLoop, and RemoveBlocAndJoints can
    /// remove either one.
    /// </summary>
    void JointToClosestRigidbody(int x, int y, string directionToCheck)
    {
        GameObject blocToJoint = gridBlocs[m_cursorCurrentCell];
        Rigidbody rbToJoint = blocToJoint.GetComponent<Rigidbody>();
        if (gridBlocs.ContainsKey(new Vector2(m_cursorCurrentCell.x + x, m_cursorCurrentCell.y + y)))
        {

            GameObject blocToBeConnected = gridBlocs[new Vector2(m_cursorCurrentCell.x + x, m_cursorCurrentCell.y + y)];
            if ((blocToBeConnected.GetComponent<BlocBehaviour>().m_jointDown && directionToCheck == "down")
            || (blocToBeConnected.GetComponent<BlocBehaviour>().m_jointUp && directionToCheck == "up")
            || (blocToBeConnected.GetComponent<BlocBehaviour>().m_jointRight && directionToCheck == "right")
            || (blocToBeConnected.GetComponent<BlocBehaviour>().m_jointLeft && directionToCheck == "left"))
            {
                FixedJoint otherJoint = blocToBeConnected.AddComponent<FixedJoint>();
                otherJoint.connectedBody = rbToJoint;

                FixedJoint jointUsed = blocToJoint.AddComponent<FixedJoint>();
                jointUsed.connectedBody = blocToBeConnected.GetComponent<Rigidbody>();

                jointUsed.breakForce = jointUsed.breakTorque = otherJoint.breakForce = otherJoint.breakTorque = 6000000f;
                jointUsed.enableCollision = otherJoint.enableCollision = true;
                jointUsed.enablePreprocessing = otherJoint.enablePreprocessing = false;
            }
        }
    }

    /// <summary>
    /// Removes from the neighbour at offset (x, y) every joint whose connected body is the cursor
    /// bloc's Rigidbody.
    /// </summary>
    void RemoveBlocAndJoints(int x, int y)
    {
        GameObject blocToRemove = gridBlocs[m_cursorCurrentCell];
        Rigidbody rbToJoint = blocToRemove.GetComponent<Rigidbody>();
        if (gridBlocs.ContainsKey(new Vector2(m_cursorCurrentCell.x + x, m_cursorCurrentCell.y + y)))
        {
            FixedJoint[] joints = gridBlocs[new Vector2(m_cursorCurrentCell.x + x, m_cursorCurrentCell.y + y)].GetComponents<FixedJoint>();
            for (int i = 0; i < joints.Length; i++)
            {
                if (joints[i].connectedBody == rbToJoint)
                {
                    Destroy(joints[i]);
                }
            }
        }
    }

    /// <summary>
    /// Handles horizontal input while the cursor is off the grid. Left from x == m_rows returns to
    /// the last column and right from x == -1 returns to the first, each followed by
    /// SelectOption(false).
    /// </summary>
    public override void MoveMenuCursor()
    {
        base.MoveMenuCursor();

        if (Input.GetAxis("Horizontal") == -1 && m_cursorCurrentCell.x == m_rows)
        {
            m_cursorCurrentCell.x = m_rows - 1;
            SelectOption(false);
            return;
        }
        else if (Input.GetAxis("Horizontal") == 1 && m_cursorCurrentCell.x == -1)
        {

            m_cursorCurrentCell.x = 0;
            m_cursorMoveSpeed = 0.15f;
            SelectOption(false);
        }

    }

    /// <summary>
    /// Moves the cursor at most once per m_cursorMoveSpeed seconds while an axis is fully pressed;
    /// only axis values of exactly 1 or -1 count. Releasing both axes sets the timer to the full
    /// delay, so the next press moves at once.
    /// </summary>
    void MoveCursor()
    {
        m_timeBeforeMovingCursor += Time.deltaTime;
        if (m_timeBeforeMovingCursor >= m_cursorMoveSpeed)
        {
            if (m_cursorCurrentCell.x == m_rows || m_cursorCurrentCell.x == -1)
            {
                MoveMenuCursor();
            }
            else
            {
                if (Mathf.Abs(Input.GetAxis("Vertical")) == 1)
                {
                    // Vertical +1 lowers y, moving toward row 0; moves past 0 or m_columns - 1 are
                    // ignored.
                    if (m_cursorCurrentCell.y - (int)Input.GetAxis("Vertical") >= 0
                    && m_cursorCurrentCell.y - (int)Input.GetAxis("Vertical") <= m_columns - 1)
                    {
                        m_cursorCurrentCell.y -= (int)Input.GetAxis("Vertical");
                    }
                    m_cursorCurrentCell.y = Mathf.Clamp(m_cursorCurrentCell.y, 0, m_columns - 1);
                }

                if (Mathf.Abs(Input.GetAxis("Horizontal")) == 1)
                {
                    // x may reach m_rows but never go below 0 here. From x == 6, pressing right
                    // gives 7 == m_rows, which switches to the bloc menu; from 0, left is ignored.
                    if (m_cursorCurrentCell.x + (int)Input.GetAxis("Horizontal") >= 0
                    && m_cursorCurrentCell.x + (int)Input.GetAxis("Horizontal") <= m_rows)
                    {
                        m_cursorCurrentCell.x += (int)Input.GetAxis("Horizontal");
                    }
                    m_cursorCurrentCell.x = Mathf.Clamp(m_cursorCurrentCell.x, 0, m_rows);
                    if (m_cursorCurrentCell.x == m_rows)
                    {
                        currentMenu = menuList[0];
                        m_gridCursor.SetActive(false);
                        m_menuIndex = 0;
                        SelectOption(true);
                        return;
                    }
                }

                // Over a filled cell the preview is hidden, and the cursor turns red unless the
                // bloc contains a GunBloc. Over an empty cell the cursor is white and the preview
                // shows.
                m_gridCursor.transform.localPosition = m_constructionGridPositions[m_cursorCurrentCell];
                if (gridBlocs.ContainsKey(m_cursorCurrentCell))
                {
                    m_selectBlocSlotUI.gameObject.SetActive(false);
                    if (gridBlocs[m_cursorCurrentCell].GetComponentsInChildren<GunBloc>().Length != 0)
                    {
                        m_cursorRenderer.material.SetColor("_Color", Color.white);
                        m_cursorRenderer.material.SetColor("_EmissionColor", Color.white);
                    }
                    else
                    {
                        m_cursorRenderer.material.SetColor("_Color", Color.red);
                        m_cursorRenderer.material.SetColor("_EmissionColor", Color.red);
                    }
                }
                else
                {
                    m_cursorRenderer.material.SetColor("_Color", Color.white);
                    m_cursorRenderer.material.SetColor("_EmissionColor", Color.white);
                    m_selectBlocSlotUI.gameObject.SetActive(true);
                }
                m_timeBeforeMovingCursor = 0;
            }
        }
        if (Mathf.Abs(Input.GetAxis("Horizontal")) < 1 && Mathf.Abs(Input.GetAxis("Vertical")) < 1)
        {
            m_timeBeforeMovingCursor = m_cursorMoveSpeed;
        }
    }

}
