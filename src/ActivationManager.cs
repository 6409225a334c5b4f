/*
 * In Awake, sets each object listed in activationSetups to its configured active state, skipping
 * entries that have no object.
 */
using UnityEngine;

/// <summary>
/// I activate/deactivate gameobjects on awake.
/// </summary>
public class ActivationManager : MonoBehaviour
{
    [SerializeField] private ActivationSetup[] activationSetups;
    [SerializeField] private ActivationSetup[] activationSetupsInDemo;

    private void Awake()
    {
        foreach (ActivationSetup setup in activationSetups)
        {
            setup.targetObject?.SetActive(setup.targetState);
        }
    }

    [System.Serializable]
    public class ActivationSetup
    {
        public GameObject targetObject;
        /// <summary>
        /// Defaults to true, so a new entry switches its object on.
        /// </summary>
        public bool targetState = true;
    }
}
