/*
 * Sets the rigidbody's sleep threshold to zero at start, so the physics engine does not put it to
 * sleep while at rest.
 */
using UnityEngine;

public class NeverSleep : MonoBehaviour
{
    [SerializeField] private Rigidbody m_rb;

    private void Start()
    {
        m_rb.sleepThreshold = 0f;
    }
}
