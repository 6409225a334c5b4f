/*
 * Publishes this object's position to every shader as _PlayerPos each frame.
 */
using UnityEngine;

public class PlayerPosShaderUpdater : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {
        Shader.SetGlobalVector("_PlayerPos", transform.position);
    }
}
