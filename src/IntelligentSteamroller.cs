/*
 * Steers one steamroller toward its victim. Every patience seconds a coroutine casts a ray toward
 * the victim against the Walls and Ground layers. A clear ray sets Seeing; a blocked one sets
 * Imagining and computes a NavMesh path from roller to victim. Each frame Update turns that status
 * into the SteamrollerEngine's target: the victim's position, or the next path corner more than
 * minRollDistance away. A second coroutine plays a random Mario scream at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public enum SteamrollerBrainStatus
{
    Seeing, Imagining, Bad
}

// big chungus 
public class IntelligentSteamroller : MonoBehaviour
{
    public float intelligence = 150;
    public float brainHeight;
    public float patience = 7.0f;
    public float minRollDistance = 0.5f;
    public float screamingFrequency = 2;
    public SteamrollerEngine steamroller;
    public Transform victim;
    public Mario mario;
    public SteamrollerBrainStatus brainStatus;

    private int layers = 0;

    private int minCornerIndex = 0;
    private NavMeshPath path;

    private void Awake()
    {
        // layers is a per-instance field starting at 0, so the lookup runs in each instance's
        // Awake.
        if (layers == 0) // do once
        {
            layers = LayerMask.GetMask("Walls", "Ground");

        }

        // Seeding the target gives the engine a goal before the first brain check runs.
        steamroller.target = victim.position;
        // The path object is created once and refilled by each CalculatePath.
        path = new NavMeshPath();
    }

    void Start()
    {
        StartCoroutine(BeIntelligent());
        StartCoroutine(RandomScreaming());
    }

    void OnDrawGizmos()
    {
        Gizmos.color = (brainStatus == SteamrollerBrainStatus.Imagining) ? Color.yellow : Color.red;
        Gizmos.DrawSphere(steamroller.target, 1.5f);
    }

    IEnumerator BeIntelligent()
    {
        while (true)
        {
            print("trying to detect you're ass");
            // The ray starts at brainHeight above the roller and aims at brainHeight above the
            // victim; it only reaches intelligence units, so a far victim counts as seen when
            // nothing blocks that length.
            if (!Physics.Raycast(transform.position + brainHeight * Vector3.up, victim.position - transform.position, intelligence, layers, QueryTriggerInteraction.Ignore))
            {
                print("ASS DETECTED");
                brainStatus = SteamrollerBrainStatus.Seeing;
            }
            else
            {
                print("ASS HIDDEN");
                brainStatus = SteamrollerBrainStatus.Imagining;

                NavMeshHit hit;

                // SamplePosition snaps each end to the nearest NavMesh point within 10 units; when
                // none is found the raw position is passed on instead.
                var pos = NavMesh.SamplePosition(transform.position, out hit, 10, NavMesh.AllAreas) ? hit.position : transform.position;
                var vict = NavMesh.SamplePosition(victim.position, out hit, 10, NavMesh.AllAreas) ? hit.position : victim.position;

                NavMesh.CalculatePath(
                    pos, 
                    vict, 
                    NavMesh.AllAreas, 
                    path);

                // A new path is searched from its first corner; between recalculations the index
                // only moves forward.
                minCornerIndex = 0;
            }

            // Status changes only at these checks, so a blocked view keeps following the old path
            // for the whole interval.
            yield return new WaitForSeconds(patience);
        }
    }

    private void Update()
    {
        switch (brainStatus)
        {
            case SteamrollerBrainStatus.Seeing:
                steamroller.target = victim.position;
                break;
            case SteamrollerBrainStatus.Imagining:
                // Picks the first corner at or after minCornerIndex more than minRollDistance from
                // the roller. E.g. corners 0.2, 3 and 8 units away with minRollDistance 0.5:
                // corner 1 is chosen and stored, so corner 0 is skipped from then on. If all
                // remaining corners are within range, the target stays as it was.
                if(path.status != NavMeshPathStatus.PathInvalid)
                {
                    int i = -1;
                    foreach (var corner in path.corners)
                    {
                        i++;
                        if(i >= minCornerIndex && Vector3.Distance(transform.position, corner) > minRollDistance)
                        {
                            steamroller.target = corner;
                            minCornerIndex = i;
                            break;
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    IEnumerator RandomScreaming()
    {
        while (gameObject.activeInHierarchy)
        {
            // With the default 2, screams come 1.2 to 2.4 seconds apart.
            yield return new WaitForSeconds(Random.Range(0.6f, 1.2f) * screamingFrequency);

            mario.Scream();
        }
    }
}
