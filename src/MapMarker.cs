/*
 * Reads and toggles the marker object's own active flag.
 */
using UnityEngine;

public class MapMarker : MonoBehaviour
{
    public GameObject marker;

    public bool isActive
    {
        get { return marker.activeSelf; }
        set { marker.SetActive(value); }
    }
}
