/*
 * Runs the game-over sequence. OnShow closes the lids and hides the gameplay bars, then pops in
 * the title and display panels on a vertical scale. It also blends to the yellow color scheme and
 * starts the TickUpScore coroutine. That coroutine plays a timed run of glows, particles and
 * tweens that count the score, highscore and chips fields upward, while Update draws those fields
 * into their texts every frame. It ends by checking unlocks, showing the continue button and
 * saving.
 */
using System.Collections;
using DG.Tweening;
using FMOD.Studio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreenUGUI : UIMenuScreenUGUI
{
    [SerializeField] private Transform gameOverLabelParent;
    [SerializeField] private Transform titleParent;
    [SerializeField] private Transform displayParent;
    [SerializeField] private TextMeshProUGUI scoreDisplay;
    [SerializeField] private Color ornamentFramesGlowColor = Color.white;
    [SerializeField] private ParticleSystem[] gameOverParticles;
    [SerializeField] private Vector2 finalScoreTickupTimeMinMax = new Vector2(0.5f, 5f);
    [SerializeField] private Vector2Int scoreTimingRange = new Vector2Int(0, 200);
    [SerializeField] private SpriteRenderer[] ornamentFrameSprites;
    [SerializeField] private TextMeshProUGUI highscoreDisplay;
    [SerializeField] private TextMeshProUGUI gemsEarnedDisplay;

    private Tween continueButtonTween;
    private Sequence scoreTickupSequence;

    /// <summary>
    /// Captured on each OnShow so the highscore flash can fade back to whatever color the text had
    /// before.
    /// </summary>
    private Color highscoreDisplayOriginalColor;
    /// <summary>
    /// These are the numbers currently on screen: tweens animate the fields and Update copies them
    /// into the texts, so any change here appears on the next frame.
    /// </summary>
    private int highscoreDisplayValue;
    private int finalScoreDisplayValue;
    private Color ornamentFramesOriginalColor;
    private int chipsEarnedOnGameOverScreen;
    private int chipsDisplayValue;

    protected override void Awake()
    {
        base.Awake();
        // The first frame's color is taken as the resting color for every ornament frame; with an
        // empty array the field keeps its default and no sprite is tinted.
        if (ornamentFrameSprites.Length > 0)
        {
            ornamentFramesOriginalColor = ornamentFrameSprites[0].color;
        }
    }

    public override void RegisterCallbacks()
    {
        
    }

    public override void OnShow()
    {
        gameOverLabelParent.gameObject.SetActive(true);
        // Y scale starts at 0 and eases to 1 in 0.2 s, so the panel unfolds vertically; DOKill
        // first stops a tween left from an earlier show from fighting this one.
        titleParent.localScale = new Vector3(1, 0, 1);
        titleParent.DOKill();
        titleParent.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);

        displayParent.localScale = new Vector3(1, 0, 1);
        displayParent.DOKill();
        displayParent.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);

        Main.LidManager.CloseWheelsLid();
        Main.LidManager.CloseAllWheelLids();
        Main.LidManager.CloseEncounterLid();
        Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * 1, 1);
        string gameOverTitle = Main.LocalizationManager.gameOverTitle.GetLocalizedString().ToUpper();
        Main.UIFeedbackManager.PrintMessageToTitleDisplay(gameOverTitle, 70f, 0.5f);
        Main.EncounterManager.HideEncounterHealthBar();
        Main.PowerUpsManager.HidePowerUpsBar();
        
        highscoreDisplayOriginalColor = highscoreDisplay.color;
        Main.ColorSchemeManager.BlendTo(
            ColorSchemeManager.ColorScheme.Yellow,
            Main.ColorSchemeManager.BlendTimeDefault,
            this
        );

        // OnShow returns at once; the rest of the sequence plays out over several seconds inside
        // the coroutine.
        StartCoroutine(TickUpScore());
    }

    void UpdateDisplayValues()
    {
        // The mspace tag gives every digit the same width, so the numbers don't shift sideways
        // while they count up.
        scoreDisplay.SetText($"<mspace=0.34em>{finalScoreDisplayValue}</mspace>");
        highscoreDisplay.SetText($"<mspace=0.34em>{highscoreDisplayValue}</mspace>");
        gemsEarnedDisplay.SetText($"<mspace=0.34em>{chipsDisplayValue}</mspace>");
    }

    private IEnumerator TickUpScore()
    {
        UpdateDisplayValues();
        
        chipsEarnedOnGameOverScreen = 0;
        
        finalScoreDisplayValue = 0;
        // The record from before this run is stored here; after CheckAndUpdateHighscore the
        // manager's value is compared with it to detect a new record.
        highscoreDisplayValue = Main.ScoreManager.CurrentHighscore;
        chipsDisplayValue = 0;

        // Kills a sequence left from a previous show, if one exists.
        scoreTickupSequence?.Kill();

        yield return new WaitForSeconds(0.2f);

        // Ornaments tint toward the glow color over 0.3 s; 0.2 s later they are snapped to full
        // glow and fade back over 0.8 s after a further 0.2 s delay.
        if (ornamentFrameSprites.Length > 0)
        {
            foreach (SpriteRenderer sprite in ornamentFrameSprites)
            {
                sprite.DOKill();
                sprite.color = ornamentFramesOriginalColor;
                sprite.DOColor(ornamentFramesGlowColor, 0.3f).SetEase(Ease.OutQuad);
            }
        }

        yield return new WaitForSeconds(0.2f);

        if (ornamentFrameSprites.Length > 0)
        {
            foreach (SpriteRenderer sprite in ornamentFrameSprites)
            {
                sprite.DOKill();
                
                sprite.color = ornamentFramesGlowColor;
                sprite.DOColor(ornamentFramesOriginalColor, 0.8f).SetEase(Ease.InSine).SetDelay(0.2f);
            }
        }

        // Null entries in the particle array are skipped.
        foreach (ParticleSystem particleSystem in gameOverParticles)
        {
            if (particleSystem)
            {
                particleSystem.Play();
            }
        }

        Main.UIFeedbackManager.WiggleVegetation(0.5f, 3);
        Main.UIFeedbackManager.WiggleMedal();
        Main.UIFeedbackManager.SwirlParticles(0.5f, 0.7f);
        Main.UIFeedbackManager.BumpLightStrength(0.5f, 0.5f);
        Main.UIFeedbackManager.PushLensDistortion(0.5f, 2);


        yield return new WaitForSeconds(0.1f);


        // The tally sound loops while the score counts up and is stopped in the tween's OnComplete
        // once the 1 s count ends.
        EventInstance tallyUpLoop =
            Main.AudioManager.PlayLoopingSound(Main.AudioManager.scoreTallyUp, this);
        
        int finalScore = Main.ScoreManager.CurrentScore;

        // Interpolates finalScoreDisplayValue from 0 to the run's score, and Update shows each
        // step along the way.
        DOTween.To(() => finalScoreDisplayValue,
                value => finalScoreDisplayValue = value,
                finalScore,
                1f)
            .SetEase(Ease.OutSine)
            .OnComplete(() => { Main.AudioManager.StopLoopingSound(tallyUpLoop, this); });


        yield return new WaitForSeconds(0.5f);

        Main.ScoreManager.CheckAndUpdateHighscore();

        // True only when CheckAndUpdateHighscore raised the record above the value captured at the
        // start of TickUpScore.
        if (Main.ScoreManager.CurrentHighscore > highscoreDisplayValue)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.newHighscore, this);
            Debug.Log("New Highscore!");

            Main.LightBulbManager.RunMarqueeLightsArc(2, 0.25f, 1f, false, 0.3f, 1f);
            Main.UIFeedbackManager.UIScreenShake(1, 0.2f, 0, 0, 0.3f);
            int newHighscore = Main.ScoreManager.CurrentHighscore;

            // A second tally loop runs while the highscore display counts from the old record to
            // the new one, and it stops when that count finishes.
            EventInstance highscoreTallyUpLoop =
                Main.AudioManager.PlayLoopingSound(Main.AudioManager.scoreTallyUp, this, 1);
            DOTween.To(() => highscoreDisplayValue,
                    value => highscoreDisplayValue = value,
                    newHighscore,
                    1f)
                .SetEase(Ease.OutSine)
                .OnComplete(() => { Main.AudioManager.StopLoopingSound(highscoreTallyUpLoop, this); });
            // The text flashes white for 0.15 s and then fades back to its original color over 0.3
            // s, while the punch scale bumps it by 10 percent.
            highscoreDisplay.DOColor(Color.white, 0.15f)
                .OnComplete(() =>
                {
                    highscoreDisplay.DOColor(highscoreDisplayOriginalColor, 0.3f);
                });
            highscoreDisplay.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 3, 0.5f);

            Main.UIFeedbackManager.SpawnTextPopupWorldSpace(Main.ScreenCenterPosition + Vector3.up * 1.5f, Main.LocalizationManager.newHighScoreMessage.GetLocalizedString());
        }

        yield return new WaitForSeconds(0.5f);

        //Kinda cheesing the affection system with this one, but this calculation assumes that defeating the first encounter yielded no score at all - ok for now
        float scoreForChipCalculation = finalScore - (Mathf.Clamp(Main.EncounterManager.CurrentEncounterIndex - 1, 0f, float.PositiveInfinity) * Main.BalancingConfig.scorePerDefeatedEncounter);

        // Example: with a score of 1000, encounter index 3 and 100 score per defeated encounter,
        // clamp(3 − 1) = 2, so 1000 − 200 = 800 counts toward chips; at 0.01 chips per score that
        // gives CeilToInt(8) = 8 chips. Index 0 or 1 subtracts nothing, and endless mode uses its
        // own rate.
        int chipsToSpawn =
            Mathf.CeilToInt(scoreForChipCalculation *
                            (Main.IsEndlessMode ? Main.BalancingConfig.chipsPerScoreEndlessMode : Main.BalancingConfig.chipsPerScore));
        Debug.Log($"Spawning {chipsToSpawn} chips for score of {scoreForChipCalculation}, total score {finalScore}, encounter index {Main.EncounterManager.CurrentEncounterIndex}");
        Main.UIFeedbackManager.SpawnChips(chipsToSpawn);

        yield return new WaitForSeconds(0.5f);
        
        int beginnerBonuses = Main.BalancingConfig.beginnerBonuses;
        int beginnerBonusChips = Main.BalancingConfig.beginnerBonusChips;
        // The bonus is paid only past encounter index 0, while fewer than beginnerBonuses have
        // been paid, the player holds fewer chips than the bonus threshold and has bought fewer
        // than 5 modifiers.
        if (Main.EncounterManager.CurrentEncounterIndex > 0 && Main.PlayerInventory.beginnerBonusesPaid < beginnerBonuses && Main.PlayerInventory.Chips < beginnerBonusChips && Main.ModifierManager.ModifiersBought < 5)
        {
            // Tops the player up to the threshold: with a threshold of 50 and 20 chips held, 30
            // bonus chips spawn. The paid counter rises and the save follows at once, so the new
            // count is stored.
            int bonusChips = Mathf.Clamp(beginnerBonusChips - Main.PlayerInventory.Chips, 0, beginnerBonusChips);
            Main.UIFeedbackManager.SpawnChips(bonusChips);
            Main.PlayerInventory.beginnerBonusesPaid++;
            Main.SaveGameManager.SaveGame();
        }

        yield return new WaitForSeconds(0.5f);

        // The chips display counts from 0 to the run's chips plus chipsEarnedOnGameOverScreen over
        // 1 s.
        int totalChipsEarned = Main.ScoreManager.ChipsEarnedThisRun + chipsEarnedOnGameOverScreen;
        DOTween.To(() => chipsDisplayValue,
                value => chipsDisplayValue = value,
                totalChipsEarned,
                1f)
            .SetEase(Ease.OutSine);

        yield return new WaitForSeconds(0.1f);

        // Waits for the unlock check coroutine to finish before the continue button appears.
        yield return StartCoroutine(Main.UnlockManager.CheckIfUnlockSomething());

        yield return new WaitForSeconds(0.5f);
        ShowContinueButton();
        Main.ContinueButtonManager.SelectButton();

        // Saves once more at the very end of the sequence.
        Main.SaveGameManager.SaveGame();
    }

    public override void OnHide()
    {
        gameOverLabelParent.gameObject.SetActive(false);
        // Resets the game-over chip counter so a later show starts from zero.
        chipsEarnedOnGameOverScreen = 0;
    }

    void ShowContinueButton()
    {
        Main.ContinueButtonManager.Show(true);
        // Pressing continue pops out the unlock spinners, returns to the start screen and hides
        // the button.
        Main.ContinueButtonManager.RegisterPointerDownEvent(() =>
        {
            Main.UnlockManager.PopOutAllUnlockSpinners(true);
            Main.GameManager.ResetToStartScreen(true);
            Main.ContinueButtonManager.Hide();
        });
    }


    /// <summary>
    /// Rewrites all three texts every frame, which is how the tween-driven integer fields become
    /// visible.
    /// </summary>
    private void Update()
    {
        UpdateDisplayValues();
    }
}
