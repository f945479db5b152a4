/*
 * Lets the local player request arrows with Space, no more often than launchInterval, and on
 * Launch clones ArrowPrefabs[m] at this transform and sends it flying with its id and the
 * shooter's Id.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class ArrowLauncher : MonoBehaviour
{
    public bool IsPlayer;
    public GameObject[] ArrowPrefabs;

    private float launchInterval;
    /// <summary>
    /// NegativeInfinity lets the first press pass even before SetLaunchInterval; while the interval
    /// is still 0, every press passes.
    /// </summary>
    private float lastLaunchTime = float.NegativeInfinity;

    public void SetLaunchInterval(float seconds)
    {
        launchInterval = seconds;
    }

    void Update()
    {
        // The server launches the arrows; the local player only asks for them, no faster than the interval.
        if (IsPlayer && Input.GetKeyDown(KeyCode.Space) && Time.time - lastLaunchTime >= launchInterval)
        {
            lastLaunchTime = Time.time;
            MyNetworkManager.LauncheArrow(transform.forward, transform.position);
        }
    }

    public void Launch(Vector3 direction, string id, int m)
    {
        GetComponent<ThirdPersonCharacter>().Attach();
        GameObject arrow = Instantiate(ArrowPrefabs[m], transform.position, transform.rotation);
        arrow.GetComponent<Arrow>().Fly(direction, id, IsPlayer, GetComponent<ThirdPersonUserControl>().Id);
    }
}
