// Stand-in for the ad service's Unity component: no ads are served here, it only logs the call.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public void ShowInterstitial()
    {
        Debug.Log("Interstitial shown");
    }
}
