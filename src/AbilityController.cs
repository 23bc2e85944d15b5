/*
 * A single instance, set on Awake, creates and removes abilities and switches the matching
 * PlayerController flags. CreateAbility makes a child object with a container and turns its flag
 * on. DestroyAllAbilites turns each listed container's flag off, destroys the container and
 * empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityController : MonoBehaviour
{
    public static AbilityController Instance;
    public int maxAbilityCount;
    public List<string> destroyedAbilites = new List<string>();

    void Awake()
    {
        Instance = this;
    }

    public void CreateAbility(string abilityName)
    {
        // A new object is active, so its container's Awake registers it at once.
        GameObject container = new GameObject(abilityName);
        container.transform.parent = transform;
        container.AddComponent<AbilityContainer>().abilityName = abilityName;
        SetAbility(abilityName, true);
    }

    public void DestroyAllAbilites()
    {
        foreach (AbilityContainer container in AbilityContainer.abilityContainers)
        {
            // Skips containers already destroyed, which compare equal to null.
            if (container != null)
            {
                SetAbility(container.abilityName, false);
                Destroy(container.gameObject);
            }
        }
        AbilityContainer.abilityContainers.Clear();
    }

    // Gives or takes the upgrade that PlayerController waits for.
    void SetAbility(string abilityName, bool value)
    {
        PlayerController player = PlayerController.Instance;
        // Any name other than these three changes no flag.
        if (abilityName == "Dash")
            player.dash = value;
        else if (abilityName == "DamageBack")
            player.damageBack = value;
        else if (abilityName == "RangedSlash")
            player.rangedSlash = value;
    }
}
