/*
 * Invokes onEnter when a collider on an object named exactly "Player" enters this trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour
{
    public UnityEvent onEnter;

    private void OnTriggerEnter(Collider other)
    {
        if(other.name == "Player")
        {
            onEnter.Invoke();
        }
    }
}
