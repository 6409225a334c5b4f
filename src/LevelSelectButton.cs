/*
 * Button for one Level on the level-select screen, keeping its own locked state that only Unlock
 * and Lock change. Hovering prints the level name, and clicking either hands the level to the
 * story beat check or plays a locked sound and message.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class LevelSelectButton : MonoBehaviour {

    [SerializeField] private Level level;
    [SerializeField] private Sprite levelGateLocked;
    [SerializeField] private Sprite levelGateUnlocked;
    [SerializeField] private GameObject demoLockIcon;
    [SerializeField] private SpriteRenderer gateIcon;
    [SerializeField] private GameObject doorGlowIcon;
    [SerializeField] private Transform glow;
    [SerializeField] private Button buttonComponent;
    [SerializeField] private ParticleSystem unlockParticles;
    [SerializeField] public DragPassThrough dragPassThrough;

    [SerializeField] private LocalizedString messageLevelLocked;
    
    /// <summary>
    /// Separate from Level.unlocked and false until Unlock is called.
    /// </summary>
    private bool unlocked;

    public Level Level { get => level; set => level = value; }
    public Button ButtonComponent => buttonComponent;

    // Called by UI EventTrigger at PointerEnter.
    public void Select () {
        Main.AudioManager.PlayEvent(Main.AudioManager.levelSelectButtonHighlight, this);
        Main.UIFeedbackManager.PrintMessageToDisplay(level.displayNameLocalized.GetLocalizedString());
    }

    // Called by Button OnClick.
    public void EnterLevel () {
        if (unlocked) {
            Main.AudioManager.PlayEvent(Main.AudioManager.levelSelectButtonClicked, this);
            // Entering a level goes through the story beat check, which receives this button's
            // level.
            Main.StoryBeatManager.CheckForStoryBeat(Level);
        }
        else {
            Main.AudioManager.PlayEvent(Main.AudioManager.levelSelectButtonLocked, this);
            Main.UIFeedbackManager.PrintMessageToDisplay(messageLevelLocked.GetLocalizedString());
        }
    }

    public void FocusCurrentButton () {
        Main.LevelSelectionManager.FocusCurrentButton();
    }

    public void Unlock () {
        unlocked = true;
        // Emits 10 particles on every call, including repeat unlocks.
        unlockParticles.Emit(10);
        buttonComponent.interactable = true;
        gateIcon.sprite = levelGateUnlocked;
        glow.gameObject.SetActive(true);
    }

    public void Lock () {
        unlocked = false;
        // Stays interactable while locked, so clicks still reach EnterLevel's locked feedback.
        buttonComponent.interactable = true;
        gateIcon.sprite = levelGateLocked;
        glow.gameObject.SetActive(false);
    }
}
