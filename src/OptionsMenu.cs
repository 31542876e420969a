/*
 * Options screen with three pages: page 0 leads to key bindings (page 1) or sound (page 2). The
 * key page copies the saved bindings into two working dictionaries and builds one KeyCell per
 * entry plus a save button. Rebinding edits only those copies until SaveAndGoBack writes them back
 * and saves. While a cell is listening, Update hands each frame to RebindKey instead of base
 * navigation. The sound page toggles the three sound flags in ApplicationManager.data and saves on
 * every press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : BaseMenu
{
    /// <summary>
    /// Optional; when assigned, it gets Open set on enable and cleared when backing out of page 0.
    /// </summary>
    [SerializeField] private Animator m_coreAnimator;
    /// <summary>
    /// Warning played when a save is attempted while some input is bound to KeyCode.None; it is
    /// hidden again each time the key page opens.
    /// </summary>
    [SerializeField] private Animator m_inputsWarningAnimator;

    /// <summary>
    /// Set after a cell click plus a short delay and cleared by the next accepted key press; while
    /// it is set, Update routes to RebindKey.
    /// </summary>
    private bool m_listenToKeyToBind = false;

    /// <summary>
    /// Working bindings, edited by RebindKey and ResetKeys and written into ApplicationManager.data
    /// only by SaveAndGoBack and ResetKeys.
    /// </summary>
    private Dictionary<string, KeyCode> newInputListMenu;
    private Dictionary<string, KeyCode> newInputListGame;
    /// <summary>
    /// Cells stored in the same order as the dictionaries' key enumeration when the page is built,
    /// so RebindKey can clear cell i when it clears entry i.
    /// </summary>
    private List<KeyCell> menuKeysUI = new List<KeyCell>();
    private List<KeyCell> gameKeysUI = new List<KeyCell>();

    public override void Start() {

        base.Start();
    }

    /// <summary>
    /// Only drives the core animator, and only when one is assigned.
    /// </summary>
    public void OnEnable() {

        if (m_coreAnimator != null)
            m_coreAnimator.SetBool("Open", true);
    }

    public override void SetupListeners()
    {

        // Page 0: button 0 opens key bindings, button 1 opens sound.
        Button[] mainButtons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();
        mainButtons[0].onClick.AddListener(ShowInputMenu);
        mainButtons[1].onClick.AddListener(ShowSoundMenu);

        // All three sound buttons share the parameterless ActivateSound, which toggles the option
        // at the cursor index m_menuIndex rather than the clicked button's.
        Button[] buttons = menuList[2].buttonsContainer.GetComponentsInChildren<Button>();
        buttons[0].onClick.AddListener(ActivateSound);
        buttons[1].onClick.AddListener(ActivateSound);
        buttons[2].onClick.AddListener(ActivateSound);

        // Shows each sound button's saved state at startup without toggling it.
        ActivateSound(0);
        ActivateSound(1);
        ActivateSound(2);

    }

    public override void Update()
    {
        // Read before RebindKey can clear the flag during this frame.
        bool wasListening = m_listenToKeyToBind;
        if ((currentMenu == menuList[0]) || (currentMenu == menuList[2]))
        {
            base.Update();
        } else if (currentMenu == menuList[1])
        {
            // Base navigation is skipped while a cell waits, so the pressed key becomes the
            // binding instead of a menu action.
            if (m_listenToKeyToBind)
            {
                RebindKey();
                
            } else
            {
                base.Update();

            }


        }

        // R resets all bindings at once, unless a cell was waiting for a new key: then R is that key.
        if (Input.GetKeyDown(KeyCode.R) && currentMenu == menuList[1] && !wasListening)
        {
            ResetKeys();

        }

    }
    
    void ShowInputMenu ()
    {
        // Hides any earlier warning and empties the cell lists, which are filled again below.
        m_inputsWarningAnimator.gameObject.SetActive(false);

        menuKeysUI.Clear();
        gameKeysUI.Clear();

        menuList[1].menu.SetActive(true);
        currentMenu.menu.SetActive(false);
        currentMenu = menuList[1];
        m_menuIndex = 0;


        // Fresh copies on every opening, so unsaved edits from an earlier visit are dropped.
        newInputListMenu = new Dictionary<string, KeyCode>();
        newInputListGame = new Dictionary<string, KeyCode>();

        foreach (string inputName in ApplicationManager.data.inputListMenu.Keys)
        {
            newInputListMenu.Add(inputName, ApplicationManager.data.inputListMenu[inputName].Value);
        }

        foreach (string inputName in ApplicationManager.data.inputListGame.Keys)
        {
            newInputListGame.Add(inputName, ApplicationManager.data.inputListGame[inputName].Value);
        }

        // Key snapshots give indexed access in enumeration order; cell i is given key i.
        List<string> keysMenu = new List<string>(newInputListMenu.Keys);
        List<string> keysGame = new List<string>(newInputListGame.Keys);
        

        for (int i = 0; i < newInputListMenu.Count; i++)
        {
            // Menu cells come from prefab 0. Each click listens for the cell at the sibling index
            // it has when clicked; the lambda captures this iteration's own newCell.
            GameObject newCell = Instantiate(currentMenu.buttonPrefabs[0], currentMenu.buttonsContainer.transform);
            newCell.GetComponent<KeyCell>().AssignInputToBind(keysMenu[i], KeyCell.inputType.MENU);
            newCell.GetComponentInChildren<Button>().onClick.AddListener(() => 
            StartCoroutine(BeginListenToKey(newCell.transform.GetSiblingIndex()))
            );
            menuKeysUI.Add(newCell.GetComponent<KeyCell>());

        }

        for (int i = 0; i < newInputListGame.Count; i++)
        {
            // Game cells come from prefab 1 and are added after the menu cells, so their sibling
            // indices continue on from them.
            GameObject newCell = Instantiate(currentMenu.buttonPrefabs[1], currentMenu.buttonsContainer.transform);
            KeyCell cell = newCell.GetComponent<KeyCell>();
            cell.AssignInputToBind(keysGame[i], KeyCell.inputType.GAME);
            newCell.GetComponentInChildren<Button>().onClick.AddListener(() =>
            StartCoroutine(BeginListenToKey(newCell.transform.GetSiblingIndex()))
            );
            gameKeysUI.Add(cell);
        }


        // The save button from prefab 2 is added last; ResetKeys relies on it being the final
        // child.
        GameObject nextButton = Instantiate(currentMenu.buttonPrefabs[2], currentMenu.buttonsContainer.transform);
        nextButton.GetComponentInChildren<Button>().onClick.AddListener(SaveAndGoBack);

        SelectOption(true);

    }

    void SaveAndGoBack()
    {
        // Saving is refused while any entry is None, which RebindKey produces when a key is taken
        // from another input.
        if (AllInputsAreAssigned())
        {
            // Copies the nine named entries back; a name missing from either dictionary throws
            // KeyNotFoundException.
            if (currentMenu == menuList[1])
            {
                ApplicationManager.data.inputListMenu["select"].Value = newInputListMenu["select"];
                ApplicationManager.data.inputListMenu["cancel"].Value = newInputListMenu["cancel"];
                ApplicationManager.data.inputListMenu["interact"].Value = newInputListMenu["interact"];
                ApplicationManager.data.inputListMenu["launch menu"].Value = newInputListMenu["launch menu"];

                ApplicationManager.data.inputListGame["pause"].Value = newInputListGame["pause"];
                ApplicationManager.data.inputListGame["trigger1"].Value = newInputListGame["trigger1"];
                ApplicationManager.data.inputListGame["trigger2"].Value = newInputListGame["trigger2"];
                ApplicationManager.data.inputListGame["trigger3"].Value = newInputListGame["trigger3"];
                ApplicationManager.data.inputListGame["trigger4"].Value = newInputListGame["trigger4"];

                // Changing a key's Value runs no setter, so the record is marked changed by
                // assigning it to itself, as LoadSettings does.
                ApplicationManager.data.inputListMenu = ApplicationManager.data.inputListMenu;
            }

            ApplicationManager.SaveData();
            BackToPreviousMenu();
        } else
        {
            // On refusal the page stays open and the warning animation plays instead.
            m_inputsWarningAnimator.gameObject.SetActive(true);
            m_inputsWarningAnimator.SetTrigger("Show");
        }

    }

    void ShowSoundMenu()
    {
        menuList[2].menu.SetActive(true);
        currentMenu.menu.SetActive(false);
        currentMenu = menuList[2];
        m_menuIndex = 0;

    }

    /// <summary>
    /// Refresh-only overload: it shows the saved state of sound button menuIndex without toggling
    /// it. The default 999 means "use the cursor index", and indices outside 0 to 2 do nothing.
    /// </summary>
    void ActivateSound(int menuIndex= 999)
    {
        if (menuIndex == 999)
            menuIndex = m_menuIndex;

        if (menuIndex == 0)
            menuList[2].buttonsContainer.GetChild(menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.musicOn);

        if (menuIndex == 1)
            menuList[2].buttonsContainer.GetChild(menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.effectsOn);

        if (menuIndex == 2)
            menuList[2].buttonsContainer.GetChild(menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.UiEffectsOn);

    }

    /// <summary>
    /// Toggle overload: the cursor index picks which flag flips. Example: with the cursor on 1,
    /// effectsOn flips and child 1 updates. SaveData runs after every press, even when no index
    /// matched.
    /// </summary>
    void ActivateSound()
    {
        if (m_menuIndex == 0)
        {
            ApplicationManager.data.musicOn = !ApplicationManager.data.musicOn;
            menuList[2].buttonsContainer.GetChild(m_menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.musicOn);

            // Turning music off plays the menu track at volume 0 instead of 0.1.
            switch (ApplicationManager.data.musicOn)
            {
                case true:
                    SoundManager.PlayMusic("MenuMusic", ApplicationManager.assets.menuMusics, 0.1f);
                    break;
                case false:
                    SoundManager.PlayMusic("MenuMusic", ApplicationManager.assets.menuMusics, 0);
                    break;

            }

        }

        if (m_menuIndex == 1)
        {
            ApplicationManager.data.effectsOn = !ApplicationManager.data.effectsOn;
            menuList[2].buttonsContainer.GetChild(m_menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.effectsOn);
        }

        if (m_menuIndex == 2)
        {
            ApplicationManager.data.UiEffectsOn = !ApplicationManager.data.UiEffectsOn;
            menuList[2].buttonsContainer.GetChild(m_menuIndex).GetComponent<SoundButton>().SetSoundState(ApplicationManager.data.UiEffectsOn);
        }

        ApplicationManager.SaveData();
    }


    /// <summary>
    /// The core animator closes only when leaving from page 0, which leaves the options screen;
    /// sub-pages go straight to base navigation.
    /// </summary>
    public override void BackToPreviousMenu()
    {

        if (currentMenu == menuList[0])
            if (m_coreAnimator != null)
                m_coreAnimator.SetBool("Open", false);

        base.BackToPreviousMenu();
    }

    /// <summary>
    /// Moves the cursor onto the clicked cell and starts its animation, then waits 0.02 s.
    /// Listening therefore begins on a later frame, so the key that triggered the click, whose
    /// GetKeyDown holds only on that frame, is not read as the new binding.
    /// </summary>
    IEnumerator BeginListenToKey(int clickedIndex)
    {
        m_menuIndex = clickedIndex;
        currentMenu.buttonsContainer.GetChild(clickedIndex).GetComponent<Animator>().SetBool("ChangeInput", true);

        yield return new WaitForSeconds(0.02f);

        InputCellSelected();
    }

    void InputCellSelected()
    {


            m_listenToKeyToBind = true;

    }

    /// <summary>
    /// Example: if trigger1 took trigger2's key, trigger2 holds None and this returns false.
    /// </summary>
    bool AllInputsAreAssigned()
    {
        List<KeyCode> valuesMenu = new List<KeyCode>(newInputListMenu.Values);
        List<KeyCode> valuesGame = new List<KeyCode>(newInputListGame.Values);

        if (valuesGame.Contains(KeyCode.None) || valuesMenu.Contains(KeyCode.None))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Does nothing when the cursor child has no KeyCell, for example the save button.
    /// </summary>
    void RebindKey()
    {
        if (currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<KeyCell>() != null)
        {
            KeyCell.inputType inputType = currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<KeyCell>().keyInputType;

            // Scans every KeyCode each frame; names containing "Mouse" or "Arrow" are filtered out
            // and can never be bound.
            foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (!kcode.ToString().Contains("Mouse") && (!kcode.ToString().Contains("Arrow")))
                    if (Input.GetKeyDown(kcode))
                    {
                        // Any input already using the pressed key, in either list, is set to None
                        // and its cell cleared, so a key maps to at most one input. Example:
                        // pressing E for trigger1 first clears trigger2, which held E.
                        List<string> newKeysMenu = new List<string>(newInputListMenu.Keys);
                        List<string> newKeysGame = new List<string>(newInputListGame.Keys);
                        
                        for (int i = 0; i < newKeysGame.Count; i++)
                        {
                            if (newInputListGame[newKeysGame[i]] == kcode)
                            {
                                newInputListGame[newKeysGame[i]] = KeyCode.None;
                                gameKeysUI[i].NewInput(KeyCode.None);
                            }
                        }

                        for (int i = 0; i < newKeysMenu.Count; i++)
                        {
                            if (newInputListMenu[newKeysMenu[i]] == kcode)
                            {
                                newInputListMenu[newKeysMenu[i]] = KeyCode.None;
                                menuKeysUI[i].NewInput(KeyCode.None);
                            }
                        }

                        // The cell's own entry is set after the clearing pass, so that pass cannot
                        // erase the new binding, even when the key is unchanged.
                        if (inputType == KeyCell.inputType.GAME)
                        {
                            newInputListGame[currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<KeyCell>().inputName] = kcode;
                        }
                        else
                        {
                            newInputListMenu[currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<KeyCell>().inputName] = kcode;
                        }

                        currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<KeyCell>().NewInput(kcode);

                        m_listenToKeyToBind = false;
                        currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<Animator>().SetBool("ChangeInput", false);

                    }
            }
        }



    }

    /// <summary>
    /// Restores the default bindings: it builds new working copies, writes them straight into
    /// ApplicationManager.data without calling SaveData, then resets each key cell.
    /// </summary>
    void ResetKeys()
    {
        newInputListMenu = new Dictionary<string, KeyCode>()
        {
            {"select", KeyCode.Space },
            {"cancel", KeyCode.X},

            {"interact", KeyCode.C },

            {"launch menu", KeyCode.Return }

        };
        
        newInputListGame = new Dictionary<string, KeyCode>()
        {
            { "pause", KeyCode.Escape },
            { "trigger1", KeyCode.Z },
            { "trigger2", KeyCode.E },

            { "trigger3", KeyCode.R },
            { "trigger4", KeyCode.T }

        };

        ApplicationManager.data.inputListMenu["select"].Value = newInputListMenu["select"];
        ApplicationManager.data.inputListMenu["cancel"].Value = newInputListMenu["cancel"];
        ApplicationManager.data.inputListMenu["interact"].Value = newInputListMenu["interact"];
        ApplicationManager.data.inputListMenu["launch menu"].Value = newInputListMenu["launch menu"];

        ApplicationManager.data.inputListGame["pause"].Value = newInputListGame["pause"];
        ApplicationManager.data.inputListGame["trigger1"].Value = newInputListGame["trigger1"];
        ApplicationManager.data.inputListGame["trigger2"].Value = newInputListGame["trigger2"];
        ApplicationManager.data.inputListGame["trigger3"].Value = newInputListGame["trigger3"];
        ApplicationManager.data.inputListGame["trigger4"].Value = newInputListGame["trigger4"];


        // childCount - 1 skips the save button, which is the last child.
        for (int i = 0; i < currentMenu.buttonsContainer.childCount - 1; i++)
        {
            currentMenu.buttonsContainer.GetChild(i).GetComponentInChildren<KeyCell>().ResetValue();
        }


    }

}
