using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// What the Unity player does for the game: loads the scene, runs the frames, delivers the
    /// player's input and shows what the screen shows.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Time is counted in fixed frames: Wait(0.5) runs 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public SceneBuilder Scene { get; } = new SceneBuilder();
        // The object that the pointer is over, which it leaves when it moves onto another.
        GameObject pointed;
        public bool Quit => EngineHost.QuitRequested;

        // Windows' file explorer is the stand-in stubs/explorer.exe, built beside the start; the
        // game starts it by its bare name, which Process.Start looks for on PATH.
        static GameHost() => Environment.SetEnvironmentVariable("PATH",
            AppContext.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

        public static string FindDataPath()
        {
            string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            // An empty variable counts as unset.
            if (!string.IsNullOrEmpty(env)) return env;
            return Application.dataPath;
        }

        public GameHost Start()
        {
            EngineHost.Reset();
            Scene.Build(FindDataPath());
            return this;
        }

        public void Wait(float seconds)
        {
            // Always runs at least one frame, even for zero seconds.
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !Quit; i++) EngineHost.Step();
        }

        /// <summary>
        /// Runs one command line; returns what it prints.
        /// </summary>
        public string Run(string line)
        {
            // Splits only at the first space, so button names that contain spaces reach the
            // command whole. A blank line does nothing.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    // Invariant culture reads "0.5" the same under every locale; text that is not
                    // a number throws.
                    Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    return "";
                case "look":
                    return Look();
                case "press":
                    return Press(arg, true);
                case "select":
                    return Press(arg, false);
                case "set":
                    return Set(arg);
                case "interact":
                    return Trigger("interactAction");
                case "click":
                    // Fires the world action and then the UI action, one frame each.
                    return Trigger("clickAction") + Trigger("uiClickAction");
                case "menu":
                    return Trigger("menuAction");
                case "submit":
                    Trigger("uiSubmitAction");
                    // Fires the action, then sends submit to the selection, one frame each.
                    Selected(ExecuteEvents.submitHandler);
                    return "";
                case "cancel":
                    Trigger("uiCancelAction");
                    Selected(ExecuteEvents.cancelHandler);
                    return "";
                case "keys":
                    Keys(arg);
                    return "";
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return $"unknown command: {parts[0]}\n";
            }
        }

        string Trigger(string action)
        {
            if (Scene.Actions.TryGetValue(action, out var inputAction)) inputAction.SimulatePress();
            // The frame runs even when the action is missing, so command timing does not depend on
            // the scene.
            EngineHost.Step();
            return "";
        }

        void Selected<T>(ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            // The event is sent only to a selection that is active and not inside a CanvasGroup
            // that blocks input.
            if (selected != null && selected.activeInHierarchy && Usable(selected))
                ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), handler);
            EngineHost.Step();
        }

        /// <summary>
        /// Legacy key presses, a key a frame; "A+B" holds A while B is pressed.
        /// </summary>
        void Keys(string text)
        {
            foreach (var token in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // "LeftShift+a" holds LeftShift for the one frame in which A goes down. A token
                // without '+' is typed one character a frame: "abc" takes three frames.
                var keys = token.Split('+');
                if (keys.Length > 1)
                {
                    var held = keys.Take(keys.Length - 1).Select(ParseKey).ToList();
                    foreach (var k in held) Input.SimulateKeyHeld(k, true);
                    Input.SimulateKeyDown(ParseKey(keys[^1]));
                    EngineHost.Step();
                    foreach (var k in held) Input.SimulateKeyHeld(k, false);
                    continue;
                }
                foreach (char c in token)
                {
                    Input.SimulateKeyDown(ParseKey(c.ToString()));
                    EngineHost.Step();
                }
            }
        }

        static KeyCode ParseKey(string key)
        {
            // A single digit maps to the top-row key: "5" is Alpha5.
            if (key.Length == 1 && char.IsDigit(key[0])) return KeyCode.Alpha0 + (key[0] - '0');
            // Names match case-insensitively, so "a" is KeyCode.A. An unknown name throws.
            return (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
        }

        public static IEnumerable<GameObject> Visible()
        {
            foreach (var root in EngineHost.RootObjects())
                foreach (var go in Walk(root.transform))
                    yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            // A renderer draws nothing of an object scaled to zero.
            if (!t.gameObject.activeSelf || t.localScale.x == 0f || t.localScale.y == 0f || t.localScale.z == 0f) yield break;
            var group = t.GetComponent<CanvasGroup>();
            // Nothing below a fully transparent group is listed.
            if (group != null && group.alpha <= 0f) yield break;
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (var go in Walk(t.GetChild(i)))
                    yield return go;
        }

        static bool Usable(GameObject go)
        {
            // Any ancestor group that is not interactable or does not block raycasts makes the
            // object unusable.
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts)) return false;
            }
            return true;
        }

        static string Label(GameObject go)
        {
            var text = go.GetComponentInChildren<TMP_Text>();
            return text != null && !string.IsNullOrWhiteSpace(text.text) ? Shown(text) : null;
        }

        static string Shown(TMP_Text text)
        {
            string s = text.GetParsedText() ?? "";
            // Only the characters typed so far are reported, so look sees messages mid-typing as
            // they appear on screen.
            return text.maxVisibleCharacters < s.Length ? s.Substring(0, Math.Max(0, text.maxVisibleCharacters)) : s;
        }

        public string Look()
        {
            var sb = new StringBuilder();
            var cameraForward = Camera.main.transform.forward;
            foreach (var go in Visible())
            {
                foreach (var c in go.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    switch (c)
                    {
                        case Button button:
                            string label = Label(go);
                            sb.AppendLine($"[button] {go.name}{(label != null ? " \"" + label + "\"" : "")}{Disabled(button)}");
                            break;
                        case Slider slider:
                            sb.AppendLine($"[slider] {go.name} {slider.value.ToString(CultureInfo.InvariantCulture)}{Disabled(slider)}");
                            break;
                        case Toggle toggle:
                            sb.AppendLine($"[toggle] {go.name} {(toggle.isOn ? "on" : "off")}{Disabled(toggle)}");
                            break;
                        case TMP_Dropdown dropdown:
                            string option = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
                            sb.AppendLine($"[dropdown] {go.name} \"{option}\"{Disabled(dropdown)}");
                            break;
                        // Text inside a button is skipped, since the button line already carries
                        // it as its label.
                        case TMP_Text text when !string.IsNullOrWhiteSpace(Shown(text)) && go.GetComponentInParent<Button>() == null:
                            sb.AppendLine($"[text] {Shown(text).Replace("\n", " / ")}");
                            break;
                        case Image image:
                            sb.AppendLine($"[image] {(image.sprite != null ? image.sprite.name : go.name)}");
                            break;
                        // A wheel's window shows the face of its drum that is turned to the camera.
                        case SpriteRenderer sprite when sprite.enabled && sprite.sprite != null && Vector3.Dot(go.transform.forward, cameraForward) > 0.75f:
                            sb.AppendLine($"[image] {sprite.sprite.name}");
                            break;
                    }
                }
            }
            return sb.ToString();
        }

        static bool Interactable(Selectable control) => control.IsInteractable() && Usable(control.gameObject);

        static string Disabled(Selectable control) => Interactable(control) ? "" : " (disabled)";

        /// <summary>
        /// Matches by object name or label, ignoring case, in hierarchy order, which is what the
        /// index in press counts.
        /// </summary>
        public List<Button> Buttons(string name) => Visible()
            .SelectMany(go => go.GetComponents<Button>())
            .Where(b => string.Equals(b.gameObject.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Label(b.gameObject), name, StringComparison.OrdinalIgnoreCase))
            .ToList();

        /// <summary>
        /// Moves the pointer and the focus onto the Nth button named NAME and, for a press, clicks it.
        /// </summary>
        string Press(string arg, bool click)
        {
            var parts = arg.Split(' ');
            int n = 1;
            string name = arg;
            // A trailing number is an index only after another word: "Play 2" is the second
            // "Play". A failed TryParse writes 0, hence the reset to 1.
            if (parts.Length > 1 && int.TryParse(parts[^1], out n)) name = string.Join(" ", parts.Take(parts.Length - 1));
            else n = 1;
            var buttons = Buttons(name);
            if (buttons.Count < n) return $"no button '{name}' #{n}\n";
            var target = buttons[n - 1];
            if (!Interactable(target)) return $"button '{name}' is not interactable\n";
            var go = target.gameObject;
            var data = new PointerEventData(EventSystem.current);
            // Enter and exit are sent only when the pointer moves to a different object, as with a
            // real pointer.
            if (pointed != go)
            {
                if (pointed != null) ExecuteEvents.Execute(pointed, data, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                pointed = go;
            }
            EventSystem.current.SetSelectedGameObject(go);
            if (click)
            {
                // Only pointer-down, the EventTrigger's submit and onClick are sent; no pointer-up
                // or click event follows.
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
                go.GetComponent<EventTrigger>()?.OnSubmit(data);
                target.onClick.Invoke();
            }
            EngineHost.Step();
            return "";
        }

        /// <summary>
        /// Sets a visible slider to a number, a toggle on or off, a dropdown to an option's text or
        /// index, through the control itself, so that its onValueChanged runs.
        /// </summary>
        string Set(string arg)
        {
            var parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string name = parts.Length > 0 ? parts[0] : "", value = parts.Length > 1 ? parts[1].Trim() : "";
            // Matches by object name only, not by label, and takes the first in hierarchy order.
            var control = Visible().SelectMany(go => go.GetComponents<Selectable>())
                .FirstOrDefault(c => c is Slider or Toggle or TMP_Dropdown && string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase));
            if (control == null) return $"no control '{name}'\n";
            if (!Interactable(control)) return $"control '{name}' is not interactable\n";
            switch (control)
            {
                // Parsed with the invariant culture, as wait does.
                case Slider slider when float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number):
                    slider.value = number;
                    break;
                case Toggle toggle when value == "on" || value == "off":
                    toggle.isOn = value == "on";
                    break;
                // An option's text is tried first, ignoring case, then a number as an index.
                // FindIndex gives -1 on a miss, which TryParse overwrites.
                case TMP_Dropdown dropdown when dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase)) is var index && (index >= 0 || int.TryParse(value, out index)):
                    dropdown.value = index;
                    break;
                default:
                    return $"no value '{value}' for '{name}'\n";
            }
            EventSystem.current.SetSelectedGameObject(control.gameObject);
            EngineHost.Step();
            return "";
        }
    }
}
