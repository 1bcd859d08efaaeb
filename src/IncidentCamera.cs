/*
 * Camera follower that keeps the offset it had from the target at start and eases toward it every
 * physics step. Steamroller-tagged triggers switch it from Follow to Panic, where it faces from
 * the target toward the threat, and back. Death, set from outside, freezes the followed height and
 * stays, since the trigger handlers only act in Follow or Panic.
 */
using UnityEngine;

public enum CameraMode
{
    Follow, Panic, Death
}

public class IncidentCamera : MonoBehaviour
{
    public float lerpFactor = 1f;
    public float turnFactor = 1f;
    public Transform target;
    public Transform threat;
    private Vector3 offset;
    private Vector3 oldPosition;
    public CameraMode mode;

    void Start()
    {
        offset = transform.position - target.position;
        oldPosition = target.position;
    }

    void FixedUpdate()
    {
        // velo is the distance moved since the last step, not per second, so it depends on the
        // physics rate.
        var velo = (target.position - oldPosition).magnitude;

        Quaternion rotation;

        if (mode == CameraMode.Panic)
        {
            rotation = Quaternion.LookRotation(threat.position - target.position, Vector3.up);
        }
        else
        {
            rotation = target.rotation;
        }

        Vector3 position = target.position;

        if (mode == CameraMode.Death)
        {
            // nocams
            position.y = oldPosition.y;
        }

        transform.position = Vector3.Lerp(transform.position, position + offset, lerpFactor * Time.fixedDeltaTime);
        // In Follow the turn speed grows with target movement: with both factors 1, moving 0.1 per
        // step gives a slerp factor of 0.11, and a still target only 0.01. Panic and Death use a
        // fixed 0.07.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, lerpFactor * turnFactor * ((mode == CameraMode.Follow) ? velo + 0.01f : 0.07f));
        oldPosition = position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Steamroller") && mode == CameraMode.Follow)
        {
            threat = other.transform;
            mode = CameraMode.Panic;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Steamroller") && mode == CameraMode.Panic)
        {
            mode = CameraMode.Follow;
        }
    }

    public void Death()
    {
        mode = CameraMode.Death;
    }
}
