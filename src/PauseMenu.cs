/*
 * Pause menu: each enable puts the cursor on the first option and freezes time with timeScale 0.
 * Its four buttons resume, restart with the same cluster, restart, or go back to the world map,
 * and each first sets timeScale back to 1 so the game and timed coroutines run again. Resuming
 * also sets the PLAY state and unmutes sounds, while both restarts stop all sounds before handing
 * off to the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KoganeUnityLib;

public class PauseMenu : BaseMenu
{
    [SerializeField] private GameManager m_gameManager;

    public override void Start() {
        base.Start();
    }


    private void OnEnable()
    {
        m_menuIndex = 0;
        SelectOption(currentMenu, m_menuIndex, true);

        Time.timeScale = 0;
    }

    public override void SetupListeners()
    {

        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();
        buttons[0].onClick.AddListener(BackToGame);
        buttons[1].onClick.AddListener(RestartWithSameCluster);
        buttons[2].onClick.AddListener(Restart);
        buttons[3].onClick.AddListener(BackToLevelSelectionMenu);
    }

    void BackToGame() {
        Time.timeScale = 1;
        menuList[0].menu.SetActive(false);
        GameManager.currentGameState = GameManager.GameState.PLAY;
        SoundManager.MuteAllSounds(false);
    }

    void Restart() {
        Time.timeScale = 1;
        currentMenu.menu.SetActive(false);
        SoundManager.KillAllSounds();
        // Only the full restart sets backfromReady; the same-cluster restart leaves it unchanged.
        CheckpointConstruction.backfromReady = true;

        m_gameManager.Restart();
    }

    void RestartWithSameCluster()
    {
        Time.timeScale = 1;
        currentMenu.menu.SetActive(false);
        SoundManager.KillAllSounds();

        m_gameManager.RestartWithSameCluster();
    }

    void BackToLevelSelectionMenu() {

            Time.timeScale = 1;
        // The flag is set before loading, so pressing again while the transition runs starts no
        // second load.
        if (ApplicationManager.isFromLevel == false)
        {
            ApplicationManager.isFromLevel = true;

            StartCoroutine(LoadYourAsyncScene());
        }


    }

    IEnumerator LoadYourAsyncScene() {
        // The "Short" transition starts first, and the scene loads once transitionTime reaches
        // 0.5, checked each frame.
        ApplicationManager.LaunchAnimation("Short");

        yield return null;

        while (ApplicationManager.transitionTime < 0.5f)
        {
            yield return null;
        }
     
            SceneManager.LoadScene("WorldMap");
        

    }

    public override void Update() {
        if (currentMenu == menuList[0])
        {
            base.Update();
        }
    }
}
