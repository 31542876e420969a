// The level scene (checkpoint menu, construction screen, in-game, pause and end-of-level UI) and
// the end credits scene, as their scripts look them up and wire them.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject structureButton, gunButton;

    static GameObject BlocButtonPrefab(string name, bool isGun)
    {
        var item = Obj(name);
        var button = item.AddComponent<SelectBlocButton>();
        Set(button, "isGun", isGun);
        Set(button, "m_blocSlot", Obj("BlocSlot", item.transform).transform);
        Add<Image>("Highlight", item.transform, false).sprite = Blank("highlight");
        var cross = Add<Image>("Cross", item.transform, false);
        cross.sprite = Blank("cross");
        Set(button, "m_cross", cross.transform);
        item.AddComponent<Button>().onClick.AddPersistentListener(button, "SendIndex");
        return item;
    }

    /// <summary>A key display: the key's name, or its icon for a joystick key.</summary>
    static T KeyDisplay<T>(string name, Transform parent, string input = null) where T : MonoBehaviour
    {
        var display = Add<T>(name, parent);
        Set(display, "m_assignedKey", Label("Key", display.transform, ""));
        Set(display, "m_assignedKeyIcon", Add<Image>("Icon", display.transform, false));
        if (input != null) Set(display, "inputName", input);
        return display;
    }

    static void BuildLevel()
    {
        var manager = Add<GameManager>("GameManager");
        Set(manager, "m_levelContainer", Obj("Level").transform);

        var cameraObject = Obj("Camera");
        manager.mainCamera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<PostProcessVolume>();
        var camera = cameraObject.AddComponent<InGameCamera>();
        Set(camera, "m_offset", new Vector3(0, 0, -10));
        Set(camera, "m_followSpeed", 5f);
        camera.enabled = false;
        Set(manager, "m_camera", camera);

        var canvas = Obj("Canvas").transform;
        BuildPlayUI(manager, canvas);

        var checkpoint = Add<CheckPointMenu>("CheckPointMenu", canvas);
        var checkpointPanel = Obj("CheckpointPanel", checkpoint.transform);
        var checkpointButtons = Obj("Buttons", checkpointPanel.transform).transform;
        MenuButton("Build", checkpointButtons);
        var construction = Obj("Construction", canvas, false);
        var checkpointRoot = Menu("Checkpoint", checkpointPanel, checkpointButtons);
        checkpointRoot.cancelShowsPrevious = false;
        checkpoint.menuList = new[] { checkpointRoot, Menu("Construction", construction, null) };
        Set(checkpoint, "m_constructionScreen", construction);
        Set(manager, "m_buildMenu", construction);

        BuildConstruction(manager, construction, camera);
    }

    static void BuildPlayUI(GameManager manager, Transform canvas)
    {
        var ingame = Obj("InGameUI", canvas, false);
        Set(manager, "m_ingameUI", ingame);
        var gauge = Add<Image>("HeatGauge", ingame.transform);
        gauge.sprite = Blank("gauge");
        gauge.fillAmount = 0;
        Set(manager, "m_overHeatGaugeUI", gauge);
        Set(manager, "m_overHeatStateText", Label("HeatState", ingame.transform, "Cool"));
        var overheat = Add<Image>("Overheat", ingame.transform, false);
        overheat.sprite = Blank("overheat");
        Set(manager, "m_overHeatAnimation", overheat.gameObject);
        var targets = Obj("Targets", ingame.transform, false);
        Set(manager, "m_targetDisplayGO", targets);
        Set(manager, "m_targetDisplayNumberText", Label("Count", targets.transform, ""));
        Set(manager, "m_targetDisplayNumberText2", Label("CountShadow", targets.transform, ""));

        var popup = Obj("InteractablePopup", canvas, false);
        Set(manager, "m_interactablePopup", popup);
        Set(manager, "m_name", Label("Name", popup.transform, ""));
        Set(manager, "m_description", Label("Description", popup.transform, ""));
        KeyDisplay<InteractionWindow>("Interact", popup.transform);

        var cleared = Obj("LevelCleared", canvas, false);
        Set(manager, "m_levelClearedUI", cleared);
        Label("Title", cleared.transform, "Level cleared");
        var endMenu = Add<EndLevelMenu>("EndLevelMenu", cleared.transform);
        Set(endMenu, "m_gameManager", manager);
        var endButtons = Obj("Buttons", cleared.transform).transform;
        MenuButton("Continue", endButtons);
        var endRoot = Menu("Cleared", cleared, endButtons);
        endRoot.cancelShowsPrevious = false;
        endMenu.menuList = new[] { endRoot };

        var pause = Obj("Pause", canvas, false);
        Set(manager, "m_pauseMenuUI", pause);
        var pauseMenu = pause.AddComponent<PauseMenu>();
        Set(pauseMenu, "m_gameManager", manager);
        var pauseButtons = Obj("Buttons", pause.transform).transform;
        foreach (var name in new[] { "Resume", "RestartSameCluster", "Restart", "WorldMap" }) MenuButton(name, pauseButtons);
        var pauseRoot = Menu("Pause", pause, pauseButtons);
        pauseRoot.cancelShowsPrevious = false;
        pauseMenu.menuList = new[] { pauseRoot };
    }

    static void BuildConstruction(GameManager manager, GameObject screen, InGameCamera camera)
    {
        var construction = screen.AddComponent<CheckpointConstruction>();
        var t = screen.transform;
        Set(construction, "m_cameraBehaviour", camera);
        var cursor = Obj("Cursor", t);
        Set(construction, "m_gridCursor", cursor);
        Set(construction, "m_cursorRenderer", cursor.AddComponent<MeshRenderer>());
        Set(construction, "m_grid", Obj("Grid", t));
        var blocsParent = Obj("BlocsParent", t).transform;
        var blocs = Obj("Blocs", blocsParent);
        Set(construction, "m_previousClusterParent", blocsParent);
        Set(construction, "m_blocsContainer", blocs);
        Set(manager, "m_constructionGunContainerParent", blocsParent);
        Set(manager, "m_constructionGunContainer", blocs);
        Set(construction, "m_selectBlocSlotUI", Obj("BlocSlot", t).transform);

        var challenge = Obj("Challenge", t, false);
        Set(construction, "m_challengeText", Label("Text", challenge.transform, ""));
        var cost = Obj("Cost", t);
        Set(construction, "m_currentCostText", Label("Current", cost.transform, "0"));
        Set(construction, "m_maxCostText", Label("Max", cost.transform, "50"));

        var explore = Obj("Explore", t, false);
        Label("Text", explore.transform, "Arrows move the camera, cancel returns");
        Set(construction, "m_exploringUI", explore);
        Set(construction, "m_firstLevelTexts", new[]
        {
            Label("Tutorial1", t, "Move right to choose a bloc", false).gameObject,
            Label("Tutorial2", t, "Select places the bloc, interact turns it", false).gameObject,
            Label("Tutorial3", t, "Cancel removes a bloc", false).gameObject,
            Label("Tutorial4", t, "Launch menu when every bloc is joined", false).gameObject,
        });
        Set(construction, "m_secondLevelTexts", new[]
        {
            Label("Tutorial5", t, "Guns fire with the trigger keys", false).gameObject,
            Label("Tutorial6", t, "Over a gun, a trigger key assigns it", false).gameObject,
            Label("Tutorial7", t, "Shots heat the machine", false).gameObject,
            Label("Tutorial8", t, "Destroy every target", false).gameObject,
        });
        var warning = Add<Animator>("Warning", t);
        Set(construction, "m_warningAnimator", warning);
        Set(construction, "m_warningMessage", Label("Text", warning.transform, ""));
        Set(construction, "m_startScreenAnimator", Add<Animator>("StartScreen", t));
        Set(construction, "m_triggerShowButton", KeyDisplay<ShowCurrentTriggerButton>("CurrentTrigger", t));

        var help = Obj("Help", t);
        foreach (var input in new[] { "select", "cancel", "interact", "launch menu" })
        {
            var helper = KeyDisplay<InputHelperBloc>(input, help.transform);
            Set(helper, "m_inputName", input);
            Set(helper, "m_inputNameText", Label("Name", helper.transform, ""));
            Set(helper, "m_inputBackgroundKey", Add<Image>("Background", helper.transform));
        }

        var triggers = Add<TriggerShowRight>("Triggers", t);
        var triggerButtons = new GameObject[4];
        for (int i = 0; i < 4; i++)
            triggerButtons[i] = KeyDisplay<SelectTriggerButton>("Trigger" + (i + 1), triggers.transform, "trigger" + (i + 1)).gameObject;
        Set(triggers, "m_triggers", triggerButtons);
        Set(triggers, "m_allTrigger", Label("AllTrigger", triggers.transform, "One trigger fires every gun", false));
        Set(construction, "m_disabledWhenExploring", new[] { cost, help, triggers.gameObject });

        var selection = Obj("BlocSelection", t, false);
        var blocMenu = selection.AddComponent<BlocSelectionMenu>();
        blocMenu.m_previousMenu = construction;
        Set(blocMenu, "m_currentBlocCostText", Label("Cost", selection.transform, ""));
        var rows = new BaseMenu.Menu[2];
        for (int row = 0; row < 2; row++)
        {
            var rowObject = Obj(row == 0 ? "Structures" : "Guns", selection.transform);
            rows[row] = Menu(rowObject.name, rowObject, Obj("Buttons", rowObject.transform).transform, row == 0 ? structureButton : gunButton);
            rows[row].menuAxis = BaseMenu.Menu.axis.HORIZONTAL;
        }
        blocMenu.menuList = rows;

        var ready = Obj("Ready", t, false);
        var readyMenu = ready.AddComponent<ReadyMenu>();
        readyMenu.m_previousMenu = construction;
        var readyButtons = Obj("Buttons", ready.transform).transform;
        foreach (var name in new[] { "Validate", "Explore", "Back" }) MenuButton(name, readyButtons);
        readyMenu.menuList = new[] { Menu("Ready", ready, readyButtons) };

        construction.menuList = new[] { Menu("BlocSelection", selection, null), Menu("Ready", ready, null) };
    }

    static void BuildEndCredits()
    {
        Add<EndCredits>("EndCredits");
        Label("Thanks", Obj("Canvas").transform, "Thank you for playing");
    }
}
