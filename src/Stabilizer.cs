using UnityEngine;

public class Stabilizer : MonoBehaviour
{
    public float power;
    public Rigidbody body;

    private void FixedUpdate()
    {
        // eulerAngles.z is 0 to 360; DeltaAngle makes it the signed tilt, so both ways turn back.
        body.AddRelativeTorque(0, 0, -Mathf.DeltaAngle(0, body.rotation.eulerAngles.z) * power, ForceMode.Acceleration);
    }
}
