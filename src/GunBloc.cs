/*
 * Fires a gun bloc from the player's key bindings while the game is in PLAY. Each frame, Update
 * adds to the time since the last shot and calls Shoot when the bound key is used, or any of four
 * non-pause bindings when the trigger is ALL. Shoot enforces the rate of fire, reports heat
 * through the static fireHeat callback, and pushes the gun's rigidbody opposite the firing
 * direction. There are three variants: lasers stretch a beam to a raycast hit, hooks toggle a
 * single DefaultBullet hook and its chain on each key press, and other guns spawn bullets, with
 * gatling guns looping one sound while held. Releasing the key stops looped sounds and leaves a
 * shrinking laser after-image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GunBloc : BlocBehaviour
{
    /// <summary>
    /// Receives each shot's heat value. Shoot calls it directly, so a listener must be attached
    /// before the first shot.
    /// </summary>
    public static System.Action<float> fireHeat;

    [SerializeField] GameObject m_bullet;
    [SerializeField] bool m_physicalBullet;
    [SerializeField] Animator m_animator;


    [SerializeField] AudioClip[] m_sounds;
    [SerializeField] AudioClip[] m_hookSound;
    [SerializeField] float m_volume;

    /// <summary>
    /// Key of this gun's current SoundManager sound. It is rerolled for each hook launch and each
    /// gatling burst so that StopSound targets that one sound.
    /// </summary>
    float m_soundID;

    /// <summary>
    /// Minimum seconds between shots, compared against m_timeBeforeShoot.
    /// </summary>
    [SerializeField] float m_rateOfFire;
    [SerializeField] float m_heatValue;
    /// <summary>
    /// Recoil strength, scaled in Shoot by the bloc count.
    /// </summary>
    [SerializeField] float m_strength;
    /// <summary>
    /// Half-width in degrees of the random spread added to each projectile's Z angle.
    /// </summary>
    [SerializeField] float m_precision;

    [SerializeField] bool m_isLaser;
    [SerializeField] bool m_isGatling;

    [SerializeField] bool m_isHook;
    [SerializeField] GameObject m_hookLaunched;
    /// <summary>
    /// Set by DefaultBullet.CreateHook when the hook attaches to an object; Update releases the
    /// hook once that object has been destroyed.
    /// </summary>
    [HideInInspector] public GameObject connectedHook;
    [HideInInspector] public bool didConnectHook;

    [SerializeField] Transform m_laserOrigin;
    [SerializeField] GameObject m_allLaserEffect;
    [SerializeField] GameObject m_laserMesh;
    [SerializeField] GameObject m_laserAfterEffect;
    
    /// <summary>
    /// First child of the after-effect; it is sized to match the beam and shrunk after release.
    /// </summary>
    Transform m_laserAfterMesh;

    /// <summary>
    /// Name of the inputListGame binding that fires this gun, or ALL for any of the first four
    /// non-pause bindings.
    /// </summary>
    public string trigger;
    List<string> m_triggersNames;

    /// <summary>
    /// True from a shot until the trigger is released; it drives release handling and the
    /// once-per-hold laser and gatling start sounds.
    /// </summary>
    bool m_isShooting;

    public Transform inputCanvas;
    [SerializeField] Image m_inputIcon;
    [SerializeField] Text m_inputText;
    Rigidbody m_rb;
    float m_timeBeforeShoot;

    /// <summary>
    /// Bloc count read once in Start; later changes to GameManager.blocCount do not affect recoil.
    /// </summary>
    int m_blocCount;

    protected override void Start()
    {
        m_blocCount = GameManager.blocCount;

        if (m_isLaser)
        {
            m_laserAfterMesh = m_laserAfterEffect.transform.GetChild(0);
        }
        m_rb = GetComponent<Rigidbody>(); 

        m_soundID = Random.Range(0f, 999.99f);

        m_animator.enabled = true;

        GetTriggerList();
        base.Start();
    }

    void GetTriggerList()
    {
        // Names follow the dictionary's key order with pause removed. The two trigger checks index
        // the first four names, so at least four other bindings must exist.
        m_triggersNames = new List<string>(ApplicationManager.data.inputListGame.Keys);
        m_triggersNames.Remove("pause");
    }

    /// <summary>
    /// Key-down form, used by hook guns so that each press acts once.
    /// </summary>
    bool TriggerWasPressed()
    {
        bool isPressed = false;
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[0]].Value))
            isPressed = true;
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[1]].Value))
            isPressed = true;
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[2]].Value))
            isPressed = true;
        if (Input.GetKeyDown(ApplicationManager.data.inputListGame[m_triggersNames[3]].Value))
            isPressed = true;

        return isPressed;
     }

    /// <summary>
    /// Held form, used by continuous guns.
    /// </summary>
    bool TriggerIsPressed()
    {
        bool isPressed = false;
        if (Input.GetKey(ApplicationManager.data.inputListGame[m_triggersNames[0]].Value))
            isPressed = true;
        if (Input.GetKey(ApplicationManager.data.inputListGame[m_triggersNames[1]].Value))
            isPressed = true;
        if (Input.GetKey(ApplicationManager.data.inputListGame[m_triggersNames[2]].Value))
            isPressed = true;
        if (Input.GetKey(ApplicationManager.data.inputListGame[m_triggersNames[3]].Value))
            isPressed = true;
        
        return isPressed;
    }


    /// <summary>
    /// Updates the label on the gun. ALL shows text, and a known binding shows its key's icon when
    /// ApplicationManager has one, otherwise the key name as text. An unknown name changes only the
    /// trigger field.
    /// </summary>
    public void AssignTrigger(string newTrigger)
    {
        trigger = newTrigger;

        if(trigger == "ALL")
        {
            m_inputText.text = "All";
            
            m_inputIcon.gameObject.SetActive(false);
            m_inputText.gameObject.SetActive(true);
        }
        else if (ApplicationManager.data.inputListGame.ContainsKey(newTrigger))
        {
            string iconName = ApplicationManager.data.inputListGame[newTrigger].Value.ToString();

            if (ApplicationManager.InputIconExists(iconName))
            {
                m_inputIcon.sprite = ApplicationManager.ShowInputIcon(iconName);

                m_inputIcon.gameObject.SetActive(true);
                m_inputText.gameObject.SetActive(false);
            }
            else
            {
                m_inputText.text = iconName;

                m_inputIcon.gameObject.SetActive(false);
                m_inputText.gameObject.SetActive(true);
            }
        }
    }

    public void DestroyHook()
    {
        // Does nothing when no hook is out; otherwise stops the launch sound, destroys the chain
        // links, clears the list and destroys the hook projectile.
        if (m_hookLaunched != null)
        {
            SoundManager.StopSound(m_soundID.ToString(), false);
            List <Rigidbody> chain = m_hookLaunched.GetComponent<DefaultBullet>().hookBlocList;
            if (chain != null && chain.Count > 0)
            {
                for (var i = 0; i < chain.Count; i++)
                {
                    if (chain[i].gameObject != null)
                    {
                        Destroy(chain[i].gameObject);
                    }
                }

                m_hookLaunched.GetComponent<DefaultBullet>().hookBlocList.Clear();
            }

            Destroy(m_hookLaunched);
        }
    }

    void Update()
    {
        // Time accumulates in every game state; Shoot resets it after each shot.
        m_timeBeforeShoot += Time.deltaTime;
        if (GameManager.currentGameState == GameManager.GameState.PLAY)
        {

            if (m_isHook)
            {
                // Releases the hook once the object it attached to no longer exists.
                if(didConnectHook && connectedHook == null)
                {
                    DestroyHook();
                    didConnectHook = false;
                }

                // Overheating releases a launched hook.
                if(GameManager.overHeat && m_hookLaunched)
                {
                    DestroyHook();
                }
                // Hooks respond only to key-down, so one press launches and the next press
                // releases the hook, through Shoot.
                if (trigger == "ALL")
                {
                    if (TriggerWasPressed() && !GameManager.overHeat)
                    {
                        Shoot();
                    }
                    else
                    {
                        m_animator.SetBool("Fire", false);
                    }
                }
                else if (Input.GetKeyDown(ApplicationManager.data.inputListGame[trigger].Value) && !GameManager.overHeat)
                {
                    Shoot();
                }
                else
                {
                    m_animator.SetBool("Fire", false);
                }
            }
            else
            {
                if (trigger == "ALL")
                {
                    if (TriggerIsPressed() && !GameManager.overHeat)
                    {
                        // A gatling gun starts its looped sound under a fresh key only when the
                        // first shot of a hold can actually fire, so one loop covers the whole
                        // burst.
                        if(!m_isShooting && m_isGatling && m_timeBeforeShoot >= m_rateOfFire)
                        {
                            m_soundID = Random.Range(0f, 999.99f);

                            SoundManager.PlaySound(m_soundID.ToString(), m_sounds, true, m_volume, false, 0.01f);
                        }
                        
                        Shoot();
                    }
                    else
                    {
                        // On release after shooting, turns off the fire animation, stops the
                        // gatling or laser sound, hides the beam and starts its after-image.
                        if (m_isShooting)
                        {
                            m_animator.SetBool("Fire", false);
                            m_isShooting = false;

                            if (m_isGatling)
                                SoundManager.StopSound(m_soundID.ToString(), true);

                            if(m_isLaser)
                            {
                                SoundManager.StopSound(m_soundID.ToString(), true);

                                m_allLaserEffect.SetActive(false);
                                ParticleAfterLaser();
                            }
                        }
                        
                    }
                }
                else if (Input.GetKey(ApplicationManager.data.inputListGame[trigger].Value) && !GameManager.overHeat)
                {
                    if (!m_isShooting && m_isGatling && m_timeBeforeShoot >= m_rateOfFire)
                    {
                        m_soundID = Random.Range(0f, 999.99f);

                        SoundManager.PlaySound(m_soundID.ToString(), m_sounds, true, m_volume, false, 0.01f);
                    }
                    Shoot();

                   
                }
                else
                {
                    // Same release handling as in the ALL branch.
                    if (m_isShooting)
                    {
                        m_animator.SetBool("Fire", false);
                        m_isShooting = false;

                        if (m_isGatling)
                            SoundManager.StopSound(m_soundID.ToString(), true);

                        if (m_isLaser)
                        {
                            SoundManager.StopSound(m_soundID.ToString(), true);

                            m_allLaserEffect.SetActive(false);
                            ParticleAfterLaser();
                        }
                    }
                }
            }
        }

        if (GameManager.currentGameState == GameManager.GameState.WON)
        {
            // A won game only turns off the fire animation; no shots happen outside PLAY.
            m_animator.SetBool("Fire", false);
        }
    }

    /// <summary>
    /// Casts up to 10 units along local down and fits the beam between the laser origin and the hit
    /// point. The mesh sits at the midpoint with a Y scale of half the length; e.g. a hit 6 units
    /// away places it 3 units out with Y scale 3. With no hit, the beam spans the full range with Y
    /// scale 5.
    /// </summary>
    void LaserRaycast()
    {
        int range = 10;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, range, 25))
        {
            m_laserMesh.transform.position = (m_laserOrigin.position + hit.point) / 2;
            m_laserMesh.transform.localScale = new Vector3(0.2f, Vector3.Distance(m_laserOrigin.position, hit.point) / 2, 0.2f);
        }
        else
        {
            m_laserMesh.transform.position = m_laserOrigin.position + (transform.TransformDirection(Vector3.down) * range / 2);
            m_laserMesh.transform.localScale = new Vector3(0.2f, range/2f, 0.2f);
        }

        // The after-image copies the beam's current size and place so that it starts where the
        // beam was.
        m_laserAfterMesh.localScale = m_laserMesh.transform.localScale;
        m_laserAfterMesh.position = m_laserMesh.transform.position;

    }

    void ParticleAfterLaser()
    {
        // Turning the after-effect off and on restarts it while the coroutine shrinks its mesh.
        StartCoroutine(LaserDisappears());
        m_laserAfterEffect.SetActive(false);
        m_laserAfterEffect.SetActive(true);
    }

    /// <summary>
    /// Narrows X and Z by 0.02 per step, at most once per frame and about every 0.01 s, until X is
    /// no longer positive, then zeroes the scale; e.g. a width of 0.2 takes about ten steps.
    /// </summary>
    IEnumerator LaserDisappears()
    {
        while(m_laserAfterMesh.localScale.x > 0)
        {
            m_laserAfterMesh.localScale -= new Vector3(0.02f, 0f, 0.02f);
            yield return new WaitForSeconds(0.01f);
        }
        m_laserAfterMesh.localScale = Vector3.zero;
        yield return null;
    }

    void Shoot()
    {
        if(m_timeBeforeShoot >= m_rateOfFire)
        {
            // The laser start sound plays only on the first shot of a hold.
            if(m_isLaser && !m_isShooting)
            {
                SoundManager.PlaySound(m_soundID.ToString(), m_sounds, false, m_volume, false, 0.01f);
            }

            m_isShooting = true;
            if (m_isLaser)
            {
                fireHeat(m_heatValue);
                m_allLaserEffect.SetActive(true);
                m_animator.SetBool("Fire", true);
                LaserRaycast();
            }
            else if (m_isHook)
            {
                // With no hook out, launches one; otherwise the press releases the existing hook.
                if(m_hookLaunched == null)
                {
                    m_soundID = Random.Range(0f, 999.99f);
                    SoundManager.PlaySound(m_soundID.ToString(), m_sounds, false, m_volume, true, 0.0025f);
                    fireHeat(m_heatValue);
                    m_animator.SetBool("Fire", true);

                    // A random angle within ±m_precision is added to the Z Euler angle; e.g.
                    // precision 5 turns the shot up to 5 degrees either way.
                    Vector3 precision = new Vector3(0, 0, Random.Range(-m_precision, m_precision));

                    // Spawns one unit along the gun's local down axis; the rotation is then
                    // replaced by the gun's world rotation plus the spread.
                    m_hookLaunched = Instantiate(m_bullet, transform.position-transform.up, transform.localRotation);
                    m_hookLaunched.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + precision);
                    m_hookLaunched.GetComponent<DefaultBullet>().ownGun = this.gameObject;
                    // The hook gets the gun's sound key so it can stop the launch sound on
                    // contact.
                    m_hookLaunched.GetComponent<DefaultBullet>().gunSoundID = m_soundID;
                }
                else
                {
                    DestroyHook();
                }
            }
            else
            {
                fireHeat(m_heatValue);
                m_animator.SetBool("Fire", true);
                
                Vector3 precision = new Vector3(0, 0, Random.Range(-m_precision, m_precision));
                GameObject bullet = Instantiate(m_bullet, transform.position - transform.up, transform.localRotation);
                bullet.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + precision);
                bullet.GetComponent<DefaultBullet>().ownGun = this.gameObject;

                // Gatling guns play their looped sound from Update instead.
                if(!m_isGatling)
                    SoundManager.PlaySound(m_soundID.ToString(), m_sounds, false, m_volume, false, 0.01f);
            }
            
            // Recoil along the gun's up axis equals m_strength times blocCount times 0.9; e.g.
            // strength 2 with 5 blocs gives 9. It is applied on every allowed call, including each
            // laser tick and a hook release.
            m_rb.AddForce(transform.up * m_strength * (m_blocCount * 0.9f), ForceMode.Impulse);
            m_timeBeforeShoot = 0f;
        }
    }
    
    void StopSound()
    {
        
    }

} 
