/*
 * Each enemy adds itself on Awake to a static list of enemies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public static List<Enemy> activeEnemys = new List<Enemy>();
    public HealthController healthController;

    void Awake()
    {
        activeEnemys.Add(this);
    }
}
