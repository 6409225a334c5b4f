/*
 * A single world-space tutorial popup that starts hidden at zero scale, pops open on Activate, and
 * on CloseNote crumples and drops away before its GameObject is switched off. Start records the
 * initial transform, background size and sprite, and Reset restores them later. Closing reports
 * the note to Main.TutorialManager so its GUID is saved. Any play-state, new-game or reset-game
 * event from the game manager also closes the note. While a follow target is set, Update keeps the
 * note at a fixed offset from that target.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using DG.Tweening;
using static UnityEngine.Rendering.DebugUI.Table;
using UnityEngine.UI;
using UnityEngine.Localization;

public class TutorialNote : MonoBehaviour
{
    /// <summary>
    /// Key stored in the saved tutorialsShown list that decides whether the manager shows this note
    /// again; two notes sharing one key are shown and recorded as one.
    /// </summary>
    [SerializeField]
    private string uniqueGUID;
    public string UniqueGUID { get => uniqueGUID; }

    [SerializeField] LocalizedString tutorialTextLocalized;

    [SerializeField] Transform animationParent;
    [SerializeField] SpriteRenderer backgroundSprite;
    [SerializeField] Sprite spriteCrumpled;
    [SerializeField] TextMeshProUGUI textComponent;
    [SerializeField] Canvas canvasComponent;
    [SerializeField] Transform followTransform;
    [SerializeField] Vector3 originalOffsetFromFollow;

    [SerializeField] ParticleSystem particlesSparks;
    [SerializeField] ParticleSystem particlesClose;

    [SerializeField] CanvasGroup canvasGroup;
    Button buttonComponent;

    Vector3 originalPosition;
    Vector3 originalPosMain;
    Vector3 originalRotation;
    Vector3 originalScale;
    Vector2 originalBackgroundSize;
    Sprite originalSprite;

    bool active;
    public bool Active { get => active; }

    void StoreOffset()
    {
        if (followTransform)
        {
            originalOffsetFromFollow = transform.position - followTransform.position;
        }
    }

    void SetText()
    {
        textComponent.SetText(tutorialTextLocalized.GetLocalizedString());
    }

    private void Start()
    {
        // Store references
        originalPosMain = transform.position;
        originalPosition = animationParent.position;
        originalRotation = animationParent.rotation.eulerAngles;
        originalScale = animationParent.localScale;
        originalBackgroundSize = backgroundSprite.size;

        // Replaces the serialized reference with the first TextMeshProUGUI found on this object or
        // its children.
        textComponent = GetComponentInChildren<TextMeshProUGUI>();
        textComponent.SetText(tutorialTextLocalized.GetLocalizedString());
        buttonComponent = GetComponentInChildren<Button>();
        originalSprite = backgroundSprite.sprite;

        // Make it start hidden.
        animationParent.localScale = Vector3.zero;
        // The animation root is made active but kept at zero scale, and the button and canvas
        // group are set non-interactive and not blocking raycasts, so the hidden note takes no
        // input.
        animationParent.gameObject.SetActive(true);
        buttonComponent.interactable = false;

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        // The canvas renders against the main camera found at startup.
        canvasComponent.worldCamera = Camera.main;
    }

    void Update()
    {
        if (followTransform)
        {
            transform.position = followTransform.position + originalOffsetFromFollow;
        }
    }

    public void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnAnyPlayStateEnter += HandleAnyPlayStateEnter;
            Main.GameManager.OnStartNewGameEnter += HandleAnyPlayStateEnter;
            Main.GameManager.OnResetGameEnter += HandleAnyPlayStateEnter;
        }
    }

    public void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnAnyPlayStateEnter -= HandleAnyPlayStateEnter;
            Main.GameManager.OnStartNewGameEnter -= HandleAnyPlayStateEnter;
            Main.GameManager.OnResetGameEnter -= HandleAnyPlayStateEnter;
        }
    }

    void HandleAnyPlayStateEnter()
    {
        CloseNote();
    }

    public void Activate()
    {
        if (!active)
        {
            // The text is set again on each activation because CloseNote blanks it.
            SetText();

            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;

            textComponent.ForceMeshUpdate();

            buttonComponent.interactable = true;
            // Scale starts at (1, 0, 1), so the 0.2 s tween grows only the height; SetUpdate(true)
            // lets the tween run independently of Time.timeScale.
            animationParent.localScale = new Vector3(1, 0, 1);
            animationParent.DOScale(1, 0.2f).SetEase(Ease.InBack).SetUpdate(true);
            active = true;
            particlesSparks.Play();

            Main.AudioManager.PlayEvent(Main.AudioManager.tutorialNoteAppear, this, 0);
        }
    }

    private void OnValidate()
    {

    }

    private void GenerateNewGUID()
    {
    }

    /// <summary>
    /// Restores the values captured in Start and makes the button interactable, but it neither
    /// touches the canvas group nor reactivates the GameObject.
    /// </summary>
    public void Reset()
    {
        transform.position = originalPosMain;
        animationParent.position = originalPosition;
        animationParent.rotation = Quaternion.Euler(originalRotation);
        animationParent.localScale = originalScale;
        backgroundSprite.size = originalBackgroundSize;
        textComponent.SetText(tutorialTextLocalized.GetLocalizedString());
        backgroundSprite.sprite = originalSprite;
        buttonComponent.interactable = true;
        active = false;
    }

    public void CloseNote()
    {
        // Only an active note runs the close, so repeated calls, including the manager's staggered
        // closes on notes that are already inactive, do nothing.
        if (active)
        {
            particlesClose.Play();
            active = false;
            Main.AudioManager.PlayEvent(Main.AudioManager.tutorialNoteClose, this, 0);
            // Moves UI focus to a neighbour of the button, trying left, right, up and then down,
            // before the button is made non-interactable.
            Selectable selectableToSelectAfterwards = null;
            selectableToSelectAfterwards = buttonComponent.FindSelectableOnLeft();
            if (selectableToSelectAfterwards == null)
            {
                selectableToSelectAfterwards = buttonComponent.FindSelectableOnRight();
            }
            if (selectableToSelectAfterwards == null)
            {
                selectableToSelectAfterwards = buttonComponent.FindSelectableOnUp();
            }
            if (selectableToSelectAfterwards == null)
            {
                selectableToSelectAfterwards = buttonComponent.FindSelectableOnDown();
            }

            if (selectableToSelectAfterwards)
            {
                selectableToSelectAfterwards.Select();
            }

            buttonComponent.interactable = false;
            // Records the GUID so that later ShowTutorialNotes calls skip this note.
            Main.TutorialManager.MarkNoteAsClosed(this);

            textComponent.SetText("");

            backgroundSprite.sprite = spriteCrumpled;

            // After a 0.1 s wait, the note moves 0.5 back, turns -20° on Y, scales to 0.9 and
            // halves its background height, with the longest part lasting 0.2 s. Another 0.15 s
            // wait follows, then from 0.45 s the note drops 5 units over 0.2 s. At 0.65 s the
            // GameObject is deactivated, which runs OnDisable and drops the note's event
            // subscriptions.
            DOTween.Sequence()
                .AppendInterval(0.1f)
                .Append(animationParent.DOMove(animationParent.position + Vector3.back * 0.5f, 0.05f).SetEase(Ease.OutCirc))
                .Join(animationParent.DORotate(animationParent.rotation.eulerAngles + Vector3.up * -20, 0.15f, RotateMode.Fast))
                .Join(animationParent.DOScale(0.9f, 0.15f))
                .Join(DOTween.To(() => backgroundSprite.size, x => backgroundSprite.size = x, new Vector2(backgroundSprite.size.x, backgroundSprite.size.y * 0.5f), 0.2f))
                .AppendInterval(0.15f)
                .Append(transform.DOMove(transform.position + Vector3.down * 5, 0.2f).SetEase(Ease.InBack))
                .OnComplete(() => gameObject.SetActive(false))
                .SetUpdate(true);
        }
    }
}
