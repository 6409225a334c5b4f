/*
 * Receives tooltip requests and only logs the message with its position.
 */
using UnityEngine;

public class TooltipDisplay : MonoBehaviour
{
    void Start()
    {

    }

    public void ShowTooltip(string message, Vector3 position)
    {
        Debug.Log("Show Tooltip: " + message + " at " + position.ToString());
    }
}
