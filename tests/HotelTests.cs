/*
 * Checks the hotel level, loaded fresh in the constructor for each test because xUnit makes a new
 * instance per test, through its mosquito spawner and pool, the hand, the HotelUI sliders and mood
 * image, and the sound components. One test runs the whole level to its end; others stop spawning
 * by setting spawnDelay to 1000 and follow a single mosquito out of the pool of 100. Mouse
 * positions are pixels of Screen's 800×600, whose centre is (400, 300).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HotelTests
{
    private int completions;
    private readonly Scene scene;
    private readonly Transform hand;

    public HotelTests()
    {
        scene = Play.Load("hotel");
        scene.done.AddListener(() => completions++);
        hand = scene.Get<Hand>().transform;
    }

    /// <summary>
    /// Reads a HotelUI field by name through Serializer.
    /// </summary>
    private T UI<T>(string field) => Serializer.Get<T>(scene.Get<HotelUI>(), field);

    /// <summary>
    /// A squared distance under 1e-6 means the points lie within 0.001 of each other.
    /// </summary>
    private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).sqrMagnitude < 1e-6f, $"{actual} is not {expected}");

    [Fact]
    public void MosquitoesLandRaisingAnnoyanceUntilTheLevelEnds()
    {
        // The pool holds all 100 mosquitoes when none is out, so a count under 100 means some are
        // flying.
        Queue<Mosquito> pool = Serializer.Get<Queue<Mosquito>>(scene.Get<MosquitoSpawner>(), "mosquitoPool");
        Play.Seconds(20);
        Assert.True(pool.Count < 100);
        // Mid-level the game runs faster than real time.
        Assert.True(Time.timeScale > 1);
        Assert.InRange(UI<Slider>("reliefSlider").value, 0.6f, 0.7f);
        Assert.True(UI<Slider>("annoyanceSlider").value > 0.25f);
        Assert.NotSame(UI<Sprite[]>("moodSprites")[0], UI<Image>("moodImage").sprite);
        var buzzes = AudioSource.played.Where(p => p.clip.name == "buzz").ToList();
        Assert.True(buzzes.Select(p => p.volume).Distinct().Count() > 10 && buzzes.Select(p => p.pitch).Distinct().Count() > 10);

        // With the load frame, 20 + 49.9 s leaves the level just short of its end; 0.2 s more ends
        // it, sets timeScale back to 1 and empties relief, and completion follows within a second.
        Play.Seconds(49.9f);
        Assert.Equal(0, completions);
        Play.Seconds(0.2f);
        Assert.Equal(1, Time.timeScale);
        Assert.InRange(UI<Slider>("reliefSlider").value, 0, 0.001f);
        Play.Seconds(1);
        Assert.Equal(1, completions);
    }

    [Fact]
    public void HandFollowsTheMouseOverTheBedAtItsReachFromTheShoulder()
    {
        // From the shoulder at (0, 1, 0), the centre pixel's ray meets the bed at (0, 0, 2).
        Vector3 reach = new Vector3(0, 1 - 2 / Mathf.Sqrt(5), 4 / Mathf.Sqrt(5));
        // The centre pixel of the 800×600 screen.
        Input.mousePosition = new Vector3(400, 300, 0);
        Play.Seconds(1 / 60f);
        // The hand sits 2 units from the shoulder toward that point: 2 × (0, -1, 2)/√5.
        AssertNear(reach, hand.position);

        // Off the bed the hand stays.
        Input.mousePosition = new Vector3(400, 600, 0);
        Play.Seconds(1 / 60f);
        AssertNear(reach, hand.position);

        // The bottom pixel meets the bed behind the shoulder's z + 1, so the hand aims at z = 1.
        Input.mousePosition = new Vector3(400, 0, 0);
        Play.Seconds(1 / 60f);
        // Two units from the shoulder along (0, -1, 1)/√2.
        AssertNear(new Vector3(0, 1 - Mathf.Sqrt(2), Mathf.Sqrt(2)), hand.position);
    }

    [Fact]
    public void MosquitoSwattedOnTheSleeperIsPooledOnceAndNotCounted()
    {
        MosquitoSpawner spawner = scene.Get<MosquitoSpawner>();
        Queue<Mosquito> pool = Serializer.Get<Queue<Mosquito>>(spawner, "mosquitoPool");
        // Copied before any spawn so that the one mosquito taken out can be found as the only one
        // missing from the pool.
        Mosquito[] all = pool.ToArray();
        Input.mousePosition = new Vector3(400, 300, 0);
        Play.Seconds(0.6f);
        // Set only after 0.6 s so that one mosquito has left the pool; Single fails if none or
        // several have.
        Serializer.Set(spawner, "spawnDelay", 1000f);
        Mosquito mosquito = all.Except(pool).Single();
        // Waits at most 1200 frames, 20 s, for the mosquito's targetReachedResetTimer to turn
        // positive.
        for (int frame = 0; frame < 1200 && Serializer.Get<float>(mosquito, "targetReachedResetTimer") <= 0; frame++)
            Play.Seconds(1 / 60f);
        Assert.True(Serializer.Get<float>(mosquito, "targetReachedResetTimer") > 0);

        Input.Click();
        Play.Seconds(2);
        Assert.Equal(100, pool.Count);
        // Assert.Single with a value checks that the mosquito is in the pool exactly once.
        Assert.Single(pool, mosquito);
        Assert.Equal(0, UI<Slider>("annoyanceSlider").value);
    }

    [Fact]
    public void MosquitoTouchingTheHandDoesNotLand()
    {
        // Set returns the spawner it changed, so spawning stops before the test takes its own
        // mosquito.
        MosquitoSpawner spawner = Serializer.Set(scene.Get<MosquitoSpawner>(), "spawnDelay", 1000f);
        Queue<Mosquito> pool = Serializer.Get<Queue<Mosquito>>(spawner, "mosquitoPool");
        Input.mousePosition = new Vector3(400, 300, 0);
        // One frame moves the hand to the centre pixel's spot before the mosquito is spawned on
        // it.
        Play.Seconds(1 / 60f);
        pool.Dequeue().Spawn(hand.position, hand.position);
        Play.Seconds(2);
        // After 2 s the mosquito is still out of the pool and annoyance stays 0.
        Assert.Equal(99, pool.Count);
        Assert.Equal(0, UI<Slider>("annoyanceSlider").value);
    }

    [Fact]
    public void MoodFollowsTheQuarterOfAnnoyance()
    {
        HotelUI ui = scene.Get<HotelUI>();
        // The mood index is the annoyance's quarter: 0.24 → 0, 0.25 → 1, 0.74 → 2, 0.75 → 3, and 1
        // stays at 3 rather than indexing a fifth entry.
        foreach ((float annoyance, int mood) in new[] { (0.24f, 0), (0.25f, 1), (0.5f, 2), (0.74f, 2), (0.75f, 3), (1f, 3) })
        {
            ui.SetAnnoyance(annoyance);
            Assert.Same(UI<Sprite[]>("moodSprites")[mood], UI<Image>("moodImage").sprite);
            Assert.Equal(UI<Color[]>("moodOverlayColors")[mood], UI<Image>("moodImage").color);
        }
    }

    [Fact]
    public void SwarmSourcesStartStaggeredAndSwayApart()
    {
        AudioSource[] sources = Serializer.Get<AudioSource[]>(scene.Get<MosquitoSound>(), "sources");
        for (int i = 0; i < sources.Length; i++)
            Assert.Equal(Time.time + 1f / (i + 1), AudioSource.played.Single(p => p.source == sources[i]).time, 3);
        Play.Seconds(2);
        // After 2 s the sources hold three different pans and three different pitches.
        Assert.Equal(3, sources.Select(s => s.panStereo).Distinct().Count());
        Assert.Equal(3, sources.Select(s => s.pitch).Distinct().Count());
    }

    [Fact]
    public void AudioSystemTakesItsSixteenSourcesInTurn()
    {
        AudioSource.played.Clear();
        for (int i = 0; i < 17; i++)
            AudioSystem._instance.PlayAudio(new AudioClip(), 0.5f, 1 + i / 100f);
        List<AudioSource> sources = AudioSource.played.Select(p => p.source).ToList();
        Assert.Equal(16, sources.Take(16).Distinct().Count());
        // The 17th play takes the first source again, with its own volume and pitch 1.16.
        Assert.Same(sources[0], sources[16]);
        Assert.Equal((0.5f, 1.16f), (AudioSource.played[16].volume, AudioSource.played[16].pitch));
    }
}
