using Unity.Netcode;
using UnityEngine;

/*
 * This script handles the players actions and states
 */

public class Movement_Controller : NetworkBehaviour
{
    [Header("References")]    
    public Transform orientation;
    public PlayerStateValues[] states; //Each 'state' variable is where the players actions will be handled and where each of these PlayerStates will need seperate variables
    /// <summary>
    /// Index into states. Update assumes 0 walking, 1 sprinting, 2 airborne and 3 wallrunning, so
    /// the array order must match.
    /// </summary>
    public int currentState;
    [HideInInspector] public Rigidbody rb;

    [Header("Ground detection")]
    [SerializeField] private LayerMask layerMask;
    [HideInInspector] public bool isGrounded;
    private RaycastHit groundHit;

    [Header("Wallrun")]
    [SerializeField] private LayerMask wallrunMask;
    [SerializeField] private float maxWallDistance;
    [SerializeField] private float targetWallrunHeight;
    [SerializeField] private float startWallrunGrav;
    [SerializeField] private float cooldownTime;
    private float cooldownTimer;
    private float jumpTimer;

    [HideInInspector] public int wallRayIndex; //Which ray successfully hit a wall
    private RaycastHit wallHit;
    [HideInInspector] public Vector3 wForward;

    [Header("Misc")]
    [SerializeField] public SpringVars springVars;
    private InputActions inputActions;
    public float gravity;
    private float _gravity; //back up value to the public variable. This is so that when gravity is manipulated by another state, the original value is stored in a variable that wont change.
    private int airJumpCounter;
    [HideInInspector] public Vector2 inputs;
    [HideInInspector] public bool isEnabled = true;
    private void IsGrounded()
    {
        // The ray reaches scale.y + 0.2 below the centre. Touching ground refills the single air
        // jump.
        isGrounded = Physics.Raycast(transform.position, Vector3.down, out groundHit, transform.localScale.y + 0.2f, layerMask);
        if (isGrounded)
            airJumpCounter = 1;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        inputActions = UserSettings.input;
    }

    private void Start()
    {       
        // Non-owners disable this component and never subscribe to Jump. Removing the handler in
        // OnDestroy is then a no-op.
        isEnabled = IsOwner;
        if (!isEnabled)
        {
            enabled = isEnabled;
            return;
        }

        inputActions.UserKeybinds.Jump.performed += Jumps;
    }

    public override void OnDestroy()
    {
        inputActions.UserKeybinds.Jump.performed -= Jumps;
        base.OnDestroy();
    }

    /// <summary>
    /// Stops the game from regenerating collision
    /// </summary>
    public void Init(Vector3 pos)
    {
        transform.position = pos;
        // The body stays kinematic at the new position for 0.1 seconds before physics and
        // interpolation resume.
        Invoke("RemoveKineticRB", 0.1f);
    }

    private void RemoveKineticRB()
    {
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.isKinematic = false;
    }

