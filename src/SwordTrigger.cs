/*
 * Remembers colliders the sword touched, so each takes damage once per swing until Attack_C clears
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwordTrigger : MonoBehaviour
{
    List<Collider> colliders = new();

    private void OnTriggerEnter(Collider other)
    {
        if(colliders.Contains(other))
        {
            return;
        }
        colliders.Add(other);
        PlayerController.Instance.TryDamage(other);
    }

    public void ClearSword()
    {
        colliders.Clear();
    }
}
