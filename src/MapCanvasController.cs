/*
 * Keeps the map camera above the player, following x and z while keeping its own height.
 */
using UnityEngine;

// Disabled until the local player joins.
public class MapCanvasController : MonoBehaviour
{
    public Transform playerTransform;
    public Transform mapCamera;

    /// <summary>
    /// Step runs LateUpdate after every Update, so this reads the player's position for the current
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        mapCamera.position = new Vector3(playerTransform.position.x, mapCamera.position.y, playerTransform.position.z);
    }
}
