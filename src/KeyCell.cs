/*
 * One row of the key-binding screen, showing an action's name and its key as a gamepad icon or as
 * text on a white square. AssignInputToBind chooses the action and map and reads the stored key.
 * NewInput shows a candidate key, and ResetValue rereads the stored key to discard that candidate.
 * Neither writes to the key maps; inputKey holds whatever is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyCell : MonoBehaviour
{
    [SerializeField] private Text m_inputNameText;
    [SerializeField] private Text m_firstInputKey;
    [SerializeField] private Image m_padIcon;
    [SerializeField] private Image m_whiteSquare;
    
    public enum inputType { MENU, GAME }
    public inputType keyInputType;
    public string inputName;
    public KeyCode inputKey;

    /// <summary>
    /// Throws KeyNotFoundException if inputName is not a key of the chosen map, so
    /// AssignInputToBind needs a name from SetupKeys.
    /// </summary>
    private void GetInputKey()
    {
        if (keyInputType == inputType.GAME)
        {
            inputKey = ApplicationManager.data.inputListGame[inputName].Value;
        }
        else if (keyInputType == inputType.MENU)
        {
            inputKey = ApplicationManager.data.inputListMenu[inputName].Value;
        }
    }

    public void AssignInputToBind(string keyName, inputType type)
    {
        keyInputType = type;
        inputName = keyName;

        GetInputKey();

        m_inputNameText.text = keyName;
        m_firstInputKey.text = inputKey.ToString();

        UpdateKeyVisual();
    }
    
    public void NewInput(KeyCode newKey)
    {
        // The text is set even when an icon will hide it, so it is already current if the row
        // later switches back to text.
        m_firstInputKey.text = newKey.ToString();
        inputKey = newKey;
        UpdateKeyVisual();
    }

    public void ResetValue()
    {
        GetInputKey();
        m_firstInputKey.text = inputKey.ToString();
        UpdateKeyVisual();
    }

    /// <summary>
    /// The number at the end of a joystick key name is used as the icon index; names ending in a
    /// letter make int.Parse throw. A key with no icon shows its name.
    /// </summary>
    private void UpdateKeyVisual()
    {
        if (ApplicationManager.InputIconExists(inputKey.ToString()))
        {
            m_padIcon.sprite = ApplicationManager.ShowInputIcon(inputKey.ToString());
            m_padIcon.gameObject.SetActive(true);
            m_firstInputKey.gameObject.SetActive(false);
            m_whiteSquare.gameObject.SetActive(false);
        }
        else
        {
            m_whiteSquare.gameObject.SetActive(true);
            m_padIcon.gameObject.SetActive(false);
            m_firstInputKey.gameObject.SetActive(true);
        }
    }



}
