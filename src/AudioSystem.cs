/*
 * Keeps a ring of 16 AudioSources created in Awake and reachable through the static _instance.
 * PlayAudio takes the next source in turn, so a source is reused only after 15 others have been
 * handed out.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour {

    public static AudioSystem _instance;
    private const int POOL_SIZE = 16;
    private AudioSource[] audioSources = new AudioSource[POOL_SIZE];
    private int lastUsed;

    private void Awake()
    {
        _instance = this;
        for (int i = 0; i < POOL_SIZE; i++)
        {
            audioSources[i] = (new GameObject("audio"+i)).AddComponent<AudioSource>();
        }
    }

    public void PlayAudio(AudioClip clip, float volume, float pitchShift)
    {
        // Post-increment then wrap: after index 15 is used, lastUsed becomes 16 and is reset to 0.
        AudioSource source = audioSources[lastUsed++];
        if(lastUsed == POOL_SIZE)
        {
            lastUsed = 0;
        }

        source.volume = volume;
        source.pitch = pitchShift;
        source.PlayOneShot(clip);
    }

}
