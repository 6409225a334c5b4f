/*
 * Drives one purchasable modifier token in the UI. Setup binds it to a Modifier and hides level
 * lights beyond its maxLevel. Click spends chips to raise that modifier's level, or plays a
 * refusal shake. SelectDongle and Deselect start and stop a looping hover-and-tilt while writing
 * the cost and description to the shared ModifierManager display. Install and uninstall play
 * one-shot DOTween animations on hoverParent, and installAnimationActive tells Update to keep the
 * activation lights dark while they run. Setup must run before Update, Click or UpdatePriceTag,
 * since each reads modifier.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModDongle : MonoBehaviour
{
    public Modifier Modifier => modifier;
    public Button ButtonComponent => buttonComponent;

    [SerializeField] private SpriteRenderer icon;
    [SerializeField] private Sprite notInDemoIcon;
    [SerializeField] private Transform hoverParent;
    [SerializeField] private Transform animationParent;
    [SerializeField] private TextMeshProUGUI priceTag;
    [SerializeField] private Button buttonComponent;
    [SerializeField] private CanvasGroup canvasGroup;
    /// <summary>
    /// The first child of each entry is the lit part that Update toggles. Setup deactivates whole
    /// entries at index maxLevel or above.
    /// </summary>
    [SerializeField] private GameObject[] activationLights;
    [SerializeField] private ParticleSystem unlockParticles;
    [SerializeField] private float hoverDuration = 1f;
    [SerializeField] private float hoverAmount = 0.2f;
    [SerializeField] private float tiltRotationDuration = 4f;
    [SerializeField] private float tiltAngle = 10f;
    private Modifier modifier;
    private Tween floatingTween;
    private Tween rotationTween;
    /// <summary>
    /// Both install and uninstall set this, but only InstallAnimation's completion clears it, so
    /// after UnInstall the lights stay off until the object is destroyed.
    /// </summary>
    private bool installAnimationActive;

    public void SetInteractable(bool interactable)
    {
        canvasGroup.blocksRaycasts = interactable;
        canvasGroup.interactable = interactable;
    }

    public void UnInstall()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleUninstall, this);
        installAnimationActive = true;
        hoverParent.DOLocalMoveY(hoverParent.localPosition.y + 1, .3f).SetEase(Ease.OutBack);
        hoverParent.DOScale(0, .2f).SetEase(Ease.InBack).SetDelay(.2f).OnComplete(() =>
        {
            // Detaching from the parent takes the dongle out of its former hierarchy at once,
            // while the object itself is only destroyed after the delay of 2 given to
            // Timing.InvokeDelayed.
            transform.parent = null;
            Timing.InvokeDelayed(() =>
            {
                Destroy(gameObject);
            }, 2);
        });
    }

    public void InstallAnimation(LayoutGroup parentLayoutGroup)
    {
        priceTag.gameObject.SetActive(false);
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleInstall, this);
        // The rotation depends on the layout being joined: 180 degrees about Z in a
        // HorizontalLayoutGroup and -90 in any other layout group. This is an exact type
        // comparison, so a subclass of HorizontalLayoutGroup gets -90.
        transform.rotation = Quaternion.Euler(0, 0, parentLayoutGroup.GetType() == typeof(HorizontalLayoutGroup) ? 180 : -90);
        installAnimationActive = true;
        Timing.InvokeNextFrame(() =>
        {
            unlockParticles.Emit(10);
        });
        // Killing every tween that targets hoverParent, such as a bob or an uninstall move, keeps
        // it from fighting the scale-up and drop below.
        DOTween.Kill(hoverParent);
        hoverParent.localScale = Vector3.zero;
        hoverParent.DOScale(1, .2f).SetEase(Ease.OutBack);
        // The dongle starts one unit above its resting Y and drops back with InBack after the 0.2
        // s scale delay. For example, resting at y=0 it appears at y=1 and lands at 0 about 0.5 s
        // after the call.
        float startY = hoverParent.localPosition.y;
        hoverParent.localPosition += Vector3.up * 1;
        hoverParent.DOLocalMoveY(startY, .3f).SetEase(Ease.InBack).SetDelay(.2f).OnComplete(() =>
        {
            installAnimationActive = false;
        });
    }

    public void StartFloatingAnimation()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleHighlight, this);
        floatingTween?.Kill();
        rotationTween?.Kill();
        // SetUpdate(true) runs both loops on unscaled time, so they keep moving while
        // Time.timeScale is 0. The target is taken from the current position, so the dongle bobs
        // between y and y + hoverAmount.
        floatingTween = hoverParent.DOLocalMoveY(hoverParent.localPosition.y + hoverAmount, hoverDuration).SetUpdate(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        // This tweens an angle t from 0 to 360 every tiltRotationDuration and tilts by tiltAngle
        // about the axis (sin t, 0, cos t), sweeping the axis around the XZ plane. For example,
        // t=0 tilts about +Z and t=90 tilts about +X.
        rotationTween = DOTween.To(() => 0f, t =>
        {
            float radian = t * Mathf.Deg2Rad;
            Vector3 direction = new Vector3(Mathf.Sin(radian), 0, Mathf.Cos(radian));
            hoverParent.localRotation = Quaternion.AngleAxis(tiltAngle, direction);
        }, 360, tiltRotationDuration).SetUpdate(true)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);
    }
    public void StopFloatingAnimation()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleUnHighlight, this);
        floatingTween?.Kill();
        rotationTween?.Kill();
        // The resting pose is taken to be local origin with zero rotation, and both tweens return
        // hoverParent there over 0.3 s on unscaled time.
        hoverParent.DOLocalMove(Vector3.zero, .3f).SetEase(Ease.OutSine).SetUpdate(true);
        hoverParent.DOLocalRotate(Vector3.zero, .3f).SetEase(Ease.OutSine).SetUpdate(true);
    }

    public void Click()
    {
        // A maxed modifier is refused before the chip check, so it is never charged and shows the
        // max-level message instead of the not-enough-chips one.
        if (modifier.CurrentLevel >= modifier.maxLevel)
        {
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * .5f, 1);
            NopeAnimation();
            Main.ModifierManager.DisplayDescription(Main.LocalizationManager.modifierMaxLevel.GetLocalizedString(), blinkDuration: .5f);
            return;
        }
        // Chips are removed before UnlockNextLevel, which saves the game after the level rises.
        // The first purchase made while the black market flag is unset also calls
        // UnlockBlackMarket.
        if (Main.PlayerInventory.Chips >= modifier.CurrentCost)
        {
            ClickAnimation();
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.up * .8f, 1);
            Main.PlayerInventory.RemoveChips(modifier.CurrentCost);
            modifier.UnlockNextLevel();
            Main.UIFeedbackManager.PayChipsAnimation(20);
            unlockParticles.Emit(30);
            if (!Main.SteamManager.isBlackMarketUnlocked)
            {
                Main.SteamManager.UnlockBlackMarket();
            }
        }
        else
        {
            NopeAnimation();
            Main.ModifierManager.DisplayDescription(Main.LocalizationManager.modifierNotEnoughChips.GetLocalizedString(), blinkDuration: .5f);
        }
        // This runs on every outcome, so after a purchase the tag shows the next level's cost.
        UpdatePriceTag();
    }
    void ClickAnimation()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleBuy, this);
        // Killing earlier tweens on animationParent keeps a punch and a shake from stacking when
        // the button is clicked rapidly.
        DOTween.Kill(animationParent);
        animationParent.DOPunchScale(Vector3.one * .3f, .2f, 10).SetEase(Ease.OutBack).SetUpdate(true);
    }

    void NopeAnimation()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.modDongleNope, this);
        // The relative X moves of +0.075, -0.15 and +0.075 net to zero over 0.04, 0.08 and 0.04 s.
        // A final absolute move to local X 0 over 0.04 s removes any offset left by a shake that
        // was killed partway.
        float time = .08f, amount = .15f;
        DOTween.Kill(animationParent);
        DOTween.Sequence()
            .Append(animationParent.DOLocalMoveX(amount * .5f, time * .5f).SetRelative().SetEase(Ease.OutCirc).SetUpdate(true))
            .Append(animationParent.DOLocalMoveX(-amount, time).SetRelative().SetEase(Ease.InOutCirc).SetUpdate(true))
            .Append(animationParent.DOLocalMoveX(amount * .5f, time * .5f).SetRelative().SetEase(Ease.InCirc).SetUpdate(true))
            .Append(animationParent.DOLocalMoveX(0, time * .5f).SetEase(Ease.OutCirc).SetUpdate(true)).SetUpdate(true);
    }

    private void Update()
    {
        // Light i is lit when i < CurrentLevel, so CurrentLevel 2 lights indices 0 and 1. All
        // lights stay dark while an install or uninstall animation is active.
        for (int i = 0; i < activationLights.Length; i++)
        {
            if (!installAnimationActive)
            {
                if (i >= modifier.CurrentLevel)
                {
                    activationLights[i].transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    activationLights[i].transform.GetChild(0).gameObject.SetActive(true);
                }
            }
            else
            {
                activationLights[i].transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    public void Setup(Modifier _modifier)
    {
        modifier = _modifier;
        icon.sprite = modifier.icon;
        UpdatePriceTag();
        // With int arguments Random.Range returns -7 through 6, giving a small random tilt in
        // whole degrees.
        priceTag.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-7, 7));
        for (int i = 0; i < activationLights.Length; i++)
        {
            // Lights past maxLevel are switched off at their root object, so Update's toggling of
            // their child has no visible effect.
            if (i >= modifier.maxLevel)
            {
                activationLights[i].gameObject.SetActive(false);
            }
        }
    }

    public void UpdatePriceTag()
    {
        priceTag.SetText(modifier.CurrentCost + "");
        // Font size grows with cost: 35 at 25 or below, 50 at 250 or above, and linear between.
        // For example, a cost of 137.5 maps to 0.5 and gives 42.5.
        priceTag.fontSize = Mathf.Lerp(35, 50, Mathf.Clamp01(Mathf.InverseLerp(25, 250, modifier.CurrentCost)));
    }

    public void SelectDongle()
    {
        StartFloatingAnimation();
        Main.ModifierManager.ModCoinCostDisplay.SetText(modifier.CurrentCost + "");
        Main.ModifierManager.DisplayDescription(modifier.Description(), blinkDuration: .5f);
    }

    public void Deselect()
    {
        // Clearing the EventSystem selection keeps the button from staying in its selected state.
        EventSystem.current.SetSelectedGameObject(null);
        StopFloatingAnimation();
        Main.ModifierManager.ModCoinCostDisplay.SetText("");
        Main.ModifierManager.ClearDescriptionDisplay();
    }
}
