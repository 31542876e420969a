/*
 * Raises the static OnFinishLine event when a CoreBloc-tagged object enters this trigger.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    public static System.Action OnFinishLine;

    public void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("CoreBloc"))
        {
            OnFinishLine.Invoke();
        }
    }
}
