/*
 * Drives an Animator speed parameter from the Rigidbody's velocity and turns a separate transform
 * to face the direction of horizontal travel. It caps how many degrees that transform can turn
 * each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
public class NPCAnimator : MonoBehaviour
{
    [SerializeField]
    private float rotateSpeed = 700f;
    [SerializeField]
    private float speedMultiplier = 1;
    [SerializeField]
    private string parameterName = "Speed";

    [SerializeField]
    private Transform rotationObject;

    private Animator animatorComponent;
    private Rigidbody speedSourceRigidbody;

    void Start()
    {
        animatorComponent = GetComponent<Animator>();
        speedSourceRigidbody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        // The speed parameter uses the full 3D speed, while the facing below ignores vertical
        // motion.
        animatorComponent.SetFloat(parameterName, speedSourceRigidbody.linearVelocity.magnitude * speedMultiplier);
        Vector3 moveDir = speedSourceRigidbody.linearVelocity;
        moveDir.y = 0;
        // Below 0.1 the facing is left alone, which also keeps LookRotation from getting a zero
        // vector. At 700°/s and 60 fps, the turn is capped at about 11.7° per frame.
        if (moveDir.magnitude >= 0.1f)
        {
            Quaternion targetSideRotation = Quaternion.LookRotation(moveDir.normalized);
            Quaternion sideRotationNew = Quaternion.RotateTowards(rotationObject.rotation, targetSideRotation, rotateSpeed * Time.deltaTime);
            rotationObject.rotation = sideRotationNew;
        }
    }
}
