/*
 * Shows the key of whichever game action the caller names, as a gamepad icon or as text,
 * refreshing only when UpdateSelectedTrigger is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowCurrentTriggerButton : MonoBehaviour
{
    [SerializeField] private Text m_assignedKey;
    [SerializeField] private Image m_assignedKeyIcon;

    /// <summary>
    /// inputName must be a game-map key such as "pause" or "trigger1" to "trigger4"; any other name
    /// throws KeyNotFoundException.
    /// </summary>
    public void UpdateSelectedTrigger(string inputName)
    {
        string keyName = ApplicationManager.data.inputListGame[inputName].Value.ToString();

        if (ApplicationManager.InputIconExists(keyName))
        {
            m_assignedKeyIcon.sprite = ApplicationManager.ShowInputIcon(keyName);
            m_assignedKeyIcon.gameObject.SetActive(true);
            m_assignedKey.gameObject.SetActive(false);
        }
        else
        {
            m_assignedKey.text = keyName;
            m_assignedKeyIcon.gameObject.SetActive(false);
            m_assignedKey.gameObject.SetActive(true);
        }
    }
}
