/*
 * Reassigns each steamroller's victim to a random entry of targets at random intervals; several
 * rollers can pick the same target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gang : MonoBehaviour
{
    public IntelligentSteamroller[] steamrollers;
    public Transform[] targets;
    public float timeToFuck = 7;

    void Start()
    {
        StartCoroutine(GangTime());
    }

    IEnumerator GangTime()
    {
        while (gameObject.activeInHierarchy)
        {
            // With the default 7 each wait lasts between 4.2 and 11.9 seconds.
            yield return new WaitForSeconds(Random.Range(0.6f, 1.7f) * timeToFuck);

            foreach (var steamroll in steamrollers)
                steamroll.victim = targets[Random.Range(0, targets.Length)];
        }
    }
}
