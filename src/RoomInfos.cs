using UnityEngine;

/// <summary>
/// A room of a level: a trigger on layer 12 that the vehicle's centre enters. The camera keeps to
/// roomSize around roomCenter, and centerCamera rooms hold it on roomCenter.
/// </summary>
public class RoomInfos : MonoBehaviour
{
    public bool centerCamera;
    public Vector3 roomCenter;
    public Vector2 roomSize;
}
