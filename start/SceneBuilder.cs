using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// Builds the one scene in code, as the scene file would hold it: a GameObject for Main and for
    /// every manager and screen, each serialized field filled (a manager or screen points at its one
    /// instance, any other component gets a blank child carrying it, a prefab an inactive template),
    /// the inspector's handlers wired, and content from data/.
    /// </summary>
    public class SceneBuilder
    {
        static readonly Assembly GameAssembly = typeof(Main).Assembly;

        // Fields that hold prefabs though their names do not say so.
        static readonly HashSet<string> PrefabFields = new HashSet<string> { "newEncounterTitleCard", "newLevelTitleCard" };

        // Components that the scripts fetch with GetComponent on their own object.
        static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
        {
            { typeof(UpgradeShopOption), new[] { typeof(Button) } },
            { typeof(PowerUpButton), new[] { typeof(Button) } },
            { typeof(SlotSymbolInventoryIcon), new[] { typeof(Button) } },
            { typeof(StartStopButton), new[] { typeof(Button), typeof(EventTrigger) } },
            { typeof(SelectablePlaceholder), new[] { typeof(Selectable) } },
            { typeof(UnlockSpinner), new[] { typeof(Button) } },
        };

        // The handlers the scene wires in the inspector: the component's Button onClick to a method.
        static readonly Dictionary<Type, string> ClickHandlers = new Dictionary<Type, string>
        {
            { typeof(LevelSelectButton), "EnterLevel" },
            { typeof(UpgradeShopOption), "Click" },
            { typeof(PowerUpButton), "Execute" },
            { typeof(ModDongle), "Click" },
            { typeof(EquipmentSelectionButton), "Click" },
            { typeof(ModifierManager), "RefundAllModifiers" },
            { typeof(SlotSymbolInventoryIcon), "RemoveSymbolFromInventory" },
            { typeof(TutorialNote), "CloseNote" },
        };

        // The handlers that the scene's EventTrigger on the same button calls when it gains and
        // loses focus (a modifier's module clears the focus itself, so it lets go when the pointer
        // leaves it).
        static readonly Dictionary<Type, (EventTriggerType id, string method)[]> TriggerHandlers = new Dictionary<Type, (EventTriggerType, string)[]>
        {
            { typeof(EquipmentSelectionButton), new[] { (EventTriggerType.Select, "Select") } },
            { typeof(LevelSelectButton), new[] { (EventTriggerType.Select, "Select") } },
            { typeof(ModDongle), new[] { (EventTriggerType.Select, "SelectDongle"), (EventTriggerType.PointerExit, "Deselect") } },
            { typeof(PowerUpButton), new[] { (EventTriggerType.Select, "SelectButton"), (EventTriggerType.Deselect, "Deselect") } },
            { typeof(SlotSymbolInventoryIcon), new[] { (EventTriggerType.Select, "Select") } },
            { typeof(UnlockSpinner), new[] { (EventTriggerType.Select, "PrintDescription") } },
        };

        // Array lengths that the scene gives; other arrays and lists of components stay empty.
        static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>
        {
            { "SpinnerWheelManager.wheels", 5 },
            { "SpinnerWheel.slotSymbolDisplays", 8 },
            // Three dice, each with its presentation and starting position, and the chips beside them.
            { "DiceManager.dice", 3 }, { "DiceManager.dicePresentationPositions", 3 }, { "DiceManager.diceStartingPositions", 3 }, { "DiceManager.chips", 3 },
            // A note in each group of the tutorial.
            { "TutorialManager.tutorialNotesEquipmentSelection", 1 }, { "TutorialManager.tutorialNotesFirstSpin", 1 }, { "TutorialManager.tutorialNotesSecondSpin", 1 },
            { "TutorialManager.tutorialNotesThirdSpin", 1 }, { "TutorialManager.tutorialNotesUpgradeShop", 1 }, { "TutorialManager.tutorialNotesSymbolInventory", 1 },
            { "TutorialManager.tutorialNotesPowerUpsShop", 1 }, { "TutorialManager.tutorialNotesFirstPowerUpsPhase", 1 }, { "TutorialManager.tutorialNotesModShop", 1 },
        };

        // The managers whose Awake and Start the others rely on come first in the scene, and those
        // whose state-change handlers must run before others' (UpgradeShopManager builds the shop's
        // offers before SaveGameManager saves them, the audio buses exist before the settings set
        // their volumes, EndlessModeManager reads the encounter index before EncounterManager
        // advances it).
        static readonly Type[] First = { typeof(Main), typeof(GameManager), typeof(UpgradeShopManager), typeof(SaveGameManager), typeof(AudioManager), typeof(SettingsManager), typeof(BalancingManager), typeof(LocalizationManager), typeof(EndlessModeManager) };

        // Arrays whose objects stand around a drum, each turned this many degrees about X from the
        // last (a wheel's displays: the Nth faces the camera when the wheel stands at -N steps).
        static readonly Dictionary<string, float> AroundX = new Dictionary<string, float> { { "SpinnerWheel.slotSymbolDisplays", 45f } };

        // Blank objects that the scene fills with children the code looks for.
        static readonly Dictionary<string, (Type type, int count)> Children = new Dictionary<string, (Type, int)>
        {
            { "LightBulbManager.lightBulbsParent", (typeof(SpriteRenderer), 4) },
        };

        // Where the scene nests one field's object under another's ("Type.field": another script's),
        // and which start hidden.
        static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
        {
            { "InGameConsole.consoleOutputText", "consoleObject" },
            { "TutorialNote.textComponent", "animationParent" },
            { "CheatManager.labelsLayoutGroup", "labelsParent" },
            { "UIManager.safetyDialogueConfirmButton", "safetyDialogue" },
            { "UIManager.safetyDialogueCancelButton", "safetyDialogue" },
            { "UIManager.safetyDialogueMessage", "safetyDialogue" },
            { "EquipmentSelectionManager.selectionButtonLayoutGroup", "weaponSelectionScreenParent" },
            { "UpgradeShopOption.cardPrice", "priceParent" },
            { "SpinnerWheel.slotSymbolDisplays", "wheelTransform" },
            { "StoryBeatManager.storyTextDisplay", "displayParent" },
            { "StoryBeatManager.illustrationDisplay", "displayParent" },
            { "VersionDisplay.versionText", "StartMenuUGUI.rootTransform" },
            { "VersionDisplay.versionTextSettings", "SettingsMenuUGUI.rootTransform" },
            { "PowerUpsManager.powerUpsCanvasGroup", "powerUpBarTransform" },
            { "PowerUpsManager.powerUpsParentGroup", "powerUpsCanvasGroup" },
            // The mod shop's panel sits in the mod shop screen, its contents under the panel's CanvasGroup.
            { "ModifierManager.shopDisplay", "ModMenuUGUI.rootTransform" },
            { "ModifierManager.modCoinDisplay", "shopDisplay" },
            { "ModifierManager.modCoinCostDisplay", "shopDisplay" },
            { "ModifierManager.descriptionDisplay", "shopDisplay" },
            { "ModifierManager.dongleGrid", "shopDisplay" },
            { "ModifierManager.refundButton", "shopDisplay" },
            // Each settings control under its tab's content, which the tab toggles show one at a time.
            { "SettingsMenuUGUI.languageDropdown", "tabContentGame" }, { "SettingsMenuUGUI.toggleShowTutorialsAgain", "tabContentGame" },
            { "SettingsMenuUGUI.buttonResetSettings", "tabContentGame" }, { "SettingsMenuUGUI.buttonDeleteProgress", "tabContentGame" },
            { "SettingsMenuUGUI.qualityDropdown", "tabContentVideo" }, { "SettingsMenuUGUI.toggleCameraMotion", "tabContentVideo" },
            { "SettingsMenuUGUI.sliderScreenshake", "tabContentVideo" }, { "SettingsMenuUGUI.sliderVolumeMusic", "tabContentAudio" },
            { "SettingsMenuUGUI.sliderVolumeSFX", "tabContentAudio" }, { "SettingsMenuUGUI.sliderVolumeAmbience", "tabContentAudio" },
            { "SettingsMenuUGUI.buttonOpenLogLocation", "tabContentDebug" },
            // Buttons that the code shows and hides through their parent.
            { "SkillCheckManager.skillCheckButtonComponent", "skillCheckButtonParent" },
            { "SpinnerWheel.nudgeButtonUp", "nudgeModeCanvasGroup" }, { "SpinnerWheel.nudgeButtonDown", "nudgeModeCanvasGroup" },
            { "SpinnerWheel.currentNudgesDisplay", "nudgeModeCanvasGroup" },
            { "SpinnerWheelManager.slotsInventoryLayoutGroup", "slotsInventoryParent" },
            { "ContinueButtonManager.buttonComponent", "animationParent" },
        };
        // Components that the scene puts on the object of another field ("": the script's own object).
        static readonly Dictionary<string, string> SameObject = new Dictionary<string, string>
        {
            { "TextPopup.textAnimator", "textObject" },
            { "StartStopButton.buttonComponent", "" },
            { "StartStopButton.eventTrigger", "" },
            { "StartStopButton.canvasGroup", "" },
            { "UIMenuButton.buttonComponent", "" },
            { "ContinueButtonManager.canvasGroup", "buttonComponent" },
            { "ModifierManager.modShopCanvasGroup", "shopDisplay" },
            { "SpinnerWheelManager.slotsInventoryCanvasGroup", "slotsInventoryParent" },
            { "EndlessModeManager.endlessModeButtonStartMenu", "StartMenuUGUI.m_EndlessModeButton" },
            { "EndlessModeManager.endlessModeButtonPauseMenu", "PauseScreenUGui.m_EndlessModeButton" },
        };
        static readonly HashSet<string> Inactive = new HashSet<string> { "InGameConsole.consoleObject", "UIManager.safetyDialogue",
            "StartSequenceManager.textSlots", "StartSequenceManager.textAnd", "StartSequenceManager.textDaggers", "StartSequenceManager.textSubtitle" };
        // Texts that the scene writes into its text objects, each shown by a typewriter on it (the
        // title's words are placeholders).
        static readonly Dictionary<string, string> TypedTexts = new Dictionary<string, string>
        {
            { "StartSequenceManager.textSlots", "Title" }, { "StartSequenceManager.textAnd", "and" },
            { "StartSequenceManager.textDaggers", "Placeholder" }, { "StartSequenceManager.textSubtitle", "Subtitle placeholder" },
        };
        // Fields that the scene leaves empty (a toggle in no group).
        static readonly HashSet<string> Empty = new HashSet<string> { "Toggle.m_Group" };
        // Fields whose object the scene gives a component (a lock icon's image, a note's button).
        static readonly Dictionary<string, Type> Carrying = new Dictionary<string, Type> { { "ProgressIcon.lockIcon", typeof(Image) }, { "TutorialNote.animationParent", typeof(Button) } };

        readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();
        readonly HashSet<Component> wired = new HashSet<Component>();
        public readonly List<Component> Built = new List<Component>();
        public readonly Dictionary<string, InputAction> Actions = new Dictionary<string, InputAction>();
        public DataLoader Data { get; private set; }
        public GameObject Root { get; private set; }
        GameObject prefabs;

        public static bool IsSceneType(Type t)
        {
            if (t.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly != GameAssembly) return false;
            return t == typeof(Main) || t.Name.EndsWith("Manager") || typeof(UIScreenUGUI).IsAssignableFrom(t)
                || t == typeof(StartStopButton) || t == typeof(PlayerInventory) || t == typeof(PlayerSpawnPosition)
                || t == typeof(InGameConsole) || t == typeof(VersionDisplay);
        }

        public void Build(string dataPath)
        {
            Root = new GameObject("Scene");
            Root.SetActive(false);
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            foreach (var type in GameAssembly.GetTypes().Where(IsSceneType).OrderBy(t => Array.IndexOf(First, t) is var i && i >= 0 ? i : First.Length).ThenBy(t => t.Name))
            {
                var go = new GameObject(type.Name);
                go.transform.SetParent(Root.transform, false);
                singletons[type] = AddWithCompanions(go, type);
            }
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.SetParent(Root.transform, false);
            camera.AddComponent<Camera>();
            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.transform.SetParent(Root.transform, false);
            terrain.terrainData = new TerrainData { terrainLayers = new[] { new TerrainLayer(), new TerrainLayer(), new TerrainLayer(), new TerrainLayer() } };
            var eventSystem = new GameObject("EventSystem");
            eventSystem.transform.SetParent(Root.transform, false);
            eventSystem.AddComponent<EventSystem>();

            Data = new DataLoader(this, dataPath);
            Data.Load();

            foreach (var component in singletons.Values.ToList()) Wire(component, 0);
            Data.ApplyScene(Built);
            Root.SetActive(true);
        }

        public Component AddWithCompanions(GameObject go, Type type)
        {
            if (Companions.TryGetValue(type, out var companions))
                foreach (var t in companions) if (go.GetComponent(t) == null) go.AddComponent(t);
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        /// <summary>
        /// A template built as a prefab would be: inactive, outside the scene, fully wired.
        /// </summary>
        public Component MakeTemplate(Type type, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs.transform, false);
            var component = AddWithCompanions(go, type);
            Wire(component, 0);
            return component;
        }

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
                }
            }
        }

        /// <summary>
        /// Fills every serialized field that the scene would fill and that data has not set.
        /// </summary>
        public void Wire(Component component, int depth)
        {
            if (!wired.Add(component)) return;
            Built.Add(component);
            var type = component.GetType();
            var owner = component.transform;
            // A screen keeps its contents under its root, which it shows and hides.
            var rootField = type.GetField("rootTransform", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (rootField != null && rootField.GetValue(component) == null)
            {
                var root = Blank("rootTransform", owner, typeof(RectTransform));
                rootField.SetValue(component, root.transform);
                owner = root.transform;
            }
            foreach (var field in SerializedFields(type))
            {
                if (field == rootField) continue;
                string key = type.Name + "." + field.Name;
                var parent = owner;
                if (Parents.TryGetValue(key, out var parentField))
                {
                    var holderField = type.GetField(parentField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var holder = parentField.Contains('.') ? OtherField(parentField) : holderField.GetValue(component);
                    // A parent declared after its child is made first.
                    if (holder as Object == null) holderField.SetValue(component, holder = Fill(holderField, holderField.FieldType, null, owner, type, depth));
                    parent = holder is GameObject g ? g.transform : ((Component)holder).transform;
                }
                var current = field.GetValue(component);
                if (SameObject.TryGetValue(key, out var sameField) && current == null)
                {
                    var other = sameField == "" ? component : sameField.Contains('.') ? OtherField(sameField) : (Component)type.GetField(sameField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(component);
                    current = AddWithCompanions(other.gameObject, field.FieldType);
                    field.SetValue(component, current);
                    if (field.FieldType.Assembly == GameAssembly) Wire((Component)current, depth + 1);
                }
                var value = Fill(field, field.FieldType, current, parent, type, depth);
                if (!ReferenceEquals(value, current)) field.SetValue(component, value);
                if (Inactive.Contains(key)) (value is GameObject go ? go : ((Component)value).gameObject).SetActive(false);
                if (TypedTexts.TryGetValue(key, out var typed)) { ((TMPro.TMP_Text)value).text = typed; ((Component)value).gameObject.AddComponent<Febucci.UI.TypewriterByCharacter>(); }
            }
            if (!ClickHandlers.TryGetValue(type, out var method) & !TriggerHandlers.TryGetValue(type, out var entries)) return;
            var button = SerializedFields(type).Where(f => f.FieldType == typeof(Button)).Select(f => f.GetValue(component) as Button).FirstOrDefault(b => b != null)
                ?? component.GetComponentInChildren<Button>(true);
            if (method != null) button.onClick.AddListener(() => Handler(component, method));
            if (entries != null)
            {
                var trigger = button.GetComponent<EventTrigger>() ?? button.gameObject.AddComponent<EventTrigger>();
                foreach (var (id, name) in entries)
                {
                    var entry = new EventTrigger.Entry { eventID = id };
                    entry.callback.AddListener(_ => Handler(component, name));
                    trigger.triggers.Add(entry);
                }
            }
        }

        static void Handler(Component component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(component, null);

        // "Type.field": that field of another script of the scene, which is wired first.
        public Component OtherField(string path)
        {
            var parts = path.Split('.');
            var owner = singletons[GameAssembly.GetType(parts[0])];
            Wire(owner, 0);
            return (Component)owner.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        object Fill(FieldInfo field, Type fieldType, object current, Transform owner, Type ownerType, int depth)
        {
            string key = ownerType.Name + "." + field.Name;
            if (Empty.Contains(key)) return current;
            if (fieldType == typeof(string)) return current ?? "";
            if (fieldType == typeof(LocalizedString))
                return current is LocalizedString ls && !ls.IsEmpty ? current : new LocalizedString(ownerType.Name, field.Name);
            if (fieldType == typeof(EventReference))
                return ((EventReference)current).IsNull ? new EventReference { Path = "event:/" + ownerType.Name + "/" + field.Name } : current;
            if (fieldType == typeof(InputActionReference))
            {
                if (current != null) return current;
                var action = new InputAction(field.Name);
                Actions[field.Name] = action;
                return InputActionReference.Create(action);
            }
            if (fieldType.IsArray)
            {
                var element = fieldType.GetElementType();
                var array = current as Array;
                if (array != null && array.Length > 0) return current;
                int length = typeof(Component).IsAssignableFrom(element) || element == typeof(GameObject) ? ArrayLengths.GetValueOrDefault(key) : 0;
                array = Array.CreateInstance(element, length);
                for (int i = 0; i < length; i++) array.SetValue(FillObject(field.Name + i, element, owner, depth), i);
                if (AroundX.TryGetValue(key, out var step))
                    for (int i = 0; i < length; i++) ((Component)array.GetValue(i)).transform.localRotation = Quaternion.Euler(i * step, 0, 0);
                return array;
            }
            if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                return current ?? System.Activator.CreateInstance(fieldType);
            if (typeof(Object).IsAssignableFrom(fieldType))
            {
                if (current as Object != null) return current;
                if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || PrefabFields.Contains(field.Name))
                {
                    if (fieldType == typeof(GameObject)) return MakeTemplate(typeof(Transform), field.Name).gameObject;
                    return typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract ? MakeTemplate(fieldType, field.Name) : null;
                }
                return FillObject(field.Name, fieldType, owner, depth, key);
            }
            if (current == null && fieldType.IsClass && fieldType.GetCustomAttribute<SerializableAttribute>() != null && fieldType.GetConstructor(Type.EmptyTypes) != null)
                return System.Activator.CreateInstance(fieldType);
            return current;
        }

        object FillObject(string name, Type type, Transform owner, int depth, string key = null)
        {
            var single = Singleton(type, name);
            if (single != null) return single;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Data.Find(type, name);
            if (type == typeof(GameObject)) return Blank(name, owner, key != null ? Carrying.GetValueOrDefault(key) : null);
            if (typeof(Component).IsAssignableFrom(type))
            {
                // An abstract field type (LayoutGroup, Renderer...) gets the first concrete kind.
                if (type.IsAbstract) type = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault();
                if (type == null || depth > 4) return null;
                var component = Blank(name, owner, type).GetComponent(type);
                if (key != null && Carrying.TryGetValue(key, out var carried)) AddWithCompanions(component.gameObject, carried);
                if (key != null && Children.TryGetValue(key, out var child))
                    for (int i = 0; i < child.count; i++) Blank(name + i, component.transform, child.type);
                Wire(component, depth + 1);
                return component;
            }
            return Placeholder(type, name);
        }

        /// <summary>
        /// Sprites, materials, textures and the other assets: a blank placeholder of that name.
        /// </summary>
        public static Object Placeholder(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(4, 4, TextureFormat.RGBA32, false), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            else if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null) asset = (Object)System.Activator.CreateInstance(type, true);
            else return null;
            asset.name = name;
            return asset;
        }

        Component Singleton(Type type, string name)
        {
            var matches = singletons.Where(s => type.IsAssignableFrom(s.Key)).Select(s => s.Value).ToList();
            if (matches.Count == 1) return matches[0];
            if (matches.Count == 0 || type == typeof(MonoBehaviour) || type == typeof(Component) || type == typeof(Behaviour)) return null;
            // Several screens share a base type: the field's name tells which one.
            string stem = name.Replace("Screen", "").Replace("Menu", "").ToLowerInvariant();
            return matches.FirstOrDefault(m => m.GetType().Name.ToLowerInvariant().StartsWith(stem));
        }

        GameObject Blank(string name, Transform parent, Type component)
        {
            var go = component == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, false);
            if (component != null && component != typeof(Transform) && component != typeof(RectTransform)) AddWithCompanions(go, component);
            return go;
        }

        public T Get<T>() where T : Component => (T)singletons[typeof(T)];
    }
}
