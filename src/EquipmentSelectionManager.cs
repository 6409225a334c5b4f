/*
 * Runs the equipment pick. On the GameManager's equipment-select event it rebuilds one button per
 * unlocked equipment slot symbol and routes the continue button to HideEquipmentSelectionScreen.
 * Buttons report picks through SelectEquipment and DeselectEquipment, which keep the equipment and
 * button lists in step and cap them at three. Continuing checks the pick, loads it into the
 * spinner wheels and power-ups, and moves the game to a new level or to the upgrade shop with
 * starting coins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class EquipmentSelectionManager : MonoBehaviour
{
    [SerializeField] Transform weaponSelectionScreenParent;
    [SerializeField] LayoutGroup selectionButtonLayoutGroup;
    [SerializeField] EquipmentSelectionButton equipmentButtonPrefab;

    /// <summary>
    /// Minimum number of picks before continuing is allowed.
    /// </summary>
    [SerializeField] int minEquipment = 1;
    [SerializeField] List<Equipment> selectedEquipment = new List<Equipment>();
    /// <summary>
    /// Kept in pick order, so index 0 is the oldest pick and the one dropped when a fourth is
    /// chosen.
    /// </summary>
    [SerializeField] List<EquipmentSelectionButton> selectedEquipmentButtons;

    [SerializeField] LocalizedString messageSelectEquipment;
    [SerializeField] LocalizedString messageSelectThree;
    [SerializeField] LocalizedString messageSelectOneAttack;
    [SerializeField] LocalizedString messageSelected;
    private void Start()
    {
        weaponSelectionScreenParent.gameObject.SetActive(false);
    }

    public void ShowEquipmentSelectionScreen()
    {
        Main.LidManager.CloseEncounterLid();
        Main.LidManager.OpenWheelsLid();
        Main.UIFeedbackManager.PrintMessageToDisplay(messageSelectEquipment.GetLocalizedString(), 70, 0.5f);
        selectedEquipment.Clear();

        // Removes buttons from an earlier showing before the list is rebuilt.
        foreach(EquipmentSelectionButton button in selectionButtonLayoutGroup.GetComponentsInChildren<EquipmentSelectionButton>())
        {
            Destroy(button.gameObject);
        }

        bool firstButtonSelected = false;

        foreach (SlotSymbol slotSymbol in Main.BalancingConfig.AllSlotSymbols)
        {
            // Symbols with unlockFromLevel 0 are always offered; others are offered once the
            // unlock manager lists them.
            if (slotSymbol.unlockFromLevel != 0 && !Main.UnlockManager.unlockedSlotSymbols.Contains(slotSymbol)) continue;

            if (slotSymbol.IsEquipment)
            {
                EquipmentSelectionButton equipmentButton = Instantiate(equipmentButtonPrefab, selectionButtonLayoutGroup.transform);
                equipmentButton.equipment = new Equipment();
                equipmentButton.equipment.DisplayName = slotSymbol.displayNameLocalized.GetLocalizedString();
                equipmentButton.equipment.type = Equipment.Type.SlotSymbol;
                equipmentButton.equipment.slotSymbol = slotSymbol;

                // The first button created gets the EventSystem selection.
                if (!firstButtonSelected && equipmentButton && equipmentButton.buttonComponent)
                {
                    equipmentButton.buttonComponent.Select();
                    firstButtonSelected = true;
                }
            }
        }


        Main.UIFeedbackManager.PrintMessageToTitleDisplay(messageSelectEquipment.GetLocalizedString(), 70f, 0.5f);

        weaponSelectionScreenParent.gameObject.SetActive(true);

        // Continuing leads to the check, which keeps the screen open until the pick is valid.
        Main.ContinueButtonManager.RegisterPointerDownEvent(() => { HideEquipmentSelectionScreen(); });

        Main.ContinueButtonManager.Show();
    }

    public void HideEquipmentSelectionScreen()
    {
        // A pick needs at least minEquipment entries and at least one attack slot symbol; the
        // first check that fails prints its message and the screen stays up.
        bool enoughEquipment = selectedEquipment.Count >= minEquipment;
        bool containsAttacks = selectedEquipment.Any(e => e.type == Equipment.Type.SlotSymbol && e.slotSymbol is SlotSymbolAttack);

        if (!enoughEquipment)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(messageSelectThree.GetLocalizedString(), 70, 0.5f);
        }
        else if(!containsAttacks)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(messageSelectOneAttack.GetLocalizedString(), 70, 0.5f);
        }
        else
        {
            Main.ContinueButtonManager.Hide();
            Main.ContinueButtonManager.DisableButtonInteractivity();

            weaponSelectionScreenParent.gameObject.SetActive(false);

            string selectMessage = messageSelected.GetLocalizedString() + " \n";
            foreach (Equipment equipment in selectedEquipment)
            {
                selectMessage += equipment.DisplayName;
                selectMessage += "\n";
            }
            Main.UIFeedbackManager.PrintMessageToDisplay(selectMessage, 70, 0.5f);

            // Wheel symbols are reset before the picks are added, and the wheels are filled only
            // after all picks are in.
            Main.SpinnerWheelManager.ResetAvailableSymbols();

            foreach (Equipment equipment in selectedEquipment)
            {
                if (equipment.type == Equipment.Type.SlotSymbol)
                {
                    Main.SpinnerWheelManager.AddSlotSymbol(equipment.slotSymbol);
                }
                if (equipment.type == Equipment.Type.PowerUp)
                {
                    // Each power-up is added at the current inventory count.
                    Main.PowerUpsManager.AddPowerUp(equipment.powerUp, Main.PowerUpsManager.PowerUpButtonsInInventory.Count);
                }
            }

            Main.SpinnerWheelManager.PopulateWheelsWithRandomSlotSymbols();

            Main.LidManager.OpenEncounterLid();

            Main.ContinueButtonManager.Hide();

            // A non-endless run at the first encounter goes straight to the new level; every other
            // case opens the upgrade shop with starting coins.
            if (Main.EncounterManager.CurrentEncounterIndex <= 0 && Main.GameManager.CurrentGameMode != GameMode.Endless)
            {
                Main.GameManager.SwitchState(GameState.NewLevel, gameObject);
            }
            else
            {
                Main.GameManager.SwitchState(GameState.UpgradeShop, gameObject);

                // Coins grow with the encounter index and are capped. For example, 2.5 per
                // encounter at index 3 gives 7.5, rounded to 8 before the cap. Endless mode
                // replaces this with a fixed amount.
                int startCoins = Mathf.RoundToInt(Main.BalancingConfig.coinsPerSkippedEncounter * Main.EncounterManager.CurrentEncounterIndex);
                startCoins = Mathf.Min(Main.BalancingConfig.maxStartCoins, startCoins);

                if (Main.GameManager.CurrentGameMode == GameMode.Endless)
                {
                    startCoins = Main.BalancingConfig.startCoinsArena;
                }

                // Coins spawn half a second after the state switch.
                Timing.InvokeDelayed(() => { Main.UIFeedbackManager.SpawnCoins(startCoins); }, 0.5f);
            }
        }
    }

    public void SelectEquipment(EquipmentSelectionButton equipmentButton)
    {
        // A repeated pick of the same button is ignored.
        if (!selectedEquipmentButtons.Contains(equipmentButton))
        {
            selectedEquipment.Add(equipmentButton.equipment);
            selectedEquipmentButtons.Add(equipmentButton);

            Main.UIFeedbackManager.PushLensDistortion();
        }

        // A fourth pick deselects the oldest button, which calls back into DeselectEquipment and
        // brings both lists back to three.
        if (selectedEquipment.Count > 3)
        {
            selectedEquipmentButtons[0].DeselectEquipment();
        }
    }
    /// <summary>
    /// Removes by reference from both lists; a button that is not listed leaves them unchanged.
    /// </summary>
    public void DeselectEquipment(EquipmentSelectionButton equipmentButton)
    {
        if (selectedEquipment.Contains(equipmentButton.equipment))
        {
            selectedEquipment.Remove(equipmentButton.equipment);
        }
        if (selectedEquipmentButtons.Contains(equipmentButton))
        {
            selectedEquipmentButtons.Remove(equipmentButton);
        }
    }

    /// <summary>
    /// Besides building the screen, this closes the coins and health lids and shows the big message
    /// display.
    /// </summary>
    void HandleEquipmentSelectEnter()
    {
        ShowEquipmentSelectionScreen();

        Main.LidManager.CloseCoinsLid();
        Main.LidManager.CloseHealthLid();

        Main.UIFeedbackManager.ShowMessageDisplayBig();
    }

    void HandleEquipmentSelectExit()
    {
        Main.UIFeedbackManager.HideMessageDisplayBig();
    }

    /// <summary>
    /// A reset clears both lists and hides the screen.
    /// </summary>
    void HandleGameResetEnter()
    {
        selectedEquipment.Clear();
        selectedEquipmentButtons.Clear();
        weaponSelectionScreenParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handlers are subscribed only while the component is enabled and only if the GameManager
    /// exists.
    /// </summary>
    private void OnEnable()
    {
        if(Main.GameManager)
        {
            Main.GameManager.OnEquipmentSelectEnter += HandleEquipmentSelectEnter;
            Main.GameManager.OnEquipmentSelectExit += HandleEquipmentSelectExit;
            Main.GameManager.OnResetGameEnter += HandleGameResetEnter;
        }
    }

    private void OnDisable()
    {
        if (Main.GameManager)
        {
            Main.GameManager.OnEquipmentSelectEnter -= HandleEquipmentSelectEnter;
            Main.GameManager.OnEquipmentSelectExit -= HandleEquipmentSelectExit;
            Main.GameManager.OnResetGameEnter -= HandleGameResetEnter;
        }
    }
}
