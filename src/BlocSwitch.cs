/*
 * Counts colliders tagged Moving or Untagged that are inside the switch trigger. While the count
 * is above zero, the animator's Activated flag and the linked object are on, and both turn off
 * when the count falls back to zero. The sound plays only on the first entry.
 */
using UnityEngine;

public class BlocSwitch : MonoBehaviour
{
    [SerializeField] ObjectToActivate m_objectToActivate;
    [SerializeField] Animator m_animator;

    AudioClip[] sounds = new AudioClip[1];

    [SerializeField] bool m_activatedAtLaunch;

    int m_triggers;

    private void Start()
    {
        sounds[0] = ApplicationManager.assets.activateSwitch;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Moving") || other.CompareTag("Untagged"))
        {
            if(m_triggers == 0)
                SoundManager.PlaySound("switchActivated", sounds, false, 0.1f, false, 0.01f);

            m_triggers++;
            m_animator.SetBool("Activated", true);
            m_objectToActivate.Activate(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Moving") || other.CompareTag("Untagged"))
        {
            m_triggers--;
            if(m_triggers <= 0)
            {
                // Clamped so that extra exits cannot push the count below zero.
                m_triggers = 0;
                m_animator.SetBool("Activated", false);
                m_objectToActivate.Activate(false);
            }
        }
    }
}
