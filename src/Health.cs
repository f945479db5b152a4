/*
 * Holds a health value set from outside: TakeDamage plays the hit only when the new value is
 * lower, and Dead plays the death and removes the object after destroyDelay seconds.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class Health : MonoBehaviour
{
    public int health;
    public float destroyDelay = 2f;

    public void SetHealth(int value)
    {
        health = value;
    }

    /// <summary>The value is the new health, not the damage.</summary>
    public void TakeDamage(int value)
    {
        if (value < health) {
            GetComponent<ThirdPersonCharacter>().Hit();
        }
        health = value;
    }

    public void Dead()
    {
        GetComponent<ThirdPersonCharacter>().Die();
        Destroy(gameObject, destroyDelay);
    }
}
