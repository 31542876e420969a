/*
 * Level-map button: on each enable its index becomes its sibling position and its label is "0"
 * followed by index+1, so index 0 shows "01". SendIndex raises the static event, which throws
 * without a subscriber.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMapButton : MonoBehaviour
{
    public static System.Action<int> indexOfClicked;
    public GameObject m_lockedEffect;
    public Text m_levelNumber;
    public int index;
    public bool unlocked;

    private void OnEnable()
    {
        index = transform.GetSiblingIndex();
        m_levelNumber.text = "0" + (index + 1).ToString();

    }
    private void Start()
    {
        m_lockedEffect.SetActive(!unlocked);
    }

    public void SendIndex()
    {
        indexOfClicked(index);

    }


}
