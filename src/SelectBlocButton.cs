/*
 * A button in a bloc picker. On enable it puts a collider-less preview of the gun or structure
 * bloc at its sibling index into its slot, and on click it reports that index and menuIndex
 * through the static indexOfClicked action. In challenge mode a gun button is crossed out when the
 * selected level's secondary mission rules its bloc out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectBlocButton : MonoBehaviour
{
    public static Action<int, int> indexOfClicked;
    [SerializeField] private Transform m_blocSlot;
    [SerializeField] private Transform m_cross;
    [SerializeField] private bool isGun;
    public int index;
    public int menuIndex;

    private void OnEnable()
    {
        // Sibling order is the asset index, so buttons must be ordered like the bloc arrays; an
        // index past an array's end throws.
        index = transform.GetSiblingIndex();

        // A preview from an earlier enable is removed, so one stays in the slot.
        foreach (Transform oldBloc in m_blocSlot) Destroy(oldBloc.gameObject);
        GameObject newBloc;
        if(isGun)
        {
            newBloc = Instantiate(ApplicationManager.assets.gunBlocs[index].bloc, m_blocSlot);
        }
        else
        {
            newBloc = Instantiate(ApplicationManager.assets.structureBlocs[index].bloc, m_blocSlot);
        }

        Destroy(newBloc.GetComponent<Collider>());

        if (ApplicationManager.data.challengeMode && isGun)
        {
            // ONLYWITH crosses out every gun but the mission bloc, WITHOUT crosses out only that
            // bloc; destroying the Button stops clicks.
            if (GameManager.selectedLevel.secondaryMission == GameAssets.secondaryMissionType.ONLYWITH
                && ApplicationManager.assets.gunBlocs[index].bloc != GameManager.selectedLevel.bonusMissionBloc)
            {
                Destroy(GetComponentInChildren<Button>());
                m_cross.gameObject.SetActive(true);
            }

            if (GameManager.selectedLevel.secondaryMission == GameAssets.secondaryMissionType.WITHOUT
                && ApplicationManager.assets.gunBlocs[index].bloc == GameManager.selectedLevel.bonusMissionBloc)
            {
                Destroy(GetComponentInChildren<Button>());
                m_cross.gameObject.SetActive(true);
            }
        }
    }


    public void SendIndex()
    {
        indexOfClicked.Invoke(index, menuIndex);
    }
}
