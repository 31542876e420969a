/*
 * Ready screen opened from the checkpoint construction menu: its three buttons call the
 * construction script's validate, camera-move and back-to-level actions. Start selects page 0 and
 * looks up the construction script before wiring listeners, because those listeners bind that
 * script's methods. Each enable sets a just-spawned flag that a coroutine clears 0.02 seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReadyMenu : BaseMenu
{
    private CheckpointConstruction m_mainMenuScript;
    bool m_justSpawned = true;

    private void Start()
    {
        currentMenu = menuList[0];
        SelectOption(true);

        // m_previousMenu must already be set and carry a CheckpointConstruction, because
        // SetupListeners dereferences the result.
        m_mainMenuScript = m_previousMenu.GetComponent<CheckpointConstruction>();

        SetupListeners();
    }

   public override void OnEnable()
    {
        base.OnEnable();
        m_justSpawned = true;

        StartCoroutine(CanGoBack());

    }

    public override void SetupListeners()
    {
        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();
        buttons[0].onClick.AddListener(m_mainMenuScript.ValidateGun);
        buttons[1].onClick.AddListener(m_mainMenuScript.StartMovingCam);
        buttons[2].onClick.AddListener(m_mainMenuScript.BackToLevelScreen);
    }

    private IEnumerator CanGoBack()
    {
        yield return new WaitForSeconds(0.02f);

        m_justSpawned = false;
    }

    public override void Update()
    {
        base.Update();
    }


    public override void MoveMenuCursor()
    {

        base.MoveMenuCursor();

    }

    /// <summary>
    /// Hands the return to the construction script instead of running base navigation, then resets
    /// the cursor. It waits until m_justSpawned has cleared.
    /// </summary>
    public override void BackToPreviousMenu()
    {
        if (m_justSpawned) return;
        m_mainMenuScript.BackFromReadyMenu();
        m_menuIndex = 0;
   


    }

}
