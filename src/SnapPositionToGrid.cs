/*
 * Makes this object follow another transform in grid steps. Each frame, the target position is
 * snapped per axis and the starting offset recorded in Start is added back. Any axis can then be
 * pinned to a constant. When the result changes, the object is tweened there, or set there
 * directly if the duration is zero.
 */
using UnityEngine;
using DG.Tweening;

public class SnapPositionToGrid : MonoBehaviour
{
    [SerializeField] Vector3 gridStepSize = Vector3.one;
    [SerializeField] Vector3 gridOffset = Vector3.zero;
    Vector3 initialOffset = Vector3.zero;
    [SerializeField] bool keepInitialOffsetX = true;
    [SerializeField] bool keepInitialOffsetY = true;
    [SerializeField] bool keepInitialOffsetZ = true;
    [SerializeField] Transform transformToFollow;
    [SerializeField] bool constantPositionX;
    [SerializeField] float constPosX;
    [SerializeField] bool constantPositionY;
    [SerializeField] float constPosY;
    [SerializeField] bool constantPositionZ;
    [SerializeField] float constPosZ;
    [SerializeField] private float moveTweenDuration = 0.50f;
    [SerializeField] private Ease moveTweenEase = Ease.OutQuad;

    Vector3 lastPosition;
    Tween moveTween;
    
    void Start()
    {
        // transformToFollow must be assigned before Start. The offset is measured once here, and
        // axes whose keep flag is off are zeroed.
        initialOffset = transform.position - transformToFollow.position;
        initialOffset.x = keepInitialOffsetX ? initialOffset.x : 0;
        initialOffset.y = keepInitialOffsetY ? initialOffset.y : 0;
        initialOffset.z = keepInitialOffsetZ ? initialOffset.z : 0;
        lastPosition = Vector3.zero;
    }
    
    void Update()
    {
        Vector3 pos = transformToFollow.position;
        // Shift by -gridOffset, round, then shift back, so grid points sit at the offset. With step
        // 0.5 and offset 0, x 1.3 snaps to 1.5.
        pos -= gridOffset;
        // A step of zero or less leaves that axis unsnapped.
        if(gridStepSize.x > 0)
        {
            pos.x = Mathf.Round(pos.x / gridStepSize.x) * gridStepSize.x;
        }
        if(gridStepSize.y > 0)
        {
            pos.y = Mathf.Round(pos.y / gridStepSize.y) * gridStepSize.y;
        }
        if(gridStepSize.z > 0)
        {
            pos.z = Mathf.Round(pos.z / gridStepSize.z) * gridStepSize.z;
        }
        pos += gridOffset;
        // The object keeps its initial offset from the snapped target on the axes that keep it.
        pos += initialOffset;
        pos = new Vector3(
            constantPositionX ? constPosX : pos.x,
            constantPositionY ? constPosY : pos.y,
            constantPositionZ ? constPosZ : pos.z);
        // lastPosition is only updated on the tween path, so with a zero duration the position is
        // assigned every frame. Killing the previous tween stops two tweens from moving the object
        // at once.
        if(pos != lastPosition)
        {
            if (moveTweenDuration > 0)
            {
                    lastPosition = pos;
                    moveTween?.Kill();
                    moveTween = transform.DOMove(pos, moveTweenDuration).SetEase(moveTweenEase);
            }
            else
            {
                transform.position = pos;
            }
        }
    }
}
