/*
 * Plays the serialized FMOD event through Main.AudioManager when Play is called, and does nothing
 * while the reference is unassigned.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class PlaySound : MonoBehaviour
{
    [SerializeField] private EventReference sound;
    
    public void Play()
    {
        if (!sound.IsNull)
        {
            Main.AudioManager.PlayEvent(sound, this);
        }
    }
}
