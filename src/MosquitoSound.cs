/*
 * Plays a set of AudioSources with staggered starts and sways each one's pan and pitch on its own
 * sine wave, so the layered buzz keeps shifting. Each per-source array needs at least as many
 * entries as there are sources.
 */
using UnityEngine;

public class MosquitoSound : MonoBehaviour {

    [SerializeField]
    private AudioSource[] sources;

    private float timer = 0;

    [SerializeField] private float[] panningFrequency = new float[] { 1, 1.2f, 0.9f };
    [SerializeField] private float[] panningAmplitude = new float[] { 0.2f, 0.15f, 0.22f };
    [SerializeField] private float[] pitchFrequency = new float[] { 0.25f, 0.22f, 0.27f };
    [SerializeField] private float[] pitchAmplitude = new float[] { 0.02f, 0.024f, 0.018f };

    private void Start()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            // This overload's argument is a start delay in samples. Source 0 waits one clip
            // length, source 1 half, and source 2 a third.
            sources[i].Play((ulong)(sources[i].clip.samples/(i+1)));
        }
    }


    private void Update()
    {
        timer += Time.deltaTime;

        for (int i = 0; i < sources.Length; i++)
        {
            float currentPan = Mathf.Sin(panningFrequency[i] * timer) * panningAmplitude[i];
            sources[i].panStereo = currentPan;


            float currentPitch = 1 + (Mathf.Sin(pitchFrequency[i] * timer) * pitchAmplitude[i]);
            sources[i].pitch = currentPitch;
        }
    }


}
