/*
 * Holds one passive effect, picked by the Type enum in the inspector. Executing it does nothing.
 * Instead, each level-up adds one increment of the chosen effect to the shared MultiplierManager,
 * HealthManager or SpinnerWheelManager. ResetLevelInternally removes the effect with the matching
 * reset or decrease call. One description builder serves both the plain and the upgrade text: it
 * scales the per-level value by the current level, at least 1, and adds a leading "+" for
 * upgrades.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[CreateAssetMenu(fileName = "Power Up Passive", menuName = "Slots/Power Ups/Passive")]
public class PowerUpPassive : PowerUp
{
	[SerializeField, UsedImplicitly] private string powerUpType = "Passive Multiplier";
	/// <summary>
	/// Picks the branch taken in OnLevelUp, ResetLevelInternally and the description. Each branch
	/// reads only its own fields.
	/// </summary>
	[SerializeField] private Type type;
	/// <summary>
	/// Added once per level for the four multiplier types. The description shows multiplier × level
	/// × 100 as a percentage, so 0.1 at level 3 shows 30%.
	/// </summary>
	[SerializeField] private float multiplier;
	/// <summary>
	/// Both lifesteal values are added per level for Vampirism, but the description shows only the
	/// physical one.
	/// </summary>
	[SerializeField] private float additionalLifestealPhyiscal;
	[SerializeField] private float additionalLifestealMagical;
	[SerializeField] private float healPerTurn;
	[SerializeField] private float shieldBonus;

	// Exclusive to the passive with the type: Increase Max Health
	[SerializeField] private float additionalHealth;

	// Exclusive to the passive with the type: Revive
	[SerializeField] private int grantRevives = 1;

	// Exclusive to the passive with the type: IncreaseMaxHealth
	[SerializeField] private bool healFully = true;

	/// <summary>
	/// Bounty's rate and cap for the first level. The two fields below are added on each later
	/// level.
	/// </summary>
	[SerializeField] private float coinsPerDamage = 0.1f;
	[SerializeField] private int maxCoins = 1;

	[SerializeField] private float addCoinsPerLevel = 0.1f;
	[SerializeField] private int incrMaxCoinsPerLevel = 1;

	/// <summary>
	/// Added once per level for WheelSpeed. A negative value prints its own minus sign in the
	/// description.
	/// </summary>
	[SerializeField] private float wheelSpeedMultiplier = -0.1f;

	public Type PowerUpType => type;
	public float Multiplier => multiplier;

	private void SuppressWarning()
	{
		if (powerUpType == string.Empty)
			powerUpType = string.Empty;
	}

	protected override void ExecuteInternally()
	{
		// passive power ups are set in OnLevelUp
	}

	/// <summary>
	/// Each call adds one more increment of the effect, so repeated calls stack in the shared
	/// managers.
	/// </summary>
	protected override void OnLevelUp()
	{
		switch (type)
		{
			case Type.AttackMultiplierPhysical:
				Main.MultiplierManager.AddToMultiplierPhysical(multiplier);
				break;
			case Type.AttackMultiplierMagical:
				Main.MultiplierManager.AddToMultiplierMagical(multiplier);
				break;
			case Type.HealMultiplier:
				Main.MultiplierManager.AddToMultiplierHeal(multiplier);
				break;
			case Type.CoinMultiplier:
				Main.MultiplierManager.AddToMultiplierCoins(multiplier);
				break;
			case Type.Vampirism:
				Main.MultiplierManager.AddToLifeStealPhysical(additionalLifestealPhyiscal);
				Main.MultiplierManager.AddToLifeStealMagical(additionalLifestealMagical);
				break;
			case Type.AutoHeal:
				Main.MultiplierManager.AddToAutoHealPerTurn(healPerTurn);
				break;
			case Type.Revive:
				Main.MultiplierManager.AddToAdditionalRevives(grantRevives);
				break;
			case Type.IncreaseMaxHealth:
				// With healFully set, every level of this type also restores health to the new
				// maximum.
				Main.HealthManager.IncreaseMaxHealth(additionalHealth);
				if (healFully)
				{
					Main.HealthManager.HealFully();
				}
				break;
			case Type.UnlockWheel:
				// Adds one wheel per level and then calls UpdateUnlockedWheels, as the reset
				// branch also does after clearing.
				Main.MultiplierManager.AddToAdditionalWheelsToUnlock(1);
				Main.SpinnerWheelManager.UpdateUnlockedWheels();
				break;
			case Type.CritRespin:
				Main.MultiplierManager.AddToCriticalRespin(1);
				break;
			case Type.Bounty:
			{
				// On first level: grant rewards for lowest setting, then increase with each level;
				float coins = coinsPerDamage;
				int max = maxCoins;
				// A call made while CurrentLevel is 0 grants the base rate and cap. Later calls
				// add only the increments. With the defaults that is 0.1 and a cap of 1, then +0.1
				// and +1 per level.
				if (CurrentLevel > 0)
				{
					coins = addCoinsPerLevel;
					max = incrMaxCoinsPerLevel;
				}
				
				Main.MultiplierManager.AddToCoinsPerDamageDealt(coins, max);
				break;
			}
			case Type.WheelSpeed:
				Main.MultiplierManager.AddToWheelSpeedModifier(wheelSpeedMultiplier);
				break;
			case Type.ShieldBonus:
				Main.MultiplierManager.AddToMultiplierShield(shieldBonus);
				break;
		}
	}

	/// <summary>
	/// Most types clear the whole manager value rather than subtracting this asset's share.
	/// IncreaseMaxHealth subtracts additionalHealth × CurrentLevel, so additionalHealth 20 at level
	/// 3 removes 60. That needs CurrentLevel to still hold the owned level when this runs. Health
	/// gained from HealFully is not undone.
	/// </summary>
	protected override void ResetLevelInternally()
	{
		switch (type)
		{
			case Type.AttackMultiplierPhysical:
				Main.MultiplierManager.ResetMultiplierPhysical();
				break;
			case Type.AttackMultiplierMagical:
				Main.MultiplierManager.ResetMultiplierMagical();
				break;
			case Type.HealMultiplier:
				Main.MultiplierManager.ResetMultiplierHeal();
				break;
			case Type.CoinMultiplier:
				Main.MultiplierManager.ResetMultiplierCoins();
				break;
			case Type.Vampirism:
				Main.MultiplierManager.ResetLifeStealPhysical();
				Main.MultiplierManager.ResetLifeStealMagical();
				break;
			case Type.AutoHeal:
				Main.MultiplierManager.ResetAutoHealPerTurn();
				break;
			case Type.Revive:
				Main.MultiplierManager.ResetAdditionalRevives();
				break;
			case Type.IncreaseMaxHealth:
				// reset health
				Main.HealthManager.DecreaseMaxHealth(additionalHealth * CurrentLevel);
				break;
			case Type.UnlockWheel:
				Main.MultiplierManager.ResetAdditionalWheelsToUnlock();
				// Refreshes the wheels after the unlock count is cleared, mirroring the level-up
				// branch.
				Main.SpinnerWheelManager.UpdateUnlockedWheels();
				break;
			case Type.CritRespin:
				Main.MultiplierManager.ResetCriticalRespin();
				break;
			case Type.Bounty:
				Main.MultiplierManager.ResetCoinsPerDamageDealt();
				break;
			case Type.WheelSpeed:
				Main.MultiplierManager.ResetWheelSpeedModifier();
				break;
			case Type.ShieldBonus:
				Main.MultiplierManager.ResetMultiplierShield();
				break;
		}
	}

	protected override string GetDescriptionInternal()
	{
		return GetDescriptionUpgradeOrGeneral(false);
	}

	/// <summary>
	/// isUpgrade only adds a "+" before the number. Values use Mathf.Max(1, CurrentLevel), so an
	/// asset at level 0 shows its one-level value.
	/// </summary>
	private string GetDescriptionUpgradeOrGeneral(bool isUpgrade)
	{
		string desc = "";

		String effectPrefix = isUpgrade ? "+" : "";

		switch (type)
		{
			case Type.AttackMultiplierPhysical:
				desc = Main.LocalizationManager.powerUpPassiveAttackPhysical.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorDamagePhysical}>{effectPrefix}{multiplier * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
			case Type.AttackMultiplierMagical:
				desc = Main.LocalizationManager.powerUpPassiveAttackMagical.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorDamageMagical}>{effectPrefix}{multiplier * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
			case Type.HealMultiplier:
				desc = Main.LocalizationManager.powerUpPassiveHeal.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>{effectPrefix}{multiplier * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
			case Type.CoinMultiplier:
				desc = Main.LocalizationManager.powerUpPassiveCoin.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorPrice}>{effectPrefix}{multiplier * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
			case Type.Vampirism:
				desc = Main.LocalizationManager.powerUpPassiveVampirism.GetLocalizedString();
				// Only the physical lifesteal is shown: 0.05 at level 2 shows 10%.
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorLifeSteal}>{effectPrefix}{(Mathf.Max(1, CurrentLevel) * additionalLifestealPhyiscal) * 100}%</color>");
				break;
			case Type.AutoHeal:
				desc = Main.LocalizationManager.powerUpPassiveAutoHeal.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>{effectPrefix}{healPerTurn * Mathf.Max(1, CurrentLevel)}</color>");
				break;
			// Revive, UnlockWheel and CritRespin return their localized text without any {value}
			// replacement.
			case Type.Revive:
				desc = Main.LocalizationManager.powerUpPassiveRevive.GetLocalizedString();
				break;
			case Type.IncreaseMaxHealth:
				desc = Main.LocalizationManager.powerUpPassiveIncreaseMaxHealth.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>{effectPrefix}{additionalHealth * Mathf.Max(1, CurrentLevel)}</color>");
				break;
			case Type.UnlockWheel:
				desc = Main.LocalizationManager.powerUpPassiveUnlockWheel.GetLocalizedString();
				break;
			case Type.CritRespin:
				desc = Main.LocalizationManager.powerUpPassiveCritRespin.GetLocalizedString();
				break;
			case Type.Bounty:
			{
				desc = Main.LocalizationManager.powerUpPassiveBounty.GetLocalizedString();
				// Shows damage needed per coin at the rate OnLevelUp grants: coinsPerDamage 0.1 gives
				// ceil(10) = 10, and each later level adds addCoinsPerLevel to the rate.
				float coins = Mathf.Ceil(1f / (coinsPerDamage + addCoinsPerLevel * (Mathf.Max(1, CurrentLevel) - 1)));
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorPrice}>{effectPrefix}{coins}</color>");
				int max = maxCoins;
				// The cap shown is maxCoins plus one increment per level after the first, e.g.
				// 1 + 1 * 1 = 2 at level 2.
				max += incrMaxCoinsPerLevel * (Mathf.Max(1, CurrentLevel) - 1);

				desc = desc.Replace("{max}", $"<color=#{Main.UIManager.TextColorPrice}>{max}</color>");
				break;
			}
			case Type.WheelSpeed:
				desc = Main.LocalizationManager.powerUpPassiveWheelSpeed.GetLocalizedString();
				// WheelSpeed ignores effectPrefix and takes its sign from the value. The default
				// -0.1 at level 2 shows -20%, and a positive value gets a "+".
				desc = desc.Replace("{value}",
					$"<color=#{Main.UIManager.TextColorPrice}>{(wheelSpeedMultiplier > 0f ? "+" : "")}{wheelSpeedMultiplier * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
			case Type.ShieldBonus:
				desc = Main.LocalizationManager.powerUpPassiveShieldBonus.GetLocalizedString();
				desc = desc.Replace("{value}", $"<color=#{Main.UIManager.TextColorHeal}>{effectPrefix}{shieldBonus * Mathf.Max(1, CurrentLevel) * 100}%</color>");
				break;
		}
			
		return desc;
	}

	public override string GetLevelUpDescription()
	{
		// Puts the localized upgrade heading first, then the "+"-prefixed effect text after a
		// space.
		return Main.LocalizationManager.powerUpPassiveUpgrade.GetLocalizedString() + " " + GetDescriptionUpgradeOrGeneral(true);
	}

	/// <summary>
	/// Unity stores serialized enum fields as their integer values, so reordering or inserting
	/// members changes the type of existing assets.
	/// </summary>
	public enum Type
	{
		AttackMultiplierPhysical,
		AttackMultiplierMagical,
		HealMultiplier,
		CoinMultiplier,
		Vampirism,
		AutoHeal,
		Revive,
		IncreaseMaxHealth,
		UnlockWheel,
		CritRespin,
		Bounty,
		WheelSpeed,
		ShieldBonus
	}
}
