/*
 * Turns mouse movement into camera pitch and yaw, rolls the view while wallrunning or strafing,
 * widens the field of view with speed, and turns the shared orientation transform to the camera's
 * yaw. Start copies rb and orientation from mc, so mc must have set them first.
 */
using UnityEngine;

public class Camera_Controller : MonoBehaviour
{
    [HideInInspector] public InputActions inputActions;
    public Camera camera;
    public Movement_Controller mc;
    private Rigidbody rb;
    private Transform orientation;

    [HideInInspector] public Vector2 mouseInput;
    [HideInInspector] public Vector3 rotationMod;
    [HideInInspector] private Vector3 rotation;

    // Start is called before the first frame update
    void Start()
    {
        enabled = mc.isEnabled;
        rb = mc.rb;
        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();
        orientation = mc.orientation;
        enabled = mc.isEnabled;
        if (mc.isEnabled)
            Cursor.lockState = CursorLockMode.Locked;
        else
        {
            GetComponentInChildren<AudioListener>().enabled = false;
            camera.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 localVelocity = transform.InverseTransformVector(rb.velocity);

        mouseInput = inputActions.UserKeybinds.MouseDelta.ReadValue<Vector2>() * UserSettings.singleton.sensitivity * .1f;
        rotation.y += mouseInput.x;
        rotation.x -= mouseInput.y;
        // Pitch is held to ±90 degrees so looking up or down cannot flip the view over.
        rotation.x = Mathf.Clamp(rotation.x, -90f, 90f);

        if (mc.states[mc.currentState].state == PlayerStateValues.PlayerState.Wallrunning)
        {
            rotation.z = Mathf.Lerp(rotation.z, mc.wallRayIndex == 0? -15 : 15, Time.deltaTime * 5);
        }
        else
        {
            // Roll eases toward the negated sideways velocity, held to ±0.5 degrees; the easing
            // rate scales with speed, so at rest the roll stops changing.
            rotation.z = Mathf.Lerp(rotation.z, Mathf.Clamp(-localVelocity.x, -.5f, .5f), Time.deltaTime * rb.velocity.magnitude * .4f);
        }
        
        // Adds half the speed, capped at 5: at speed 6 the view widens by 3.
        camera.fieldOfView = UserSettings.singleton.fieldOfView + Mathf.Clamp(rb.velocity.magnitude * .5f, 0, 5);
        transform.rotation = Quaternion.Euler(rotation + rotationMod);
        orientation.rotation = Quaternion.Euler(new Vector3(0, rotation.y, 0));
    }
}
