/*
 * Trigger on a ramming body: when a Player-tagged collider enters, it builds a launch impulse and
 * hands it, with the kill flags, to that collider's parent CartyController.
 */
using UnityEngine;

public class Hitbox : MonoBehaviour
{
    public Rigidbody rammingBody;
    public Vector3 baseLaunch;
    public float velocityInfluence;
    public float randomInfluence;
    public bool instantDeath = false;
    public bool noKill = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // The launch is baseLaunch turned into the rammer's frame, plus velocityInfluence
            // times its velocity, plus a random vector up to randomInfluence long.
            var launch =
                rammingBody.transform.TransformVector(baseLaunch) +
                velocityInfluence * rammingBody.velocity +
                Random.insideUnitSphere * randomInfluence;

            other.GetComponentInParent<CartyController>().BigOof(launch, instantDeath, noKill);
        }
    }
}
