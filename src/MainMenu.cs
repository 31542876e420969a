/*
 * Title menu: it starts the menu music at volume 0.1 before base setup and maps page 0's four
 * buttons to play, options, credits and quit. Play starts the "Show" transition and loads the
 * WorldMap scene 0.7 seconds later; the started flag makes repeat presses do nothing. The options
 * and credits pages are shown by swapping which object is active, and base navigation runs only
 * while page 0 is active in the hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KoganeUnityLib;

public class MainMenu : BaseMenu
{
    [SerializeField] private Animator m_coreAnimator;
    private bool started;
    public override void Start() {

        SoundManager.PlayMusic("MenuMusic", ApplicationManager.assets.menuMusics, 0.1f);

        base.Start();
    }

    public override void SetupListeners() {

        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();

        buttons[0].onClick.AddListener(Play);
        buttons[1].onClick.AddListener(ShowOptionsMenu);
        buttons[2].onClick.AddListener(ShowCredits);
        buttons[3].onClick.AddListener(Quit);

    }

    void Quit() {
        Application.Quit();
    }

    void Play() {

        if (!started)
        {
            started = true;
            ApplicationManager.LaunchAnimation("Show");
            StartCoroutine(LoadYourAsyncScene());
        }
    }

    IEnumerator LoadYourAsyncScene()
    {
        yield return new WaitForSeconds(0.7f);

        SceneManager.LoadScene("WorldMap");

    }

    public override void Update()
    {
        if (menuList[0].menu.activeInHierarchy)
        {
            base.Update();

        }
    }

    void ShowOptionsMenu () {
        menuList[1].menu.SetActive(true);
        currentMenu.menu.SetActive(false);
        m_menuIndex = 0;
    }

    void ShowCredits()
    {
        menuList[2].menu.SetActive(true);
        currentMenu.menu.SetActive(false);
        m_menuIndex = 0;

    }
}
