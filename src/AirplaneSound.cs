/*
 * Plays the attached AudioSource as soon as the object wakes. Each frame it then sways the stereo
 * pan and the pitch along two separate sine waves of accumulated frame time.
 */
using UnityEngine;

public class AirplaneSound : MonoBehaviour {

    private float timer = 0;

    private AudioSource source;

    [SerializeField] private float panningFrequency = 1, panningAmplitude = 0.1f;
    [SerializeField] private float pitchFrequency = 0.5f, pitchAmplitude = 0.01f;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        StartAmbience();
    }

    public void StartAmbience()
    {
        source.Play();
    }

    private void Update()
    {
        timer += Time.deltaTime;

        float currentPan = Mathf.Sin(panningFrequency * timer) * panningAmplitude;
        source.panStereo = currentPan;

        // The pitch stays within 1 ± pitchAmplitude. With the defaults it moves between 0.99 and
        // 1.01, with one cycle every 2π/0.5 ≈ 12.6 seconds.
        float currentPitch = 1 + (Mathf.Sin(pitchFrequency * timer) * pitchAmplitude);
        source.pitch = currentPitch;
    }

}
