/*
 * Data asset for one story beat: an illustration plus its lines, held as localized strings and as
 * plain text, both exposed read-only.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "Story Beat", menuName = "Slots/StoryBeat")]
public class StoryBeat : ScriptableObject
{
    [SerializeField] string beatName;
    [SerializeField] public Sprite illustration;
    [SerializeField] LocalizedString[] localizedStoryLines;
    [TextArea]
    [SerializeField] string[] storyLines;

    public string[] StoryText => storyLines;
    public LocalizedString[] LocalizedStoryText => localizedStoryLines;
}
