/*
 * Plays the attached clip as a repeating rhythm of four one-shots at set volumes with set gaps
 * between them. Meanwhile it sways pan and pitch on sine waves, as AirplaneSound does. Awake
 * starts the loop. Each extra call to StartAmbience adds another loop overlapping the first,
 * because the coroutine restarts itself at its end.
 */
using UnityEngine;
using System.Collections;

public class TrainSound : MonoBehaviour {

    private float timer = 0;

    private AudioSource source;

    [SerializeField] private float firstVolume = 0.8f, firstDelay = 0.1f;
    [SerializeField] private float secondVolume = 0.7f, secondDelay = 0.2f;
    [SerializeField] private float thirdVolume = 0.8f, thirdDelay = 0.1f;
    [SerializeField] private float fourthVolume = 0.7f, fourthDelay = 0.35f;
    [SerializeField] private float panningFrequency = 1, panningAmplitude = 0.1f;
    [SerializeField] private float pitchFrequency = 0.5f, pitchAmplitude = 0.01f;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        StartAmbience();
    }

    public void StartAmbience()
    {
        StartCoroutine(Ambience());
    }

    private void Update()
    {
        timer += Time.deltaTime;

        float currentPan = Mathf.Sin(panningFrequency * timer) * panningAmplitude;
        source.panStereo = currentPan;

        float currentPitch = 1 + (Mathf.Sin(pitchFrequency * timer) * pitchAmplitude);
        source.pitch = currentPitch;
    }

    private IEnumerator Ambience()
    {
        // The fourth delay is waited first, so it is the gap before each cycle's first hit,
        // including the gap after the previous cycle's last hit.
        yield return new WaitForSeconds(fourthDelay);
        source.volume = firstVolume;
        source.PlayOneShot(source.clip);

        yield return new WaitForSeconds(firstDelay);
        source.volume = secondVolume;
        source.PlayOneShot(source.clip);

        yield return new WaitForSeconds(secondDelay);
        source.volume = thirdVolume;
        source.PlayOneShot(source.clip);

        yield return new WaitForSeconds(thirdDelay);
        source.volume = fourthVolume;
        source.PlayOneShot(source.clip);

        // Starts a fresh coroutine for the next cycle, and this one then ends, so only one loop
        // runs per StartAmbience call.
        StartCoroutine(Ambience());
    }

}
