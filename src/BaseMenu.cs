/*
 * Drives keyboard and gamepad navigation for a set of UI menus whose buttons sit under one
 * container transform. Update moves a highlighted index along the current menu's axis, fires the
 * highlighted button on the select key and goes back on the cancel key. Every move ends in
 * SelectOption, which repaints the highlight. The methods share currentMenu and m_menuIndex, and
 * Start must run before navigation because it makes menuList[0] the current menu.
 * BackToPreviousMenu either returns to the root entry of menuList or hands control to another
 * BaseMenu's root menu.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class BaseMenu : MonoBehaviour
{
	/// <summary>
	/// One screen of buttons; several of these share a BaseMenu, and only the one held in
	/// currentMenu reacts to input.
	/// </summary>
	[System.Serializable]
	public class Menu
	{
		public enum axis { VERTICAL, HORIZONTAL }

		public string name;

		/// <summary>
		/// When true, BackToPreviousMenu destroys every child of buttonsContainer, so its buttons
		/// do not survive leaving the menu.
		/// </summary>
		public bool isDynamic = false;
		/// <summary>
		/// Picks the input axis MoveMenuCursor reads, "Vertical" or "Horizontal".
		/// </summary>
		public axis menuAxis = axis.VERTICAL;
		public GameObject menu;
		public Transform buttonsContainer;
		public GameObject[] buttonPrefabs;
		/// <summary>
		/// Chooses how SelectOption marks a button: true turns the button's second child
		/// (GetChild(1)) on or off, false sets the "Select" bool on an Animator on the button
		/// itself.
		/// </summary>
		public bool animatorOnChild = true;
		/// <summary>
		/// When false, the cancel key is ignored while this menu is current.
		/// </summary>
		public bool cancelShowsPrevious = true;
	}

	/// <summary>
	/// Menu shown when cancel is pressed on menuList[0]; it must be set for that case.
	/// </summary>
	public BaseMenu m_previousMenu;
	public Menu[] menuList;

	[HideInInspector]
	public Menu currentMenu;

	/// <summary>
	/// Index of the highlighted child of currentMenu.buttonsContainer; MoveMenuCursor wraps it
	/// within 0 to childCount-1.
	/// </summary>
	public int m_menuIndex;
	public int m_menuIndexClicked;
	/// <summary>
	/// Seconds between cursor steps while the axis is held.
	/// </summary>
	public float m_cursorMoveSpeed = 0.2f;
	/// <summary>
	/// Time since the last step. It is set to m_cursorMoveSpeed on release so the next full press
	/// moves at once.
	/// </summary>
	public float m_timeBeforeMovingCursor;

	public virtual void Start()
	{
		// menuList must hold at least one entry; element 0 is the root menu that
		// BackToPreviousMenu returns to.
		currentMenu = menuList[0];
		// Subclasses register their button listeners here, before the first highlight is drawn.
		SetupListeners();
		SelectOption();
	}

	public virtual void OnEnable()
	{
		// Repaints the highlight whenever the menu object is enabled again.
		SelectOption();
	}

	public virtual void SetupListeners()
	{
	}

	/// <summary>
	/// Hooks each button's onHover event to SelectOption, so pointer hover and keyboard navigation
	/// share one highlight.
	/// </summary>
	public virtual void AllowHoverOnButtons(ButtonHoverHandler[] buttonsList)
	{
		for (int i = 0; i < buttonsList.Length; i++)
		{
			buttonsList[i].onHover.AddListener(SelectOption);
		}
	}

	/// <summary>
	/// With select true, exactly the button at m_menuIndex is lit and all others are cleared. For
	/// example, four buttons with m_menuIndex 2 light child 2 and clear 0, 1 and 3. With select
	/// false, only the button at m_menuIndex is cleared, once per child, and the rest stay as they
	/// were. A null container makes the call do nothing.
	/// </summary>
	public virtual void SelectOption(bool select = true)
	{
		if (currentMenu.buttonsContainer != null)
		{
			for (int i = 0; i < currentMenu.buttonsContainer.childCount; i++)
			{
				if (select)
				{
					if (currentMenu.animatorOnChild)
					{
						if (i == m_menuIndex)
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(!select);
						}
					}
					else
					{
						if (i == m_menuIndex)
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", !select);
						}
					}
				}
				else
				{
					if (currentMenu.animatorOnChild)
					{
						currentMenu.buttonsContainer.GetChild(m_menuIndex).GetChild(1).gameObject.SetActive(select);
					}
					else
					{
						currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<Animator>().SetBool("Select", select);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same highlighting as the overload above, but for any menu and index. The parameter hides the
	/// currentMenu field, and m_menuIndex is left untouched.
	/// </summary>
	public virtual void SelectOption(Menu currentMenu, int index, bool select = true)
	{
		if (currentMenu.buttonsContainer != null)
		{
			for (int i = 0; i < currentMenu.buttonsContainer.childCount; i++)
			{
				if (select)
				{
					if (currentMenu.animatorOnChild)
					{
						if (i == index)
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(!select);
						}
					}
					else
					{
						if (i == index)
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", !select);
						}
					}
				}
				else
				{
					if (currentMenu.animatorOnChild)
					{
						currentMenu.buttonsContainer.GetChild(index).GetChild(1).gameObject.SetActive(select);
					}
					else
					{
						currentMenu.buttonsContainer.GetChild(index).GetComponent<Animator>().SetBool("Select", select);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores index as the new m_menuIndex, then lights it and clears every other button, since
	/// select stays true.
	/// </summary>
	public virtual void SelectOption(int index)
	{
		bool select = true;
		m_menuIndex = index;
		if (currentMenu.buttonsContainer != null)
		{
			for (int i = 0; i < currentMenu.buttonsContainer.childCount; i++)
			{
				if (select)
				{
					if (currentMenu.animatorOnChild)
					{
						if (i == index)
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetChild(1).gameObject.SetActive(!select);
						}
					}
					else
					{
						if (i == index)
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", select);
						}
						else
						{
							currentMenu.buttonsContainer.GetChild(i).GetComponent<Animator>().SetBool("Select", !select);
						}
					}
				}
				else
				{
					if (currentMenu.animatorOnChild)
					{
						currentMenu.buttonsContainer.GetChild(index).GetChild(1).gameObject.SetActive(select);
					}
					else
					{
						currentMenu.buttonsContainer.GetChild(index).GetComponent<Animator>().SetBool("Select", select);
					}
				}
			}
		}
	}

	/// <summary>
	/// Steps m_menuIndex once per full axis deflection, then repeats every m_cursorMoveSpeed
	/// seconds while the axis is held. Example with three buttons on a vertical menu at index 0:
	/// pressing up gives 0 - 1 = -1, which wraps to 2.
	/// </summary>
	public virtual void MoveMenuCursor ()
	{
		string movementAxisName = "Vertical";
		if (currentMenu.menuAxis == Menu.axis.VERTICAL)
			movementAxisName = "Vertical";
		if (currentMenu.menuAxis == Menu.axis.HORIZONTAL)
			movementAxisName = "Horizontal";

		// With the time scale at zero, scaled delta time stays at zero, so the timer uses unscaled
		// time and the raw axis instead.
		if (Time.timeScale == 0)
		{
			m_timeBeforeMovingCursor += Time.unscaledDeltaTime;

			if (m_timeBeforeMovingCursor >= m_cursorMoveSpeed)
			{
				// Moves only on a full deflection. Pressing up (+1) lowers the index, so it moves
				// toward the first child, pressing right (+1) raises it, and the index wraps at both ends.
				if (Mathf.Abs(Input.GetAxisRaw(movementAxisName)) == 1) {
					m_menuIndex -= (currentMenu.menuAxis == Menu.axis.HORIZONTAL ? -1 : 1) * (int)Input.GetAxisRaw(movementAxisName);

					if (m_menuIndex > currentMenu.buttonsContainer.childCount-1)
					{
						m_menuIndex = 0;
					}

					if (m_menuIndex < 0) 
					{
						m_menuIndex = currentMenu.buttonsContainer.childCount-1;
					}
					SelectOption ();

				}
				// The timer restarts after every check, whether the cursor moved or not.
				m_timeBeforeMovingCursor = 0;
			}

			// Any partial or zero deflection primes the timer, so the next full press steps
			// immediately instead of waiting out the delay.
			if (Mathf.Abs(Input.GetAxisRaw(movementAxisName)) < 1)
			{
				m_timeBeforeMovingCursor = m_cursorMoveSpeed;
			}
		}
		else
		{
			m_timeBeforeMovingCursor += Time.deltaTime;

			if (m_timeBeforeMovingCursor >= m_cursorMoveSpeed)
			{
				// GetAxis is smoothed, so a step only happens once the value has reached exactly
				// plus or minus 1.
				if (Mathf.Abs(Input.GetAxis(movementAxisName)) == 1)
				{
					m_menuIndex -= (currentMenu.menuAxis == Menu.axis.HORIZONTAL ? -1 : 1) * (int)Input.GetAxis(movementAxisName);
					if (m_menuIndex > currentMenu.buttonsContainer.childCount-1)
					{
						m_menuIndex = 0;
					}
					if (m_menuIndex < 0)
					{
						m_menuIndex = currentMenu.buttonsContainer.childCount-1;
					}
					SelectOption ();
				}
				m_timeBeforeMovingCursor = 0;
			}
			if (Mathf.Abs(Input.GetAxis(movementAxisName)) < 1)
			{
				m_timeBeforeMovingCursor = m_cursorMoveSpeed;
			}
		}
	}

	public virtual void Update ()
	{
		MoveMenuCursor ();

		// Either key clicks the highlighted button. A Button on the child itself wins, otherwise
		// the first Button found under it is used, and each path plays the select sound with its
		// own settings.
		if (Input.GetKeyDown(ApplicationManager.data.inputListMenu["select"].Value) || Input.GetKeyDown(ApplicationManager.data.inputListMenu["launch menu"].Value))
		{
			if (currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<Button>() != null)
			{
				currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponent<Button>().onClick.Invoke();
				SoundManager.PlayUIsound("UISelect", ApplicationManager.assets.selectSound, 0.14f, true, 0.001f, 1);
			}
			else if (currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponentInChildren<Button>() != null)
			{
				currentMenu.buttonsContainer.GetChild(m_menuIndex).GetComponentInChildren<Button>().onClick.Invoke();
				SoundManager.PlayUIsound("UISelect", ApplicationManager.assets.selectSound, 0.14f, false, 0.0f, 1);
			}
			// Repaints the highlight for whatever currentMenu and m_menuIndex hold after the
			// click.
			SelectOption();
		}

		if (currentMenu.cancelShowsPrevious && Input.GetKeyDown(ApplicationManager.data.inputListMenu["cancel"].Value))
		{
			SoundManager.PlayUIsound ("UIback", ApplicationManager.assets.backSound,0.08f,true,0.005f,1);
			BackToPreviousMenu ();
		}
	}

	public virtual void BackToPreviousMenu ()
	{
		if (currentMenu.isDynamic)
		{
			// Destroy only takes effect at the end of the frame, so childCount stays fixed and the
			// index loop reaches every child.
			for (int i = 0; i < currentMenu.buttonsContainer.childCount; i++)
			{
				Destroy(currentMenu.buttonsContainer.GetChild(i).gameObject);
			}
		}

		// On the root menu, this whole menu set is hidden by deactivating its parent, and
		// m_previousMenu's parent and root menu are shown instead.
		if (currentMenu == menuList[0])
		{
			GameObject dontShow = transform.parent.gameObject;

			m_previousMenu.gameObject.transform.parent.gameObject.SetActive(true);
			m_previousMenu.menuList[0].menu.SetActive(true);
			dontShow.SetActive(false);
			m_menuIndex = 0;
		}
		else
		{
			// On a sub-menu, control returns to the root menu of this same BaseMenu.
			currentMenu.menu.SetActive(false);
			currentMenu = menuList[0];
			currentMenu.menu.SetActive(true);
			m_menuIndex = 0;
		}
		// Repaints with index 0, so the first button is highlighted on return.
		SelectOption();

	}
}
