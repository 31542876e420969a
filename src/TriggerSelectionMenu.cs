/*
 * Trigger picker opened from the construction menu: choosing button i passes "trigger" + (i+1) to
 * the construction script and then closes. In challenge mode with a one-trigger secondary mission,
 * only the first button is wired and the parents of the other buttons are destroyed. Closing
 * resets the cursor and puts construction back in the INGRID state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriggerSelectionMenu : BaseMenu
{

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void SetupListeners()
    {

        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();

        if (ApplicationManager.data.challengeMode && GameManager.selectedLevel.secondaryMission == GameAssets.secondaryMissionType.ONETRIGGER)
        {
            buttons[0].onClick.AddListener(() => SelectTrigger(0));

            for (int i = 1; i < buttons.Length; i++)
            {
                Destroy(buttons[i].transform.parent.gameObject);
            }
        }
        else
        {
            buttons[0].onClick.AddListener(() => SelectTrigger(0));
            buttons[1].onClick.AddListener(() => SelectTrigger(1));
            buttons[2].onClick.AddListener(() => SelectTrigger(2));
            buttons[3].onClick.AddListener(() => SelectTrigger(3));
        }

       
    }

    void SelectTrigger (int index)
    {
        // Example: index 2 sends "trigger3".
        m_previousMenu.GetComponent<CheckpointConstruction>().ChangeSelectedTrigger("trigger" + (index + 1).ToString());
        BackToPreviousMenu();
    }

    public override void BackToPreviousMenu()
    {
        m_menuIndex = 0;
        m_previousMenu.GetComponent<CheckpointConstruction>().currentConstruction = CheckpointConstruction.constructionState.INGRID;
        this.gameObject.SetActive(false);
    }
}
