/*
 * When the window is enabled it shows the key bound to the menu "interact" action, as a gamepad
 * icon if one exists and as the key's name otherwise. It refreshes only on enable, so a rebind
 * made while it is open shows the next time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionWindow : MonoBehaviour
{
    [SerializeField] private Text m_assignedKey;
    [SerializeField] private Image m_assignedKeyIcon;

    /// <summary>
    /// Reads the "interact" entry of the menu map, where SetupKeys keeps it.
    /// </summary>
    private void OnEnable()
    {
        string keyName = ApplicationManager.data.inputListMenu["interact"].Value.ToString();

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
