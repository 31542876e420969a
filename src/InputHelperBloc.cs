/*
 * Every frame, shows the key bound to one named action, either as a gamepad icon or as a key label
 * on a keyboard-key background. m_isGame picks the game or menu map that ApplicationManager
 * builds, and m_inputName must be a key of that map or the lookup throws. Refreshing each frame
 * makes a rebind show at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputHelperBloc : MonoBehaviour
{
    [SerializeField] private Text m_inputNameText;
    [SerializeField] private Image m_inputBackgroundKey;
    [SerializeField] private Text m_assignedKey;
    [SerializeField] private Image m_assignedKeyIcon;
    [SerializeField] private string m_inputName;
    [SerializeField] private bool m_isGame;

    public void Update()
    {
        if(m_inputNameText != null)
        {
            m_inputNameText.text = m_inputName;
        }

        string keyName = "";

        if(m_isGame)
        {
            keyName = ApplicationManager.data.inputListGame[m_inputName].Value.ToString();
        } 
        else
        {
            keyName = ApplicationManager.data.inputListMenu[m_inputName].Value.ToString();
        }
        

        // A joystick button that has an icon shows only the icon, hiding the label and the key
        // background.
        if (ApplicationManager.InputIconExists(keyName))
        {
            m_assignedKeyIcon.sprite = ApplicationManager.ShowInputIcon(keyName);
            m_assignedKeyIcon.gameObject.SetActive(true);
            m_assignedKey.gameObject.SetActive(false);
            m_inputBackgroundKey.gameObject.SetActive(false);
        }
        else
        {
            // Space and Return get their own background sprites. Return's background sits at y
            // -0.5 with its label at -4.5, while the other cases reset both to 0, so a bloc that
            // leaves Return moves back. The label copies the background's x each time, keeping the
            // two aligned.
            if(keyName == "Space")
            {
                m_inputBackgroundKey.sprite = ApplicationManager.assets.keyboardIconSpace;
                m_inputBackgroundKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, 0, 0);
                m_assignedKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, 0, 0);
            }
            else if (keyName == "Return")
            {
                m_inputBackgroundKey.sprite = ApplicationManager.assets.keyboardIconEnter;
                m_inputBackgroundKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, -0.5f, 0);
                m_assignedKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, -4.5f, 0);
            }
            else
            {
                m_inputBackgroundKey.sprite = ApplicationManager.assets.keyboardIconBasic;
                m_inputBackgroundKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, 0, 0);
                m_assignedKey.rectTransform.localPosition = new Vector3(m_inputBackgroundKey.rectTransform.localPosition.x, 0, 0);
            }

            m_assignedKey.text = keyName;
            m_assignedKeyIcon.gameObject.SetActive(false);
            m_assignedKey.gameObject.SetActive(true);
            m_inputBackgroundKey.gameObject.SetActive(true);
        }
    }

}
