/*
 * Moves this object each LateUpdate to the main camera's position times a factor from -1 to 1.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour
{
    [SerializeField, Range(-1, 1)]
    private float parallax;
    private Transform selfTransform;


    private void Awake()
    {
        this.selfTransform = this.transform;
    }

    private void LateUpdate()
    {
        if (Camera.main)
        {
            // Overwrites position rather than offsetting it: factor 0.5 with the camera at
            // (10,0,-10) gives (5,0,-5).
            this.selfTransform.position = Camera.main.transform.position * this.parallax;
        }
    }
}
