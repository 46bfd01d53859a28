/*
 * Moves the camera's local position in a sine bob that speeds up with the player's velocity, and
 * while sprinting eases the camera controller's rotationMod into a sway. Update advances the
 * shared phase _time and LateUpdate reads it, so the bob and the sway stay in step.
 */
using UnityEngine;

public class Camera_Bobbing : MonoBehaviour
{
    [SerializeField] private Camera_Controller cc;
    private Movement_Controller mc;
    private Rigidbody rb;
    [SerializeField] private Vector2 amplitude;
    [SerializeField] private float speed;
    [SerializeField] private float smooth;

    [HideInInspector] public bool isEnabled = true;
    [HideInInspector] public float _time;

    void Start()
    {
        mc = cc.mc;
        rb = mc.rb;
        enabled = mc.isEnabled;
    }
    
    void Update()    
    {
        if (mc.states[mc.currentState].isBobbingEnabled == true)
        {
            // The phase rate scales with speed: 4 m/s gives a factor of 2, and anything above 10
            // m/s clamps to 5.
            _time += Time.deltaTime * speed * Mathf.Clamp(rb.velocity.magnitude * 0.5f, 0, 5);
        }
        else
        {
            _time = 0;
        }
        // Y uses Abs(Cos), so when _time is 0 the target rests at amplitude.y * 0.1 rather than at
        // zero.
        transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(Mathf.Sin(_time) * amplitude.x *.1f, Mathf.Abs(Mathf.Cos(_time) * amplitude.y * .1f)), Time.deltaTime * smooth);
    }

    void LateUpdate()
    {
        if (mc.states[mc.currentState].state == PlayerStateValues.PlayerState.Sprinting)
        {
            cc.rotationMod.x = Mathf.Lerp(cc.rotationMod.x, Mathf.Abs(Mathf.Sin(_time) * 2), Time.deltaTime * smooth) ;
            cc.rotationMod.y = Mathf.Lerp (cc.rotationMod.y, Mathf.Sin(_time) * 2, Time.deltaTime * smooth);
            cc.rotationMod.z = Mathf.Lerp (cc.rotationMod.z, Mathf.Sin(_time) * .1f, Time.deltaTime * smooth);
        }
    }
}
