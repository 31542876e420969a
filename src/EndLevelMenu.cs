/*
 * End-of-level menu that defers to the assigned GameManager: its first button returns to level
 * selection. Each enable puts the cursor back on the top option and reselects it, and base
 * navigation runs only while page 0 is current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KoganeUnityLib;

public class EndLevelMenu : BaseMenu
{
    [SerializeField] private GameManager m_gameManager;

    public override void Start() {


        base.Start();
    }
    
    private void OnEnable() {

        m_menuIndex = 0;
        SelectOption(true);
    }

    public override void SetupListeners() {
        
        menuList[0].buttonsContainer.GetComponentsInChildren<Button>()[0].onClick.AddListener(BackToLevelSelectionMenu);
    }

    void Restart() {
        currentMenu.menu.SetActive(false);
        m_gameManager.Restart();
    }

    void BackToLevelSelectionMenu() {

        m_gameManager.BackToLevelSelectionMenu();

    }

    public override void Update() {

        if (currentMenu == menuList[0])
        {
            base.Update();

        }
    }
}
