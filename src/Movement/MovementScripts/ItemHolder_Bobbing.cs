using UnityEngine;

public class ItemHolder_Bobbing : MonoBehaviour
{
    [SerializeField] private Camera_Bobbing cb;
    [SerializeField] private Vector2 posAmplitude;
    [SerializeField] private Vector3 rotAmplitude;
    [SerializeField] private float smooth;
    private Vector3 itemRotation;
    private Vector3 itemPosition;

    // Update is called once per frame
    void LateUpdate()
    {
        // The bobbing clock comes from Camera_Bobbing. The Abs on x rotation and height makes them
        // bounce one way only, at twice the swing rate.
        float currentTime = cb._time;
        // Last frame's pose is applied before the early return. This way, disabled bobbing freezes
        // the item in place instead of snapping it back.
        transform.localPosition = itemPosition; //local position to negate interpolation delay caused by bobbing collision
        transform.localRotation = Quaternion.Euler(itemRotation);

        if (!cb.isEnabled)
            return;

        //Rotation of the held item
        itemRotation.x = Mathf.Lerp(itemRotation.x, Mathf.Abs(Mathf.Sin(currentTime) * rotAmplitude.x), Time.deltaTime * smooth);
        itemRotation.y = Mathf.Lerp(itemRotation.y, Mathf.Sin(currentTime) * rotAmplitude.y, Time.deltaTime * smooth);
        itemRotation.z = Mathf.Lerp(itemRotation.z, Mathf.Sin(currentTime) * rotAmplitude.z, Time.deltaTime * smooth);


        //Position of the held item
        itemPosition = Vector3.Lerp(itemPosition, new Vector3(Mathf.Sin(currentTime) * posAmplitude.x * .1f, Mathf.Abs(Mathf.Cos(currentTime) * posAmplitude.y * .1f)), Time.deltaTime * smooth);
    }
}
