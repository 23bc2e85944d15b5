/*
 * Pickup items register themselves in static lists. Each frame, every item measures its distance
 * to the player, keeps availableItems as the set of items within 2 units, and lowers a shared
 * minDistance. In LateUpdate the item matching that minimum shows its tip. PickUp turns an item
 * into an ability when a slot is free, and DestroyAll clears every item at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    public string abilityName;
    public GameObject mainTip;

    /// <summary>
    /// Items are only added here and are cleared only by DestroyAll, so destroyed items stay in the
    /// list; that is why DestroyAll checks for null.
    /// </summary>
    public static List<Item> Items = new List<Item>();
    public static List<Item> availableItems = new List<Item>();
    /// <summary>
    /// All Update calls run before any LateUpdate in a frame, so by LateUpdate this holds that
    /// frame's smallest distance.
    /// </summary>
    public static float minDistance = 9999;

    void Awake()
    {
        Items.Add(this);
    }

    public static void DestroyAll()
    {
        foreach (Item item in Items)
		{
			if (item != null)
			{
				AbilityController.Instance.destroyedAbilites.Add(item.abilityName);
				Destroy(item.gameObject);
			}
		}
		Items.Clear();
		availableItems.Clear();
    }

    public float itemDistance = 999;

    public void Update()
    {
        itemDistance = Vector3.Distance(transform.position, PlayerController.Instance.transform.position);

        if (itemDistance < minDistance)
            minDistance = itemDistance;

        if (itemDistance < 2f)
        {
            if (!availableItems.Contains(this))
                availableItems.Add(this);
        }
        else
        {
            if (availableItems.Contains(this))
                availableItems.Remove(this);
        }
    }

    public void LateUpdate()
    {
        // With items at 1.5 and 1.8, only the 1.5 item shows its tip. It then resets minDistance
        // to 9999 so the next frame recomputes the minimum.
        if (itemDistance <= 2f && itemDistance == minDistance)
        {
            ShowTip();
            minDistance = 9999;
        }
        else
            DisableTip();
    }

    public void ShowTip() =>
        mainTip.SetActive(true);

    public void DisableTip() =>
        mainTip.SetActive(false);

    public static Item GetNearestItem()
    {
        Vector3 playerPosition = PlayerController.Instance.transform.position;
        if (availableItems.Count <= 0)
            return null;
        float nearestDistance = 99999;
        Item nearestItem = null;
        foreach (var item in availableItems)
        {
            float distance = Vector3.Distance(playerPosition, item.transform.position);
            // Distances are measured again here instead of using itemDistance, so movement since
            // Update counts; on a tie, the earlier item in the list wins.
            if (distance < nearestDistance && distance <= 2f)
            {
                nearestItem = item;
                nearestDistance = distance;
            }
        }
        return nearestItem;
    }

    public void PickUp()
    {
        // When all ability slots are full, the item stays in the world and the player only gets
        // the ShowForSecond feedback.
        if (AbilityContainer.abilityContainers.Count >= AbilityController.Instance.maxAbilityCount)
        {
            PlayerController.Instance.ShowForSecond();
            return;
        }
        AbilityController.Instance.CreateAbility(abilityName);
        availableItems.Remove(this);
        Destroy(gameObject);
    }
}
