/*
 * Holds the list of menus and which one is current, and broadcasts OnMenuChanged so the camera and
 * other listeners can follow. Menus change by index, by name, or through the Back input, which
 * follows each menu's prevMenuID.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class MainMenu_Controller : MonoBehaviour
{
    [HideInInspector] public InputActions input;
    public static MainMenu_Controller singleton;
    [HideInInspector] public Menu currentMenu;
    [SerializeField] private List<Menu> menus;
    public event EventHandler<OnMenuChange_EventArgs> OnMenuChanged;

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
        // The first listed menu is the starting one, so the list must not be empty.
        currentMenu = menus[0];
        
    }

    void Start()
    {
        input = UserSettings.input;
        StartCoroutine(Initialize_Routine());
        
        input.MenuKeybinds.Back.performed += context => ReturnToPrevMenu();
        input.MenuKeybinds.Enable();
        
    }

    IEnumerator Initialize_Routine()
    {
        // Waiting one frame lets every other Start subscribe before the first event is raised.
        yield return null;

        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));

    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void SimpleChangeScene(string sceneName)
    {
        Level_Controller.singleton.LoadScene(sceneName);
    }

    

    private void ReturnToPrevMenu()
    {
        // A value of -1 marks a menu with no parent, so Back does nothing there.
        if (currentMenu.prevMenuID == -1)
        {
            return;
        }

        ChangeMenu(currentMenu.prevMenuID);
    }

    public void ChangeMenu(int i)
    {
        // Out-of-range indices are ignored, with no change and no event.
        if (i > menus.Count-1 || i <0)
        {
            return;
        }
        

        currentMenu = menus[i];
        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));
    }
    public void ChangeMenu(string menuName)
    {
        // Takes the first menu whose name matches exactly, case-sensitive. If nothing matches, the
        // menu stays unchanged and no event is raised.
        foreach (Menu m in menus)
        {
            if (menuName == m.name)
            {
                currentMenu = m;
                OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(m));
                break;
            }
        }
    }
    public class OnMenuChange_EventArgs : EventArgs
    {
        public Menu currentM;
        public OnMenuChange_EventArgs(Menu m)
        {
            currentM = m;
        }
    }
}
