/*
 * Plays a one-shot pop-up for an action. Animate picks the icon for the action type, then builds a
 * DOTween sequence that scales the parent in, can rise and fire particles, holds, then scales out
 * and destroys this whole object. Each instance is therefore used only once.
 */
using DG.Tweening;
using UnityEngine;

public class ActionVisualizer : MonoBehaviour
{
    public enum ActionType
    {
        Shield,
        Heal,
        Poison,
        ShieldPlus,
    }

    [SerializeField] private Transform animationParent;
    [SerializeField] private Transform darkGradient;
    [SerializeField] private SpriteRenderer icon;
    [SerializeField] private ParticleSystem particles;

    [SerializeField] private Sprite actionIconShield;
    [SerializeField] private Sprite actionIconShieldMini;
    [SerializeField] private Sprite actionIconHeal;
    [SerializeField] private Sprite actionIconPoison;

    /// <summary>
    /// With the defaults and no rise, the sequence runs 0.2 s wait + 0.2 s scale-in + 0.6 s idle +
    /// 0.2 s scale-out, 1.2 s in total. With moveUp, the joined 0.6 s rise stretches the scale-in
    /// step, giving 1.6 s.
    /// </summary>
    public void Animate(ActionType actionType, bool moveUp = false, float idleDuration = 0.6f, bool playParticles = true)
    {
        // Starts at zero scale so the scale-in tween grows it from nothing.
        animationParent.transform.localScale = Vector3.zero;

        switch (actionType)
        {
            case ActionType.Shield:
                icon.sprite = actionIconShield;
                break;

            case ActionType.Heal:
                icon.sprite = actionIconHeal;
                break;

            case ActionType.Poison:
                icon.sprite = actionIconPoison;
                break;

            // ShieldPlus uses the mini icon, smaller particles and no gradient, and below it also
            // skips the initial 0.2 s delay.
            case ActionType.ShieldPlus:
                icon.sprite = actionIconShieldMini;
                particles.transform.localScale = Vector3.one * 0.3f;
                darkGradient.gameObject.SetActive(false);
                break;
        }

        Sequence seq = DOTween.Sequence();
        
        if (actionType != ActionType.ShieldPlus)
            seq.AppendInterval(0.2f);
        
        seq.Append(animationParent.DOScale(1f, 0.2f)
            .SetEase(Ease.OutBack));

        // The target height is read from the world position when Animate is called, plus 0.5
        // units.
        if (moveUp)
            seq.Join(animationParent.DOMoveY(animationParent.position.y + 0.5f, 0.6f)
                .SetEase(Ease.OutCubic));

        // The callback fires at the same time position as the scale-in, so the particles start as
        // the icon grows.
        if (playParticles)
            seq.JoinCallback(() => { particles.Play(); });

        seq.AppendInterval(idleDuration);

        seq.Append(animationParent.DOScale(0f, 0.2f)
            .SetEase(Ease.InBack)
            .OnComplete(() => { Destroy(gameObject); }));
    }
}
