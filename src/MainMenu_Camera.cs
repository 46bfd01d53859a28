/*
 * Glides the menu camera toward the position and rotation of the current menu, and changes target
 * whenever MainMenu_Controller reports a menu change.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MainMenu_Camera : MonoBehaviour
{
    private InputActions input;
    [SerializeField] private float rotationSpeed, positionSpeed;
    private Menu targetM;
    private bool initialized = false;

    private void Start()
    {
        MainMenu_Controller.singleton.OnMenuChanged += Menu_OnMenuChanged;
    }

    private void Menu_OnMenuChanged(object sender, MainMenu_Controller.OnMenuChange_EventArgs e)
    {
        initialized = true;
        targetM = e.currentM;
    }
    public void ChangeMenus(Menu newTarget)
    {
        targetM = newTarget;
    }
    private void Update() 
    {
        // The camera stays still until the first OnMenuChanged event, which the controller sends
        // one frame after Start so this subscription is already in place. ChangeMenus alone does
        // not start movement.
        if (initialized == false)
        {
            return;
        }

        transform.position = Vector3.Lerp(transform.position, targetM.position, Time.deltaTime * positionSpeed);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetM.rotation, Time.deltaTime * rotationSpeed);




    }
}
