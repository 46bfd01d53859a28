/*
 * Wires the host button to create a relay and the join button to join one with the typed code.
 * ServicesSetup then raises the events that drive the loading screens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuNetwork_Controller : MonoBehaviour
{
    [SerializeField] private Button host_Button, client_Button;
    [SerializeField] private TMP_InputField joinCode_Field;

    void Start()
    {
        host_Button.onClick.AddListener(() =>
        {
            ServicesSetup.CreateRelay();
        });
        client_Button.onClick.AddListener(() =>
        {
            ServicesSetup.JoinRelay(joinCode_Field.text);
        });
    }
    void OnDisable()
    {
        host_Button.onClick.RemoveAllListeners();
        client_Button.onClick.RemoveAllListeners();
    }
}
