using UnityEngine;

/// <summary>
/// A target of a KILL level: the first bullet that hits it destroys it and raises
/// OnTargetDestroyed once.
/// </summary>
public class Target : MonoBehaviour
{
    public static System.Action OnTargetDestroyed;

    bool m_destroyed;

    void OnTriggerEnter(Collider other)
    {
        if (!m_destroyed && other.GetComponent<DefaultBullet>() != null)
        {
            m_destroyed = true;
            SoundManager.PlaySound("targetExplosion", new AudioClip[] { ApplicationManager.assets.hitTarget }, false, 0.1f, false, 0.01f);
            Instantiate(ApplicationManager.assets.targetExplosion, transform.position, Quaternion.identity);

            if (OnTargetDestroyed != null)
                OnTargetDestroyed();

            Destroy(gameObject);
        }
    }
}
