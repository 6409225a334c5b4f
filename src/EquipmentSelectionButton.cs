/*
 * Equipment pairs a type tag with either a slot symbol or a power-up, and EquipmentSelectionButton
 * shows one such entry as a toggle. A click toggles the selection, reports each change to
 * EquipmentSelectionManager and shows or hides the locked-in frame. Select only plays a sound and
 * prints the entry's name and description. Enabling the button clears its selection.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Equipment
{
    public enum Type
    {
        SlotSymbol, PowerUp
    }

    /// <summary>
    /// Decides which of slotSymbol and powerUp the button reads for its icon and description.
    /// </summary>
    public Equipment.Type type;

    public SlotSymbol slotSymbol;
    public PowerUp powerUp;

    public string DisplayName = "Equipment";
}

public class EquipmentSelectionButton : MonoBehaviour, IPointerDownHandler
{
    public Equipment equipment;

    [SerializeField] GameObject lockedInFrame;
    [SerializeField] SpriteRenderer icon;

    [SerializeField] public Button buttonComponent;

    /// <summary>
    /// Local toggle state; the manager can clear it by calling DeselectEquipment when more than
    /// three entries are picked.
    /// </summary>
    bool selected = false;

    private void Start()
    {
        if (equipment.type == Equipment.Type.PowerUp)
        {
            icon.sprite = equipment.powerUp.icon;
        }

        if (equipment.type == Equipment.Type.SlotSymbol)
        {
            icon.sprite = equipment.slotSymbol.Sprite;
        }
    }

    public void Click()
    {
        if (selected)
        {
            DeselectEquipment();
        }
        else
        {
            SelectEquipment();
        }
    }

    public void SelectEquipment()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.equipmentButtonClicked, this);
        // Inside this call the manager may call DeselectEquipment on the oldest selected button.
        Main.EquipmentSelectionManager.SelectEquipment(this);
        lockedInFrame.SetActive(true);
        selected = true;
    }

    public void DeselectEquipment()
    {
        Main.EquipmentSelectionManager.DeselectEquipment(this);
        lockedInFrame.SetActive(false);
        selected = false;
    }

    public void Select()
    {
        Main.AudioManager.PlayEvent(Main.AudioManager.equipmentButtonSelect, this);
        if (equipment.type == Equipment.Type.PowerUp)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(equipment.DisplayName + "\n\n<size=90%>" + equipment.powerUp.GetDescription() + "</size>", 70, 0.5f);
        }
        if (equipment.type == Equipment.Type.SlotSymbol)
        {
            Main.UIFeedbackManager.PrintMessageToDisplay(equipment.DisplayName + "\n\n<size=90%>" + equipment.slotSymbol.GetDescription() + "</size>", 70, 0.5f);
        }
    }

    private void OnEnable()
    {
        // This also removes the entry from the manager's lists, so a re-enabled button starts
        // unselected.
        DeselectEquipment();
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }
}
