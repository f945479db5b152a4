using UnityEngine;

public class BotManager : MonoBehaviour
{
    public string Id;
    // set on each bot target prefab
    public int Level = 1;
}
