/*
 * Plays sounds through one AudioSource as overlapping one-shots: Scream() picks a clip from a
 * weighted list through ScreamSelect, and Scream(clip) plays the given clip.
 */
using UnityEngine;

[System.Serializable]
public class MarioScream
{
    public AudioClip clip;
    public float probability;

    public static MarioScream ScreamSelect(MarioScream[] screams, float total)
    {
        // A total of zero or less makes the weights be summed here; a positive total is used as
        // their sum.
        if (total <= 0.0)
        {
            total = 0.0f;
            foreach (var scream in screams)
                total += scream.probability;
        }

        // The roll is matched against running sums: weights 0.2, 0.5, 0.3 with a roll of 0.6 give
        // sums 0.2 then 0.7, so the second scream is returned.
        var value = UnityEngine.Random.Range(0, total);

        float current = 0;
        foreach (var scream in screams)
        {
            current += scream.probability;
            if (current > value) return scream;
        }

        // Reached when the roll is not below the weights' sum, such as when the given total is
        // larger than it.
        return screams[screams.Length - 1];
    }
}

public class Mario : MonoBehaviour
{
    public AudioSource source;
    public MarioScream[] screams;
    public float total = 1;

    public void Scream()
    {
        var scream = MarioScream.ScreamSelect(screams, total);

        source.PlayOneShot(scream.clip);
    }

    public void Scream(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }
}
