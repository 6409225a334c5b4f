/*
 * Plays the splash title at startup and then routes the game into its first state. Start blacks
 * out the screen and starts StartUpSequence at the end of the frame; that coroutine loads the auto
 * save, pops a loading visualizer in and out, fades in, and waits for ShowCoroutine, which reveals
 * three title words and a subtitle with typewriter text, travelling particle bursts and audio
 * cues. Click increments the shared clicksQueued counter that the pauses and letter loops check,
 * so each queued click skips one step. Afterwards a saved session resumes in the shop or an
 * encounter, or the no-session state is entered.
 */
using DG.Tweening;
using Febucci.UI;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class StartSequenceManager : MonoBehaviour
{
    // References.
    [SerializeField] private Transform sceneLoadVisualizer;
    [Header("References")]
    [SerializeField] private TextMeshProUGUI textSubtitle;
    [SerializeField] private TextMeshProUGUI textSlots;
    [SerializeField] private TextMeshProUGUI textAnd;
    [SerializeField] private TextMeshProUGUI textDaggers;
    [SerializeField] private ParticleSystem particlesSubtitleSparks;
    [SerializeField] private ParticleSystem particlesSubtitleSmoke;
    [SerializeField] private ParticleSystem particlesSlotsSparks;
    [SerializeField] private ParticleSystem particlesSlotsSmoke;
    [SerializeField] private ParticleSystem particlesDaggersSparks;
    [SerializeField] private ParticleSystem particlesDaggersSmoke;
    [SerializeField] private ParticleSystem particlesAndSparks;
    [SerializeField] private ParticleSystem particlesAndSmoke;
    
    // Parameters.
    [SerializeField] private float letterIntervalTitle = 0.05f;

    // State.
    private int clicksQueued = 0;
    /// <summary>
    /// Holds whichever visualizer sequence is running so it can be killed before the next one
    /// starts, keeping the grow and shrink tweens from fighting over the same scale.
    /// </summary>
    private DG.Tweening.Tween visualizerTween;

    // Functionality.
    private void Start()
    {
        Main.UIFeedbackManager.SetScreenBlack();
        // The sequence begins only after the current frame ends, so the screen has already been
        // set black when it starts.
        Timing.InvokeAtEndOfFrame(() =>
        {
            StartCoroutine(StartUpSequence());
        });
    }

    private IEnumerator StartUpSequence()
    {
        // The returned data is read later only for its wasUpgradeShop flag; whether a session
        // resumes is decided by CurrentGameSession being non-null, not by this return value.
        SaveData loadedSaveData = Main.SaveGameManager.LoadGame(SaveSlot.AUTO);
        bool hasLoadedGameSession = false;
        if (Main.SaveGameManager.CurrentGameSession != null)
        {
            Main.SaveGameManager.CurrentGameSession.ApplyLoadedGameSession();
            hasLoadedGameSession = true;

            // Since the game session exists, it means we had a screen shake last time.
            // The screen shake will also not exist, so we prevent screen shaking between the next 3 SetScreenBlack calls.
            Main.UIFeedbackManager.preventNextScreenShakeCount += 3;
        }

        // Visualizer.
        visualizerTween?.Kill();
        sceneLoadVisualizer.gameObject.SetActive(true);
        // Starting from zero scale lets the 0.3 s OutBack tween pop the visualizer up to full
        // size; ignoring time scale keeps it animating regardless of Time.timeScale.
        sceneLoadVisualizer.localScale = Vector3.zero;
        visualizerTween = DG.Tweening.DOTween.Sequence()
            .Join(sceneLoadVisualizer.DOScale(1f, 0.3f).SetEase(DG.Tweening.Ease.OutBack))
            .SetUpdate(ignoreTimeScale: true);

        yield return new WaitForSecondsRealtime(0.4f);

        visualizerTween?.Kill();
        // The 0.4 s shrink overlaps the lid closing and the first audio cue, and the visualizer is
        // deactivated only once the shrink completes.
        visualizerTween = DG.Tweening.DOTween.Sequence()
            .Join(sceneLoadVisualizer.DOScale(0f, 0.4f)
            .SetEase(DG.Tweening.Ease.InBack).OnComplete(() =>
            {
                sceneLoadVisualizer.gameObject.SetActive(false);
            }))
            .SetUpdate(ignoreTimeScale: true);

        Main.LidManager.CloseAllWheelLids();
        Main.LidManager.CloseEncounterLid(null);

        Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenPart01, this);

        yield return new WaitForSecondsRealtime(0.7f);

        // Brightness.
        Main.UIFeedbackManager.FadeFromBlack();
        Main.GameManager.SwitchState(GameState.SplashScreen, this.gameObject);
        // Clears clicks made before the title appears so they cannot skip its first steps.
        clicksQueued = 0;

        yield return StartCoroutine(ShowCoroutine());
        if (hasLoadedGameSession)
        {
            // wasUpgradeShop is stored as an int; 1 resumes in the upgrade shop, and any other
            // value resumes at a new encounter with its lid opened.
            if(loadedSaveData.savedGameSession.wasUpgradeShop == 1)
            {
                Main.GameManager.SwitchState(GameState.UpgradeShop, Main.SaveGameManager.gameObject);
            }
            else
            {
                Main.GameManager.SwitchState(GameState.NewEncounter, Main.SaveGameManager.gameObject);
                Main.LidManager.OpenEncounterLid();
            }
            
            // Unpausing happens only on the resumed-session paths; the no-session path leaves the
            // pause state as it is.
            Main.GameManager.PauseGame(false);
        }
        else
        {
            Main.GameManager.SwitchState(GameState.NoGameSession, this.gameObject);
        }
    }

    private IEnumerator ShowCoroutine()
    {
        yield return StartCoroutine(SkippablePause(0.2f));

        Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenPart02, this);

        yield return StartCoroutine(SkippablePause(0.3f));

        // "Slots"
        textSlots.gameObject.SetActive(true);
        // Forcing a mesh update fills textInfo, so characterCount below is valid on the same frame
        // the text is activated.
        textSlots.ForceMeshUpdate();
        particlesSlotsSparks.Play();
        particlesSlotsSmoke.Play();
        var smokeMain = particlesSlotsSmoke.main;
        // The size multiplier is raised to 1.2 only for the five-puff opening burst and restored
        // to 1 so the per-letter smoke stays normal size; the main module writes straight through
        // to the live system, so each setting takes effect immediately.
        smokeMain.startSizeMultiplier = 1.2f;
        particlesSlotsSmoke.Emit(5);
        smokeMain.startSizeMultiplier = 1f;

        int totalCharacters = textSlots.textInfo.characterCount;
        TypewriterByCharacter typeWriterSlots = textSlots.GetComponent<TypewriterByCharacter>();
        typeWriterSlots?.StartShowingText();
        // For each character the emitters step 0.7 units right and emit 7 sparks and 3 smoke
        // puffs; a 5-character word moves them 3.5 units over about 5 × 0.05 = 0.25 s at the
        // default interval. A queued click breaks the loop without being consumed, so the
        // following SkippablePause ends at once, consumes it and skips the typewriter.
        for (int i = 0; i < totalCharacters; i++)
        {
            particlesSlotsSparks.transform.position += Vector3.right * 0.7f;
            particlesSlotsSmoke.transform.position += Vector3.right * 0.7f;
            particlesSlotsSparks.Emit(7);
            particlesSlotsSmoke.Emit(3);
            yield return new WaitForSecondsRealtime(letterIntervalTitle);
            if (clicksQueued > 0)
                break;
        }

        yield return StartCoroutine(SkippablePause(0.4f, onSkipped: () =>
        {
            typeWriterSlots?.SkipTypewriter();
        }));

        // "And"
        textAnd.gameObject.SetActive(true);
        textAnd.ForceMeshUpdate();
        TypewriterByCharacter typeWriterAnd = textAnd.GetComponent<TypewriterByCharacter>();
        typeWriterAnd?.StartShowingText();
        particlesAndSparks.Play();
        particlesAndSmoke.Play();
        particlesAndSparks.Emit(4);
        particlesAndSmoke.Emit(1);

        yield return StartCoroutine(SkippablePause(0.3f));

        Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenPart03, this);

        yield return StartCoroutine(SkippablePause(0.1f));

        // "Daggers"
        textDaggers.gameObject.SetActive(true);
        textDaggers.ForceMeshUpdate();
        particlesDaggersSparks.Play();
        particlesDaggersSmoke.Play();
        // smokeMain now points at the Daggers smoke system, which gets the same 1.2-then-1 size
        // burst as Slots.
        smokeMain = particlesDaggersSmoke.main;
        smokeMain.startSizeMultiplier = 1.2f;
        particlesDaggersSmoke.Emit(5);
        smokeMain.startSizeMultiplier = 1f;

        totalCharacters = textDaggers.textInfo.characterCount;
        TypewriterByCharacter typeWriterDaggers = textDaggers.GetComponent<TypewriterByCharacter>();
        typeWriterDaggers?.StartShowingText();
        for (int i = 0; i < totalCharacters; i++)
        {
            particlesDaggersSparks.transform.position += Vector3.right * 0.7f;
            particlesDaggersSmoke.transform.position += Vector3.right * 0.7f;
            particlesDaggersSparks.Emit(7);
            particlesDaggersSmoke.Emit(3);
            yield return new WaitForSecondsRealtime(letterIntervalTitle);
            if (clicksQueued > 0)
                break;
        }

        yield return StartCoroutine(SkippablePause(0.1f, onSkipped: () =>
        {
            typeWriterDaggers?.SkipTypewriter();
        }));

        // "Subtitle"
        Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenPart04, this);

        yield return StartCoroutine(SkippablePause(0.3f));

        textSubtitle.gameObject.SetActive(true);
        TypewriterByCharacter typeWriterSubtitle = textSubtitle.GetComponent<TypewriterByCharacter>();
        typeWriterSubtitle?.StartShowingText();

        // Skipping this 1.2 s pause also suppresses the end sting; the fade-out below plays either
        // way.
        bool skipEndSound = false;
        yield return StartCoroutine(SkippablePause(1.2f, onSkipped: () =>
        {
            skipEndSound = true;
            typeWriterSubtitle?.SkipTypewriter();
        }));

        if(!skipEndSound)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenEnd, this);
        }

        // Fade out all text.
        Main.AudioManager.PlayNextSong();
        Main.AudioManager.PlayEvent(Main.AudioManager.splashScreenPart04, this);
        typeWriterSlots?.StartDisappearingText();
        typeWriterDaggers?.StartDisappearingText();
        // The subtitle may still be typing when its pause ends, so it is skipped to full text
        // before it starts disappearing.
        typeWriterSubtitle?.SkipTypewriter();
        typeWriterSubtitle?.StartDisappearingText();
        typeWriterAnd?.StartDisappearingText();

        yield return StartCoroutine(SkippablePause(1.6f));
    }

    public void Click()
    {
        // Clicks accumulate, so several quick clicks can skip several successive pauses, since
        // each pause consumes at most one.
        clicksQueued++;
        Main.AudioManager.PlayEvent(Main.AudioManager.uiClickBig, this);
    }

    private IEnumerator SkippablePause(float time, Action onSkipped = null)
    {
        // We might need to press the button multiple times to get through the title loop.

        float timer = 0;
        // Waits in unscaled time until time seconds pass or a click is pending; with time 0.3 and
        // 16 ms frames it runs about 19 frames. A click already queued on entry ends it without
        // yielding at all.
        while (timer < time && clicksQueued == 0)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        // Only one queued click is consumed per pause, after onSkipped runs; any leftover clicks
        // make the next pauses and letter loops end immediately.
        if (clicksQueued > 0)
        {
            onSkipped?.Invoke();
            clicksQueued--;
        }
    }
}
