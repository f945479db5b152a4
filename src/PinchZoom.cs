using UnityEngine;
using UnityEngine.UI;

public class PinchZoom : MonoBehaviour
{
    // The rate of change of the field of view in perspective mode.
    public float perspectiveZoomSpeed = 0.5f;
    // The rate of change of the orthographic size in orthographic mode.
    public float orthoZoomSpeed = 0.5f;
    public float minFov = 15f;
    public float maxFov = 90f;
    
    void Update()
    {
        // Only a gesture with exactly two fingers zooms. Fingers moving apart make
        // deltaMagnitudeDiff negative, which zooms in. Example: the gap shrinks from 200 to 180
        // px, so the difference is 20 and, at speed 0.5, the FOV grows by 10 before clamping to
        // 12..20.
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // If the camera is orthographic...
            if (GetComponent<Camera>().orthographic)
            {
                // ... change the orthographic size based on the change in distance between the touches.
                GetComponent<Camera>().orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                // Make sure the orthographic size never drops below zero.
                GetComponent<Camera>().orthographicSize = Mathf.Max(GetComponent<Camera>().orthographicSize, 0.1f);
            }
            else
            {
                // Otherwise change the field of view based on the change in distance between the touches.
                GetComponent<Camera>().fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

                // Clamp the field of view to make sure it's between 12 and 20.
                GetComponent<Camera>().fieldOfView = Mathf.Clamp(
                    GetComponent<Camera>().fieldOfView, 
                    12,
                    20
                );
            }
        }
    }
}
