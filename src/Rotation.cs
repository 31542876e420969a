/*
 * Spins the object each frame by rotation times 70 degrees per second, about world or local axes;
 * rotation (0,1,0) gives 70 degrees per second about Y.
 */
using UnityEngine;

public class Rotation : MonoBehaviour
{
    public bool world;
    public Vector3 rotation;

    void Start()
    {
       
    }

    void Update()
    {
        if (world)
        {
            transform.Rotate(rotation * Time.deltaTime * 70, Space.World);
        }
        else
        {
            transform.Rotate(rotation * Time.deltaTime * 70, Space.Self);
        }
    }
}
