/*
 * Lets the player pick a construction bloc from two rows of buttons: structure blocs in
 * menuList[0] and gun blocs in menuList[1], rebuilt from ApplicationManager.assets on each enable.
 * A click arrives through the static SelectBlocButton.indexOfClicked event and sets the row and
 * index. The chosen bloc then goes to the previous menu's CheckpointConstruction, and control
 * returns there, which destroys the buttons. Vertical input swaps rows while both rows share
 * m_menuIndex.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BlocSelectionMenu : BaseMenu {
	[SerializeField] Text m_currentBlocCostText;
	
	[SerializeField] bool changedLine;


	/// <summary>
	/// Stays true for 0.02 seconds after each enable, so SelectBloc, including the call from Start,
	/// only highlights instead of closing the menu.
	/// </summary>
	bool m_justSpawned = true;
	/// <summary>
	/// Blocks cursor movement until the horizontal axis reads exactly 0 once, so input still held
	/// when the menu opens is not taken as a move.
	/// </summary>
	bool m_canStartMoving;

	void Start(){
		SelectBlocButton.indexOfClicked += BlocClicked;

		currentMenu = menuList[0];

		SelectBloc();
	}

	void OnDestroy(){
		SelectBlocButton.indexOfClicked -= BlocClicked;
	}

	public override void OnEnable(){
		m_canStartMoving = false;
		ShowButtons();
		m_justSpawned = true;
		base.OnEnable ();
		StartCoroutine(CanGoBack());
	}
	IEnumerator CanGoBack(){
		yield return new WaitForSeconds(0.02f);
		m_justSpawned = false;
	}

	void BlocClicked(int index, int newCurrentMenu){
		currentMenu = menuList[newCurrentMenu];
		m_menuIndex = index;
		SelectBloc();
	}

	void ShowButtons(){
		// The row number stored in menuIndex comes back through indexOfClicked as newCurrentMenu.
		for (int i = 0; i < ApplicationManager.assets.structureBlocs.Length; ++i) {		
			GameObject goTemp = Instantiate(menuList [0].buttonPrefabs [0], menuList [0].buttonsContainer.transform);
			goTemp.GetComponentInChildren<SelectBlocButton> ().menuIndex = 0;
		}
		for (int i = 0; i < ApplicationManager.assets.gunBlocs.Length; ++i) {		
			GameObject goTemp = Instantiate(menuList [1].buttonPrefabs [0], menuList [1].buttonsContainer.transform);
			goTemp.GetComponentInChildren<SelectBlocButton>().menuIndex = 1;  
		}
	}

	void SelectBloc(){
		if (currentMenu == menuList [0]) {
			m_previousMenu.GetComponent<CheckpointConstruction> ().ChangeSelectedBloc ( ApplicationManager.assets.structureBlocs [m_menuIndex].bloc );

		} else {
			m_currentBlocCostText.text = "Cost :" + ApplicationManager.assets.gunBlocs [m_menuIndex].weight;

			m_previousMenu.GetComponent<CheckpointConstruction> ().ChangeSelectedBloc ( ApplicationManager.assets.gunBlocs [m_menuIndex].bloc);
		}
		if (!m_justSpawned) {
			BackToPreviousMenu ();
		}

		SelectOption (true);

	}

	public override void Update(){
		base.Update();

		if (Input.GetAxis("Horizontal") == 0) {
			m_canStartMoving = true;
		}
	}

	public override void MoveMenuCursor ()
	{
		if (m_canStartMoving == true) {
			base.MoveMenuCursor ();

			// Only full vertical deflection swaps rows, and changedLine allows one swap until the
			// axis drops below 1.
			if (Mathf.Abs (Input.GetAxis ("Vertical")) == 1 && !changedLine) {
				SelectOption (false);
				changedLine = true;
				if (currentMenu == menuList [0]) {
					currentMenu = menuList [1];
				} else {
					currentMenu = menuList [0];
				}

				// With 5 structure buttons and 3 gun buttons, index 4 becomes 2 after moving to
				// the gun row.
				if (m_menuIndex > currentMenu.buttonsContainer.childCount - 1) {
					m_menuIndex = currentMenu.buttonsContainer.childCount - 1;
				}

				SelectOption (true);
		
			}
		}

		if (currentMenu == menuList [0]) {
			m_currentBlocCostText.text = ApplicationManager.assets.structureBlocs[m_menuIndex].bloc.name + " / Cost :" + ApplicationManager.assets.structureBlocs[m_menuIndex].weight;
		} else {
			m_currentBlocCostText.text = ApplicationManager.assets.gunBlocs[m_menuIndex].bloc.name + " / Cost :" + ApplicationManager.assets.gunBlocs[m_menuIndex].weight;
		}

		if (Mathf.Abs (Input.GetAxis ("Vertical")) < 1) {
			changedLine = false;
		}

		
	}

	public override void BackToPreviousMenu()
	{
		for(int i = 0; i < menuList[0].buttonsContainer.childCount; ++i) {
			Destroy(menuList[0].buttonsContainer.GetChild(i).gameObject);
		}
		for(int i = 0; i < menuList[1].buttonsContainer.childCount; ++i) {
			Destroy(menuList[1].buttonsContainer.GetChild(i).gameObject);
		}

		// The next opening starts at index 0.
		m_menuIndex = 0;

		m_previousMenu.GetComponent<CheckpointConstruction> ().BackFromBlocSelection ();
	}
}
