/*
 * Drives a steamroller body toward the world position in target. Each physics step it puts the
 * target in local space, applies yaw torque toward it and pushes forward with power. It reverses
 * instead when the turn is near full and a box in front overlaps the Walls layer. A coroutine
 * raises power from zero to its set value over revUpTime seconds, and the engine sound's volume
 * follows speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// THE roller
public class SteamrollerEngine : MonoBehaviour
{
    // You should set the desired location somewhere in here
    public Vector3 target;

    // For the char
    public Animator animator;

    // Values
    public float power = 1;
    public float torque;
    public float wallDetect = 0.7f;
    public float wallDetectHeight = 0.1f;
    public float minBreakdownSpeed = 0.6f;
    public float revUpTime = 6;
    public Vector3 centerBias = new Vector3(0, -0.1f, 0);
    public float optimalVelocity = 3;

    // For detecting walls
    public Vector3 wallDetectCenter;
    public Vector3 wallDetectHalfExtents;

    public float massBias;

    public AudioSource sound;

    // Lib
    private Rigidbody body;

    // Misc
    private static int wallsMask;

    // Outerprobing
    public bool wallInFront;

    // Life happens
    private void Awake()
    {
        body = GetComponent<Rigidbody>();

        if(wallsMask == 0)
        {
            wallsMask = LayerMask.GetMask("Walls");
        }

        // Shifts the center of mass by centerBias, 0.1 down by default, from where the Rigidbody
        // placed it.
        body.centerOfMass += centerBias;
        body.inertiaTensorRotation = Quaternion.identity;
    }
    private void Start()
    {
        StartCoroutine(RevUp());
    }

    private void Update()
    {
        // Volume is 0.3 at rest and full from 0.7 × optimalVelocity; with the default 3 that is
        // 2.1 units per second.
        sound.volume = Mathf.Clamp01(body.velocity.magnitude / optimalVelocity + 0.3f);
    }

    // Kettle
    IEnumerator RevUp()
    {
        float seconds = 0;
        // The set power becomes the goal and starts from 0: with power 1 and revUpTime 6 it is 0.5
        // after 3 seconds and stays at 1 once the loop ends.
        float originalPower = power;
        power = 0;

        while(seconds < revUpTime)
        {
            seconds += Time.deltaTime;
            power = Mathf.Lerp(0, originalPower, seconds / revUpTime);
            yield return null;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawRay(transform.position + Vector3.up * wallDetectHeight, transform.forward * wallDetect);

        Gizmos.color = Color.cyan;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(wallDetectCenter, 2 * wallDetectHalfExtents);
    }

    void FixedUpdate()
    {
        Vector3 relativeTarget = transform.InverseTransformPoint(target);

        // relativeTarget.x is how far the target lies to the roller's right; clamped to ±1, full
        // torque applies once it is a unit or more to the side.
        var turn = Mathf.Clamp(relativeTarget.x, -1, 1) * torque;

        body.AddRelativeTorque(0, turn, 0, ForceMode.Force);

        // stuck tests the scaled torque, so it depends on torque: with torque 2, any |x| of 0.475
        // or more counts.
        bool stuck = Mathf.Abs(turn) >= 0.95f;
        wallInFront = Physics.CheckBox(transform.TransformPoint(wallDetectCenter), wallDetectHalfExtents, transform.rotation, wallsMask, QueryTriggerInteraction.Ignore);

        if (stuck && wallInFront)
        {
            // Backing off while still turning hard lets the roller swing away from the wall
            // instead of pressing into it.
            body.AddRelativeForce(0, 0, -power, ForceMode.Force);
        }
        else
        {
            body.AddRelativeForce(0, 0, power, ForceMode.Force);
        }

        // Animate if moved
        animator.SetFloat("power", transform.InverseTransformVector(body.velocity).z);
    }
}
