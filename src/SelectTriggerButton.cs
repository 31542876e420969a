/*
 * On enable, shows the key bound to one game action, as a gamepad icon when one exists for it and
 * as the key's name otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectTriggerButton : MonoBehaviour
{
    /// <summary>
    /// Must be a key of the game map built in SetupKeys, such as "trigger1", or the lookup in
    /// OnEnable throws.
    /// </summary>
    [SerializeField] private string inputName;
    [SerializeField] private Text m_assignedKey;
    [SerializeField] private Image m_assignedKeyIcon;

    private void OnEnable()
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
