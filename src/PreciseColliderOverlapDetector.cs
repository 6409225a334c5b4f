/*
 * Filters a collider's trigger callbacks so the enter and exit UnityEvents fire only for colliders
 * listed in triggeringColliders. RequireComponent ensures the object has a collider to receive
 * trigger messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class PreciseColliderOverlapDetector : MonoBehaviour
{
    public List<Collider> triggeringColliders;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;
    public bool debugPrints;
    
    private void OnTriggerEnter(Collider other)
    {
        // Matches the exact Collider instance, so other colliders on the same object as a listed
        // one do not count.
        if (triggeringColliders.Contains(other))
        {
            if (debugPrints)
            {
                Debug.Log("On Trigger Enter called from " + name + ", triggered by " + other.gameObject.name,
                    gameObject);
            }
            
            onTriggerEnter.Invoke();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (triggeringColliders.Contains(other))
        {
            if (debugPrints)
            {
                Debug.Log("On Trigger Exit called from " + name + ", triggered by " + other.gameObject.name,
                    gameObject);
            }
            
            onTriggerExit.Invoke();
        }
    }
}
