/*
 * Offers methods that switch a referenced target object on or off, or destroy this component's own
 * object.
 */
using UnityEngine;

public class Activator : MonoBehaviour
{
    [SerializeField] private GameObject target;

    void Start()
    {
    }

    public void Activate()
    {
        target.SetActive(true);
    }
    
    public void Deactivate()
    {
        target.SetActive(false);
    }
    
    /// <summary>
    /// Destroys the object this component sits on, not target.
    /// </summary>
    public void DestroyGameobject()
    {
        Destroy(gameObject);
    }
}
