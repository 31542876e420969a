/*
 * In challenge mode with a one-trigger secondary mission, Start destroys every per-trigger display
 * object and shows the single all-triggers text instead; otherwise nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriggerShowRight : MonoBehaviour
{
    [SerializeField] private GameObject[] m_triggers;
    [SerializeField] private Text m_allTrigger;

    public void Start()
    {
        if (ApplicationManager.data.challengeMode && GameManager.selectedLevel.secondaryMission == GameAssets.secondaryMissionType.ONETRIGGER)
        {
            for (int i = 0; i < m_triggers.Length; i++)
            {
                Destroy(m_triggers[i]);
            }

            m_allTrigger.gameObject.SetActive(true);
        }

    }
}
