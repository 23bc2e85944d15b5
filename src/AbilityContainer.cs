/*
 * Each container adds itself on Awake to a static list that DestroyAllAbilites empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityContainer : MonoBehaviour
{
    public static List<AbilityContainer> abilityContainers = new List<AbilityContainer>();
    public string abilityName;

    void Awake()
    {
        abilityContainers.Add(this);
    }
}
