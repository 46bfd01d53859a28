/*
 * Builds an action asset in code with two maps: MenuKeybinds, holding Back on Escape, and
 * UserKeybinds, holding the mouse delta, Jump on Space, Sprint on Left Shift, and Horizontal and
 * Vertical 1D axes over A/D and S/W. The two structs each wrap one map and look an action up by
 * name on every property read. FindAction and the two override methods forward to the asset, so
 * saving or loading overrides covers both maps.
 */
using UnityEngine.InputSystem;

public class InputActions
{
    public InputActionAsset asset { get; }
    public MenuKeybindsActions MenuKeybinds { get; }
    public UserKeybindsActions UserKeybinds { get; }

    public InputActions()
    {
        asset = new InputActionAsset();
        InputActionMap menu = asset.AddActionMap("MenuKeybinds");
        menu.AddAction("Back", InputActionType.Button, "<Keyboard>/escape");

        InputActionMap user = asset.AddActionMap("UserKeybinds");
        user.AddAction("MouseDelta", InputActionType.Value, "<Mouse>/delta");
        user.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        user.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        // The composite lands at binding index 0, negative at 1 and positive at 2, the indexes a
        // rebind or a saved override refers to.
        user.AddAction("Horizontal").AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/a").With("positive", "<Keyboard>/d");
        user.AddAction("Vertical").AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/s").With("positive", "<Keyboard>/w");

        MenuKeybinds = new MenuKeybindsActions(menu);
        UserKeybinds = new UserKeybindsActions(user);
    }

    public InputAction FindAction(string actionNameOrId)
    {
        return asset.FindAction(actionNameOrId);
    }

    public string SaveBindingOverridesAsJson()
    {
        return asset.SaveBindingOverridesAsJson();
    }

    public void LoadBindingOverridesFromJson(string json)
    {
        asset.LoadBindingOverridesFromJson(json);
    }

    public struct MenuKeybindsActions
    {
        private readonly InputActionMap map;
        public MenuKeybindsActions(InputActionMap map) { this.map = map; }
        public InputAction Back => map.FindAction("Back");
        public void Enable() { map.Enable(); }
        public void Disable() { map.Disable(); }
    }

    public struct UserKeybindsActions
    {
        private readonly InputActionMap map;
        public UserKeybindsActions(InputActionMap map) { this.map = map; }
        public InputAction MouseDelta => map.FindAction("MouseDelta");
        public InputAction Jump => map.FindAction("Jump");
        public InputAction Sprint => map.FindAction("Sprint");
        public InputAction Horizontal => map.FindAction("Horizontal");
        public InputAction Vertical => map.FindAction("Vertical");
        public void Enable() { map.Enable(); }
    }
}
