/*
 * Coin power-up: on use it either pays a fixed critical reward with a light effect or rolls an
 * amount in the serialized range. Either amount is scaled by the level multiplier before the coins
 * are spawned and the amount is recorded.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

[CreateAssetMenu(fileName = "Power Up Gain Coins", menuName = "Slots/Power Ups/Gain Coins")]
public class PowerUpGainCoins : PowerUp
{
    [SerializeField][UsedImplicitly] private string powerUpType = "Gain Coins";
    
    [SerializeField] private Vector2Int minMaxCoinAmount = new Vector2Int(0, 10);
    [SerializeField][Range(0, 1)] private float chanceCriticalSuccess = 0.1f;
    [SerializeField] private int criticalReward = 20;
    
    private void SuppressWarning()
    {
        if (powerUpType == "")
        {
            powerUpType = "";
        }
    }

    protected override void ExecuteInternally()
    {
        int coinsToSpawn = 0;
        bool critical = false;
        
        // A chanceCriticalSuccess of 0.1 gives a critical on about one use in ten.
        if (UnityEngine.Random.value <= chanceCriticalSuccess)
        {
            critical = true;
            // A criticalReward of 20 at multiplier 1.5 gives 30 coins.
            coinsToSpawn = Mathf.CeilToInt(criticalReward * CurrentLevelMultiplier);
            Main.LightBulbManager.RunMarqueeLightsArc(5, 0.25f, 1, false, 0.3f, 1f, 0.1f);
        }
        else
        {
            // Integer Random.Range excludes its max, so the max is passed one higher: 0 to 10
            // yields up to 10 before scaling, as the description shows.
            coinsToSpawn = Mathf.CeilToInt(UnityEngine.Random.Range(minMaxCoinAmount.x, minMaxCoinAmount.y + 1) * CurrentLevelMultiplier);    
        }
        
        // A normal roll of 7 at multiplier 1.5 becomes ceil(10.5) = 11 before it reaches
        // SpawnCoins.
        Main.UIFeedbackManager.SpawnCoins(coinsToSpawn, critical);
        
        Main.AnalysisManager.CurrentRunAnalysis.RegisterPowerUpReport(this, 0, 0, coinsToSpawn, 0, 0);
    }
    
    protected override string GetDescriptionInternal()
    {
        // The colour tag opens in {min} and closes in {max}, so the markup stays balanced only if
        // the template contains both; a range of 0 to 10 at multiplier 1.5 shows as 0 to 15.
        return Main.LocalizationManager.powerUpGainCoinsDescription.GetLocalizedString()
            .Replace("{min}", $"<color=#{Main.UIManager.TextColorPrice}>{Mathf.CeilToInt(minMaxCoinAmount.x * CurrentLevelMultiplier)}")
            .Replace("{max}", $"{Mathf.CeilToInt(minMaxCoinAmount.y * CurrentLevelMultiplier)}</color>");
    }
    
    public override string GetLevelUpDescription()
    {
        return Main.LocalizationManager.powerUpGainCoinsUpgrade.GetLocalizedString()
            .Replace("{value}", $"<color=#{Main.UIManager.TextColorPrice}>+{addEffectPerLevel * 100}%</color>");
    }
}
