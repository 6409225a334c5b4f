/*
 * Throws a set of physics dice and chips, waits for the dice to come to rest, reads each die's
 * face, and rewards a roll where every die shows the same value. RollDice applies impulses a frame
 * later and raises diceAreRolling; Update then checks every die each frame until all rigidbodies
 * sleep, and EvaluateDice clears the flag and reads the faces. On a match, PresentDice freezes the
 * dice, flies them to presentation anchors, bobs them and returns them before re-enabling physics,
 * while coins, a text popup, screen shake and a sound are triggered. A glass holding an ice cube
 * and an orange slice sways in looping tweens and is shaken on each roll.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

public class DiceManager : MonoBehaviour {
    [SerializeField] private Rigidbody[] dice;
    [SerializeField] private Transform[] dicePresentationPositions;
    [SerializeField] private Transform[] diceStartingPositions;
    [SerializeField] private float force = 10f;
    [SerializeField] private float torque = 10f;

    [SerializeField] private Rigidbody[] chips;
    [SerializeField] private Transform diceFeedbackTextAnchor;

    [SerializeField] private Transform glassContentsParent;
    [SerializeField] private Transform glass;
    [SerializeField] private Transform glassContentIceCube;
    [SerializeField] private Transform glassContentOrangeSlice;
    [SerializeField] private Transform glassContentOrangeSliceHoverParent;
    [SerializeField] private Transform glassContentIceCubeHoverParent;

    [SerializeField] private LocalizedString messageTripleSixes;

    /// <summary>
    /// Raised by RollDice after the impulses and cleared only in EvaluateDice; while true, every
    /// frame checks whether the dice have gone to sleep.
    /// </summary>
    private bool diceAreRolling;

    /// <summary>
    /// Kept so that a new presentation kills the previous one instead of overlapping it.
    /// </summary>
    private Sequence presentDiceSequence;

    [SerializeField] private bool debugPrints = false;

    /// <summary>
    /// Rest poses captured in Start; the OnKill callbacks in ShakeGlassContents snap back to them
    /// whenever a shake is cut short.
    /// </summary>
    private Vector3 iceCubeOriginalPos;
    private Vector3 orangeSliceOriginalPos;
    private Vector3 glassOriginalPos;

    private void OnEnable() {
        Main.GameManager.OnGameOverEnter += HandleGameOverEnter;
        Main.GameManager.OnResetGameEnter += HandleResetGameEnter;
    }

    private void OnDisable() {
        Main.GameManager.OnGameOverEnter -= HandleGameOverEnter;
        Main.GameManager.OnResetGameEnter -= HandleResetGameEnter;
    }

    private void HandleGameOverEnter() {

    }

    private void HandleResetGameEnter() {

    }

    private void Start() {
        iceCubeOriginalPos = glassContentIceCube.localPosition;
        orangeSliceOriginalPos = glassContentOrangeSlice.localPosition;
        glassOriginalPos = glass.localPosition;

        float x = glassContentIceCubeHoverParent.localRotation.eulerAngles.x;
        float y = glassContentIceCubeHoverParent.localRotation.eulerAngles.y;
        float z = glassContentIceCubeHoverParent.localRotation.eulerAngles.z;

        // A loop count of -1 repeats forever, and Yoyo reverses each pass, so the slice parent
        // rocks 10 degrees in z about once a second while the ice parent drifts 0.1 in local z.
        glassContentOrangeSliceHoverParent.DOLocalRotate(new Vector3(x, y, z + 10f), 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        glassContentIceCubeHoverParent.DOLocalMoveZ(glassContentIceCubeHoverParent.localPosition.z + 0.1f, 0.9f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    void Update() {
        CheckIfDiceStillRolling();
    }

    /// <summary>
    /// Checks if all dice have stopped rolling.
    /// </summary>
    private void CheckIfDiceStillRolling() {
        // One awake die is enough to postpone evaluation. In GameOver or NoGameSession,
        // EvaluateDice returns before clearing the flag, so this check keeps running each frame
        // until the state changes.
        if (diceAreRolling) {
            int diceStillMovingCount = 0;
            foreach (var die in dice) {
                if (!die.IsSleeping()) diceStillMovingCount++;
            }
            if (diceStillMovingCount == 0) {
                EvaluateDice();
            }
        }
    }

    /// <summary>
    /// Shake the glass contents.
    /// </summary>
    /// <param name="strength">Strength factor.</param>
    public void ShakeGlassContents(float strength) {
        // The whole shake is skipped when the glass animation setting is off.
        if (!Main.UIFeedbackManager.glassAnimation) return;

        // Killing first runs each earlier tween's OnKill, which resets that object to its rest
        // pose, so repeated shakes never stack their offsets.
        DOTween.Kill(glassContentsParent);
        DOTween.Kill(glassContentIceCube);
        DOTween.Kill(glassContentOrangeSlice);
        DOTween.Kill(glass);

        // Every offset scales linearly with strength; for example strength 0.5 gives a 2-degree x
        // shake and a -0.05 x punch of the glass.
        glassContentsParent.DOShakeRotation(duration: 1f, strength: new Vector3(4f, 0f, 0f) * strength, vibrato: 5, randomness: 0f).OnKill(() => glassContentsParent.localRotation = Quaternion.identity);
        glass.DOPunchPosition(new Vector3(-0.1f, 0f, 0f) * strength, duration: 0.2f, vibrato: 2).OnKill(() => glass.localPosition = glassOriginalPos);
        glassContentIceCube.DOPunchPosition(new Vector3(0f, -0.2f, -0.2f) * strength, duration: 0.5f, vibrato: 4).OnKill(() => glassContentIceCube.localPosition = iceCubeOriginalPos);
        glassContentOrangeSlice.DOPunchPosition(new Vector3(0f, 0.1f, 0f) * strength, duration: 1.2f, vibrato: 5).OnKill(() => glassContentOrangeSlice.localPosition = orangeSliceOriginalPos);
    }

    /// <summary>
    /// Rolls the dice with given strength.
    /// </summary>
    /// <param name="strength">Strength to roll with.</param>
    public void RollDice(Vector3 strength) {
        // The roll is scheduled through Timing.InvokeNextFrame rather than applied in this call,
        // and the glass shake below is scheduled with a second InvokeNextFrame inside it.
        Timing.InvokeNextFrame(() => {
            // While tutorial progress is below 8 turns played, the given strength is replaced by a
            // fixed gentle push of 0.3 toward -z.
            if (Main.SaveGameManager.TutorialProgress.turnsPlayed < 8) {
                strength = Vector3.back * 0.3f;
            }

            Timing.InvokeNextFrame(() => ShakeGlassContents(Random.Range(0.1f, 0.5f)));

            // With dice animation off, no force is applied and diceAreRolling stays false, so no
            // evaluation or reward follows; the glass shake is still scheduled.
            if (!Main.UIFeedbackManager.diceAnimation) {
                return;
            }

            if (debugPrints) Debug.Log("Rolling dice with strength: " + strength);
            foreach (var die in dice) {
                // Impulse is force times strength, e.g. force 10 and strength (0, 0, -0.3) give
                // (0, 0, -3); torque has a random direction, scaled by torque and strength
                // magnitude.
                die.AddForce(force * strength, ForceMode.Impulse);
                die.AddTorque(Random.insideUnitSphere * torque * strength.magnitude, ForceMode.Impulse);
            }
            // Chips get their own random push of 2 to 5 toward -z and random torque, whatever
            // strength was passed.
            foreach (var chip in chips) {
                chip.AddForce(Vector3.back * Random.Range(2f, 5f), ForceMode.Impulse);
                chip.AddTorque(Random.insideUnitSphere * torque * Random.Range(0.5f, 2f), ForceMode.Impulse);
            }
            diceAreRolling = true;
        });
    }

    /// <summary>
    /// Rolls the dice with given strength.
    /// </summary>
    /// <param name="strength">Strength to roll with.</param>
    public void RollDice(float strength) {
        // A scalar s becomes (0, 0, -s), a throw along -z; for example 2 gives (0, 0, -2).
        RollDice(new Vector3(0f, 0f, -strength));
    }

    /// <summary>
    /// Move dice to a position where player can read their value.
    /// </summary>
    private void PresentDice() {
        // Timeline: die i flies out at i × 0.1 s for 0.3 s, starts its return at 2 s + i × 0.1,
        // and gets physics back at 2.5 s + i × 0.1; for i = 2 that is out at 0.2 s, back at 2.2 s,
        // physics at 2.7 s.
        float moveDurationToPresentationPosition = 0.3f;
        float floatDuration = 3f;
        float delayBeforeNextDie = 0.1f;
        float easeOvershoot = 1.05f; // for some reason ease overshoot parameter seems to be disproportionally stronger when lower values are used for overshoot (e.g. 1.1f)

        if (presentDiceSequence != null) presentDiceSequence.Kill();
        presentDiceSequence = DOTween.Sequence();
        for (int i = 0; i < dice.Length; i++) {
            // Kinematic while tweening so gravity and collisions do not fight the moves; the
            // callbacks at the end turn physics back on.
            dice[i].isKinematic = true;
            Transform thisDie = dice[i].transform;
            // Both anchor arrays are indexed by die, so each needs at least as many entries as
            // there are dice.
            Vector3 targetPos = dicePresentationPositions[i].position;
            Quaternion targetRot = dicePresentationPositions[i].rotation;
            presentDiceSequence.Insert(i * delayBeforeNextDie, thisDie.DOMove(targetPos, moveDurationToPresentationPosition).SetEase(Ease.OutBack, easeOvershoot));
        }
        for (int i = 0; i < dice.Length; i++) {
            Transform thisDie = dice[i].transform;
            // Each bob starts within 0.1 s either side of 0.3 s and lifts for 3/7 s times 0.9 to
            // 1.1 (about 0.39 to 0.47 s); six yoyo loops end back at zero offset.
            presentDiceSequence.Insert(moveDurationToPresentationPosition - Random.Range(0.1f, -0.1f), thisDie.DOBlendableMoveBy(Vector3.up * 0.1f, floatDuration / 7f * Random.Range(0.9f, 1.1f)).SetLoops(6, LoopType.Yoyo).SetEase(Ease.InOutSine));
        }

        // Adds 3 s after the current end of the sequence; the return steps below are inserted at
        // absolute times from 2 s, so they begin while the dice are still bobbing.
        presentDiceSequence.AppendInterval(floatDuration);

        for (int i = 0; i < dice.Length; i++) {
            Transform thisDie = dice[i].transform;
            Vector3 targetPos = diceStartingPositions[i].position;
            Quaternion targetRot = diceStartingPositions[i].rotation;
            presentDiceSequence.Insert(2f + i * delayBeforeNextDie, thisDie.DOMove(targetPos, moveDurationToPresentationPosition).SetEase(Ease.InOutBack, easeOvershoot));
            presentDiceSequence.Insert(2f + i * delayBeforeNextDie, thisDie.DORotateQuaternion(targetRot, moveDurationToPresentationPosition).SetEase(Ease.InOutBack, easeOvershoot));
            // A copy per pass, because the lambda would otherwise capture the shared loop variable
            // and read its final value when the callback runs.
            int index = i;
            presentDiceSequence.InsertCallback(2.5f + i * delayBeforeNextDie, () => {
                dice[index].isKinematic = false;
            });
        }
    }

    /// <summary>
    /// Evaluate the dice values.
    /// </summary>
    private void EvaluateDice() {
        // Returns in these states without clearing diceAreRolling.
        if (Main.GameManager.CurrentGameState == GameState.GameOver) return;
        if (Main.GameManager.CurrentGameState == GameState.NoGameSession) return;
        if (debugPrints) Debug.Log("Evaluating dice...");

        diceAreRolling = false;

        List<int> rolledDiceSides = new List<int>();

        foreach (Rigidbody die in dice) {
            // Maps each face value to the local axis pointing out of that face; opposite faces (1
            // and 6, 2 and 5, 3 and 4) sum to 7.
            Dictionary<int, Vector3> sideDirections = new Dictionary<int, Vector3>();
            sideDirections.Add(1, die.transform.up);
            sideDirections.Add(2, die.transform.right);
            sideDirections.Add(3, die.transform.forward);
            sideDirections.Add(4, -die.transform.forward);
            sideDirections.Add(5, -die.transform.right);
            sideDirections.Add(6, -die.transform.up);

            int closestSideIndex = 1;
            float closestAngle = float.MaxValue;

            foreach (KeyValuePair<int, Vector3> side in sideDirections) {
                // The face whose axis lies closest to -z counts as rolled, so -z acts as up; a die
                // whose forward points along -z has angle 0 for face 3 and reads 3.
                float angle = Vector3.Angle(side.Value, Vector3.back);
                if (angle < closestAngle) {
                    closestAngle = angle;
                    closestSideIndex = side.Key;
                }
            }

            rolledDiceSides.Add(closestSideIndex);
        }

        if (debugPrints) {
            string rolledSides = "";
            foreach (int side in rolledDiceSides) rolledSides += side.ToString() + ", ";
            Debug.Log("Rolled: " + rolledSides.TrimEnd(',', ' ') + ".");
        }

        bool allOne = rolledDiceSides.TrueForAll(x => x == 1);
        bool allTwo = rolledDiceSides.TrueForAll(x => x == 2);
        bool allThree = rolledDiceSides.TrueForAll(x => x == 3);
        bool allFour = rolledDiceSides.TrueForAll(x => x == 4);
        bool allFive = rolledDiceSides.TrueForAll(x => x == 5);
        bool allSix = rolledDiceSides.TrueForAll(x => x == 6);

        // A roll counts only when every die shows the same value.
        if (allOne || allTwo || allThree || allFour || allFive || allSix) {
            if (debugPrints) Debug.Log("Triples rolled!");
            
            PresentDice();

            if (debugPrints) Debug.Log("Rolled a triples! Triggering special event.");

            // The {value} placeholder is replaced by the shared face, e.g. 4 for a triple four.
            string message = messageTripleSixes.GetLocalizedString().Replace("{value}", rolledDiceSides[0].ToString());
            Timing.InvokeDelayed(() => Main.UIFeedbackManager.SpawnTextPopupWorldSpace(diceFeedbackTextAnchor.position, message, 1.5f, 100, 0f), 0.5f);

            //Screen Shake and coins
            int coinsToSpawn = 0;
            // Coins are three times the face value, e.g. all fours give 12.
            if (allOne) coinsToSpawn = 3;
            else if (allTwo) coinsToSpawn = 6;
            else if (allThree) coinsToSpawn = 9;
            else if (allFour) coinsToSpawn = 12;
            else if (allFive) coinsToSpawn = 15;
            else if (allSix) coinsToSpawn = 18;
            // Coins are scheduled with a 1.5 s argument and the popup with 0.5 s, while the shake,
            // vegetation wiggle, medal wiggle and sound below start at once.
            Timing.InvokeDelayed(() => Main.UIFeedbackManager.SpawnCoinsFromAbove(coinsToSpawn), 1.5f);
            Main.UIFeedbackManager.ScreenShakeNew(Vector3.left * 0.5f, duration: 1f, wiggleVegetationSeparately: false);
            Main.UIFeedbackManager.WiggleVegetation(0.5f, 3f);
            Main.UIFeedbackManager.WiggleMedal();

            Main.AudioManager.PlayEvent(Main.AudioManager.diceRollSuccess, this, 0f);
        }
    }
}
