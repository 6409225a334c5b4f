/*
 * Holds no fields or methods; it only marks the GameObject it sits on.
 */
using UnityEngine;

public class PlayerSpawnPosition : MonoBehaviour
{

}
