/*
 * Holds the player's persistent options (field of view, mouse sensitivity, game volume, chosen
 * class) and the InputActions instance, and exposes them through a static singleton that survives
 * scene loads. Awake reads Options.json and Keybinds.json from a Settings folder under
 * Application.dataPath, and OnApplicationQuit writes both back. UI code calls the public setters,
 * which store the value and raise the matching event for listeners. Rebinding runs as a coroutine:
 * StartRebind disables the MenuKeybinds map, then the coroutine waits for a key or mouse button,
 * rejects Escape and inputs already in use, otherwise applies a binding override, and re-enables
 * the map.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using Unity.Netcode;
using Unity.Services.Authentication;
using System;
using System.IO;
using System.Collections;
using System.Linq;
using Unity.Services.Relay.Models;
using System.Collections.Generic;
[Serializable]
public enum Classes { Sniper, Pistoleer, Weabo }

[Serializable]
public class UserSettings : MonoBehaviour
{
	[SerializeField] public float fieldOfView = 90;
	[SerializeField] public float sensitivity;
	[SerializeField] public float gameVolume;
	public Classes playerClass {get;private set;}
	public static InputActions input; 
	public static UserSettings singleton;

	public delegate void FloatChange_Delegate(float f);
	public event FloatChange_Delegate OnSensitivityChange;
	public event FloatChange_Delegate OnGameVolumeChange;

	public delegate void KeybindChange_Delegate(InputAction action, KeybindUI keybindUI);
	public event KeybindChange_Delegate OnKeybindChange;

	public delegate void Empty_Delegate();
	public event Empty_Delegate OnRebindStart;
	public event Empty_Delegate OnPlayerClassChange;

	public delegate void IntChange_Delegate(int index);
	public event IntChange_Delegate OnQualitySettingChange;
	/// <summary>
	/// Only the first instance survives: a later copy destroys its own GameObject and returns
	/// before it touches the static input or reads any files.
	/// </summary>
	private void Awake()
	{
		if(singleton != null)
		{
			Destroy(gameObject);
			return;
		}
		singleton = this;
		DontDestroyOnLoad(gameObject);
		input = new InputActions();
		playerClass = Classes.Sniper;
		if(File.Exists(Application.dataPath + "/Settings/Options.json"))
		{
			UserSettings_Values options =  JsonUtility.FromJson<UserSettings_Values>(File.ReadAllText(Application.dataPath + "/Settings/Options.json"));
			fieldOfView = options.fieldOfView;
			// The file stores sensitivity as whole hundredths, so 35 in the file is scaled to
			// 0.35, formatted to two decimals and parsed back to 0.35.
			sensitivity = float.Parse(string.Format("{0:0.00}",options.sensitivity * 0.01f));
			gameVolume = options.gameVolume;
			playerClass = (Classes)options.playerClass;
		}
		if(File.Exists(Application.dataPath + "/Settings/Keybinds.json"))
		{
			string keybindsString = File.ReadAllText(Application.dataPath + "/Settings/Keybinds.json");
			input.LoadBindingOverridesFromJson(keybindsString);
			Debug.Log(input);
			Debug.Log("--- Loaded saved Keybinds ---");
			
		}
	}
	/// <summary>
	/// CreateDirectory does nothing if the folder already exists, so both writes that follow have a
	/// folder to write into.
	/// </summary>
	private void OnApplicationQuit()
	{
		Directory.CreateDirectory(Application.dataPath + "/Settings");
		var rebinds = input.SaveBindingOverridesAsJson();
		File.WriteAllText(Application.dataPath + "/Settings/Keybinds.json", rebinds);
		// Sensitivity is saved as RoundToInt(sensitivity * 100), so 0.35 becomes 35, the reverse
		// of the scaling done in Awake.
		string userSettings = JsonUtility.ToJson(new UserSettings_Values(fieldOfView,Mathf.RoundToInt(sensitivity * 100),gameVolume,(int)playerClass));
		File.WriteAllText(Application.dataPath + "/Settings/Options.json", userSettings);
	}
	public void ChangeGraphicsLevel(int i)
	{
		QualitySettings.SetQualityLevel(i,false);
		OnQualitySettingChange?.Invoke(i);
		
	}
	/// <summary>
	/// Same as ChangeGraphicsLevel, but it passes true so that changes Unity treats as expensive
	/// are applied as well.
	/// </summary>
	public void ChangeGraphicsLevelExpensive(int i)
	{
		QualitySettings.SetQualityLevel(i,true);
		OnQualitySettingChange?.Invoke(i);
	}
	/// <summary>
	/// Looks up the action of the same name in this object's own InputActions and raises
	/// OnKeybindChange for it, so listeners can redraw the binding without a rebind.
	/// </summary>
	public void RefreshKeybindEvent(KeybindUI keybindUI)
	{
		UserSettings.singleton.OnKeybindChange?.Invoke(input.FindAction(keybindUI.actionRef.action.name),keybindUI);
	}
	public void StartRebind(KeybindUI keybindUI)
	{
		InputActionReference actionRef = keybindUI.actionRef;
		// MenuKeybinds stays disabled while the key is captured, and the coroutine turns it back
		// on at both of its exits.
		input.MenuKeybinds.Disable();
		OnRebindStart?.Invoke();
		InputAction action = actionRef.action;
		StartCoroutine(SetKeybindRoutine(action,keybindUI,keybindUI.isNegativeBinding));
	}
	IEnumerator SetKeybindRoutine(InputAction action,KeybindUI keybindUI,bool isNegativeBinding)
	{
		// IndexOf gives -1 when the action has no binding of that name. A Button action ignores
		// both lookups and always uses binding 0.
		int negativeID = action.bindings.IndexOf(b => b.name == "negative");
		int positiveID = action.bindings.IndexOf(b => b.name == "positive");
		int bindingID = isNegativeBinding ? negativeID : positiveID;
		if(action.type == InputActionType.Button)
		{
			bindingID = 0;
		}
		Debug.Log(action.GetBindingDisplayString() + " - 1 (" + action.actionMap.name + ")");
		// Suspends until any keyboard key or one of the five checked mouse buttons is held.
		yield return new WaitWhile(() => Keyboard.current.anyKey.isPressed == false && IsMousePressed(out _ ) == false);
		IsMousePressed(out string mousePressed);
		// A held mouse button wins over the keyboard: keyboardKey is then Key.None, and otherwise
		// it is the first pressed key.
		Key keyboardKey = mousePressed == string.Empty ? Keyboard.current.allKeys.FirstOrDefault((KeyControl key) => key.isPressed).keyCode : Key.None;
		// On Escape or a duplicate no override is applied. OnKeybindChange still fires so the UI
		// shows the unchanged binding.
		if(CheckForDuplicateBindings(ConvertMousePathToDisplay(mousePressed),keyboardKey))
		{
			OnKeybindChange?.Invoke(action,keybindUI);
			input.MenuKeybinds.Enable();
			yield break;
		}
		SetBinding(mousePressed,keyboardKey,action,bindingID,keybindUI);
		input.MenuKeybinds.Enable();
	}
	/// <summary>
	/// Returns true for Escape or for an input already shown by any binding in the second action
	/// map. The "Hold " prefix is stripped first, so "Hold E" matches Key.E, and mouse input is
	/// compared through ConvertMousePathToDisplay labels such as "LMB".
	/// </summary>
	bool CheckForDuplicateBindings(string mouseKey, Key keyboardKey)
	{
		if(keyboardKey == Key.Escape)
		{
			return true;
		}
		Debug.Log(input.asset.actionMaps[1].name);
		foreach (var action in input.asset.actionMaps[1].actions)
		{
			for (int i = 0; i < action.bindings.Count; i++)
			{
				if(keyboardKey.ToString() == action.GetBindingDisplayString(i).Replace("Hold ",""))
				{
					Debug.Log(action.name + " || " + action.GetBindingDisplayString(i).Replace("Hold ","") + " X --> " +  keyboardKey.ToString());
					return true;
				}
				if(mouseKey == action.GetBindingDisplayString(i).Replace("Hold ",""))
				{
					Debug.Log(action.name + " || " + action.GetBindingDisplayString(i).Replace("Hold ","") + " X --> " +  mouseKey);
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Overrides binding bindingID of the UserKeybinds action with the same name, using the mouse
	/// path or "&lt;Keyboard&gt;/" plus the key name (Key.Q gives "&lt;Keyboard&gt;/Q"). It returns
	/// after the first match.
	/// </summary>
	void SetBinding(string mouseKey, Key keyboardKey,InputAction action,int bindingID,KeybindUI keybindUI)
	{
		foreach (var userAction in input.asset.FindActionMap("UserKeybinds"))
		{
			for (int i = 0; i < userAction.bindings.Count; i++)
			{
				if(action.name == userAction.name)
				{
					if(mouseKey != string.Empty)
					{
						userAction.ApplyBindingOverride(bindingID,mouseKey);
					}
					else
					{
						userAction.ApplyBindingOverride(bindingID,"<Keyboard>/" + keyboardKey.ToString());
					}
					OnKeybindChange?.Invoke(input.FindAction(userAction.name),keybindUI);
					return;
				}
			}
		}
	}
	/// <summary>
	/// Any path outside the five mouse buttons, including an empty string, maps to "".
	/// </summary>
	string ConvertMousePathToDisplay(string path)
	{
		switch (path)
		{
			case "<Mouse>/leftButton":
			return "LMB";
			case "<Mouse>/rightButton":
			return "RMB";
			case "<Mouse>/middleButton":
			return "MMB";
			case "<Mouse>/forwardButton":
			return "FMB";
			case "<Mouse>/backButton":
			return "BMB";
			default:
			return "";
		}
	}
	/// <summary>
	/// Checks left, middle, right, forward and back in that order, and the first held button wins.
	/// </summary>
	bool IsMousePressed(out string mousePressed)
	{
		if(Mouse.current.leftButton.isPressed)
		{
			mousePressed = "<Mouse>/leftButton";
			return true;
		}
		if (Mouse.current.middleButton.isPressed)
		{
			mousePressed = "<Mouse>/middleButton";
			return true;
		}
		if (Mouse.current.rightButton.isPressed)
		{
			mousePressed = "<Mouse>/rightButton";
			return true;
		}
		if (Mouse.current.forwardButton.isPressed)
		{
			mousePressed = "<Mouse>/forwardButton";
			return true ;
		}
		if (Mouse.current.backButton.isPressed)
		{
			mousePressed = "<Mouse>/backButton";
			return true;
		}
		mousePressed = "";
		return false;
	}
	public void GetMouseSensitivityValue(Slider slider)
	{
		// The slider value is scaled by 0.01 and rounded to two decimals: 47.3 becomes 0.473, then
		// "0.47", then 0.47.
		sensitivity = float.Parse(string.Format("{0:0.00}",slider.value * 0.01f));
		OnSensitivityChange?.Invoke(sensitivity);
	}
	public void GetGameVolumeValue(Slider slider)
	{
		gameVolume = slider.value;
		OnGameVolumeChange?.Invoke(gameVolume);
	}
	public void ChangePlayerClass(int newClass)
	{
		// The int is cast directly, so 0, 1 and 2 give Sniper, Pistoleer and Weabo.
		playerClass = (Classes)newClass;
		OnPlayerClassChange?.Invoke();
	}
}
public enum GameModes {Deathmatch, Team_Deathmatch, Control_Points}
/// <summary>
/// The Serializable attribute lets Unity store Menu values inside fields of serialized objects.
/// </summary>
[Serializable]
public struct Menu
{
	public Vector3 position;
	public Quaternion rotation;
	public int prevMenuID;
	public Color color;
	public string name;
}
