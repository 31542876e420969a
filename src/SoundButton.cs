/*
 * Swaps a button's image between two sprites to show whether sound is on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{

    #region fields

    #region public/serialized

    [SerializeField] private Sprite[] m_soundStateIcons;
    [SerializeField] private Image m_buttonStateImage;

    #endregion

    #endregion

    #region methods

    #region UI

    /// <summary>
    /// Index 0 is the on sprite and index 1 the off sprite, so the array needs at least two
    /// entries.
    /// </summary>
    public void SetSoundState(bool activated)
    {
        if (activated)
        {
            m_buttonStateImage.sprite = m_soundStateIcons[0];
        }
        else
        {
            m_buttonStateImage.sprite = m_soundStateIcons[1];
        }
    }

    #endregion

    #endregion
}
