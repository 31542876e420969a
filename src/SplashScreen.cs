/*
 * Loads the TitleScreen scene synchronously on the first key press, or whenever ToMainMenu is
 * called directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    private void Update()
    {
        // anyKeyDown is true in the frame any key or mouse button is first pressed.
        if(Input.anyKeyDown)
        {
            ToMainMenu();
        }
    }
    public void ToMainMenu()
    {
        SceneManager.LoadScene("TitleScreen");
    }
}
