/*
 * Keeps hit points for a trigger target that loses points to bullets on entry and to lasers while
 * they stay inside, firing Damage and Die animator triggers. At zero or below it plays an
 * explosion sound and removes its BoxCollider; Update destroys the parent once its scale is
 * exactly zero.
 */
using UnityEngine;

public class Destructible : MonoBehaviour
{
    [SerializeField] private int m_healthPoints;
    [SerializeField] private Animator m_animator;
    int m_timer = 10;
    int m_currentTime;
    public void OnTriggerEnter(Collider other)
    {
        // Any other tag is treated as a bullet and must carry DefaultBullet.
        if (!other.CompareTag("Laser") && !other.CompareTag("CoreBloc") && !other.CompareTag("Untagged"))
        {
            DefaultBullet bullet = other.GetComponent<DefaultBullet>();
            TakeDamage(bullet.damage);
            bullet.Detonate();
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if(other.CompareTag("Laser"))
        {
            m_currentTime++;
            // With m_timer at 10, one point is lost every tenth OnTriggerStay call.
            if(m_currentTime >= m_timer)
            {
                TakeDamage(1);
                m_currentTime = 0;
            }
        }
    }

    private void Update()
    {
        if(transform.parent.localScale == Vector3.zero)
        {
            Destroy(transform.parent.gameObject);
        }
    }

    void TakeDamage(int damage)
    {
        m_animator.SetTrigger("Damage");
        m_healthPoints -= damage;
        if (m_healthPoints <= 0)
        {
            SoundManager.PlaySound("targetExplosion", new AudioClip[] { ApplicationManager.assets.hitTarget }, false, 0.1f, false, 0.01f);
            m_animator.SetTrigger("Die");
            Destroy(GetComponent<BoxCollider>());
        }
    }
}
