/*
 * Shows the selected player class and cycles it left or right with wraparound, sending every
 * change through UserSettings. The label updates only from the OnPlayerClassChange subscription,
 * which is kept in a field so OnDestroy can remove the same delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Class_Selection : MonoBehaviour
{
    [SerializeField] private TMP_Text classNameText;
    private UserSettings.Empty_Delegate onClassChange;

    // Start is called before the first frame update
    void Start()
    {
        UserSettings.singleton.OnPlayerClassChange += onClassChange = () =>
        {
            classNameText.text = System.Enum.GetName(typeof(Classes), UserSettings.singleton.playerClass);
        };
        UserSettings.singleton.ChangePlayerClass((int)UserSettings.singleton.playerClass);
    }

    void OnDestroy()
    {
        UserSettings.singleton.OnPlayerClassChange -= onClassChange;
    }

    public void ChangeClass(bool Right)
    {
        int num = (int)UserSettings.singleton.playerClass;
        if (Right)
        {
            // Wraps at both ends: with three classes, right from 2 goes to 0 and left from 0 goes
            // to 2. This assumes the enum values run from 0 to N-1.
            if (num < System.Enum.GetNames(typeof(Classes)).Length -1)
            {
                UserSettings.singleton.ChangePlayerClass(num + 1);
            }
            else
            {
                UserSettings.singleton.ChangePlayerClass(0);
            }
        }
        else
        {
            if (num> 0)
            {
                UserSettings.singleton.ChangePlayerClass(num - 1);
            }
            else
            {
                UserSettings.singleton.ChangePlayerClass(System.Enum.GetNames(typeof(Classes)).Length -1);
            }
        }
    }
    public void ReturnToMainMenu()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }
}
