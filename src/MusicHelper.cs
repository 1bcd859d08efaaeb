/*
 * Plays music clips on one AudioSource with optional volume fades and moves an AudioMixer to a
 * named snapshot. Play starts clips[nclip] and Stop stops it, either at once or after a fade-out.
 * Both fades use the Fade coroutine, which moves the volume linearly once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicHelper : MonoBehaviour
{
    public AudioSource source;
    public AudioMixer mixer;
    public AudioClip[] clips;
    public bool playlist;
    public int nclip;
    public float mixTime;

    public void Play(float fadein)
    {
        // An nclip past the end of clips plays nothing.
        if(nclip < clips.Length)
        {
            source.clip = clips[nclip];
            source.Play();

            // Without a fade-in the volume goes straight to full, even after an earlier fade-out.
            if (fadein > 0.0f)
                StartCoroutine(Fade(source, 0.0f, 1.0f, fadein, false));
            else
                source.volume = 1.0f;
        }
    }

    public void Stop(float fadeout)
    {
        // A fade-out of zero or less stops the source at once.
        if(fadeout > 0)
        {
            StartCoroutine(Fade(source, source.volume, 0.0f, fadeout, true));
        }
        else
        {
            source.Stop();
        }
    }

    private static IEnumerator Fade(AudioSource sourceIn, float from, float to, float time, bool stop)
    {
        float totalTime = 0.0f;

        while(totalTime < time)
        {
            // E.g. fading 0 to 1 over 2 s: after 0.5 s lerp is 0.25 and so is the volume. The
            // assignment after the loop sets the exact end value.
            float lerp = totalTime / time;

            sourceIn.volume = from * (1 - lerp) + lerp * to;

            totalTime += Time.deltaTime;

            yield return null;
        }

        sourceIn.volume = to;

        // The source stops only once the fade has reached its end volume.
        if (stop)
            sourceIn.Stop();
    }

    public void MixFade(string next)
    {
        var snap = mixer.FindSnapshot(next);
        // Moves the mixer fully, at weight 1, to the named snapshot over mixTime seconds.
        mixer.TransitionToSnapshots(new AudioMixerSnapshot[] {snap},  new float[] {1}, mixTime);
    }
}
