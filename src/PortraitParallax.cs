/*
 * Offsets the portrait from its starting position so that it follows the mouse with a lag.
 */
using UnityEngine;

public class PortraitParallax : MonoBehaviour
{
    [SerializeField] private Vector2 pow;
    private Vector3 pos;
    private float x, y;

    void Start()
    {
        pos = transform.localPosition;
    }
    void Update()
    {
        float mouseX = Input.mousePosition.x - (Screen.width * .75f) - x;
        // x moves 5% of the remaining gap each frame: starting 100 px from the target, x becomes 5
        // and then 9.75.
        x += mouseX * .05f;

        float mouseY = Input.mousePosition.y - (Screen.width * .5f) - y;
        y += mouseY * .05f;

        Vector3 v = new Vector3(-x, -y, 0);
        v.x = v.x * .001f * pow.x;
        v.y = v.y * .0015f * pow.y;
        transform.localPosition = pos - v;
    }
}
