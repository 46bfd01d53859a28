// The start: plays Unity's part for the game. It registers the game's scenes, built from the game's classes with the
// values the scenes hold, runs the frames, and turns typed lines into the player's keys, mouse and clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

/// <summary>
/// Stands in for the engine's scene files and player loop: each scene name maps to a builder that
/// creates the objects and fills their fields, Engine loads and steps them, and Run turns one typed
/// line into a UI call or a device change before stepping frames.
/// </summary>
public static class Game
{
    /// <summary>
    /// Used both as GameObject layers and, shifted, as masks: ground 6 gives 1 &lt;&lt; 6 = 64,
    /// wall 7 gives 128 and player 8 gives 256.
    /// </summary>
    const int GroundLayer = 6, WallLayer = 7, PlayerLayer = 8;
    /// <summary>
    /// Holds each callback MakeSlider was given, keyed by its slider; the slide command looks the
    /// slider up here and calls the callback right after setting the value, and Start empties the
    /// table.
    /// </summary>
    static readonly Dictionary<Slider, Action> sliderListeners = new Dictionary<Slider, Action>();

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        // Reading stops at end of input or once the game has quit, and each line prints the screen
        // that results.
        while (!Engine.quitting && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
        // When input runs out without a quit command, Application.Quit is still called, so the
        // game is quit either way.
        if (!Engine.quitting)
        {
            Application.Quit();
        }
    }

    /// <summary>Loads the first scene afresh and runs frames until the main menu is up.</summary>
    public static void Start()
    {
        // Engine is reset and the slider table emptied first, so Start can be called again for a
        // fresh run.
        Engine.Reset();
        sliderListeners.Clear();
        Engine.scenes["Init"] = BuildInit;
        Engine.scenes["MainMenu"] = BuildMainMenu;
        Engine.scenes["ClassSelection"] = BuildClassSelection;
        Engine.scenes["Map_idk"] = BuildMap;
        Engine.Load("Init");
        // Frames run until the scene name leaves Init, capped at 100 so a scene that never
        // switches cannot hang Start; one more frame then runs, so the scene now loaded gets a
        // frame before the first screen is printed.
        for (int i = 0; i < 100 && Engine.sceneName == "Init"; i++)
        {
            Engine.Frame();
        }
        Engine.Frame();
    }

