/*
 * Removes this object's Animator component outright, rather than disabling it, when
 * DisableComponent is called.
 */
using UnityEngine;

public class DisableAnimator : MonoBehaviour
{
    public void DisableComponent()
    {
        Destroy(GetComponent<Animator>());
    }
}
