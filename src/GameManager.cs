/*
 * Runs one level: it spawns the selected level prefab, switches between the construction and play
 * phases, launches a copy of the player-built GUN, and tracks the overheat gauge and the target
 * count. It also handles win, pause, restart and the return to the world map. Construction reaches
 * this class through static CheckpointConstruction events, which Awake subscribes and OnDestroy
 * removes. SaveNewGUN stores the built template, and LaunchNewGUN clones it, adds helper children
 * and switches to PLAY after half a second; from then on Update runs GUNplayPhase each frame.
 * Static fields such as currentGameState, GUN and currentRoom hold the shared state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Passive cooldown per frame, scaled by deltaTime*50. At 0.01 it removes 0.5 of the gauge per
	/// second, so a full gauge of 1 drains in two seconds.
	/// </summary>
	float m_normalCooldownSpeed = 0.01f;

	public enum GameState
	{
		CHECKPOINTMENU,
		CONSTRUCTION,
		PLAY,
		WON,
		PAUSE
	}
	/// <summary>
	/// Static, so the value carries over to the next GameManager; every state except PLAY leaves
	/// Update idle.
	/// </summary>
	public static GameState currentGameState = GameState.CONSTRUCTION;

	/// <summary>
	/// Raised by both restart methods right after the state returns to CONSTRUCTION, before
	/// anything else is reset.
	/// </summary>
	public static System.Action onRestart;

	public static int blocCount;
	/// <summary>
	/// True from the moment AddHeat pushes the gauge to 1 until CoolingDown finishes at or below
	/// 0.05. Meanwhile GUNplayPhase leaves the gauge display alone.
	/// </summary>
	public static bool overHeat = false;

	/// <summary>
	/// Template handed over by the construction step; LaunchNewGUN clones it on every launch, while
	/// GUN holds the live clone.
	/// </summary>
	public static GameObject savedGUN;
	public static GameObject GUN;
	public static Vector3 currentRoomCenter;
	public static RoomInfos currentRoom;
	/// <summary>
	/// Captured from currentRoom in Start; Win and both restarts put currentRoom back to it.
	/// </summary>
	public static RoomInfos startingRoom;

	[SerializeField] Transform m_levelContainer;
	GameObject m_instantiatedLevel;
	List<Rigidbody> m_surroundingRigidbodies;
	/// <summary>
	/// Assigned the dictionary that SaveNewGUN receives, so it is the same object, not a copy.
	/// </summary>
	public static Dictionary<Vector2, GameObject> savedBlocConfiguration = new Dictionary<Vector2, GameObject>();

	[SerializeField] GameObject m_buildMenu;
	[SerializeField] Transform m_constructionGunContainerParent;
	[SerializeField] GameObject m_constructionGunContainer;
	[SerializeField] InGameCamera m_camera;
	public Camera mainCamera;

	/// <summary>
	/// Fill of m_overHeatGaugeUI, from 0 to 1. AddHeat can push it past 1, and GUNplayPhase clamps
	/// it at 0.
	/// </summary>
	float m_overHeatGauge;

	[Header("UICanvases")]
	[SerializeField] GameObject m_ingameUI;
	[SerializeField] GameObject m_levelClearedUI;
	[SerializeField] GameObject m_pauseMenuUI;

	[Header("OverHeatElements")]
	[SerializeField] Image m_overHeatGaugeUI;
	[SerializeField] Text m_overHeatStateText;
	[SerializeField] GameObject m_overHeatAnimation;

	[Header("TargetUI")]
	[SerializeField] GameObject m_targetDisplayGO;
	[SerializeField] Text m_targetDisplayNumberText;
	[SerializeField] Text m_targetDisplayNumberText2;

	[Header("InteractablePopup")]
	[SerializeField] GameObject m_interactablePopup;
	[SerializeField] Text m_name;
	[SerializeField] Text m_description;

	/// <summary>
	/// Targets required by the main mission and targets destroyed so far; the difference is shown
	/// as the remaining count.
	/// </summary>
	int m_targetNumber = 0;
	int m_targetDestroyed = 0;

	public static GameAssets.Level selectedLevel;

	void Awake ()
	{
		CheckpointConstruction.onCheckpointBuild += BuildMenu;
		CheckpointConstruction.onSaveNewGUN += SaveNewGUN;
		CheckpointConstruction.onLaunchNewGUN += LaunchNewGUN;
		CheckpointConstruction.onCheckpointMenu += ShowCheckPointMenu;
		Interactable.showInteractablePopup += ShowInteractablePopup;
		GunBloc.fireHeat += AddHeat;

		// Resolved in Awake from the saved world and level indices, so Start and InstantiateLevel
		// can rely on it.
		selectedLevel = ApplicationManager.assets.worldList[ApplicationManager.data.lastSelectedWorld].levelList[ApplicationManager.data.lastSelectedLevel];
	}

	/// <summary>
	/// Texts are written even when show is false.
	/// </summary>
	void ShowInteractablePopup (string name, string description, bool show)
	{
		m_interactablePopup.SetActive(show);
		m_name.text = name;
		m_description.text = description;
	}

	void Start ()
	{
		LaunchMusic();
		currentRoomCenter = Vector3.one;
		// Whatever currentRoom holds at Start becomes the room restored on win and restart.
		startingRoom = currentRoom;
		InstantiateLevel();
		FinishLine.OnFinishLine += Win;

		m_targetNumber = selectedLevel.mainMissiontargetNumber;
		// Only subscribes when the level has targets. OnDestroy tests the same condition, so
		// subscription and removal match.
		if (m_targetNumber > 0)
		{
			Target.OnTargetDestroyed += TargetDestroyed;
		}


		mainCamera.GetComponent<PostProcessVolume> ().profile = ApplicationManager.assets.worldList[ApplicationManager.data.lastSelectedWorld].postProcessProfile;
	}

	void LaunchMusic ()
	{
		// A music value of 0 picks levelMusics1 and any other value picks levelMusics2. The key is
		// "GameMusic" plus the world index; for example, world 2 gives "GameMusic2", the same key
		// LaunchNewGUN passes to SwitchMusicState.
		if (ApplicationManager.assets.worldList[ApplicationManager.data.lastSelectedWorld].music == 0)
		{
			SoundManager.PlayMusic("GameMusic" + ApplicationManager.data.lastSelectedWorld, ApplicationManager.assets.levelMusics1, 0.08f, 0);
		}
		else
		{
			SoundManager.PlayMusic("GameMusic" + ApplicationManager.data.lastSelectedWorld, ApplicationManager.assets.levelMusics2, 0.08f, 0);
		}
	}

	void OnDestroy()
	{
		// Static events would keep calling this destroyed object after a scene change, so every
		// handler added is removed here.
		CheckpointConstruction.onCheckpointBuild -= BuildMenu;
		CheckpointConstruction.onSaveNewGUN -= SaveNewGUN;
		CheckpointConstruction.onLaunchNewGUN -= LaunchNewGUN;
		CheckpointConstruction.onCheckpointMenu -= ShowCheckPointMenu;
		Interactable.showInteractablePopup -= ShowInteractablePopup;
		FinishLine.OnFinishLine -= Win;
		GunBloc.fireHeat -= AddHeat;
		if (m_targetNumber > 0)
		{
			Target.OnTargetDestroyed -= TargetDestroyed;
		}
	}

	void TargetDestroyed ()
	{
		m_targetDestroyed++;
		UpdateTargetInfos();
		// Wins on the exact count: with three targets, the third hit makes 3 == 3 and calls Win,
		// and any later hit finds 4 and does nothing more.
		if (m_targetDestroyed == m_targetNumber)
		{
			Win ();
		}
	}

	void AddHeat (float heatValue)
	{
		m_overHeatGauge += heatValue;
		m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
		// The overHeat check starts only one cooldown, however much heat arrives while already
		// overheated.
		if (m_overHeatGauge >= 1 && !overHeat)
		{
			OverHeating ();
		}
	}

	void OverHeating ()
	{
		m_overHeatStateText.text = "Overheating";
		m_overHeatStateText.color = Color.red;
		m_overHeatGaugeUI.color = Color.red;

		overHeat = true;
		m_overHeatAnimation.SetActive(true);
		StartCoroutine (CoolingDown ());
	}

	/// <summary>
	/// Forces the gauge from 1 down to 0 over 1.8 seconds, whatever its level was; with 0.9 seconds
	/// left it is Lerp(0, 1, 0.5) = 0.5. Each pass waits about one frame.
	/// </summary>
	IEnumerator CoolingDown ()
	{
		float coolDownTimer = 1.8f;
		float coolDownDuration = 1.8f;
		while (coolDownTimer >= 0)
		{
			m_overHeatGauge = Mathf.Lerp(0f, 1f, coolDownTimer/ coolDownDuration);
			m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
			coolDownTimer -= Time.deltaTime;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		// The overheat state is cleared only if the gauge ended at or below 0.05. The last pass
		// runs with less than one frame of time left, so the value is near zero.
		if (m_overHeatGauge <= 0.05f)
		{
			m_overHeatGauge = 0;
			m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
			overHeat = false;

			m_overHeatStateText.text = "Cool";
			m_overHeatStateText.color = Color.white;
			m_overHeatGaugeUI.color = Color.white;

			m_overHeatAnimation.SetActive(false);
		}

	}

	/// <summary>
	/// Switching to WON stops GUNplayPhase, and disabling the camera stops it following the GUN.
	/// </summary>
	void Win	()
	{
		SoundManager.KillAllSounds();
		SoundManager.PlayUIsound("UISelect", ApplicationManager.assets.launchSound, 0.14f, false, 0.001f, 1f, true);
		m_levelClearedUI.SetActive(true);

		m_ingameUI.SetActive(false);

		m_camera.enabled = false;
		currentRoom = startingRoom;
		ChangeGameState(GameState.WON);
	}

	/// <summary>
	/// Full reset back to construction: state, target count, bullets and overheat display are
	/// cleared. The construction camera and menus come back, the live GUN is destroyed through
	/// ShowCheckPointMenu, and a fresh level is spawned.
	/// </summary>
	public void Restart ()
	{
		ChangeGameState(GameState.CONSTRUCTION);
		onRestart?.Invoke();

		m_targetDestroyed = 0;

        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Bullet"))
        {
            Destroy(obj);
        }

        m_overHeatGauge = 0;
		m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
		overHeat = false;

		m_overHeatStateText.text = "Cool";
		m_overHeatStateText.color = Color.white;
		m_overHeatGaugeUI.color = Color.white;

		m_overHeatAnimation.SetActive(false);

        // This kills a cooldown that is still running. Without it, the coroutine would overwrite
        // the gauge that was just reset. A pending StartPlay is cancelled too.
        StopAllCoroutines();
        CancelInvoke("StartPlay");


        m_camera.enabled = false;
		currentRoom = startingRoom;

		// Fixed camera position for the construction view.
		m_camera.transform.localPosition = new Vector3(-3.5f, -2f, -5);

		m_buildMenu.SetActive(true);
		// Falls back to the first child of the container parent when the reference is missing.
		if (m_constructionGunContainer == null && m_constructionGunContainerParent.GetChild(0).gameObject != null)
			m_constructionGunContainer = m_constructionGunContainerParent.GetChild(0).gameObject;
		m_constructionGunContainer.SetActive(true);
		ShowCheckPointMenu ();

		InstantiateLevel();

		LaunchMusic();
	}


	/// <summary>
	/// Same reset as Restart, but it skips construction and launches the saved GUN again at once.
	/// </summary>
	public void RestartWithSameCluster ()
	{
		ChangeGameState(GameState.CONSTRUCTION);
		onRestart?.Invoke();

		m_targetDestroyed = 0;

		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Bullet"))
		{
			Destroy(obj);
		}

		m_overHeatGauge = 0;
		m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
		overHeat = false;

		m_overHeatStateText.text = "Cool";
		m_overHeatStateText.color = Color.white;
		m_overHeatGaugeUI.color = Color.white;

		m_overHeatAnimation.SetActive(false);

		StopAllCoroutines();

		currentRoom = startingRoom;

		if (GUN != null)
			Destroy(GUN);

		InstantiateLevel();
		LaunchNewGUN();
	}

	void Pause ()
	{
		// Opens only if the menu is not already shown. The PAUSE state stops GUNplayPhase, and all
		// sounds are muted.
		if (!m_pauseMenuUI.activeInHierarchy)
		{
			m_pauseMenuUI.SetActive(true);
			currentGameState = GameState.PAUSE;
			SoundManager.MuteAllSounds(true);
		}
	}

	public void BackToLevelSelectionMenu()
	{
		// isFromLevel is set below, so the mission is saved and the scene change starts only once
		// per exit.
		if (!ApplicationManager.isFromLevel)
		{
			// Challenge mode records the secondary mission; otherwise the main mission is marked
			// done.
			if (ApplicationManager.data.challengeMode)
			{
				ApplicationManager.data.worldsSaves[ApplicationManager.data.lastSelectedWorld].levelList[ApplicationManager.data.lastSelectedLevel].secondaryMission = true;
			}
			else
			{
				ApplicationManager.data.worldsSaves[ApplicationManager.data.lastSelectedWorld].levelList[ApplicationManager.data.lastSelectedLevel].mainMission = true;
			}
			ApplicationManager.isFromLevel = true;
			ApplicationManager.SaveData();
			// Leads to the end credits when the last world's ClearState returns 100 and classic
			// mode is not yet won; otherwise it leads to the world map.
			if (ApplicationManager.data.worldsSaves[ApplicationManager.data.worldsSaves.Count - 1].ClearState() == 100 && !ApplicationManager.data.wonClassicMode)
			{
				StartCoroutine(LoadYourAsyncScene("EndCredits"));
			}
			else
			{
				StartCoroutine(LoadYourAsyncScene("WorldMap"));
			}
		}
	}

	/// <summary>
	/// Starts the transition animation, waits one frame, then polls each frame until transitionTime
	/// reaches 0.6 before loading the scene.
	/// </summary>
	IEnumerator LoadYourAsyncScene(string scene = "WorldMap")
	{
		ApplicationManager.LaunchAnimation("Short");

		yield return null;

		while (ApplicationManager.transitionTime < 0.6f)
		{
			yield return null;
		}
		
		SceneManager.LoadScene(scene);
	}

	void InstantiateLevel ()
	{
		// Destroying first keeps a single level instance under m_levelContainer.
		if (m_instantiatedLevel != null)
			Destroy(m_instantiatedLevel);
		
		m_instantiatedLevel = Instantiate(selectedLevel.prefab,m_levelContainer);
	}


	void BuildMenu (GameObject gridCenter)
	{
		ChangeGameState (GameState.CONSTRUCTION);
	}

	/// <summary>
	/// GUN here is an inactive clone, while savedGUN keeps the built object itself, which
	/// LaunchNewGUN clones again.
	/// </summary>
	void SaveNewGUN (GameObject builtGUN, Dictionary<Vector2, GameObject> gridBlocs, int cost)
	{
		savedBlocConfiguration = gridBlocs;
		GUN = Instantiate(builtGUN, builtGUN.transform.position, Quaternion.identity);
		savedGUN = builtGUN;
		ApplicationManager.SavePreviousGUN (builtGUN,cost);
		GUN.SetActive(false);
	}

	void ShowCheckPointMenu ()
	{
		ChangeGameState (GameState.CONSTRUCTION);
		if (GUN != null)
			Destroy(GUN);
	}

	void LaunchNewGUN ()
	{
		if (GUN != null)
			Destroy(GUN);
		m_buildMenu.SetActive(false);
		SoundManager.SwitchMusicState("GameMusic" + ApplicationManager.data.lastSelectedWorld);
		mainCamera.enabled = true;
		GUN = Instantiate(savedGUN, savedGUN.transform.position, Quaternion.identity);
		GUN.SetActive(true);
		// z is forced to 0.75, whatever the template's depth.
		GUN.transform.position = new Vector3(GUN.transform.position.x,GUN.transform.position.y,0.75f);
		m_camera.GUN = GUN;
		m_camera.enabled = true;
		foreach (Transform child in GUN.transform)
		{
			// The two helper names are skipped. Every other child must carry both a Rigidbody and
			// a BlocBehaviour, which are switched on here so the blocs fall and act.
			if (child.name != "GUNcenter" && child.name != "DoorTrigger")
			{
				child.gameObject.GetComponent<Rigidbody>().useGravity = true;
				child.gameObject.GetComponent<BlocBehaviour>().enabled = true;
			}
		}
		GUNcenter = new GameObject();
		GUNcenter.name = "GUNcenter";
		GUNcenter.transform.localScale = Vector3.one;
		GUNcenter.transform.parent = GUN.transform;

		GUNcenter.AddComponent<BoxCollider>().size = Vector3.one * 1.5f;
		GUNcenter.AddComponent<CenterBlocBehaviour>();
		GUNcenter.layer = 11;

		GUNdoorTrigger = new GameObject();
		GUNdoorTrigger.name = "DoorTrigger";
		GUNdoorTrigger.transform.parent = GUN.transform;
		GUNdoorTrigger.AddComponent<BoxCollider>();
		GUNdoorTrigger.transform.localScale = new Vector3(6,1,1);
		GUNdoorTrigger.layer = 15;


		// The string must match StartPlay; Restart cancels this call by the same name.
		Invoke("StartPlay",0.5f);
	}
    /// <summary>
    /// Helper children added to each launched GUN and replaced on every launch; GUNplayPhase moves
    /// them every frame.
    /// </summary>
    GameObject GUNcenter;
    GameObject GUNdoorTrigger;

    void StartPlay ()
	{
		ChangeGameState(GameState.PLAY);
	}

	void Update ()
	{
		switch (currentGameState)
		{
			case GameState.PLAY:
				GUNplayPhase ();
				break;
		}
	}

	/// <summary>
	/// Only CONSTRUCTION and PLAY change the UI; the other states are just stored.
	/// </summary>
	void ChangeGameState (GameState newState = GameState.PLAY)
	{
		currentGameState = newState;

		switch (currentGameState)
		{
			case GameState.CONSTRUCTION:
				m_ingameUI.SetActive(false);
				break;
			case GameState.PLAY:
				m_ingameUI.SetActive (true);
				DisplayTargetInfos ();
				break;
		}
	}

	void DisplayTargetInfos ()
	{
		// The target panel shows only when the level has targets, but the counts are written
		// either way.
		if (m_targetNumber > 0)
		{
			m_targetDisplayGO.SetActive(true);
		}
		UpdateTargetInfos ();
	}

	void UpdateTargetInfos ()
	{
		m_targetDisplayNumberText.text = (m_targetNumber - m_targetDestroyed)+"x";
		m_targetDisplayNumberText2.text = (m_targetNumber - m_targetDestroyed)+"x";
	}

	void ShowConstructionMenu(bool show)
	{
		for (int i = 0 ; i < ApplicationManager.assets.structureBlocs.Length; i++)
		{
		}
		for (int i = 0 ; i < ApplicationManager.assets.gunBlocs.Length; i++)
		{
		}
	}

	void GUNplayPhase ()
	{
		if (Input.GetKeyDown(ApplicationManager.data.inputListGame["pause"].Value))
		{
			Pause();
		}


		// Averages the local x and y of all GUN children, helpers included. Example: blocs at
		// (0,0) and (2,0) with both helpers at (1,0) give (0+2+1+1)/4 = 1, so the centre stays put
		// while the blocs do.
		Vector2 offset = Vector2.zero;
		foreach (Transform child in GUN.transform)
		{
			offset += new Vector2(child.gameObject.transform.localPosition.x, child.gameObject.transform.localPosition.y);
		}
		offset /= GUN.transform.childCount;

		GUNcenter.transform.localPosition = offset;
		GUNdoorTrigger.transform.localPosition = GUNcenter.transform.localPosition;
		// The camera follows the centre object rather than the GUN root.
		m_camera.GUN = GUNcenter;

		m_overHeatGauge -= m_normalCooldownSpeed * Time.deltaTime*50;

		if (m_overHeatGauge < 0)
		{
			m_overHeatGauge = 0;
		}

		// While overheated, CoolingDown owns the gauge display. Otherwise a gauge below 0.5 shows
		// "Cool" in white, and a gauge from 0.5 up to below 1 shows "Hot" in orange. The second
		// check runs last, so it wins below 0.5.
		if (!overHeat)
		{
			m_overHeatGaugeUI.fillAmount = m_overHeatGauge;
			if (m_overHeatGauge < 1)
			{
				m_overHeatStateText.text = "Hot";
				m_overHeatStateText.color = new Color(1, 0.75f, 0.2f);
				m_overHeatGaugeUI.color = new Color(1,0.75f,0.2f);
			}
			if (m_overHeatGauge < 0.5f)	
			{
				m_overHeatStateText.text = "Cool";
				m_overHeatStateText.color = Color.white;
				m_overHeatGaugeUI.color = Color.white;
			}
		}
	}
}
