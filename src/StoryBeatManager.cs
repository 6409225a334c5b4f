/*
 * Plays story beats between levels. CheckForStoryBeat enters the next level directly, or switches
 * to the StoryBeat state and runs ExecuteStoryBeat first. That coroutine flashes the lid, shows
 * the panel and types each localized line with a looping typing sound. Between lines it waits for
 * a continue-button press. A shared counter links presses to the coroutines: each press adds one,
 * a press during typing is spent revealing the whole line, and the next press is spent advancing.
 * The panel is shown and hidden by scaling its height between 1 and 0.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections;
using TMPro;
using UnityEngine;

public class StoryBeatManager : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI storyTextDisplay;
    [SerializeField] SpriteRenderer illustrationDisplay;

    [SerializeField] StoryBeat storyBeatGameWon;
    [SerializeField] StoryBeat storyBeatDemoWon;

    [SerializeField] Transform displayParent;

    /// <summary>
    /// Queued presses. The counter is reset to zero at the start of each beat, so presses from
    /// earlier beats don't skip lines.
    /// </summary>
    int fastForwardClicksQueued;

    EventInstance typingLoop;

    Coroutine storyDisplayCoroutine;

    private Vector3 displayPosHidden;
    private Vector3 displayPosVisible;

    void Awake()
    {
        displayPosVisible = displayParent.transform.localPosition;
        displayPosHidden = displayPosVisible + new Vector3(0f, -2.7f, 0f);

        // The panel starts collapsed to zero height until ShowDisplay.
        displayParent.localScale = new Vector3(1f, 0f, 1f);
    }

    void OnEnable()
    {
        // Subscribes only if the game manager exists when this object is enabled.
        if (Main.GameManager)
        {
            Main.GameManager.OnStoryBeatEnter += HandleStoryBeatEnter;
            Main.GameManager.OnStoryBeatExit += HandleStoryBeatExit;

            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
        }
    }

    void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnStoryBeatEnter -= HandleStoryBeatEnter;
            Main.GameManager.OnStoryBeatExit -= HandleStoryBeatExit;

            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }

    void HandleStoryBeatEnter() { }

    void HandleStoryBeatExit() { }

    void HandleGameResetEnter() { HideDisplay(); }

    public void CheckForStoryBeat(Level nextLevel)
    {
        if (nextLevel.storyBeat == null)
        {
            Main.LevelSelectionManager.EnterLevel(nextLevel);
        }
        else
        {
            // The state is switched before the coroutine starts. The level is entered only after
            // the beat finishes plus 0.2 seconds.
            Main.GameManager.SwitchState(GameState.StoryBeat, gameObject);
            StartCoroutine(StoryBeatToNextLevel(nextLevel));
        }
    }

    public void FastForward()
    {
        fastForwardClicksQueued++;
    }

    IEnumerator StoryBeatToNextLevel(Level nextLevel)
    {
        yield return StartCoroutine(ExecuteStoryBeat(nextLevel.storyBeat));

        yield return new WaitForSeconds(0.2f);

        Main.LevelSelectionManager.EnterLevel(nextLevel);
    }

    public IEnumerator StoryBeatToGameWon()
    {
        yield return StartCoroutine(ExecuteStoryBeat(storyBeatGameWon));
    }

    public IEnumerator StoryBeatToDemoWon()
    {
        yield return StartCoroutine(ExecuteStoryBeat(storyBeatDemoWon));
    }

    IEnumerator ExecuteStoryBeat(StoryBeat storyBeat)
    {
        fastForwardClicksQueued = 0;

        storyTextDisplay.SetText("");
        storyTextDisplay.ForceMeshUpdate();

        illustrationDisplay.sprite = storyBeat.illustration;

        Main.LidManager.CloseEncounterLid();
        yield return new WaitForSeconds(0.2f);
        Main.LidManager.OpenEncounterLid();

        ShowDisplay();

        Main.ContinueButtonManager.Show(false);
        // Each pointer-down on the continue button queues one press.
        Main.ContinueButtonManager.RegisterPointerDownEvent(() => FastForward());
        Main.ContinueButtonManager.BlinkButton(2, 0.5f);
        Main.ContinueButtonManager.SelectButton();

        Main.AudioManager.PlayEvent(Main.AudioManager.continueButtonClick, this, 0);

        yield return new WaitForSeconds(0.4f);

        foreach (var storyLine in storyBeat.LocalizedStoryText)
        {
            if (storyDisplayCoroutine != null) StopCoroutine(storyDisplayCoroutine);

            yield return StartCoroutine(TypeText(storyTextDisplay, storyLine.GetLocalizedString(), 30));

            // Holds the finished line until a press is queued, then spends that press to advance.
            while (fastForwardClicksQueued <= 0)
            {
                yield return null;
            }
            fastForwardClicksQueued--;
        }

        Main.LidManager.CloseEncounterLid();

        Main.ContinueButtonManager.Hide();
        Main.ContinueButtonManager.DisableButtonInteractivity();

        yield return new WaitForSeconds(0.3f);

        HideDisplay();
    }

    public IEnumerator TypeText(TextMeshProUGUI targetDisplay, string fullText, float lettersPerSecond)
    {
        targetDisplay.SetText(fullText);
        // Forcing the mesh update fills textInfo now, so characterCount counts rendered
        // characters, not rich-text tag markup.
        targetDisplay.ForceMeshUpdate();

        int totalChars = targetDisplay.textInfo.characterCount;
        int revealedChars = 0;
        int textIndex = 0;
        float charProgress = 0f;

        targetDisplay.maxVisibleCharacters = 0;

        if (typingLoop.isValid()) Main.AudioManager.StopLoopingSound(typingLoop, this);

        typingLoop = Main.AudioManager.PlayLoopingSound(Main.AudioManager.titleCardLevelTyping, this, 0.3f);

        while (revealedChars < totalChars)
        {
            // A press during typing reveals the full line and is consumed, so a further press is
            // needed to advance.
            if (fastForwardClicksQueued > 0)
            {
                fastForwardClicksQueued--;
                targetDisplay.maxVisibleCharacters = totalChars;
                break;
            }

            // Uses unscaled time, so typing runs even when time is paused. For example, at 30 per
            // second with 0.05 second frames: the first frame gives floor(0+1.5)-0 = 1 char, the
            // next gives floor(1.5+1.5)-1 = 2.
            int newChars = Mathf.FloorToInt(charProgress + lettersPerSecond * Time.unscaledDeltaTime) - revealedChars;

            while (newChars > 0 && revealedChars < totalChars)
            {
                // Skips a whole <...> tag in the source text without counting it as a revealed
                // character.
                if (textIndex < fullText.Length && fullText[textIndex] == '<')
                {
                    while (textIndex < fullText.Length && fullText[textIndex] != '>')
                    {
                        textIndex++;
                    }

                    if (textIndex < fullText.Length)
                    {
                        textIndex++;
                    }
                }
                else
                {
                    revealedChars++;
                    textIndex++;
                    newChars--;
                }
            }

            charProgress += lettersPerSecond * Time.unscaledDeltaTime;
            targetDisplay.maxVisibleCharacters = revealedChars;
            yield return null;
        }

        // Reached both on normal completion and after a fast-forward break, so the typing loop
        // always stops here.
        Main.AudioManager.StopLoopingSound(typingLoop, this);
        targetDisplay.maxVisibleCharacters = totalChars;
    }

    public void FastForwardText()
    {
        if (storyDisplayCoroutine != null) StopCoroutine(storyDisplayCoroutine);

        storyTextDisplay.maxVisibleCharacters = storyTextDisplay.textInfo.characterCount;
        storyTextDisplay.ForceMeshUpdate();

        Main.AudioManager.StopLoopingSound(typingLoop, this);
    }

    private void HideDisplay()
    {
        // Kills any tween on the panel first, so a running tween can't overwrite the scale set
        // here.
        DG.Tweening.DOTween.Kill(displayParent);

        displayParent.localScale = new Vector3(1f, 0f, 1f);
    }

    private void ShowDisplay()
    {
        DG.Tweening.DOTween.Kill(displayParent);
        displayParent.localScale = new Vector3(1f, 1f, 1f);
    }
}
