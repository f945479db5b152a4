/*
 * Holds only a shared static connection flag, false until set.
 */
using UnityEngine;

public class Username : MonoBehaviour
{
    public static bool isConnected;
}
