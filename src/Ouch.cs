/*
 * Plays the ouch clip through the Mario component whenever a collision's impulse is larger than
 * impulseThreshold.
 */
using UnityEngine;

public class Ouch : MonoBehaviour
{
    public AudioClip ouch;
    public Mario mario;
    public float impulseThreshold;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.impulse.magnitude > impulseThreshold)
        {
            mario.Scream(ouch); // ouch
        }
    }
}
