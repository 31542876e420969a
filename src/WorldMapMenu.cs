using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// World map: menuList[0] holds one button per world and, last, the classic/challenge mode switch;
/// menuList[1] is rebuilt with one button per level each time a world is opened.
/// </summary>
public class WorldMapMenu : BaseMenu
{
    [SerializeField] private Text m_modeText;
    private int m_selectedWorld;
    private bool started;

    public override void Start()
    {
        WorldMapButton.indexOfClicked += WorldClicked;
        LevelMapButton.indexOfClicked += LevelClicked;
        ShowMode();
        SoundManager.PlayMusic("MenuMusic", ApplicationManager.assets.menuMusics, 0.1f);

        base.Start();
    }

    void OnDestroy()
    {
        WorldMapButton.indexOfClicked -= WorldClicked;
        LevelMapButton.indexOfClicked -= LevelClicked;
    }

    public override void SetupListeners()
    {
        // The mode switch is the last button, after the world buttons.
        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();
        buttons[buttons.Length - 1].onClick.AddListener(SwitchMode);
    }

    void SwitchMode()
    {
        ApplicationManager.data.challengeMode = !ApplicationManager.data.challengeMode;
        ShowMode();
    }

    void ShowMode()
    {
        m_modeText.text = ApplicationManager.data.challengeMode ? "Challenge" : "Classic";
    }

    /// <summary>
    /// A world opens with its own save flag, or once the world before it is fully cleared.
    /// </summary>
    bool WorldIsUnlocked(int world)
    {
        return ApplicationManager.data.worldsSaves[world].unlocked
            || (world > 0 && ApplicationManager.data.worldsSaves[world - 1].ClearState() == 100);
    }

    /// <summary>
    /// A level opens with its own save flag, or once the main mission of the level before it is done.
    /// </summary>
    bool LevelIsUnlocked(int level)
    {
        var levels = ApplicationManager.data.worldsSaves[m_selectedWorld].levelList;
        return levels[level].unlocked || (level > 0 && levels[level - 1].mainMission);
    }

    void WorldClicked(int index)
    {
        if (!WorldIsUnlocked(index))
            return;

        m_selectedWorld = index;
        menuList[1].menu.SetActive(true);
        currentMenu.menu.SetActive(false);
        currentMenu = menuList[1];
        m_menuIndex = 0;

        for (int i = 0; i < ApplicationManager.assets.worldList[index].levelList.Length; i++)
        {
            GameObject levelButton = Instantiate(currentMenu.buttonPrefabs[0], currentMenu.buttonsContainer);
            levelButton.GetComponent<LevelMapButton>().unlocked = LevelIsUnlocked(i);
        }
    }

    void LevelClicked(int index)
    {
        // The started flag stops repeated presses from starting more than one scene load.
        if (started || !LevelIsUnlocked(index))
            return;

        started = true;
        ApplicationManager.data.lastSelectedWorld = m_selectedWorld;
        ApplicationManager.data.lastSelectedLevel = index;
        ApplicationManager.isFromLevel = false;
        ApplicationManager.LaunchAnimation("Show");
        StartCoroutine(LoadYourAsyncScene());
    }

    IEnumerator LoadYourAsyncScene()
    {
        // Lets the "Show" transition play before the level replaces the world map.
        yield return new WaitForSeconds(0.7f);

        SceneManager.LoadScene("Level");
    }
}
