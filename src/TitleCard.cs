/*
 * Plays an animated title card. Animate scales the decals, lines and an optional background
 * gradient up from zero while a looping typing sound plays and the subtitle and title are typed
 * in. AnimateOut reverses this and then destroys the object. The colored overload first recolors
 * every listed sprite and text, then runs the same intro. The card also destroys itself when the
 * game manager raises its game-over event.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using FMOD.Studio;

public class TitleCard : MonoBehaviour
{
    [SerializeField]
    private Type type;

    [SerializeField]
    private Transform decalA;

    [SerializeField]
    private Transform decalB;

    [SerializeField]
    private Transform decalC;

    [SerializeField]
    private Transform lineA;

    [SerializeField]
    private Transform lineB;

    [SerializeField]
    private Transform backgroundGradient;

    [SerializeField]
    private TextMeshProUGUI subtitle;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private SpriteRenderer[] graphicalElements;

    [SerializeField]
    private TextMeshProUGUI[] textElements;

    /// <summary>
    /// Base duration that scales every phase; at the default 0.7 the decals grow in 0.49 s and each
    /// text takes 0.7 s to type in.
    /// </summary>
    [SerializeField]
    private float animateInTime = 0.7f;

    /// <summary>
    /// Scale of the gradient as set up, saved by Animate before it is zeroed and used as the target
    /// of its grow tween.
    /// </summary>
    private Vector3 backgroundGradientScale;

    public void Animate(string subtitleText, string titleText, Color graphicsColor, Color textColor)
    {
        // Colors are applied before the intro starts, so the elements already show them as they
        // appear.
        SpriteRenderer[] sprites = graphicalElements;
        for (int index = 0; index < sprites.Length; ++index)
            sprites[index].color = graphicsColor;

        TextMeshProUGUI[] texts = textElements;
        for (int index = 0; index < texts.Length; ++index)
            texts[index].color = textColor;

        this.Animate(subtitleText, titleText);
    }

    public void Animate(string subtitleText, string titleText)
    {
        // Subtitle, title and background gradient are optional and checked each time; decals and
        // lines are used without a check and must be assigned.
        if ((bool)backgroundGradient)
        {
            backgroundGradientScale = backgroundGradient.localScale;
            backgroundGradient.localScale = Vector3.zero;
        }

        if ((bool)subtitle)
        {
            subtitle.SetText(subtitleText);
            // The full text is set but shown with zero visible characters, so the tween below can
            // type it in.
            subtitle.maxVisibleCharacters = 0;
        }

        if ((bool)title)
        {
            title.SetText(titleText);
            title.maxVisibleCharacters = 0;
        }

        // The loop handle is captured by the completion callback, which stops the sound when the
        // sequence ends.
        EventInstance loop = Main.AudioManager.PlayLoopingSound((type == Type.Encounter ? Main.AudioManager.titleCardEncounterTyping : Main.AudioManager.titleCardLevelTyping), this);
        Sequence sequence = DOTween.Sequence();
        // The decals and lines all start at time zero and grow together to a uniform scale of 100.
        sequence.Append(decalA.DOScale(Vector3.one * 100f, animateInTime * 0.7f).From(Vector3.zero).SetEase(Ease.InOutSine));

        if ((bool)backgroundGradient)
            sequence.Join(backgroundGradient.DOScale(backgroundGradientScale, 0.3f));

        sequence.Join(decalB.DOScale(Vector3.one * 100f, animateInTime * 0.7f).From(Vector3.zero).SetEase(Ease.InOutSine));
        sequence.Join(decalC.DOScale(Vector3.one * 100f, animateInTime * 0.7f).From(Vector3.zero).SetEase(Ease.InOutSine));
        sequence.Join(lineA.DOScale(Vector3.one * 100f, animateInTime * 0.7f).From(Vector3.zero).SetEase(Ease.InOutSine));
        sequence.Join(lineB.DOScale(Vector3.one * 100f, animateInTime * 0.7f).From(Vector3.zero).SetEase(Ease.InOutSine));
        // At fixed offsets, the subtitle starts typing at 0.3 s and the title at 0.45 s; with the
        // default duration the sequence ends at 1.15 s, when the title finishes.
        if ((bool)subtitle)
            sequence.Insert(0.3f, DOTween.To((() => subtitle.maxVisibleCharacters), (x => subtitle.maxVisibleCharacters = x), subtitle.text.Length, animateInTime).SetEase(Ease.InSine));
        if ((bool)title)
            sequence.Insert(0.45f, DOTween.To((() => title.maxVisibleCharacters), (x => title.maxVisibleCharacters = x), title.text.Length, animateInTime).SetEase(Ease.InSine));
        sequence.OnComplete((() => Main.AudioManager.StopLoopingSound(loop, this)));
        sequence.Play();
    }

    public void AnimateOut()
    {
        // Hides the title, then from 0.1 s the subtitle and shapes, and destroys the object once
        // everything finishes; at the default duration the subtitle ends last, at 0.52 s.
        Main.AudioManager.PlayEvent(Main.AudioManager.titleCardClose, this);
        Sequence sequence = DOTween.Sequence();
        if ((bool)title)
            sequence.Append(DOTween.To((() => title.maxVisibleCharacters), (x => title.maxVisibleCharacters = x), 0, animateInTime * 0.6f).SetEase(Ease.OutSine));
        if ((bool)backgroundGradient)
            sequence.Join(backgroundGradient.DOScale(0.0f, 0.3f));
        if ((bool)subtitle)
            sequence.Insert(0.1f, DOTween.To((() => subtitle.maxVisibleCharacters), (x => subtitle.maxVisibleCharacters = x), 0, animateInTime * 0.6f).SetEase(Ease.OutSine));
        sequence.Insert(0.1f, decalA.DOScale(Vector3.zero, animateInTime * 0.3f).SetEase(Ease.OutSine));
        sequence.Join(decalB.DOScale(Vector3.zero, animateInTime * 0.3f).SetEase(Ease.OutSine));
        sequence.Join(decalC.DOScale(Vector3.zero, animateInTime * 0.3f).SetEase(Ease.OutSine));
        sequence.Join(lineA.DOScale(Vector3.zero, animateInTime * 0.3f).SetEase(Ease.OutSine));
        sequence.Join(lineB.DOScale(Vector3.zero, animateInTime * 0.3f).SetEase(Ease.OutSine));
        sequence.Play();
        sequence.OnComplete((() => Destroy(gameObject)));
    }

    private void OnEnable()
    {
        // Subscription is skipped when no game manager exists, and OnDisable repeats the check
        // before it unsubscribes.
        if (!(bool)Main.GameManager)
            return;

        Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
    }

    private void OnDisable()
    {
        if (!(bool)Main.GameManager)
            return;

        Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
    }

    /// <summary>
    /// A card still on screen at game over is destroyed at once, without the out animation.
    /// </summary>
    private void HandleGameOverEnter() => Destroy(gameObject);

    private enum Type
    {
        Encounter,
        Level,
    }
}
