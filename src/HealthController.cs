/*
 * Keeps a unit's health clamped between 0 and maxHealth and raises events when it changes. Damage
 * from a source with the same DamagerType as the target is ignored, and armour subtracts a flat
 * amount from each hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class HealthController : MonoBehaviour
{
    public float maxHealth = 100;
    public float healPower = 1;
    public UnityEvent onHealthChange;
    public UnityEvent onDead;
    public UnityEvent onDamage;

    public DamagerType damagerType;

    public enum DamagerType { None, Player, Enemy }

    private float _health;
    public float armour;

    public float Health
    {
        get => _health;
        set
        {
            // At or below zero, health is stored as 0 and onDead fires instead of onHealthChange;
            // every later set at or below zero fires onDead again.
            if (value > maxHealth)
                value = maxHealth;
            if(value <= 0)
            {
                _health = 0;
                onDead?.Invoke();
            }
            else
            {
                _health = value;
                onHealthChange?.Invoke();
            }
        }
    }

    public void Awake()
    {
        Health = maxHealth;
    }

    public void SetMaxHealth(float newValue)
    {
        // Keeps the same fraction of health: 50 of 100, resized to 200, becomes 100.
        float value = Health / maxHealth;
        maxHealth = newValue;
        Health = maxHealth * value;
    }
    public void TakeDamage(float damage, DamagerType damager)
    {
        if (damager == damagerType)
            return;
            
        onDamage.Invoke();

        // Armour is a flat reduction: 10 damage against armour 4 deals 6, and against armour 15
        // deals 0, although onDamage has already fired.
        damage -= armour;
        damage = damage > 0 ? damage : 0;

        Health -= damage;
    }

    public void Heal(float heal)
    {
        // Negative heals count as zero, and healPower scales what remains before the setter clamps
        // it to maxHealth.
        heal = heal > 0 ? heal : 0;
        Health += heal * healPower;
    }

    /// <summary>
    /// Return true when damagerType of damager is not equals damagerType of damage target
    /// </summary>
    public bool CanDamage(DamagerType damager)
    {        
        return damager != damagerType;
    }
}
