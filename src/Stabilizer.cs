using UnityEngine;

public class Stabilizer : MonoBehaviour
{
    public float power;
    public Rigidbody body;

    private void FixedUpdate()
    {
        // eulerAngles.z is 0 to 360, so a small tilt one way reads near 360 and gets a large
        // torque.
        body.AddRelativeTorque(0, 0, -body.rotation.eulerAngles.z * power, ForceMode.Acceleration);
    }
}
