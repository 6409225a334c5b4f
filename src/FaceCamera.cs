using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Copies the camera's facing direction each frame instead of looking at its position, so
        // all such objects stay parallel to the screen.
        transform.forward = Camera.main.transform.forward;
    }
}
