/*
 * Destroys its own GameObject a set number of seconds after Start, one by default.
 */
using UnityEngine;

public class DestroyAfterSpawn : MonoBehaviour
{
    public float m_timeBeforeDeath = 1f;

    private void Start()
    {
        Destroy(this.gameObject, m_timeBeforeDeath);
    }
}
