/*
 * Turns this object each frame to face the player on yaw only, plus a 90-degree offset.
 */
using UnityEngine;

public class Map : MonoBehaviour
{

    void Update()
    {
        transform.LookAt(Player.Instance.transform, Vector3.up);
        transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + 90, 0);
    }
}
