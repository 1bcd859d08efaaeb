/*
 * Pieces of a death sequence that other code calls. DeathFreeze nearly stops game time for
 * hitPausing real seconds. DeathJump locks the body to vertical motion, launches it up, switches
 * the camera to Death and moves the collider to the Dead layer. ReadyExplosion arms the object so
 * the next Ground contact replaces it with the deathTrash prefab blown outward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UltimateGarbage : MonoBehaviour
{
    public GameObject deathTrash;
    public Rigidbody body;
    public GameObject bodyCollider;
    public IncidentCamera incident;
    public float jumpPower;
    public float hitPausing = 1.2f;
    public float explode;
    private bool canExplode = false;

    public void DeathFreeze()
    {
        StartCoroutine(PauseWaitResume(hitPausing));
    }

    public void DeathJump()
    {
        body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        body.AddForce(Vector3.up * jumpPower, ForceMode.Impulse);
        incident.Death();

        bodyCollider.layer = LayerMask.NameToLayer("Dead");
    }

    IEnumerator PauseWaitResume(float pauseDelay)
    {
        // WaitForSeconds counts scaled time, so scaling the delay by the same factor keeps the
        // wait near pauseDelay real seconds.
        Time.timeScale = 0.0000001f;
        yield return new WaitForSeconds(pauseDelay * Time.timeScale);

        Time.timeScale = 1;
    }

    public void ReadyExplosion()
    {
        canExplode = true;
    }
    public void Explode()
    {
        // Hiding this object first leaves only the spawned debris in its place.
        gameObject.SetActive(false);

        var t = Instantiate(deathTrash, transform.position, Quaternion.identity);
        foreach (Rigidbody trashPart in t.GetComponentsInChildren<Rigidbody>())
        {
            // Each piece is pushed from a point just below the center, within radius 5, with 0.5
            // of upward lift.
            trashPart.AddExplosionForce(explode, transform.position + Vector3.down * 0.1f, 5, 0.5f, ForceMode.Impulse);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.CompareTag("Ground") && canExplode)
        {
            // The grading on this level confuses me
            canExplode = false;
            Explode();
        }
    }
}
