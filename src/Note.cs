/*
 * Holds an editable text note and transform references on an object; saving copies the draft into
 * the stored text.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [SerializeField]
    [TextArea]
    private string noteText;

    [SerializeField]
    [TextArea]
    private string note;

    [SerializeField]
    private Transform[] references;

    private bool editNote;

    private void EditNote()
    {
        editNote = true;
    }

    private void SaveNote()
    {
        editNote = false;
        // Saving overwrites the stored text with the draft and leaves editing mode.
        noteText = note;
    }
}
