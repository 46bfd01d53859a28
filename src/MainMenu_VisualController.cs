/*
 * Keeps the menu's settings labels, keybind texts and loading screens in step with UserSettings
 * and the relay join events. On each enable it resubscribes to those events one frame later, and
 * UpdateAllVisuals pulls current values so the labels are right before any event fires. A relay
 * join start hides the menu and shows the loading screen, a successful join starts a loop that
 * copies Level_Controller's progress into the slider, and a failed join restores the menu. The
 * object persists across scenes, and OnDisable drops every subscription and coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class MainMenu_VisualController : MonoBehaviour
{
    public static MainMenu_VisualController singleton;
    [SerializeField] private TMP_Text currentGraphicsSetting;
    [SerializeField] private TMP_Text mouseSensitivity;
    [SerializeField] private TMP_Text gameVolume;
    [SerializeField] private GameObject rebindPopUp;
    [SerializeField] private GameObject loadLevelSliderUI, loadingLevelUI, MenuUI;
    [SerializeField] private Slider levelLoadingBar;
    private UserSettings settings;
    private Level_Controller levelController;


    
    void Awake()
    {
        if (singleton)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            singleton = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        settings = UserSettings.singleton;
        levelController = Level_Controller.singleton;
        UpdateAllVisuals();
    }

    private void Settings_OnQualityChanged(int index)
    {
        string n = "";
        // Indices 0 to 2 map to low, medium and high. Any other index leaves n empty, so the label
        // reads "-  -".
        switch(index)
        {
            case 0:
                n = "low";
                break;
            case 1:
                n="medium";
                break;
            case 2:
                n="high";
                break;
        }
        currentGraphicsSetting.text = "- " + n + " -";
    }

    void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    public IEnumerator Initialize()
    {
        // The first OnEnable runs before Start, so waiting one frame lets Start assign settings
        // and levelController before they are used.
        yield return null;
        levelLoadingBar.value = levelController.progressValue;

        // Removing each handler before adding it keeps exactly one subscription per handler,
        // however many times the object is enabled.
        ServicesSetup.OnRelayJoinStarted -= ServicesSetup_OnRelayJoinStarted;
        ServicesSetup.OnRelayJoined -= ServicesSetup_OnRelayJoined;
        ServicesSetup.OnRelayJoinFailed -= ServicesSetup_OnRelayJoinFailed;

        settings.OnKeybindChange -= Settings_OnKeybindChanged;
        settings.OnRebindStart -= Settings_OnRebindStarted;
        settings.OnSensitivityChange -= Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange -= Settings_OnGameVolumeChanged;
        settings.OnQualitySettingChange -= Settings_OnQualityChanged;

        ServicesSetup.OnRelayJoinStarted += ServicesSetup_OnRelayJoinStarted;
        ServicesSetup.OnRelayJoined += ServicesSetup_OnRelayJoined;
        ServicesSetup.OnRelayJoinFailed += ServicesSetup_OnRelayJoinFailed;

        settings.OnKeybindChange += Settings_OnKeybindChanged;
        settings.OnRebindStart += Settings_OnRebindStarted;
        settings.OnSensitivityChange += Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange += Settings_OnGameVolumeChanged;
        settings.OnQualitySettingChange += Settings_OnQualityChanged;
        UpdateAllVisuals();
    }

    

    private void ServicesSetup_OnRelayJoined(string joinCode)
    {
        // Shows the slider and starts mirroring load progress, which Level_Controller begins on
        // the same event.
        loadLevelSliderUI.SetActive(true);
        StartCoroutine(LoadingBarRoutine());
    }
    private IEnumerator LoadingBarRoutine()
    {
        // Runs until OnDisable stops all coroutines or the object is destroyed.
        while(true)
        {
            levelLoadingBar.value = levelController.progressValue;
            yield return null;
        }
    }

    private void ServicesSetup_OnRelayJoinFailed()
    {
        Debug.Log("OnRelayJoinFailed");
        MenuUI.SetActive(true);
        loadingLevelUI.SetActive(false);
        loadLevelSliderUI.SetActive(false);
    }

    private void ServicesSetup_OnRelayJoinStarted()
    {
        Debug.Log("OnRelayJoinStarted");
        MenuUI.SetActive(false);
        loadingLevelUI.SetActive(true);
    }

    void OnDisable()
    {
        ServicesSetup.OnRelayJoinStarted -= ServicesSetup_OnRelayJoinStarted;
        ServicesSetup.OnRelayJoined -= ServicesSetup_OnRelayJoined;
        ServicesSetup.OnRelayJoinFailed -= ServicesSetup_OnRelayJoinFailed;
        settings.OnSensitivityChange -= Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange -= Settings_OnGameVolumeChanged;
        settings.OnKeybindChange -= Settings_OnKeybindChanged;
        settings.OnRebindStart -= Settings_OnRebindStarted;
        settings.OnQualitySettingChange -= Settings_OnQualityChanged;
        StopAllCoroutines();
    }

    private void Settings_OnRebindStarted()
    {
        rebindPopUp.SetActive(true);
    }

    private void Settings_OnKeybindChanged(InputAction action, KeybindUI keybindUI)
    {
        rebindPopUp.SetActive(false);

        // Buttons use the action's default display string. Other action types, such as composite
        // axes, show the binding part named negative or positive, as chosen by the KeybindUI.
        if (action.type == InputActionType.Button)
        {
            // The text is looked up by action name in the second action map of UserSettings.input,
            // and any "Hold " prefix is stripped.
            keybindUI.txt.text = UserSettings.input.asset.actionMaps[1].FindAction(action.name).GetBindingDisplayString().Replace("Hold ", "");
        }
        else
        {
            int index = 0;
            if (keybindUI.isNegativeBinding == true)
            {
                // IndexOf returns -1 when no binding part has this name.
                index = action.bindings.IndexOf(b => b.name == "negative");
                keybindUI.txt.text = UserSettings.input.asset.actionMaps[1].FindAction(action.name).GetBindingDisplayString(index).Replace("Hold ", "");

            }
            else
            {
                index = action.bindings.IndexOf(b => b.name == "positive");
                keybindUI.txt.text = UserSettings.input.asset.actionMaps[1].FindAction(action.name).GetBindingDisplayString(index).Replace("Hold ", "");

            }
        }
    }

    public void UpdateAllVisuals()
    {
        // Every object tagged KeybindUI must carry a KeybindUI component, and each one is handed
        // to UserSettings to refresh its text.
        foreach (GameObject ui in GameObject.FindGameObjectsWithTag("KeybindUI"))
        {
            UserSettings.singleton.RefreshKeybindEvent(ui.GetComponent<KeybindUI>());
        }

        // Calling the handlers directly applies current values with the same formatting as live
        // changes; for example, a volume of 80 shows as 80%.
        Settings_OnGameVolumeChanged(settings.gameVolume);
        Settings_OnSensitivityChanged(settings.sensitivity);
        Settings_OnQualityChanged(QualitySettings.GetQualityLevel());
    }
    

    private void Settings_OnGameVolumeChanged(float f)
    {
        gameVolume.text = f.ToString() + "%";
    }

    private void Settings_OnSensitivityChanged(float f)
    {
        mouseSensitivity.text = f.ToString();
    }
}
