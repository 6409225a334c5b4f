/*
 * Runs the modifier shop panel and the row of installed modifier dongles in the machine, reading
 * its list of modifiers from the balancing config. Start caches one modifier per type and parks
 * the panel off-screen. ShowShopDisplay and HideShopDisplay slide the panel in and out with
 * unscaled tweens and switch its input on and off. Each time the game unpauses,
 * InstallModDonglesInMachine brings the scene dongles in line with the modifier levels.
 * DisplayDescription types text into the shared description box through a single tracked
 * coroutine, and RefundAllModifiers returns the chips spent on every level and saves.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class ModifierManager : MonoBehaviour
{
    /// <summary>
    /// Slid between the recorded visible position and a hidden position 14 world units to its left.
    /// </summary>
    [SerializeField]
    private Transform shopDisplay;
    [SerializeField]
    private TextMeshProUGUI modCoinDisplay;
    [SerializeField]
    private TextMeshProUGUI modCoinCostDisplay;
    [SerializeField]
    private TextMeshProUGUI descriptionDisplay;
    [SerializeField]
    private GridLayoutGroup dongleGrid;
    [SerializeField]
    private CanvasGroup modShopCanvasGroup;
    [SerializeField]
    private LayoutGroup dongleLayoutGroup;
    [SerializeField]
    private ModDongle donglePrefab;
    [SerializeField]
    private LocalizedString messageWelcome;
    [SerializeField]
    private Button refundButton;

    /// <summary>
    /// Holds the running TypeText coroutine so that a new description can stop it before typing its
    /// own text.
    /// </summary>
    private Coroutine messageDisplayCoroutine;

    private Vector3 shopDisplayPosVisible;
    private Vector3 shopDisplayPosHidden;

    /// <summary>
    /// Captured in Start so the blink tween in DisplayDescription can fade back to the colour set
    /// in the scene.
    /// </summary>
    private Color messageDisplayOriginalColor;

    private bool shopVisible;

    public bool ModShopVisible => shopVisible;
    public TextMeshProUGUI ModCoinCostDisplay => modCoinCostDisplay;
    public Modifier[] AllModifiers => Main.BalancingConfig.Modifiers;
    /// <summary>
    /// Scene dongles sit in the machine's layout group and cannot be clicked; shop dongles sit in
    /// the shop grid and can.
    /// </summary>
    private List<ModDongle> sceneDongles = new List<ModDongle>();
    private List<ModDongle> shopDongles = new List<ModDongle>();

    /// <summary>
    /// Reads the first shop dongle, so it throws until ShowShopDisplay has added at least one
    /// dongle.
    /// </summary>
    public Selectable FirstModDongle => shopDongles[0].ButtonComponent;

    public int ModifiersBought
    {
        get
        {
            // Adds the levels of all modifiers together; for example, levels 2, 0 and 3 give 5
            // bought.
            int modifiersBought = 0;
            foreach (var modifier in AllModifiers)
            {
                modifiersBought += modifier.CurrentLevel;
            }
            return modifiersBought;
        }
    }

    public Modifier PhysicalAttackBoost => physicalAttackBoost;
    public Modifier MagicalAttackBoost => magicalAttackBoost;
    public Modifier SelfHeal => selfHeal;
    public Modifier HealthBoost => healthBoost;
    public Modifier UpgradePriceReduction => upgradePriceReduction;
    public Modifier AdditionalStartWheel => additionalStartWheel;
    public Modifier CoinGainBoost => coinGainBoost;
    public Modifier MagicalAttackResistance => magicalAttackResistance;
    public Modifier PhysicalAttackResistance => physicalAttackResistance;
    public Modifier ReducePowerUpUseCost => reducePowerUpUseCost;
    public Modifier Revive => revive;
    public Modifier Luck => luck;

    private Modifier physicalAttackBoost;
    private Modifier magicalAttackBoost;
    private Modifier selfHeal;
    private Modifier healthBoost;
    private Modifier upgradePriceReduction;
    private Modifier additionalStartWheel;
    private Modifier coinGainBoost;
    private Modifier magicalAttackResistance;
    private Modifier physicalAttackResistance;
    private Modifier reducePowerUpUseCost;
    private Modifier revive;
    private Modifier luck;

    /// <summary>
    /// Fills the typed fields by matching each configured modifier's type. If two modifiers share a
    /// type, the later one wins, and a type that is not configured leaves its field null. The typed
    /// properties read null until Start has run this.
    /// </summary>
    private void FindModifiers()
    {
        foreach (var modifier in Main.BalancingConfig.Modifiers)
        {
            switch (modifier.ModType)
            {
                case Modifier.Type.PhysicalAttackBoost:
                    physicalAttackBoost = modifier;
                    break;
                case Modifier.Type.MagicalAttackBoost:
                    magicalAttackBoost = modifier;
                    break;
                case Modifier.Type.SelfHeal:
                    selfHeal = modifier;
                    break;
                case Modifier.Type.HealthBoost:
                    healthBoost = modifier;
                    break;
                case Modifier.Type.UpgradePriceReduction:
                    upgradePriceReduction = modifier;
                    break;
                case Modifier.Type.AdditionalStartWheel:
                    additionalStartWheel = modifier;
                    break;
                case Modifier.Type.CoinGainBoost:
                    coinGainBoost = modifier;
                    break;
                case Modifier.Type.MagicalAttackResistance:
                    magicalAttackResistance = modifier;
                    break;
                case Modifier.Type.PhysicalAttackResistance:
                    physicalAttackResistance = modifier;
                    break;
                case Modifier.Type.ReducePowerUpUseCost:
                    reducePowerUpUseCost = modifier;
                    break;
                case Modifier.Type.Revive:
                    revive = modifier;
                    break;
                case Modifier.Type.Luck:
                    luck = modifier;
                    break;
            }
        }
    }

    void Start()
    {
        // The scene-authored position is taken as the visible spot before the panel is moved away,
        // so the layout defines where the panel appears.
        shopDisplayPosVisible = shopDisplay.position;
        shopDisplayPosHidden = shopDisplayPosVisible + Vector3.left * 14;
        shopDisplay.position = shopDisplayPosHidden;
        shopDisplay.gameObject.SetActive(true);
        messageDisplayOriginalColor = descriptionDisplay.color;
        FindModifiers();
        // Input stays off until ShowShopDisplay, so the parked panel cannot take clicks.
        modShopCanvasGroup.interactable = false;
        modShopCanvasGroup.blocksRaycasts = false;
    }

    public void ShowShopDisplay()
    {
        // Input is switched on even when the panel is already shown. Refunds are allowed only when
        // no game session is running.
        modShopCanvasGroup.interactable = true;
        modShopCanvasGroup.blocksRaycasts = true;
        refundButton.interactable = Main.GameManager.CurrentGameState == GameState.NoGameSession;
        if (!shopVisible)
        {
            foreach (var modifier in AllModifiers)
            {
                // Dongles are matched by modifier reference, so repeated openings reuse the ones
                // already built and create only those still missing.
                var dongleForModifier = shopDongles.Find(d => d.Modifier == modifier);
                if (dongleForModifier == null)
                {
                    var newDongle = Instantiate(donglePrefab, dongleGrid.transform);
                    newDongle.Setup(modifier);
                    newDongle.SetInteractable(true);
                    shopDongles.Add(newDongle);
                }
            }
            Main.AudioManager.PlayEvent(Main.AudioManager.modShopAppear, this);
            // Kills any running hide tween so the two moves do not fight over the position.
            // SetUpdate(true) runs on unscaled time, so the slide still plays while time is
            // paused.
            shopDisplay.DOKill();
            shopDisplay.DOMove(shopDisplayPosVisible, 0.3f).SetEase(Ease.OutBack, 1f).SetUpdate(true);
            DisplayDescription(messageWelcome.GetLocalizedString(), 200, 0.5f);
            shopVisible = true;
            // Selected only after the loop has filled shopDongles, which FirstModDongle depends
            // on.
            FirstModDongle.Select();
        }
    }

    public void HideShopDisplay()
    {
        modShopCanvasGroup.interactable = false;
        modShopCanvasGroup.blocksRaycasts = false;
        if (shopVisible)
        {
            Main.AudioManager.PlayEvent(Main.AudioManager.modShopDisappear, this);
            // Uses the same kill-then-move order as ShowShopDisplay, but with InBack and an
            // overshoot of 1.2 so the panel swings a little before leaving.
            shopDisplay.DOKill();
            shopDisplay.DOMove(shopDisplayPosHidden, 0.3f).SetEase(Ease.InBack, 1.2f).SetUpdate(true);
            shopVisible = false;
            Main.UIManager.EnableBlurOnly();
        }
    }

    /// <summary>
    /// Works in two passes. First it removes scene dongles whose modifier level is 0 or lower,
    /// waiting 0.2 s after each removal. After a 0.5 s pause it installs a dongle for each leveled
    /// modifier that has none, again 0.2 s apart. These waits use scaled time.
    /// </summary>
    public IEnumerator InstallModDonglesInMachine()
    {
        foreach (var modifier in AllModifiers)
        {
            ModDongle existingDongle = sceneDongles.Find(d => d.Modifier == modifier);
            // Unity's bool conversion on the dongle is false both when no dongle was found and
            // when the dongle has been destroyed.
            if (modifier.CurrentLevel <= 0 && existingDongle)
            {
                existingDongle.UnInstall();
                sceneDongles.Remove(existingDongle);
                yield return new WaitForSeconds(0.2f);
            }
        }
        yield return new WaitForSeconds(0.5f);
        foreach (var modifier in AllModifiers)
        {
            ModDongle existingDongle = sceneDongles.Find(d => d.Modifier == modifier);
            if (modifier.CurrentLevel > 0 && existingDongle == null)
            {
                var newDongle = Instantiate(donglePrefab, dongleLayoutGroup.transform);
                newDongle.Setup(modifier);
                newDongle.SetInteractable(false);
                newDongle.InstallAnimation(dongleLayoutGroup);
                sceneDongles.Add(newDongle);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    public void RefundAllModifiers()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDonglesRefundAll, this);
        Main.UIFeedbackManager.UIScreenShake();
        foreach (var modifier in AllModifiers)
        {
            // Refunds the cost of each bought level. For example, level 2 with costs [3, 5, 8]
            // gives back 3 + 5 = 8 chips.
            for (int i = 0; i < modifier.CurrentLevel; i++)
            {
                Main.PlayerInventory.AddChips(modifier.LevelCosts[i]);
            }
            modifier.Reset();
        }

        // Price tags are refreshed only after every modifier has been reset, so they show the
        // post-refund state.
        foreach (var dongle in shopDongles)
        {
            dongle.UpdatePriceTag();
        }
        Main.SaveGameManager.SaveGame(SaveSlot.AUTO, false);
    }

    void Update()
    {
        // Rewrites the chip count every frame, so it follows any change to the inventory without
        // needing an event.
        modCoinDisplay.text = Main.PlayerInventory.Chips.ToString();
    }

    public void DisplayDescription(string description, float lettersPerSecond = 200f, float blinkDuration = 0.5f)
    {
        // Stopping the previous coroutine keeps two typers from writing maxVisibleCharacters on
        // the same text at once.
        if (messageDisplayCoroutine != null)
        {
            StopCoroutine(messageDisplayCoroutine);
        }
        messageDisplayCoroutine = StartCoroutine(TypeText(descriptionDisplay, description, lettersPerSecond));

        // The blink spends half its duration fading to white and half fading back; 0.5 gives 0.25
        // s each way. A value of 0 or less skips the blink.
        if (blinkDuration > 0)
        {
            descriptionDisplay.DOKill();
            descriptionDisplay.DOColor(Color.white, blinkDuration / 2).SetEase(Ease.InSine).SetUpdate(true).
                OnComplete(() => { descriptionDisplay.DOColor(messageDisplayOriginalColor, blinkDuration / 2).SetEase(Ease.OutSine).SetUpdate(true); });
        }
    }

    public void ClearDescriptionDisplay()
    {
        DisplayDescription(messageWelcome.GetLocalizedString());
    }

    /// <summary>
    /// Shows the text one letter at a time on unscaled time, so it keeps typing while the game is
    /// paused. With a rate of zero or less the loop never ends until DisplayDescription stops it.
    /// </summary>
    public IEnumerator TypeText(TextMeshProUGUI targetDisplay, string fullText, float lettersPerSecond)
    {
        targetDisplay.SetText(fullText);
        // Forces a mesh rebuild so that textInfo.characterCount reflects the new string rather
        // than the old one.
        targetDisplay.ForceMeshUpdate();
        int totalChars = targetDisplay.textInfo.characterCount;

        // Keeps fractional progress between frames. At 200 letters/s and 60 fps it rises by about
        // 3.33 per frame, showing 3, then 6, then 10 letters.
        float visibleChars = 0f;
        targetDisplay.maxVisibleCharacters = 0;

        while (targetDisplay.maxVisibleCharacters < totalChars)
        {
            visibleChars += lettersPerSecond * Time.unscaledDeltaTime;
            targetDisplay.maxVisibleCharacters = Mathf.Min(totalChars, Mathf.FloorToInt(visibleChars));
            yield return null;
        }
        targetDisplay.maxVisibleCharacters = totalChars;
    }

    private void OnEnable()
    {
        // The manager may not exist yet when this component is enabled, so the subscription is
        // skipped in that case.
        if (Main.GameManager)
        {
            Main.GameManager.OnGameUnPause += HandleGameUnPause;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnGameUnPause -= HandleGameUnPause;
        }
    }

    private void HandleGameUnPause()
    {
        // A new install pass starts on every unpause, even if an earlier pass is still running.
        StartCoroutine(InstallModDonglesInMachine());
    }
}
