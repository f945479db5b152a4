/*
 * After the Updates, holds the camera at offset from target, and does nothing while no target is
 * set.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0, 10, -8);

    void LateUpdate()
    {
        if (target != null) {
            transform.position = target.position + offset;
        }
    }
}
