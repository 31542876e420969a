/*
 * On entering a layer-12 trigger, makes that collider's RoomInfos the current room and, when the
 * room centers the camera, stores its bounds center.
 */
using UnityEngine;

public class CenterBlocBehaviour : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == 12)
        {
            if(other.GetComponent<RoomInfos>().centerCamera)
                GameManager.currentRoomCenter = other.bounds.center;
            GameManager.currentRoom = other.GetComponent<RoomInfos>();
        }
    }

    void OnTriggerExit(Collider other)
    {
       
    }
}
