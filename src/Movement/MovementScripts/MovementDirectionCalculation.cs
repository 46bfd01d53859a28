/*
 * Each frame writes a movement direction into the current state entry of the Movement_Controller,
 * built from its inputs and the orientation's forward and right axes. FixedUpdate there applies
 * that moveDir, as a velocity change while airborne and as a force scaled by speed otherwise.
 */
using UnityEngine;
[RequireComponent(typeof(Movement_Controller))]
public class MovementDirectionCalculation : MonoBehaviour
{
    [HideInInspector] public InputActions inputActions;
    [HideInInspector] public Movement_Controller mc; //MovementController
    private Transform orientation;
    private Vector2 inputs;

    private void Start()
    {
        mc = GetComponent<Movement_Controller>();
        orientation = mc.orientation;
        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();
        enabled = mc.isEnabled;
    }

    void Update()
    {
        inputs = mc.inputs;

        switch (mc.states[mc.currentState].state)
        {
            case PlayerStateValues.PlayerState.Airborne:
                mc.states[mc.currentState].moveDir = AirMovement((orientation.forward * inputs.y + orientation.right * inputs.x).normalized);
                break;

            case PlayerStateValues.PlayerState.Sprinting:
                mc.states[mc.currentState].moveDir = (orientation.forward * inputs.y + orientation.right * inputs.x).normalized;
                break;

            case PlayerStateValues.PlayerState.Wallrunning:
                // With no forward or back input the factor defaults to 1, so the wallrun keeps
                // going along wForward; back input reverses it.
                mc.states[mc.currentState].moveDir = (inputs.y == 0 ? 1 : inputs.y) * mc.wForward;
                break;

            default:
                mc.states[mc.currentState].moveDir = (orientation.forward * inputs.y + orientation.right * inputs.x).normalized;
                break;
        }
    }

    /// <summary>
    /// Projects the current velocity onto the input direction and tops it up toward the state's
    /// drag value. For example, with drag 10 and speed 4 along the direction, it adds at most 6,
    /// also capped by the state's speed. Moving against the direction raises the cap to drag plus
    /// that speed. Zero input yields a zero vector. Already at or past drag returns zero.
    /// </summary>
    private Vector3 AirMovement(Vector3 direction)
    {
        var projection = Vector3.Project(mc.rb.velocity, direction);
        bool isFacingAway = Vector3.Dot(direction, projection) <= 0;
        if (projection.magnitude < mc.states[mc.currentState].drag || isFacingAway)
        {
            Vector3 velocity = direction.normalized * mc.states[mc.currentState].speed;
            if (!isFacingAway)
                velocity = Vector3.ClampMagnitude(velocity, mc.states[mc.currentState].drag - projection.magnitude);
            else 
                velocity = Vector3.ClampMagnitude(velocity, mc.states[mc.currentState].drag + projection.magnitude);

            return velocity;
        }
        return Vector3.zero;
    }
}
