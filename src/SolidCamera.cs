/*
 * Keeps a child camera from sinking into Ground or Walls geometry. Each physics step it
 * sphere-casts from the parent toward the camera, as far as the camera's starting local distance.
 * On a hit it pulls the camera in to the hit distance.
 */
using UnityEngine;

public class SolidCamera : MonoBehaviour
{
    // Lol
    static int avoid = 0;
    public float minDistance = 1.0f;

    // Yikes
    private Vector3 original;
    public float radius;

    private void Awake()
    {
        // avoid is static, so the mask is looked up once and shared by all instances.
        if (avoid == 0) // do once
            avoid = LayerMask.GetMask("Ground", "Walls");

        original = transform.localPosition;
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
            Gizmos.DrawRay(transform.parent.position, (transform.position - transform.parent.position).normalized * original.magnitude);
    }

    void FixedUpdate()
    {
        RaycastHit hit;

        var originPos = transform.parent.position;
        var direction = (transform.position - originPos).normalized;

        if (Physics.SphereCast(originPos, radius, direction, out hit, original.magnitude, avoid, QueryTriggerInteraction.Ignore))
        {
            // The camera keeps its starting direction but stays at least minDistance out; e.g. a
            // hit at 0.4 with minDistance 1 puts it 1 unit from the parent.
            transform.localPosition = original.normalized * Mathf.Max(hit.distance, minDistance);
        }
        else
        {
            // When nothing is hit the camera goes back to its original place.
            transform.localPosition = original;
        }
    }
}
