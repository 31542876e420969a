/*
 * World map button: on enable its index becomes its sibling position. The world's icon is created
 * only when the slot is empty, so enabling it again adds no duplicate icon.
 */
using UnityEngine;

public class WorldMapButton : MonoBehaviour
{
    public static System.Action<int> indexOfClicked;
    [SerializeField] private GameObject m_iconSlot;
    public int index;

    private void OnEnable()
    {
        index = transform.GetSiblingIndex();

        if (m_iconSlot.transform.childCount == 0)
            Instantiate(ApplicationManager.assets.worldList[index].worldMapIcon, m_iconSlot.transform);
    }

    public void SendIndex()
    {
        indexOfClicked(index);

    }
}
