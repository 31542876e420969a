using UnityEngine;

/// <summary>
/// Shows its name and description in the interactable popup while the vehicle's centre (layer 11)
/// is inside its trigger.
/// </summary>
public class Interactable : MonoBehaviour
{
    public static System.Action<string, string, bool> showInteractablePopup;

    [SerializeField] string m_name;
    [SerializeField] string m_description;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11)
            showInteractablePopup(m_name, m_description, true);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 11)
            showInteractablePopup(m_name, m_description, false);
    }
}
