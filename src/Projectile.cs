/*
 * Moves forward at its speed each frame. On entering another collider whose HealthController can
 * take damage from its side, it deals its damage and destroys itself. SpawnProjectile clones a
 * prefab and sets these values on the copy.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float damage;
    public float speed;
    public HealthController.DamagerType damagerType;

    public static void SpawnProjectile(GameObject prefab, Vector3 position, Quaternion rotation, float damage, float speed, HealthController.DamagerType damagerType, float range)
    {
        Projectile projectile = Instantiate(prefab, position, rotation).GetComponent<Projectile>();
        projectile.damage = damage;
        projectile.speed = speed;
        projectile.damagerType = damagerType;
        // Scaled by range as the sword is.
        projectile.transform.localScale = new Vector3(range, range, 1);
    }

    void Update()
    {
        // Scaled delta time, so a projectile holds still while an open canvas has timeScale at 0.
        transform.position += transform.forward * speed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        // Passes through its own side and what has no health.
        if (other.TryGetComponent(out HealthController hp) && hp.CanDamage(damagerType))
        {
            hp.TakeDamage(damage, damagerType);
            Destroy(gameObject);
        }
    }
}
