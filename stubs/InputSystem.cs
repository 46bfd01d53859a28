// Stand-in for Unity's Input System package (UnityEngine.InputSystem): devices whose state the host sets, actions, bindings and overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class InputControl
    {
        public string name;
    }

    public class ButtonControl : InputControl
    {
        /// <summary>
        /// isPressed has a setter in this stub so the host can press and release buttons; in the
        /// Input System it is read-only and follows the device's state.
        /// </summary>
        public bool isPressed { get; set; }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode;
    }

    public class Vector2Control : InputControl
    {
        public Vector2 value;
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backspace, Escape, LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();
        public IReadOnlyList<KeyControl> allKeys { get; } = Enum.GetValues<Key>().Skip(1).Select(k => new KeyControl { keyCode = k, name = k.ToString() }).ToList();
        public ButtonControl anyKey => new ButtonControl { isPressed = allKeys.Any(k => k.isPressed) };
        public KeyControl this[Key key] => allKeys.First(k => k.keyCode == key);
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl { name = "leftButton" };
        public ButtonControl rightButton { get; } = new ButtonControl { name = "rightButton" };
        public ButtonControl middleButton { get; } = new ButtonControl { name = "middleButton" };
        public ButtonControl forwardButton { get; } = new ButtonControl { name = "forwardButton" };
        public ButtonControl backButton { get; } = new ButtonControl { name = "backButton" };
        public Vector2Control delta { get; } = new Vector2Control { name = "delta" };
        internal IEnumerable<InputControl> controls => new InputControl[] { leftButton, rightButton, middleButton, forwardButton, backButton, delta };
    }

    public static class InputSystem
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        internal static void Reset()
        {
            enabledActions.Clear();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }

        /// <summary>Raises performed for each enabled button action whose bound control went down since the last frame.</summary>
        internal static void Update()
        {
            foreach (InputAction action in enabledActions.ToList())
            {
                action.Poll();
            }
        }

        /// <summary>The control a path such as "&lt;Keyboard&gt;/w" or "&lt;Mouse&gt;/leftButton" names, case-blind.</summary>
        internal static InputControl FindControl(string path)
        {
            string[] parts = (path ?? "").Split('/');
            if (parts.Length != 2)
            {
                return null;
            }
            if (parts[0].Equals("<Keyboard>", StringComparison.OrdinalIgnoreCase) && Enum.TryParse(parts[1], true, out Key key) && key != Key.None)
            {
                return Keyboard.current[key];
            }
            if (parts[0].Equals("<Mouse>", StringComparison.OrdinalIgnoreCase))
            {
                return Mouse.current.controls.FirstOrDefault(c => c.name.Equals(parts[1], StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        internal static string DisplayString(string path)
        {
            switch (FindControl(path))
            {
                case KeyControl k:
                    return k.keyCode.ToString();
                case ButtonControl b:
                    return b.name.Substring(0, 1).ToUpperInvariant() + "MB";
                case InputControl c:
                    return char.ToUpperInvariant(c.name[0]) + c.name.Substring(1);
                default:
                    return path;
            }
        }
    }

    public static class ReadOnlyArrayExtensions
    {
        public static int IndexOf<TValue>(this IReadOnlyList<TValue> array, Predicate<TValue> predicate)
        {
            for (int i = 0; i < array.Count; i++)
            {
                if (predicate(array[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string name;
        public string path;
        public string overridePath;
        public bool isComposite;
        public bool isPartOfComposite;
        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public event Action<CallbackContext> performed;
        public bool enabled { get; private set; }
        internal bool wasPressed;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
            {
                AddBinding(binding);
            }
        }

        public struct CallbackContext
        {
            public InputAction action;
        }

        public void AddBinding(string path)
        {
            bindingList.Add(new InputBinding { path = path });
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax { action = this };
        }

        public struct CompositeSyntax
        {
            internal InputAction action;

            public CompositeSyntax With(string name, string binding)
            {
                action.bindingList.Add(new InputBinding { name = name, path = binding, isPartOfComposite = true });
                return this;
            }
        }

        internal void Poll()
        {
            bool pressed = PressedNow();
            // Only Button actions raise performed in this stub, on the poll where a bound control
            // goes down; in the Input System, Value actions also raise performed when their value
            // changes.
            if (pressed && !wasPressed && enabled && type == InputActionType.Button)
            {
                try
                {
                    performed?.Invoke(new CallbackContext { action = this });
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            wasPressed = pressed;
        }

        public void Enable()
        {
            if (!enabled)
            {
                enabled = true;
                wasPressed = PressedNow();
                InputSystem.enabledActions.Add(this);
            }
        }

        public void Disable()
        {
            enabled = false;
            InputSystem.enabledActions.Remove(this);
        }

        bool Pressed(InputBinding b) => InputSystem.FindControl(b.effectivePath) is ButtonControl c && c.isPressed;

        internal bool PressedNow() => bindingList.Any(b => !b.isComposite && Pressed(b));

        public bool IsPressed() => enabled && PressedNow();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled)
            {
                return default;
            }
            if (typeof(TValue) == typeof(Vector2))
            {
                return (TValue)(object)bindingList.Select(b => InputSystem.FindControl(b.effectivePath)).OfType<Vector2Control>().Select(c => c.value).FirstOrDefault();
            }
            float value = bindingList.Any(b => b.isComposite)
                ? bindingList.Count(b => b.name == "positive" && Pressed(b)) - bindingList.Count(b => b.name == "negative" && Pressed(b))
                : PressedNow() ? 1 : 0;
            return (TValue)(object)Math.Clamp(value, -1f, 1f);
        }

        public void ApplyBindingOverride(int bindingIndex, string path)
        {
            InputBinding b = bindingList[bindingIndex];
            b.overridePath = path;
            bindingList[bindingIndex] = b;
        }

        /// <summary>A binding's control name; a composite shows its parts.</summary>
        public string GetBindingDisplayString(int bindingIndex)
        {
            if (!bindingList[bindingIndex].isComposite)
            {
                return InputSystem.DisplayString(bindingList[bindingIndex].effectivePath);
            }
            return string.Join("/", bindingList.Skip(bindingIndex + 1).TakeWhile(b => b.isPartOfComposite).Select(b => InputSystem.DisplayString(b.effectivePath)));
        }

        public string GetBindingDisplayString()
        {
            return string.Join(" | ", Enumerable.Range(0, bindingList.Count).Where(i => !bindingList[i].isPartOfComposite).Select(GetBindingDisplayString));
        }

        public override string ToString() => actionMap?.name + "/" + name;
    }

    public class InputActionMap : IEnumerable<InputAction>
    {
        public string name { get; }
        readonly List<InputAction> actionList = new List<InputAction>();
        public IReadOnlyList<InputAction> actions => actionList;

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            actionList.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId) => actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));

        public void Enable() => actionList.ForEach(a => a.Enable());

        public void Disable() => actionList.ForEach(a => a.Disable());

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public IReadOnlyList<InputActionMap> actionMaps => maps;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Only plain action names are matched here, map by map in order; the Input System's asset
        /// lookup also accepts "Map/Action" paths and action ids.
        /// </summary>
        public InputAction FindAction(string actionNameOrId) => maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);

        public string SaveBindingOverridesAsJson()
        {
            // This stub keys each override by binding index; the Input System writes each override
            // under the binding's id instead.
            var overrides = maps.SelectMany(m => m.actions).SelectMany(a => a.bindings.Select((b, i) => (a, b, i)))
                .Where(o => o.b.overridePath != null)
                .Select(o => new Dictionary<string, object> { ["action"] = o.a.ToString(), ["index"] = o.i, ["path"] = o.b.overridePath });
            return JsonSerializer.Serialize(new { bindings = overrides });
        }

        public void LoadBindingOverridesFromJson(string json)
        {
            foreach (JsonElement o in JsonDocument.Parse(json).RootElement.GetProperty("bindings").EnumerateArray())
            {
                string[] names = o.GetProperty("action").GetString().Split('/');
                FindActionMap(names[0])?.FindAction(names[1])?.ApplyBindingOverride(o.GetProperty("index").GetInt32(), o.GetProperty("path").GetString());
            }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action;

        public override string ToString() => action?.ToString();
    }
}
