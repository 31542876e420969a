/*
 * Sets the animator's Activate bool to the requested state, falling back to the empty
 * CustomActivation method when no animator is assigned.
 */
using UnityEngine;

public class ObjectToActivate : MonoBehaviour
{
    [SerializeField] private Animator m_animator;

    public void Activate(bool state)
    {
        if(m_animator != null)
        {
            if (state)
            {
                m_animator.SetBool("Activate", true);
            }
            else
            {
                m_animator.SetBool("Activate", false);
            }
        }else
        {
            CustomActivation(state);
        }
        
    }

    void CustomActivation(bool state)
    {

    }


}
