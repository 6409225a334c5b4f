/*
 * Rotates the object either in fixed jumps at a set interval or smoothly per second. Key 1 selects
 * stepped mode and key 2 selects smooth mode.
 */
using UnityEngine;

public class SteppedRotation : MonoBehaviour
{
    public Vector3 rotationPerInterval;
    public Vector3 rotationPerSecond;
    public float updateInterval = 0.5f;

    private float elapsedTime;

    private bool stepped = true;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            stepped = true;

            float z = transform.rotation.eulerAngles.z;
            // Snaps z to the nearest step. For example, z 47 with a step of 15 gives round(3.13) =
            // 3, so z becomes 45. The x tilt is forced to 90.
            z = Mathf.Round(z / rotationPerInterval.z) * rotationPerInterval.z;
            transform.rotation = Quaternion.Euler(90, 0, z);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            stepped = false;
        }

        if (stepped)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= updateInterval)
            {
                transform.Rotate(rotationPerInterval);
                // Resetting to zero instead of subtracting the interval drops any overshoot, so
                // steps drift later by up to a frame each.
                elapsedTime = 0f;
            }
        }
        else
        {
            transform.Rotate(rotationPerSecond * Time.deltaTime);
        }
    }
}
