using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a boss's attack beside the Projectile that moves it and deals its damage.
/// </summary>
public class BossAttack : MonoBehaviour
{
    public static List<BossAttack> bossAttacks = new List<BossAttack>();

    void Awake()
    {
        bossAttacks.Add(this);
    }

    public static void DestroyAll()
    {
        foreach (BossAttack attack in bossAttacks)
        {
            if (attack != null)
                Destroy(attack.gameObject);
        }
        bossAttacks.Clear();
    }
}
