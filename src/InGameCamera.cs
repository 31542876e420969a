/*
 * Moves the camera toward a target in LateUpdate. The target is a free point moved by the stick in
 * explore mode, the room center when the current room centers the camera, and otherwise the GUN
 * object. The camera eases toward the target plus m_offset at m_followSpeed times frame time, with
 * Z fixed at the offset's Z.
 */
using UnityEngine;

public class InGameCamera : MonoBehaviour
{
    [SerializeField] Vector3 m_offset;

    [SerializeField] float m_followSpeed;

    [SerializeField] float m_rotationSpeed;

    [HideInInspector] public Vector3 roomCenter;

    [HideInInspector] public GameObject GUN;

    [HideInInspector] public bool exploreMode;

    public void InitializeCam(Vector3 position)
    {

    }

    Vector3 posToFollow = Vector3.zero;

  
    void LateUpdate()
    {
        if (exploreMode)
        {
            // The position moves at 30 units per second per full stick deflection.
            posToFollow += new Vector3(-Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0f) * Time.deltaTime * 30f;
        }
        else if(GameManager.currentRoom != null && GameManager.currentRoom.centerCamera)
            posToFollow = GameManager.currentRoom.roomCenter;
        else if(GUN != null)
            posToFollow = GUN.transform.position;

        if (GameManager.currentRoom != null)
        {
            
            Vector2 roomSize = GameManager.currentRoom.roomSize;
            Vector3 roomCenter = GameManager.currentRoom.roomCenter;

            Vector3 newPos = new Vector3(posToFollow.x + m_offset.x, posToFollow.y + m_offset.y, m_offset.z);


            // In rooms without a centered camera, the offset is dropped and the target is clamped
            // to the room: X within center ±3.5×size.x, and Y from center −3×size.y to
            // +3.5×size.y. For example, center x 0 and size.x 2 limit X to −7..7.
            if(!GameManager.currentRoom.centerCamera)
                newPos = new Vector3(
                    Mathf.Clamp(posToFollow.x, roomCenter.x - roomSize.x * 3.5f ,roomCenter.x + roomSize.x * 3.5f), 
                    Mathf.Clamp(posToFollow.y, roomCenter.y - roomSize.y * 3f , roomCenter.y + roomSize.y * 3.5f ), 
                    m_offset.z);

            // Explore mode also clamps the free point itself, so it cannot drift past these
            // bounds.
            if(exploreMode)
                posToFollow = new Vector3(
                    Mathf.Clamp(posToFollow.x, roomCenter.x - roomSize.x * 3.5f, roomCenter.x + roomSize.x * 3.5f),
                    Mathf.Clamp(posToFollow.y, roomCenter.y - roomSize.y * 3f, roomCenter.y + roomSize.y * 3.5f));
            

            transform.position = Vector3.Lerp(transform.position, newPos, m_followSpeed * Time.deltaTime);


        }
        else
        {
            Vector3 newPos = new Vector3(posToFollow.x + m_offset.x, posToFollow.y + m_offset.y, m_offset.z);
            
            transform.position = Vector3.Lerp(transform.position, newPos, m_followSpeed * Time.deltaTime);
        }
    }
}
