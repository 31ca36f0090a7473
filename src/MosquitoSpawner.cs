/*
 * Runs the mosquito level. Start fills a pool of 100 mosquitoes. While the level lasts, one spawns
 * every spawnDelay scaled seconds and Time.timeScale rises along difficultyCurve, speeding
 * everything up. Mosquitoes come back through MosquitoReachedTarget, which also raises the UI
 * annoyance, or MosquitoSwatted. Both are reached through the static _instance. After maxLevelTime
 * plus levelEndDelay unscaled seconds, the level is won.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class MosquitoSpawner : MonoBehaviour {

    [SerializeField]
    private UnityEvent onGameComplete;

    public static MosquitoSpawner _instance;

    private const int MOSQUITO_POOL_SIZE = 100;

    [SerializeField]
    private Mosquito mosquitoPrefab;
    private Queue<Mosquito> mosquitoPool = new Queue<Mosquito>(MOSQUITO_POOL_SIZE);
    /// <summary>
    /// Count of landings, driving the annoyance shown in the UI.
    /// </summary>
    private float mosquitoReached = 0;

    [SerializeField]
    private float spawnDelay = 0.5f;
    private float spawnTimer = 0;

    [SerializeField]
    private float difficultyTime = 25f;
    [SerializeField]
    private float maxDifficultyAddition = 1;
    [SerializeField]
    private AnimationCurve difficultyCurve;

    private float levelTime = 0;
    [SerializeField]
    private float maxLevelTime = 60;
    [SerializeField]
    private float levelEndDelay = 10;

    [SerializeField]
    private Collider spawnArea, targetArea;
    [SerializeField]
    private HotelUI ui;

    [SerializeField]
    private AudioClip clip;
    [SerializeField]
    private float volumeBase = 0.5f, volumeVariation = 0.1f;
    [SerializeField]
    private float pitchVariation = 0.2f;


    /// <summary>
    /// Landings needed for full annoyance. With 50, 25 landings show 0.5.
    /// </summary>
    [SerializeField]
    private int annoyanceScaler = 50;

    void Start()
    {
        _instance = this;

        for (int i = 0; i < MOSQUITO_POOL_SIZE; i++)
        {
            Mosquito mosquito = GameObject.Instantiate<Mosquito>(mosquitoPrefab);
            mosquitoPool.Enqueue(mosquito);
            mosquito.Reset();
        }
    }

	// Update is called once per frame
	void Update () {
        
        // Unscaled, so the level lasts maxLevelTime in real seconds whatever the time scale.
        levelTime += Time.unscaledDeltaTime;
        if(levelTime < maxLevelTime)
        {
            // For example, a curve value of 0.5 with maxDifficultyAddition 1 gives a time scale of
            // 1.5. From difficultyTime on, it holds at the curve's value at 1, plus 1.
            Time.timeScale = difficultyCurve.Evaluate(Mathf.Clamp01(levelTime / difficultyTime)) * maxDifficultyAddition + 1;

            // Scaled time, so spawns come faster as timeScale rises. Only one spawn happens per
            // frame, and subtracting keeps the remainder.
            spawnTimer += Time.deltaTime;
            if(spawnTimer >= spawnDelay)
            {
                SpawnMosquito();
                spawnTimer -= spawnDelay;
            }

            // Relief falls linearly from 1 to 0 over the level.
            ui.SetRelief(1-Mathf.Clamp01(levelTime / maxLevelTime));
        }
        else if(levelTime > maxLevelTime + levelEndDelay)
        {
            // Between maxLevelTime and this point nothing spawns and timeScale stays at its last
            // value, but mosquitoes already flying can still land.
            LevelWon();
        }
	}

    private void SpawnMosquito()
    {
        // With the pool empty, the spawn is skipped.
        if (mosquitoPool.Count > 0)
        {
            Mosquito mosquito = mosquitoPool.Dequeue();
            Vector3 startPoint = RandomPointInBounds(spawnArea.bounds);
            Vector3 targetPoint = RandomPointInBounds(targetArea.bounds);

            mosquito.Spawn(startPoint, targetPoint);
            AudioSystem._instance.PlayAudio(
                clip,
                Random.Range(volumeBase - volumeVariation, volumeBase + volumeVariation),
                Random.Range(1 - pitchVariation, 1 + pitchVariation)
                );
        }
    }

    /// <summary>
    /// Only x is random. Spawns and targets lie on a line through each area's centre.
    /// </summary>
    private static Vector3 RandomPointInBounds(Bounds bounds)
    {
        return new Vector3(
            Random.Range(bounds.min.x, bounds.max.x),
            bounds.center.y,
            bounds.center.z
        );
    }

    private void LevelWon()
    {
        Time.timeScale = 1;
        // Stops Update, so the complete event fires once.
        enabled = false;
        onGameComplete.Invoke();
    }

    public void MosquitoReachedTarget(Mosquito mosquito)
    {
        // Parked before re-queuing, so a pooled mosquito is idle until Spawn.
        mosquito.Reset();
        mosquitoPool.Enqueue(mosquito);

        mosquitoReached += 1;
        ui.SetAnnoyance(Mathf.Clamp01(mosquitoReached / annoyanceScaler));
    }

    public void MosquitoSwatted(Mosquito mosquito)
    {
        mosquito.Reset();
        mosquitoPool.Enqueue(mosquito);
    }

}
