/*
 * Plays the reveal animation for one unlocked item. Setup fills in the sprite, the name and the
 * stored description. Spin then starts a coroutine that grows, spins and shifts the object along
 * z. The object hovers until hoverDuration of unscaled time passes or PopOut is called. It then
 * removes itself from Main.UnlockManager, shrinks, kills its tweens and destroys itself. The name
 * is typed in and erased by tweening TextMeshPro's maxVisibleCharacters.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class UnlockSpinner : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}

	public void PrintDescription()
	{
		Main.UIFeedbackManager.PrintMessageToDisplay(descriptionText, 70f, 0.5f);
	}

	public void Setup(Sprite sprite, string displayName, string description)
	{
		// Either reference may be unassigned here, but the description is stored regardless for
		// PrintDescription.
		if (this.spriteRenderer != null)
		{
			this.spriteRenderer.sprite = sprite;
		}

		if (this.nameDisplay != null)
		{
			this.nameDisplay.SetText(displayName);
		}
		
		descriptionText = description;
	}

	public void Spin()
	{
		StartCoroutine(SpinningCoroutine());
	}

	private IEnumerator SpinningCoroutine()
	{
		Main.AudioManager.PlayEvent(Main.AudioManager.unlockNewItem, this, 0f);

		// Starting at zero scale and zero visible characters lets both the scale tween and the
		// delayed typing grow from nothing.
		this.animationParent.localScale = Vector3.zero;
		this.nameDisplay.maxVisibleCharacters = 0;

		// After 0.5 s the name is revealed one character at a time over 0.6 s, using the text
		// length read when the delay ends.
		Timing.InvokeDelayed(() => DOTween.To(() => nameDisplay.maxVisibleCharacters, x => nameDisplay.maxVisibleCharacters = x, this.nameDisplay.text.Length, 0.6f).SetEase(Ease.InSine), 0.5f);

		Sequence firstHalfSequence = DOTween.Sequence();
		firstHalfSequence.Append(this.animationParent.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack));

		firstHalfSequence.Join(this.transform.DOMoveZ(this.transform.position.z + this.zOffset, 0.3f).SetEase(Ease.OutBack));

		// With the defaults, this makes 3 turns, or 1080 degrees, over 1 s, and FastBeyond360
		// keeps the full angle instead of wrapping it to zero.
		firstHalfSequence.Join(this.animationParent.DOLocalRotate(new Vector3(0, 360 * this.yAxisRotations, 0), this.rotationDuration, RotateMode.FastBeyond360).SetEase(Ease.OutBack));

		// Insert places the sparks and the punch at an absolute time of 2 s by default,
		// independent of the appended tweens.
		firstHalfSequence.InsertCallback(this.punchScaleInsertTime, () => sparkParticles.Play());
		firstHalfSequence.Insert(this.punchScaleInsertTime, this.hoverParent.DOPunchScale(Vector3.one * this.punchScaleAmount, 0.2f, 1, 0.5f));
		// The hover bobs hoverAmount above animationParent's local y and rocks between minus and
		// plus the rotation amounts, yo-yoing forever.
		firstHalfSequence.Append(this.hoverParent.DOLocalMoveY(this.animationParent.localPosition.y + this.hoverAmount, hoverYFrequency).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo));
		firstHalfSequence.Join(this.hoverParent.DOLocalRotate(new Vector3(0, hoverRotationAmountY, hoverRotationAmountZ), hoverRotationFrequency, RotateMode.Fast).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).ChangeStartValue(new Vector3(0, -hoverRotationAmountY, -hoverRotationAmountZ)));
		
		float timer = 0;
		// Unscaled time keeps the hover length fixed even when Time.timeScale is slowed or zero.
		while (timer < this.hoverDuration)
		{
			timer += Time.unscaledDeltaTime;
			if (this.popOutNow)
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		
		Main.UnlockManager.RemoveSpinnerFromList(this);

		// The name fades over the 0.3 s shrink, so it is gone before the object is destroyed.
		DOTween.To(() => nameDisplay.maxVisibleCharacters, x => nameDisplay.maxVisibleCharacters = x, 0, 0.3f).SetEase(Ease.OutSine);
		Main.AudioManager.PlayEvent(Main.AudioManager.unlockSpinnerDisappear, this, 0f);
		// Only hoverParent shrinks; the looping hover tweens keep running on it until they are
		// killed with their sequence before Destroy.
		yield return this.hoverParent.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).WaitForCompletion();
		
		firstHalfSequence.Kill();
		Destroy(this.gameObject);
		yield return firstHalfSequence.WaitForCompletion();
	}

	public void PopOut()
	{
		popOutNow = true;
	}

	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private TextMeshProUGUI nameDisplay;

	[SerializeField]
	private Transform animationParent;

	[SerializeField]
	private Transform hoverParent;
	
	[SerializeField]
	private ParticleSystem sparkParticles;

	[SerializeField]
	private float hoverDuration = 3;

	[SerializeField]
	private float rotationDuration = 1;

	[SerializeField]
	private int yAxisRotations = 3;

	[SerializeField]
	private float zOffset = -2;

	[SerializeField]
	private float punchScaleInsertTime = 2;

	[SerializeField]
	private float punchScaleAmount = 0.4f;

	[SerializeField]
	private float hoverAmount = 0.1f;

	[SerializeField]
	private float hoverRotationAmountZ = 7;
	
	[SerializeField]
	private float hoverRotationAmountY = 7;

	[SerializeField]
	private float hoverRotationFrequency = 0.3f;
	
	[SerializeField]
	private float hoverYFrequency = 0.5f;

	/// <summary>
	/// Set only by PopOut and read only by the hover loop, which ends early once it is true.
	/// </summary>
	private bool popOutNow = false;

	private string descriptionText = "";
}
