using UnityEngine;
using UnityEngine.UI;

public class InputManagerCustom : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {

        // Every KeyCode value is polled each frame, but nothing happens with a pressed key.
        foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKey(kcode))
            {
            }
        }
    }
}
