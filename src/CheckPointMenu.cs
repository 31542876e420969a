/*
 * Checkpoint menu built on BaseMenu. When a debug room is assigned, it marks the GUN as in zone
 * and points GameManager's current room, and optionally the room's collider centre, at that room
 * before base setup runs. Enabling the menu raises the checkpoint-menu event, and the first button
 * of page 0 swaps to the construction page. While page 0 is current, each frame refreshes the
 * selection, runs base navigation and leaves on the cancel key. A trigger entry on layer 11 sets
 * the in-zone flag, and any trigger exit clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckPointMenu : BaseMenu
{
    public static System.Action onLaunchNewGUN;
    public static System.Action onCheckpointMenu;

    private bool GUNinZone;

    [SerializeField] private GameObject m_constructionScreen;

    public RoomInfos startingRoomDebug;

    /// <summary>
    /// The debug room must carry a Collider when centerCamera is set, because its bounds centre
    /// becomes the camera centre.
    /// </summary>
    public override void Start() {

        if (startingRoomDebug)
        {
            GUNinZone = true;

            if (startingRoomDebug.centerCamera)
            {
                GameManager.currentRoomCenter = startingRoomDebug.transform.GetComponent<Collider>().bounds.center;
            }

            GameManager.currentRoom = startingRoomDebug;

        }

        base.Start();
    }

    public override void OnEnable()
    {
        // Raised through CheckpointConstruction's event, which GameManager subscribes to; invoked
        // without a null check, so a subscriber must exist before this menu is enabled.
        CheckpointConstruction.onCheckpointMenu();
        base.OnEnable();
    }

    public override void SetupListeners() {
        menuList[0].buttonsContainer.GetComponentsInChildren<Button>()[0].onClick.AddListener(ShowConstruction);
    }

    void ShowConstruction() {
        // currentMenu still points at page 0 while it is hidden, then moves to page 1, so Update
        // stops driving this menu's navigation.
        currentMenu.menu.SetActive(false);
        menuList[1].menu.SetActive(true);
        currentMenu = menuList[1];
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11)
            GUNinZone = true;
    }

    public override void Update() {
        if (currentMenu == menuList[0])
        {
            SelectOption(true);

            if (Input.GetKeyDown(ApplicationManager.data.inputListMenu["cancel"].Value))
                ExitMenu();

            base.Update();
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (GUNinZone)
            GUNinZone = false;
    }

    public void ExitMenu()
    {
        // Subscribers of CheckpointConstruction's event are notified before the menu deactivates
        // itself; the call throws if nobody subscribed.
        CheckpointConstruction.onLaunchNewGUN();
        gameObject.SetActive(false);
    }
    void SelectBuildOption() {
        GUNinZone = true;
        Destroy(GameManager.GUN);

    }

    void SelectMapOption() {

    }

    void MapControl() {
    }
}
