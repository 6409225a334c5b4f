using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInventory : MonoBehaviour {
    // [INSPECTOR]: What's the maximum amount of coins the player can own?
    [SerializeField] private int maxCoins = 100;

    // [INSPECTOR]: If the coins are added to the counter one by one, how long will it take for each coin to be added to the counter after the previous one?
    [SerializeField] private float coinCollectionDuration = 0.4f;

    // [INSPECTOR]: The min-max values for how long it takes to steal coins from the player.
    [SerializeField] private Vector2 coinStealDurationMinMax = new Vector2(0.4f, 1.5f);

    public float CalculateCoinStealDuration (int amount)
    {
        // Scales the steal time linearly with the amount. For example, 50 coins with the default
        // range 0.4 to 1.5 gives 0.95 s; 100 coins or more always gives the maximum.
        float t = Mathf.Clamp01(amount / 100f);
        return Mathf.Lerp(coinStealDurationMinMax.x, coinStealDurationMinMax.y, t);
    }
    
    // [INSPECTOR]: How long it takes for each coin to start collecting after the previous one has started collecting.
    [SerializeField] private float coinCollectionInterval = 0.01f;

    // [INSPECTOR]: The ease used when adding coins to the counter.
    [SerializeField] private Ease coinCollectionEase = Ease.OutQuart;

    // [INSPECTOR]: The position coins go to when they are collected.
    [SerializeField] private Transform coinCollectionPosition;
    [SerializeField] private Transform coinStealingPosition;
    [SerializeField] private Transform coinStealingHandParent;

    [SerializeField] private int startGems;

    // [INSPECTOR]: The coin counter display.
    [SerializeField] private TextMeshProUGUI coinCounterDisplay;

    // [INSPECTOR]: The coin cost display, which appears when a coin button is enabled.
    [SerializeField] private TextMeshProUGUI coinCostDisplay;

    // [INSPECTOR]: The color used for coin prices that the player can afford.
    [SerializeField][ColorUsage(true, true)] private Color coinCostColorPositive = Color.green;

    // [INSPECTOR]: The color used for coin prices that the player can't afford.
    [SerializeField][ColorUsage(true, true)] private Color coinCostColorNegative = Color.red;

    [SerializeField] private SpriteRenderer coinSymbol;
    [SerializeField][ColorUsage(true, true)] private Color coinSymboFlashColor = Color.white;
    // [INSPECTOR]: Coin animation controlled with this parent
    [SerializeField] private Transform coinContainerParent;

    /// <summary>
    /// Captured in Start, so these fields are only valid after Start has run.
    /// </summary>
    private Color coinSymbolOriginalColor;
    private Color coinCostDisplayOriginalColor;
    private Vector3 coinContainerOriginalPosition;

    private List<Coin> coinsInventory = new List<Coin>();

    // Simply a free way to increment the coin count on the UI. 
    // For example, if we have sold a coin for O coins, we can add a virtual coin with a value of 10 coins instead of pulling the coin into the pouch, secretly destroying it, then adding a coin to the UI.
    private int virtualCoins = 0;
    private int chips = 0;

    public List<Coin> CoinsInventory => coinsInventory;
    public int TotalCoins => coinsInventory.Count + virtualCoins;
    public int Chips => chips;
    public int MaxCoins => maxCoins;
    public int beginnerBonusesPaid = 0;

    private void Start () {
        coinSymbolOriginalColor = coinSymbol.color;
        coinCostDisplayOriginalColor = coinCostDisplay.color;
        coinCostDisplay.gameObject.SetActive(false);
        coinContainerOriginalPosition = coinContainerParent.position;
    }

    private void Update () {
        // Refreshed every frame, so virtual coin changes show up with no explicit UI call.
        coinCounterDisplay.text = TotalCoins.ToString();
    }

    private void OnEnable () {
        Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
    }

    private void OnDisable () {
        if (Main.GameManager) {
            Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
        }
    }

    /// <summary>
    /// coinRotations must have at least as many entries as coinsPositions.
    /// </summary>
    public void ApplyLoadedGameSession (GameSession loadedGameSession) {
        for (int i = 0; i < loadedGameSession.coinsPositions.Count; i++) {
            // Coins are recreated at their saved pose.
            Coin newCoin = Instantiate(Main.UIFeedbackManager.CoinPrefab, loadedGameSession.coinsPositions[i], Quaternion.Euler(loadedGameSession.coinRotations[i]));
            AddCoin(newCoin);
        }

        Main.LidManager.OpenCoinsLid();
    }

    public void AddCoin (Coin coin) {
        coinsInventory.Add(coin);
    }
    public void CheatAddChips (int amount) {
        chips += amount;
    }
    public void AddChips (int amount) {
        // Negative amounts are clamped to zero, so this can never reduce chips. RemoveChips has no
        // such floor.
        amount = Mathf.Max(0, amount);
        chips += amount;
        Main.ScoreManager.RegisterSpawnedChips(amount);
    }

    public void AddChipsWithoutRegistering(int amount) {
        amount = Mathf.Max(0, amount);
        chips += amount;
    }

    public void CheatRemoveCoins (int amount) {
        RemoveCoins(amount);
    }

    // Remove coins from the inventory and shift it into the inventory counter.
    public void RemoveCoins (int amount, bool isSteal = false) {
        // Only physical coins can be removed one by one; whatever part of the amount is left after
        // this loop is taken from virtualCoins instead.
        int numCoinsToRemove = Mathf.Min(amount, coinsInventory.Count);
        float delay = 0;

        if (isSteal) {
            // Sort, so that closest ones go first
            coinsInventory.Sort((a, b) => Vector3.Distance(a.transform.position, coinStealingPosition.position).CompareTo(Vector3.Distance(b.transform.position, coinStealingPosition.position)));
        }
        else {
            // A random choice between two removal orders, either by z position or by distance to
            // the pouch, so paying doesn't always pick the coins in the same order.
            if (UnityEngine.Random.value > 0.5f) {
                coinsInventory.Sort((a, b) => {
                    return a.transform.position.z.CompareTo(b.transform.position.z);
                });
            }
            else {
                coinsInventory.Sort((a, b) => Vector3.Distance(a.transform.position, coinCollectionPosition.position).CompareTo(Vector3.Distance(b.transform.position, coinCollectionPosition.position)));
            }
        }

        float duration = CalculateCoinStealDuration(numCoinsToRemove);

        // Walks backwards so RemoveAt(i) never shifts an index still to be visited. After sorting,
        // the first numCoinsToRemove coins are taken, and the one at index numCoinsToRemove-1 goes
        // first.
        for (int i = numCoinsToRemove - 1; i >= 0; i--) {
            if (isSteal) {
                StealCoin(coinsInventory[i], delay);
            }
            else {
                CollectCoin(coinsInventory[i], delay);
            }
            
            coinsInventory.RemoveAt(i);
            amount--;
            delay = delay + coinCollectionInterval;
            if (isSteal) {
                // A steal spreads the removals over 85% of the steal duration instead of the fixed
                // interval. Example: 4 coins over 1.0 s give delays of 0, 0.2125, 0.425 and
                // 0.6375 as i falls from 3 to 0.
                delay = duration * 0.85f / numCoinsToRemove * (numCoinsToRemove - i);
            }
        }

        // amount has been decremented once per physical coin removed. Example: paying 5 with 3
        // coins in the pouch and 10 virtual coins leaves 8 virtual coins.
        virtualCoins -= amount;
        if (virtualCoins < 0) {
            virtualCoins = 0;
        }
    }
    public void RemoveChips (int amount) {
        chips -= amount;
    }

    public void SetChipsFromSaveGame (int amount) {
        chips = amount;
    }

    public bool TryToPay (int amount) {
        if (amount > 0) {
            // The shake plays before the affordability check, so it also plays when the payment
            // fails.
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.down);
        }

        // This counts virtual coins too, so a payment can succeed even when fewer physical coins
        // are in the inventory.
        bool canPay = TotalCoins >= amount;
        if (canPay) {
            RemoveCoins(amount);
        }
        else {
            NotEnoughCoinsAnimation();
        }

        return canPay;
    }

    /// <summary>
    /// This is not a pure query: a false result also prints the not-enough-coins message.
    /// </summary>
    public bool HasCoins (int amount) {
        if (TotalCoins >= amount) {
            return true;
        }
        else {
            NotEnoughCoinsAnimation();
            return false;
        }
    }

    private void NotEnoughCoinsAnimation () {
        Main.UIFeedbackManager.PrintMessageToDisplay("Not enough coins!");
    }

    private void CollectCoin (Coin coin, float delay = 0) {
        Main.AudioManager.PlayEvent(Main.AudioManager.coinCollect, this);
        Timing.InvokeDelayed(() => { 
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.down * 0.5f); 
        }, coinCollectionDuration * 2.4f);
        Timing.InvokeDelayed(() => {
            // The coin may have been destroyed during the delay, for example by a reset, so the
            // null check skips the tween.
            if (coin != null) {
                DOTween.Kill(coin.transform);
                // Kinematic, so physics doesn't fight the tween that moves the coin into the
                // pouch.
                coin.Rigidbody.isKinematic = true;
                Vector3 colliderOffset = UnityEngine.Random.insideUnitSphere * 0.4f;
                DOTween.Sequence().Append(coin.transform.DOMoveX(coinCollectionPosition.position.x + colliderOffset.x, coinCollectionDuration * 0.75f).SetEase(coinCollectionEase)).
                Join(coin.transform.DOMoveY(coinCollectionPosition.position.y + colliderOffset.y, coinCollectionDuration).SetEase(coinCollectionEase)).
                Join(coin.transform.DOMoveZ(coinCollectionPosition.position.z - Mathf.Abs(colliderOffset.z * 0.2f), coinCollectionDuration * 0.75f).SetEase(coinCollectionEase)).
                Join(coin.transform.DORotate(Vector3.zero, coinCollectionDuration * 1.3f, RotateMode.Fast).SetEase(Ease.OutBack, 4f)
                ).AppendInterval(0.1f).Append(coin.transform.DOMove(coinCollectionPosition.position + Vector3.down * 0.7f, coinCollectionDuration * 0.5f).SetEase(Ease.InBack)).AppendInterval(0.1f).AppendCallback(() => {
                    // Kills any earlier punch and restores the base position first, so overlapping
                    // coin arrivals don't make the container drift.
                    DOTween.Kill(coinContainerParent);
                    coinContainerParent.position = coinContainerOriginalPosition;
                }).Join(coinContainerParent.DOPunchPosition(new Vector3(0f, -0.07f, 0f), 0.05f, 0).OnComplete(() => {
                    coinContainerParent.position = coinContainerOriginalPosition;
                })).JoinCallback(() => {
                    Main.UIFeedbackManager.EmitCloudParticlesCoins();
                }).OnComplete(() => {
                    Destroy(coin.gameObject);
                    // Kills the previous flash so fast successive coins restart it from the
                    // current colour.
                    DOTween.Kill(coinSymbol);
                    DOTween.Sequence().Append(coinSymbol.DOColor(coinSymboFlashColor, 0.04f).SetEase(Ease.InSine)).Append(coinSymbol.DOColor(coinSymbolOriginalColor, 0.04f).SetEase(Ease.OutSine));
                });
            }
        }, delay);
    }
    private void StealCoin (Coin coin, float delay = 0) {
        Main.AudioManager.PlayEvent(Main.AudioManager.coinCollect, this);
        Timing.InvokeDelayed(() => {
            if (coin != null) {
                DOTween.Kill(coin.transform);
                coin.Rigidbody.isKinematic = true;
                Vector3 colliderOffset = UnityEngine.Random.insideUnitSphere * 0.4f;
                DOTween.Sequence().Append(coin.transform.DOMoveX(coinStealingPosition.position.x + colliderOffset.x, coinCollectionDuration * 0.75f).SetEase(coinCollectionEase)).
                Join(coin.transform.DOMoveY(coinStealingPosition.position.y + colliderOffset.y, coinCollectionDuration).SetEase(coinCollectionEase)).
                Join(coin.transform.DOMoveZ(coinStealingPosition.position.z - Mathf.Abs(colliderOffset.z * 0.2f), coinCollectionDuration * 0.75f).SetEase(coinCollectionEase)).
                Join(coin.transform.DORotate(Vector3.zero, coinCollectionDuration * 1f, RotateMode.Fast).SetEase(Ease.OutBack, 2f)).AppendCallback(() => {
                    // Reparenting to the hand makes the coin follow the hand animation during the
                    // 0.7 s before it is destroyed.
                    coin.transform.SetParent(coinStealingHandParent);
                }).AppendInterval(0.7f).AppendCallback(() => {
                    Destroy(coin.gameObject);
                    DOTween.Kill(coinSymbol);
                    DOTween.Sequence().Append(coinSymbol.DOColor(coinSymboFlashColor, 0.04f).SetEase(Ease.InSine)).Append(coinSymbol.DOColor(coinSymbolOriginalColor, 0.04f).SetEase(Ease.OutSine));
                });
            }
        }, delay);
    }
    
    // Called by some player abilities to display the coin cost of the next encounter choice.
    public void DisplayCoinCost (int cost) {
        coinCostDisplay.gameObject.SetActive(true);
        // The trailing slash is presumably followed by the counter display in the layout; only
        // cost plus "/" is set here.
        coinCostDisplay.text = cost.ToString() + "/";
        coinCostDisplay.color = (TotalCoins >= cost)? coinCostColorPositive : coinCostColorNegative;
    }
    
    // Called by some player abilities to clear the cost display.
    public void ClearCostDisplay () {
        coinCostDisplay.text = "";
        coinCostDisplay.color = coinCostDisplayOriginalColor;
        coinCostDisplay.gameObject.SetActive(false);
    }

    public void ResetInventory () {
        coinsInventory.Clear();
    }

    private void HandleResetGameEnter () {
        virtualCoins = 0;
        ResetInventory();
        coinsInventory.Clear();
        // Starting gems go through AddChips, so they are also registered with the score manager.
        AddChips(startGems);
    }
}