    //Handles jump inputs entirely.
    private void Jumps(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        switch (states[currentState].state)
        {
            case PlayerStateValues.PlayerState.Airborne:
                
                // Only one air jump. It is refilled on the ground and during a wallrun.
                if (airJumpCounter == 0)
                    return;
                airJumpCounter--;

                rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z); //Instant 'burst' to launch up
                // Clears the gravity that ramps up in the air, so the air jump is not shortened by
                // fall time.
                _gravity = gravity;
                break;

            case PlayerStateValues.PlayerState.Wallrunning:
                // jumpTimer starts at 0.05 in StartWallrun.
                if (jumpTimer < 0) //Makes sure that the 'jump' into the wallrun doesnt immediately count as a jump to stop it
                {
                    Debug.Log("Jumping");
                    StopWallrun(true);
                    break;
                }
                break;

            default:
                rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z); //Instant 'burst' to launch up
                break;
        }
    }

    private void Update()
    {
        IsGrounded();
        inputs = new Vector2(inputActions.UserKeybinds.Horizontal.ReadValue<float>(), inputActions.UserKeybinds.Vertical.ReadValue<float>());

        cooldownTimer -= Time.deltaTime; jumpTimer -= Time.deltaTime;

        if (isGrounded)
        {
            // Sprint only counts with Vertical at exactly 1, full forward.
            currentState = inputActions.UserKeybinds.Sprint.IsPressed() && inputActions.UserKeybinds.Vertical.ReadValue<float>() == 1 ? 1 : 0; //If grounded, change to walking/sprinting states based on input
            _gravity = gravity;
            rb.drag = states[currentState].drag;
        }
        else 
        {
            //WALLRUNNING --> AIRBORNE --> GROUNDED is the hierarchy
            if (currentState != 3 && CheckForWalls() && CheckStartDir()) //If a wall is found, and its not already wallrunnning, start wallrunning
            {
                Debug.Log("Test");
                CheckForWalls();
                currentState = 3; //Updates state to wallrunning
                StartWallrun();
                rb.AddForce(-wallHit.normal * 15, ForceMode.Impulse); //Wallrun stickyness
            }
            else if (currentState == 3) //Was previously wallrunning
            {
                Wallrun();
                rb.drag = states[currentState].drag;
                // Losing the wall ends the run with the long cooldown and drops to airborne.
                if (!CheckForWalls()) //Does not find a wall anymore, force out of the wallrunning state
                {
                    StopWallrun(false);
                    currentState = 2;
                }
            }
            else //Does not find a wall and wasnt wallrunning, just airborne
            {
                currentState = 2;
                // Air speed is limited by AirMovement using the state's drag value, not by
                // Rigidbody drag.
                rb.drag = 0;
            }

        }
        // Gravity grows 3 per second in every state. It resets to gravity on landing, air jumps
        // and leaving a wallrun.
        _gravity += Time.deltaTime * 3;
    }

    private bool CheckStartDir()
    {
        if (inputs == Vector2.zero) //Given user does not input a direction, failsafe for starting direction dot product
            return true;

        // The wallrun only starts if input does not point away from the wall. With input straight
        // off the wall, the dot is 1, so it is rejected.
        return Vector3.Dot((orientation.right * inputs.x + orientation.forward * inputs.y).normalized, wallHit.normal) <= .2f;
    }

    private bool CheckForWalls()
    {
        // The cooldown blocks both starting and continuing a wallrun.
        if (cooldownTimer > 0)
            return false;

        // Three rays at -35, 0 and +35 degrees around the left side, reaching maxWallDistance +
        // 0.5. The left side is checked first and wins when both sides have walls.
        for (int z = -35; z <= 35; z += 35) //Planar check for walls
        {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, z, 0) * (orientation.right * -1), out wallHit, maxWallDistance + .5f, wallrunMask))
            {
                wallRayIndex = 0; //Sets wallrunning side (ignored if already previously wallrunning)
                return true;
            }
            else
                Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, z, 0) * (orientation.right * -1), Color.blue);
        }

        for (int z = -35; z <= 35; z += 35) //For the other side
        {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, z, 0) * orientation.right, out wallHit, maxWallDistance + .5f, wallrunMask))
            {
                wallRayIndex = 1;
                return true;
            }
            else
                Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, z, 0) * orientation.right, Color.blue);
        }
        return false;
    }

    private void StartWallrun()
    {
        // The cross product with up gives a horizontal direction along the wall.
        wForward = Vector3.Cross(wallHit.normal, Vector3.up);
        // Ground within targetWallrunHeight + 1 below counts as a low wallrun.
        bool recentlyGrounded = Physics.Raycast(transform.position, Vector3.down, targetWallrunHeight + 1, layerMask);
        jumpTimer = .05f;

        //Flip so 'forward' direction is always forward for the player
        if (Vector3.Dot(orientation.forward, wForward) < 0)
            wForward *= -1;

        //Projects velocity onto the wallrunning speed
        if (Vector3.Dot(wForward, orientation.forward) > 0) //Normal direction
            rb.velocity = wForward * rb.velocity.magnitude * .75f + Vector3.up * rb.velocity.y;
        else
        {
            rb.velocity = -wForward * rb.velocity.magnitude * .75f + Vector3.up * rb.velocity.y; //Lower speed
        }

        if (recentlyGrounded) //Wallrunning lateral to the wall, no falling down while wallrunning, to try and achieve "momentum"
        {
            if (rb.velocity.y > 3)
            {
                rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z); //Clamp velocity so that the jump does launch the player but doesnt launch them too high
                // Negative _gravity pushes upward in FixedUpdate.
                _gravity = -gravity * 2;
            }
            // Returning skips startWallrunGrav, so a low wallrun keeps -2*gravity or the earlier
            // value.
            return;
        }
        else
        {
            if (rb.velocity.y > 3) //Bub sprinting up
            {
                rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z); //Clamp velocity so that the jump does launch the player but doesnt launch them too high
                _gravity = -gravity;
            }
            else if (rb.velocity.y < -3) //Bub sprinting down
            {
                rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -5, -3), rb.velocity.z);
                _gravity = -gravity * 2;
            }
        }
        _gravity = startWallrunGrav;
    }

    private void Wallrun()
    {
        airJumpCounter = 1; //Wallrunning temporarily resets airjumpcounter to stop freeze bug

        if (Vector3.Dot(orientation.forward, wForward) < 0)
            wForward *= -1;
        
        if (jumpTimer < 0) //Failsafe to not count jump into wallrun as jump out of wallrun
        {
            // Holding sideways away from the wall detaches with a small push off it.
            if (wallRayIndex == 0 ?  inputs.x == 1 : inputs.x == -1)
            {
                StopWallrun(false);
                rb.AddForce(wallHit.normal * 2, ForceMode.Impulse);
            }
        }
    }

    void StopWallrun(bool jumped)
    {
        _gravity = gravity;
        // The state is chosen before the jump is applied, so the jump strength comes from
        // sprinting (1) or airborne (2).
        currentState = isGrounded? 1 : 2;

        if (jumped)
        {
            cooldownTimer = cooldownTime;
            // Vertical speed is zeroed, then the jump is added equally away from the wall and up.
            // A jump of 8 gives 8 outward and 8 up.
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z) + wallHit.normal * states[currentState].jump + Vector3.up * states[currentState].jump;
            return;
        }
        // Leaving without a jump blocks new wallruns seven times longer than a wall jump.
        cooldownTimer = cooldownTime * 7;
    }

    private void Spring() //Float towards the ground, stops the player from bouncing theough the ground when at high speeds. Should be applied to bouning objects also
    {
        if (!isGrounded)
            return;

        Physics.Raycast(transform.position, Vector3.down, out var hit, transform.localScale.y + 0.5f, layerMask); //Ray trace down

        // Aims 1 above the hit point. With frequency 50, 0.3 below and no vertical speed, the push
        // is 15. It only pushes up, never down.
        float velocity = (hit.point.y + 1 - transform.position.y) * springVars.frequency - rb.velocity.y * springVars.dampening;
        if (velocity > 0)
            rb.AddForce(Vector3.up * velocity);
    }

    //Movement physics
    private void FixedUpdate()
    {
        Spring();
        if (states[currentState].state == PlayerStateValues.PlayerState.Airborne)
        {
            // Airborne moveDir is already a velocity change from AirMovement.
            rb.AddForce(states[currentState].moveDir, ForceMode.VelocityChange); //Counters velocity and manipulates it directly
            rb.AddForce(Vector3.down * _gravity);
        }
        else
            rb.AddForce((states[currentState].moveDir * states[currentState].speed) + (Vector3.down * _gravity));


        if (states[currentState].state == PlayerStateValues.PlayerState.Wallrunning)
        {
            // The wall pull only applies once the cooldown has run out.
            if (cooldownTimer < 0)
                rb.AddForce(-wallHit.normal * 10);
        }
    }

    //Spring values for giving bubs smoother movement
    [System.Serializable]
    public struct SpringVars
    {
        public float frequency;
        public float dampening;
    }
}

/// <summary>
/// Class for storing data on each of the state that the player can be in.
/// For instance, there will be a velocity for running on the ground,
/// and sprinting velocity and a sprinting jump height, sprintjump gravity, etc. that could differ from base airborne/grounded values.
/// </summary>
[System.Serializable]
public struct PlayerStateValues
{
    public PlayerState state;
    public bool isBobbingEnabled;
    public float speed;
    public float drag;
    public float jump;
    [HideInInspector] public Vector3 moveDir; //Just stores the vector3 that is used in the PlayerMovementController to move the player, this way states dont need to account for modifiers to pshysics eg wallrun
    public enum PlayerState
    {
        Airborne,
        Walking,
        Sprinting,
        Wallrunning
    };

    //To access the name of the state as a string
    public override string ToString()
    {
        // Gives the enum name, for example "Wallrunning".
        return System.Enum.GetName(typeof(PlayerStateValues.PlayerState), state);
    }
}
