/*
 * Moves a fired projectile and decides what happens on contact, in one of three modes. Bullets
 * translate along their local down axis each frame and explode on touching anything but their own
 * gun. Grenades do not translate and detonate on any contact. Hooks stop on first contact and
 * build a jointed chain of small rigidbodies from the gun to the hit point, attached to the hit
 * object when it is tagged Moving or Destructible. Projectiles also remove themselves past set
 * distances and on the GameManager restart event, and Die takes any chain links with them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefaultBullet : MonoBehaviour
{
    [SerializeField] float m_speed;
    public int damage;

    [SerializeField] bool m_physic;
    [SerializeField] bool m_grenade;

    [SerializeField] bool m_hook;
    [SerializeField] Rigidbody m_hookBloc;

    [SerializeField] TrailRenderer[] m_trails;

    [SerializeField] Collider m_collider;

    [SerializeField] GameObject m_explosion;

    Rigidbody m_rb;
    GameObject m_item;

    Vector3 m_initialPos;

    bool m_sticking;

    /// <summary>
    /// Set when the hook lands; from then on Update stops translating it.
    /// </summary>
    bool m_hookStop;
    /// <summary>
    /// Links built by CreateHook; Die and GunBloc.DestroyHook destroy them.
    /// </summary>
    public List<Rigidbody> hookBlocList;

    /// <summary>
    /// Guards OnTriggerEnter so that a hook builds its chain only once.
    /// </summary>
    bool m_hookLaunched;

    [HideInInspector] public GameObject ownGun;
    /// <summary>
    /// SoundManager key of the gun's launch sound, stopped when the hook lands.
    /// </summary>
    [HideInInspector] public float gunSoundID;

    /// <summary>
    /// Random key under which this projectile's own sound is played.
    /// </summary>
    float m_soundID;

    [SerializeField] AudioClip[] m_sounds;
    [SerializeField] float m_volume;


    private void Awake()
    {
        // Die is subscribed here; Die and OnDestroy both unsubscribe it.
        m_soundID = Random.Range(0f, 999.99f);

        GameManager.onRestart += Die;

        // Only physics-driven and hook projectiles fetch a rigidbody; for the others m_rb stays
        // null.
        if (m_physic || m_hook)
            m_rb = GetComponent<Rigidbody>();
    }

    void Start()
    {
        // Spawn point against which Update measures travel for collider enabling and removal.
        m_initialPos = transform.position;

        if (m_physic)
        {
            // Physics projectiles get a one-time velocity change of m_speed along local down, plus
            // a random spin about Z.
            m_rb.AddForce(transform.TransformDirection(Vector3.down) * m_speed, ForceMode.VelocityChange);
            m_rb.AddTorque(new Vector3(0, 0, Random.Range(-360f, 360f)));
        }
    }

    /// <summary>
    /// Hooks ignore this call. Trails are unparented before Die so they are not destroyed along
    /// with the projectile.
    /// </summary>
    public void Detonate()
    {
        if (!m_hook)
        {
            Instantiate(m_explosion, transform.position, Quaternion.identity);
            for (int i = 0; i < m_trails.Length; i++)
            {
                m_trails[i].transform.parent = null;
            }
            Die();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The collider is enabled only after the projectile has moved 0.5 units from its spawn
        // point.
        if(Vector3.Distance(m_initialPos, transform.position) > 0.5f && m_collider != null)
            m_collider.enabled = true;

        // Bullets are removed after 50 units. Hooks are removed after 10 units, and only if they
        // have not landed, because landing destroys their collider. Grenades have no distance
        // limit.
        if (Vector3.Distance(m_initialPos, transform.position) > 50f && !m_grenade && !m_hook)
        {
            Die();
        }
        if (Vector3.Distance(m_initialPos, transform.position) > 10f && m_hook)
        {
            Die();
        }

        // The step is scaled by 10 and frame time; e.g. m_speed 2 moves 20 units per second.
        if(!m_grenade && !m_hookStop)
            transform.Translate(-Vector3.up * m_speed * Time.deltaTime * 10);
    }

    /// <summary>
    /// Unsubscribes from restart, destroys every chain link, then destroys the projectile.
    /// </summary>
    void Die()
    {
        GameManager.onRestart -= Die;
        if (hookBlocList.Count > 0)
        {
            for (var i = 0; i < hookBlocList.Count; i++)
            {
                Destroy(hookBlocList[i].gameObject);
            }
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Builds nbBlocs+1 links spaced evenly from the gun to the hook. The first link is jointed to
    /// the gun's rigidbody and each later link to the one before it. The last link is jointed to
    /// the hit item's rigidbody, or made kinematic when there is no item so that it anchors the
    /// chain in place. When an item is given, the gun records it so it can release the hook once
    /// that object is gone.
    /// </summary>
    void CreateHook(Transform item = null, bool destructible = false)
    {
        if (item != null)
        {
            m_item = item.gameObject;
            ownGun.GetComponent<GunBloc>().didConnectHook = true;
            ownGun.GetComponent<GunBloc>().connectedHook = m_item;
        }

        hookBlocList = new List<Rigidbody>();

        Vector3 posGun = ownGun.transform.position;
        Vector3 posHook = transform.position;

        // One step per unit of distance, clamped to 3..21; e.g. 7.8 units gives 7 steps, so 8
        // links from posGun to posHook.
        int nbBlocs = Mathf.Clamp((int)Vector3.Distance(posGun, posHook), 3, 21);

        for (int i = 0; i <= nbBlocs; i++)
        {
            Rigidbody hBloc = Instantiate(m_hookBloc);

            // The end links sit exactly on the gun and hook positions, and the inner ones are
            // interpolated between them.
            if (i == 0) hBloc.transform.position = posGun;
            else if (i == nbBlocs) hBloc.transform.position = posHook;
            else hBloc.transform.position = Vector3.Lerp(posGun, posHook, (float)i / nbBlocs);

            hBloc.transform.localScale = Vector3.one * 0.3f;
            hBloc.centerOfMass = Vector3.zero;
            hBloc.inertiaTensor = Vector3.one;

            hBloc.gameObject.layer = 20;
            
            hookBlocList.Add(hBloc);
        }
       
        for (var i = 0; i < hookBlocList.Count; i++)
        {
            Rigidbody hookBloc = hookBlocList[i];

            if (i == 0)
            {
                // End joints use mass scale 0.3 and inner joints 0.15.
                ConfigurableJoint cJ = hookBloc.transform.gameObject.AddComponent<ConfigurableJoint>();
                cJ.connectedBody = ownGun.GetComponent<Rigidbody>();
                ConfigurateJoint(cJ, 0.3f, 0.3f);
            }
            else if (i == hookBlocList.Count-1)
            {
                ConfigurableJoint cJ = hookBloc.transform.gameObject.AddComponent<ConfigurableJoint>();
                cJ.connectedBody = hookBlocList[i - 1];
                // Without an item the last link's mesh is removed; with an item the projectile's
                // own first mesh renderer is removed instead.
                if (item == null) Destroy(hookBlocList[i].GetComponent<MeshRenderer>());

                ConfigurateJoint(cJ, 0.3f, 0.3f);

                if (item != null)
                {
                    ConfigurableJoint cJI = hookBloc.transform.gameObject.AddComponent<ConfigurableJoint>();
                    cJI.connectedBody = item.GetComponent<Rigidbody>();
                    ConfigurateJoint(cJI, 0.3f, 0.3f);

                    Destroy(GetComponentInChildren<MeshRenderer>());
                }
                else
                {
                    hookBlocList[i].isKinematic = true;
                }
            }
            else
            {
                ConfigurableJoint cJ = hookBloc.transform.gameObject.AddComponent<ConfigurableJoint>();
                cJ.connectedBody = hookBlocList[i - 1];
                ConfigurateJoint(cJ, 0.15f, 0.15f);
            }
        }   
    }

    /// <summary>
    /// Gives every chain joint the same setup: free rotation on all axes, limited X and Y travel,
    /// locked Z travel, collision with the connected body, and projection whenever a link drifts
    /// more than 0.25 units.
    /// </summary>
    void ConfigurateJoint(ConfigurableJoint joint, float massScale, float connectedMassScale)
    {
        joint.massScale = massScale;
        joint.connectedMassScale = connectedMassScale;
        joint.autoConfigureConnectedAnchor = true;
        joint.enablePreprocessing = false;
        joint.angularXMotion = ConfigurableJointMotion.Free;
        joint.angularYMotion = ConfigurableJointMotion.Free;
        joint.angularZMotion = ConfigurableJointMotion.Free;
        joint.xMotion = ConfigurableJointMotion.Limited;
        joint.zMotion = ConfigurableJointMotion.Locked;
        joint.yMotion = ConfigurableJointMotion.Limited;
        joint.axis = Vector3.zero;
        joint.anchor = Vector3.zero;
        joint.enableCollision = true;
        joint.projectionMode = JointProjectionMode.PositionAndRotation;
        joint.projectionDistance = 0.25f;
        joint.configuredInWorldSpace = true;

    }

    void OnTriggerEnter(Collider other)
    {
        if (m_hook)
        {
            // On first contact the hook stops the gun's sound, plays its own, freezes, and drops
            // its collider so that no further contacts arrive, then builds the chain.
            if (!m_hookLaunched)
            {
                m_hookLaunched = true;
                 
                SoundManager.StopSound(gunSoundID.ToString(), false);
                SoundManager.PlaySound(m_soundID.ToString(), m_sounds, false, m_volume, false, 0.01f);

                m_hookStop = true;
                m_rb.isKinematic = true;
                Destroy(m_collider);
                if (other.CompareTag("Moving"))
                {
                    CreateHook(other.transform);
                }
                else if (other.CompareTag("Destructible"))
                {
                    CreateHook(other.transform, true);
                }
                else
                {
                    CreateHook(null);
                }
            }
        }
        else
        {
            if(m_sounds.Length != 0)
                SoundManager.PlaySound(m_soundID.ToString(), m_sounds, false, m_volume, false, 0.01f);

            // Bullets ignore their own gun, although the hit sound above still plays. Grenades
            // detonate on any contact, including the gun.
            if (other.gameObject != ownGun && !m_grenade)
            {
                Instantiate(m_explosion, transform.position, Quaternion.identity);
                for (int i = 0; i < m_trails.Length; i++)
                {
                    m_trails[i].transform.parent = null;
                }
                Die();
            }
            else if(m_grenade)
            {
                Detonate();
            }
        }
    }

    private void OnDestroy()
    {
        // Also unsubscribes when the object is destroyed by something other than Die; removing a
        // handler that is not attached has no effect.
        GameManager.onRestart -= Die;
    }
}
