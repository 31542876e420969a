using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Credits screen: reaching it records the classic mode as won and saves, then allows returning to
/// the world map.
/// </summary>
public class EndCredits : MonoBehaviour
{
    bool m_canContinue;

    // Start is called before the first frame update
    void Start()
    {
        ApplicationManager.data.wonClassicMode = true;
        ApplicationManager.isFromCredits = true;
        ApplicationManager.SaveData();

        // Input is ignored for the first 3 seconds so a held key does not skip the credits at
        // once.
        Invoke("CanGo", 3f);
    }

    void CanGo()
    {
        m_canContinue = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.anyKeyDown && m_canContinue)
        {
            StartCoroutine(LoadYourAsyncScene());
            // Cleared so further key presses do not start the load again.
            m_canContinue = false;
        }
            
    }

    IEnumerator LoadYourAsyncScene()
    {
        // Launch fade animation
        ApplicationManager.LaunchAnimation("Short");

        // Wait one frame before checking the transition progress
        yield return null;

        // Wait until the transition animation is far enough
        while (ApplicationManager.transitionTime < 0.6f) { yield return null; }
        // Loads once the fade animation has passed 0.6 of its progress.
        SceneManager.LoadScene("WorldMap");
    }
}