    /// <summary>Carries out one typed command, lets the frames pass, and returns what the screen shows.</summary>
    public static string Run(string line)
    {
        // At most three parts, so the text of a type command keeps its spaces: "type JoinCode AB
        // 12" gives type, JoinCode and "AB 12"; a blank line gives no parts and falls through to
        // the help text.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            switch (words.FirstOrDefault())
            {
                case "click":
                    // The listeners run directly, with no frame in between; Find throws
                    // InvalidOperationException when no enabled Button has that name, and a
                    // missing name gives IndexOutOfRangeException, both turned into a message by
                    // the catch below.
                    Find<Button>(words[1]).onClick.Invoke();
                    break;
                case "type":
                    Find<TMP_InputField>(words[1]).text = words.Length > 2 ? words[2] : "";
                    break;
                case "slide":
                    Slider slider = Find<Slider>(words[1]);
                    slider.value = float.Parse(words[2]);
                    // The stored callback runs after the value is set, so it reads the new value
                    // from the slider.
                    sliderListeners[slider]();
                    break;
                case "press":
                case "release":
                    // The key or button stays held across frames until a release command for it;
                    // press and release differ only in the value written.
                    Control(words[1]).isPressed = words[0] == "press";
                    break;
                case "mouse":
                    // The delta goes to Mouse.current, where the MouseDelta action's
                    // "<Mouse>/delta" binding reads it, and is added to Input.mousePosition:
                    // "mouse 5 -2" moves the position by (5, -2, 0).
                    var delta = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                    Mouse.current.delta.value = delta;
                    Input.mousePosition += new Vector3(delta.x, delta.y);
                    break;
                case "wait":
                    // "wait 10" runs ten frames and "wait" runs one, while 0 or a negative count
                    // runs none and only reports the screen.
                    frames = words.Length > 1 ? int.Parse(words[1]) : 1;
                    break;
                case "quit":
                    // Quit returns at once: no frame runs and no screen is printed.
                    Application.Quit();
                    return "quit";
                default:
                    return "commands: click NAME | type NAME TEXT | slide NAME VALUE | press KEY | release KEY | mouse DX DY | wait [FRAMES] | quit";
            }
        }
        catch (Exception e) when (e is InvalidOperationException || e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            return "cannot do '" + line + "': " + e.Message;
        }
        for (int i = 0; i < frames && !Engine.quitting; i++)
        {
            Engine.Frame();
        }
        return Screen();
    }

    static IEnumerable<T> FindObjects<T>() where T : Component
    {
        // Components that are Behaviours count only while enabled; other components always count.
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => !(c is Behaviour b) || b.enabled);
    }

    static T Find<T>(string name) where T : Component
    {
        return FindObjects<T>().FirstOrDefault(c => c.name == name) ?? throw new InvalidOperationException("no " + typeof(T).Name + " named " + name + " on screen");
    }

    static ButtonControl Control(string name)
    {
        // Names are case-blind: "lmb" gives the left mouse button and "space" or "W" parse to Key
        // members; an unknown name makes Enum.Parse throw ArgumentException, and "none" parses to
        // Key.None, which the keyboard indexer cannot find, giving InvalidOperationException.
        switch (name.ToUpperInvariant())
        {
            case "LMB": return Mouse.current.leftButton;
            case "RMB": return Mouse.current.rightButton;
            case "MMB": return Mouse.current.middleButton;
            case "FMB": return Mouse.current.forwardButton;
            case "BMB": return Mouse.current.backButton;
            default: return Keyboard.current[Enum.Parse<Key>(name, true)];
        }
    }

    public static string Screen()
    {
        var lines = new List<string> { "scene: " + Engine.sceneName };
        // The singleton is tested through UnityEngine.Object's bool conversion, so the menu line
        // appears only while a MainMenu_Controller exists.
        if (MainMenu_Controller.singleton)
        {
            lines.Add("menu: " + MainMenu_Controller.singleton.currentMenu.name);
        }
        lines.Add("buttons: " + string.Join(", ", FindObjects<Button>().Select(b => b.name)));
        lines.Add("labels: " + string.Join(", ", FindObjects<TMP_Text>().Select(t => t.name + " \"" + t.text + "\"")));
        lines.Add("sliders: " + string.Join(", ", FindObjects<Slider>().Select(s => s.name + " " + s.value)));
        lines.AddRange(FindObjects<TMP_InputField>().Select(f => "field: " + f.name + " \"" + f.text + "\""));
        // Only the last enabled camera found is shown, so with a menu camera and player cameras
        // just one of them appears.
        if (FindObjects<Camera>().LastOrDefault() is Camera camera)
        {
            lines.Add($"camera: {camera.name} position {camera.transform.position} rotation {camera.transform.rotation} fov {camera.fieldOfView:F1}");
        }
        if (FindObjects<MainMenu_ColorController>().FirstOrDefault() is MainMenu_ColorController color)
        {
            // backgroundMat is read by reflection, giving the current color of that material.
            lines.Add("background: " + color.Get<Material>("backgroundMat").color);
        }
        foreach (Movement_Controller mc in FindObjects<Movement_Controller>())
        {
            // One line per enabled Movement_Controller, named after its root object and showing
            // the states entry that currentState indexes.
            lines.Add($"player: {mc.transform.root.name} position {mc.transform.position} velocity {mc.rb.velocity} state {mc.states[mc.currentState]}");
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>Sets a field as the scene file would, before the object wakes.</summary>
    static T Set<T>(this T component, string field, object value)
    {
        // A wrong field name throws MissingFieldException and a value of the wrong type makes
        // SetValue throw ArgumentException; returning the component lets calls chain.
        Field(component.GetType(), field).SetValue(component, value);
        return component;
    }

    /// <summary>
    /// Reads a field, private or inherited, through the same lookup; the cast throws
    /// InvalidCastException when TValue does not match.
    /// </summary>
    public static TValue Get<TValue>(this object component, string field) => (TValue)Field(component.GetType(), field).GetValue(component);

    static FieldInfo Field(Type type, string field)
    {
        // Each class in the chain is searched with DeclaredOnly, because GetField does not return
        // private fields declared on a base class; the most derived declaration wins.
        for (Type t = type; t != null; t = t.BaseType)
        {
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, field);
    }

    static GameObject Make(string name, Transform parent = null, Vector3 position = default, Vector3? scale = null)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        // The position is local, which equals the world position for a root object; scale defaults
        // to one.
        g.transform.localPosition = position;
        g.transform.localScale = scale ?? Vector3.one;
        return g;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        // Passing null leaves the button without a listener, as for Host and Join, whose buttons
        // are handed to MenuNetwork_Controller instead.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static TMP_Text Label(string name, Transform parent, string text = "")
    {
        TMP_Text label = Make(name, parent).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    static Slider MakeSlider(string name, Transform parent, float value, Action<Slider> onValueChanged)
    {
        Slider slider = Make(name, parent).AddComponent<Slider>();
        slider.value = value;
        sliderListeners[slider] = () => onValueChanged(slider);
        return slider;
    }

    static void BuildInit()
    {
        Make("ServicesSetup").AddComponent<ServicesSetup>();
        GameObject network = Make("NetworkManager");
        network.AddComponent<NetworkManager>();
        network.AddComponent<UnityTransport>();
        UserSettings settings = Make("UserSettings").AddComponent<UserSettings>();
        settings.sensitivity = 0.5f;
        settings.gameVolume = 100;
        Make("Level_Controller").AddComponent<Level_Controller>();
    }

    static void BuildMainMenu()
    {
        // prevMenuID points to the menu one level up by list index: Play and Settings go back to
        // Main (0), Keybinds to Settings (2), and Main has none (-1).
        var menus = new List<Menu>
        {
            new Menu { name = "Main", position = new Vector3(0, 1, -10), rotation = Quaternion.identity, prevMenuID = -1, color = new Color(0.2f, 0.2f, 0.3f) },
            new Menu { name = "Play", position = new Vector3(10, 1, -10), rotation = Quaternion.Euler(0, 30, 0), prevMenuID = 0, color = new Color(0.1f, 0.4f, 0.2f) },
            new Menu { name = "Settings", position = new Vector3(-10, 1, -10), rotation = Quaternion.Euler(0, -30, 0), prevMenuID = 0, color = new Color(0.4f, 0.1f, 0.1f) },
            new Menu { name = "Keybinds", position = new Vector3(-10, 4, -10), rotation = Quaternion.Euler(-20, -30, 0), prevMenuID = 2, color = new Color(0.4f, 0.3f, 0.1f) },
        };
        // The camera starts at the first menu's position and the background material at its color,
        // so both match menu 0 from the start.
        GameObject camera = Make("Main Camera", null, menus[0].position);
        camera.AddComponent<Camera>().fieldOfView = 60;
        camera.AddComponent<MainMenu_Camera>().Set("rotationSpeed", 5f).Set("positionSpeed", 5f);
        GameObject menu = Make("Menus");
        menu.AddComponent<MainMenu_Controller>().Set("menus", menus);
        menu.AddComponent<MainMenu_ColorController>().Set("backgroundMat", new Material { color = menus[0].color });

        Transform canvas = Make("Canvas").transform;
        Transform ui = Make("MenuUI", canvas).transform;
        for (int i = 0; i < menus.Count; i++)
        {
            // A fresh copy per pass gives each lambda its own index; capturing i itself would
            // leave every button calling ChangeMenu(4).
            int index = i;
            MakeButton(menus[i].name, ui, () => MainMenu_Controller.singleton.ChangeMenu(index));
        }
        MakeButton("Quit", ui, () => MainMenu_Controller.singleton.QuitGame());
        MakeButton("Classes", ui, () => MainMenu_Controller.singleton.SimpleChangeScene("ClassSelection"));
        // One button per GameModes value, named by the value and passing its number.
        foreach (GameModes mode in Enum.GetValues<GameModes>())
        {
            MakeButton(mode.ToString(), ui, () => Level_Controller.singleton.GetGamemode((int)mode));
        }
        string[] qualities = { "Low", "Medium", "High" };
        for (int i = 0; i < qualities.Length; i++)
        {
            int index = i;
            // Low, Medium and High pass graphics levels 0, 1 and 2.
            MakeButton(qualities[i], ui, () => UserSettings.singleton.ChangeGraphicsLevel(index));
        }
        Button host = MakeButton("Host", ui, null);
        Button join = MakeButton("Join", ui, null);
        TMP_InputField joinCode = Make("JoinCode", ui).AddComponent<TMP_InputField>();
        MakeSlider("SensitivitySlider", ui, 50, s => UserSettings.singleton.GetMouseSensitivityValue(s));
        MakeSlider("VolumeSlider", ui, 100, s => UserSettings.singleton.GetGameVolumeValue(s));
        // Each tuple is button suffix, action name, and whether the negative part of the axis is
        // bound; Left and Right both rebind Horizontal, on its negative and positive parts.
        foreach (var (label, action, negative) in new[] { ("Jump", "Jump", false), ("Sprint", "Sprint", false), ("Left", "Horizontal", true), ("Right", "Horizontal", false), ("Backward", "Vertical", true), ("Forward", "Vertical", false) })
        {
            // Declared before the lambda and assigned after it, so a click on the button sees the
            // KeybindUI added below.
            KeybindUI keybind = null;
            Button bind = MakeButton("Bind" + label, ui, () => UserSettings.singleton.StartRebind(keybind));
            bind.gameObject.tag = "KeybindUI";
            keybind = bind.gameObject.AddComponent<KeybindUI>();
            keybind.txt = bind.gameObject.AddComponent<TMP_Text>();
            // The reference wraps the action taken from UserSettings' static input, so a rebind
            // changes that shared action.
            keybind.actionRef = new InputActionReference { action = UserSettings.input.FindAction(action) };
            keybind.isNegativeBinding = negative;
        }
        Make("Portrait", ui, new Vector3(3, 0, 0)).AddComponent<PortraitParallax>().Set("pow", new Vector2(-1, -1));

        // Loading, the loading bar and the rebind pop-up start inactive; the visual controller
        // below holds references to them.
        GameObject loading = Make("Loading", canvas);
        Label("LoadingText", loading.transform, "Loading...");
        loading.SetActive(false);
        GameObject loadingBar = Make("LoadingBar", canvas);
        Slider bar = MakeSlider("LoadingProgress", loadingBar.transform, 0, s => { });
        loadingBar.SetActive(false);
        GameObject popUp = Make("RebindPopUp", canvas);
        Label("RebindText", popUp.transform, "Press a key or mouse button (Escape cancels)");
        popUp.SetActive(false);

        // Each Set name is a field of MainMenu_VisualController; the three labels are created
        // inline for it to write into.
        canvas.gameObject.AddComponent<MainMenu_VisualController>()
            .Set("currentGraphicsSetting", Label("Quality", ui)).Set("mouseSensitivity", Label("Sensitivity", ui)).Set("gameVolume", Label("Volume", ui))
            .Set("rebindPopUp", popUp).Set("loadLevelSliderUI", loadingBar).Set("loadingLevelUI", loading).Set("MenuUI", ui.gameObject).Set("levelLoadingBar", bar);
        canvas.gameObject.AddComponent<MenuNetwork_Controller>().Set("host_Button", host).Set("client_Button", join).Set("joinCode_Field", joinCode);
    }

    static void BuildClassSelection()
    {
        GameObject root = Make("ClassSelection");
        // The ClassName label is handed to Class_Selection, and the three buttons call that
        // component through the captured variable.
        root.AddComponent<Class_Selection>().Set("classNameText", Label("ClassName", root.transform));
        Class_Selection selection = root.GetComponent<Class_Selection>();
        MakeButton("Previous", root.transform, () => selection.ChangeClass(false));
        MakeButton("Next", root.transform, () => selection.ChangeClass(true));
        MakeButton("Back", root.transform, () => selection.ReturnToMainMenu());
    }

    static void BuildMap()
    {
        // The ground is scaled 200 by 1 by 200 and centred at y -0.5; the wall, 6 high and 60
        // long, is centred at x 5, 3 units past the spawn points at x 2; their layers let the
        // ground and wallrun masks tell them apart.
        Make("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200)).AddComponent<Collider>().gameObject.layer = GroundLayer;
        Make("Wall", null, new Vector3(5, 3, 0), new Vector3(1, 6, 60)).AddComponent<Collider>().gameObject.layer = WallLayer;
        // Three spawn points 20 apart along z, all at x 2 and y 1.
        Transform[] spawnPoints = { Make("SpawnPoint1", null, new Vector3(2, 1, -20)).transform, Make("SpawnPoint2", null, new Vector3(2, 1, 0)).transform, Make("SpawnPoint3", null, new Vector3(2, 1, 20)).transform };
        GameObject menuCamera = Make("MenuCamera", null, new Vector3(0, 10, -30));
        menuCamera.AddComponent<Camera>();
        GameObject lobby = Make("Lobby");
        MakeButton("Spawn", lobby.transform, () => InGameManager.singleton.SpawnPlayer());
        TMP_Text roomCode = Label("RoomCode", null);
        roomCode.gameObject.SetActive(false);

        GameObject network = Make("InGameNetwork");
        network.AddComponent<NetworkObject>();
        // spawnCheckMask 256 selects the player layer, the layer each player's Body is put on.
        network.AddComponent<InGameNetwork>().spawnCheckMask = 1 << PlayerLayer;
        Engine.Prefab(network);
        // One player prefab per Classes name, in the order Enum.GetNames returns them, which is by
        // underlying value.
        GameObject[] players = Enum.GetNames(typeof(Classes)).Select(Player).ToArray();

        Make("InGameManager").AddComponent<InGameManager>().Set("menu", lobby).Set("menuCamera", menuCamera).Set("roomCode", roomCode)
            .Set("networkPrefab", network).Set("playerPrefabs", players).Set("spawnPoints", spawnPoints);
    }

    static GameObject Player(string className)
    {
        // Builds the root, then Body with physics and Orientation under it, then CameraHolder with
        // the Camera and ItemHolder below; only Body is on the player layer.
        GameObject root = Make("Player_" + className);
        root.AddComponent<NetworkObject>();
        GameObject body = Make("Body", root.transform);
        body.layer = PlayerLayer;
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<Collider>();
        Transform orientation = Make("Orientation", body.transform).transform;
        PlayerStateValues State(PlayerStateValues.PlayerState state, bool bobbing, float speed, float drag, float jump) =>
            new PlayerStateValues { state = state, isBobbingEnabled = bobbing, speed = speed, drag = drag, jump = jump };
        Movement_Controller mc = body.AddComponent<Movement_Controller>();
        mc.orientation = orientation;
        // Screen reports states[currentState], so currentState indexes this array.
        mc.states = new[]
        {
            State(PlayerStateValues.PlayerState.Walking, true, 50, 10, 12),
            State(PlayerStateValues.PlayerState.Sprinting, true, 80, 10, 12),
            State(PlayerStateValues.PlayerState.Airborne, false, 0.5f, 6, 8),
            State(PlayerStateValues.PlayerState.Wallrunning, true, 160, 20, 8),
        };
        mc.gravity = 20;
        mc.springVars = new Movement_Controller.SpringVars { frequency = 200, dampening = 20 };
        // Ground mask 64 and wall mask 128 match the layers set in BuildMap.
        mc.Set("layerMask", (LayerMask)(1 << GroundLayer)).Set("wallrunMask", (LayerMask)(1 << WallLayer)).Set("maxWallDistance", 2.5f)
            .Set("targetWallrunHeight", 0f).Set("startWallrunGrav", 0f).Set("cooldownTime", 0.2f);
        body.AddComponent<MovementDirectionCalculation>();
        body.AddComponent<ClientNetworkTransform>();

        GameObject holder = Make("CameraHolder", root.transform);
        // Set returns the Camera_Holder, so target is assigned on the same chain.
        holder.AddComponent<Camera_Holder>().Set("offset", new Vector3(0, 0.6f, 0)).target = body.transform;
        GameObject camera = Make("Camera", holder.transform);
        Camera_Controller cc = camera.AddComponent<Camera_Controller>();
        cc.camera = camera.AddComponent<Camera>();
        cc.mc = mc;
        camera.AddComponent<AudioListener>();
        // Kept in cb so the ItemHolder below can be given this Camera_Bobbing.
        Camera_Bobbing cb = camera.AddComponent<Camera_Bobbing>().Set("cc", cc).Set("amplitude", new Vector2(1, 1)).Set("speed", 6f).Set("smooth", 10f);
        Make("ItemHolder", camera.transform, new Vector3(0.4f, -0.3f, 0.6f)).AddComponent<ItemHolder_Bobbing>()
            .Set("cb", cb).Set("posAmplitude", new Vector2(1, 1)).Set("rotAmplitude", new Vector3(2, 2, 2)).Set("smooth", 10f);
        root.AddComponent<Player_Handler>().Set("body", body).Set("camera", camera);
        // The root is registered through Engine.Prefab, and its result is what playerPrefabs
        // holds.
        return Engine.Prefab(root);
    }
}
