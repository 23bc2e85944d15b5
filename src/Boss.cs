/*
 * Revive refills health to its maximum and sets the animator's Revive trigger.
 */
using UnityEngine;

public class Boss : MonoBehaviour
{
    public HealthController healthController;
    public Animator animator;

    public void Revive()
    {
        healthController.Health = healthController.maxHealth;
        animator.SetTrigger("Revive");
    }
}
