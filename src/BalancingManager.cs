/*
 * Holds the scene's balancing config and, while enabled, resets the level of every slot symbol and
 * power-up it lists whenever the game manager starts a new game.
 */
using UnityEngine;

public class BalancingManager : MonoBehaviour
{
    [SerializeField]
    private BalancingConfig balancingConfig;

    public BalancingConfig BalancingConfig => balancingConfig;

    public void ResetSlotSymbolsAndPowerUps()
    {
        foreach (SlotSymbol symbol in balancingConfig.AllSlotSymbols)
        {
            symbol.ResetLevel();
        }

        foreach (var powerUp in balancingConfig.AllPowerUps)
        {
            powerUp.ResetLevel();
        }
    }

    /// <summary>
    /// Subscribes only if Main.GameManager exists at enable time; otherwise no reset runs until the
    /// next enable.
    /// </summary>
    private void OnEnable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnStartNewGameEnter += HandleNewGameEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnStartNewGameEnter -= HandleNewGameEnter;
        }
    }

    private void HandleNewGameEnter()
    {
        ResetSlotSymbolsAndPowerUps();
    }
}
