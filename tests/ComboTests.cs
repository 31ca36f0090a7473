/*
 * Drives the arrow-combo levels through the Play helpers and checks the manager by reading its
 * fields through Serializer. Load sets the annoyance carried into a level before its scene loads
 * and counts each raise of the scene's done event; Answer then presses keys for whichever arrow is
 * active until none is. The tests cover completion after the last combo, what a wrong key does to
 * arrows, annoyance and the time bar, game over at 100, annoyance carried from train to plane, the
 * player's lean, and both levels' sounds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComboTests
{
    private int completions;
    private ArrowComboManager manager;

    private Slider Annoyance => Serializer.Get<Slider>(manager, "annoyanceMeter");
    private float Bar => Serializer.Get<Transform>(manager, "timeBar").localScale.x;
    /// <summary>
    /// Answer reads a null here as the combo having no active arrow left.
    /// </summary>
    private string Awaited => Scenes.Arrows(manager).FirstOrDefault(a => a.trigger == "Active").direction;

    /// <summary>
    /// "left" becomes "leftArrow", parsed ignoring case to KeyCode.LeftArrow.
    /// </summary>
    private static KeyCode KeyFor(string direction) => Enum.Parse<KeyCode>(direction + "Arrow", true);

    /// <summary>
    /// The listener is added only after Play.Load's first frame, so a completion in that frame
    /// would not be counted.
    /// </summary>
    private void Load(string level, float carriedAnnoyance = 0)
    {
        // Set before loading because the scene starts from this value: Load("train", 50) shows 50
        // on the meter.
        GameStateManager.currentAnnoyanceLevel = carriedAnnoyance;
        Scene scene = Play.Load(level);
        scene.done.AddListener(() => completions++);
        manager = scene.Get<ArrowComboManager>();
    }

    /// <summary>
    /// Waits for the next combo to fade in, then answers every arrow, the first ones wrongly.
    /// </summary>
    private void Answer(int wrong = 0)
    {
        Play.Seconds(1);
        // Each pass presses one key and counts wrong down; a wrong press is "right" for an awaited
        // "left" and "left" for anything else, so with wrong: 1 only the first arrow is missed.
        for (string direction; (direction = Awaited) != null; wrong--)
            Play.Key(wrong > 0 ? KeyFor(direction == "left" ? "right" : "left") : KeyFor(direction));
    }

    [Fact]
    public void TrainLevelPlayedRightCompletesAfterItsSequences()
    {
        Load("train");
        // The bound is read from the manager again on every pass.
        for (int combo = 1; combo <= Serializer.Get<int>(manager, "totalSequences"); combo++)
        {
            Assert.Equal(0, completions);
            Answer();
            Assert.All(Scenes.Arrows(manager), arrow => Assert.Equal("Correct", arrow.trigger));
            Assert.All(Scenes.Arrows(manager), arrow => Assert.Contains(arrow.direction, new[] { "left", "right" }));
        }
        // Six frames for the level to report done after its last combo.
        Play.Seconds(0.1f);
        Assert.Equal(1, completions);
    }

    [Fact]
    public void WrongKeyMarksTheArrowRaisesAnnoyanceAndCutsTheTime()
    {
        Load("plane");
        Play.Seconds(1);
        float bar = Bar;
        Play.Seconds(0.2f);
        // 0.2 s is 12 frames; in that time the bar must shrink by between 0.01 and 0.1 of its
        // scale.
        Assert.InRange(bar - Bar, 0.01f, 0.1f);

        bar = Bar;
        Play.Key(KeyFor(Awaited == "up" ? "down" : "up"));
        Assert.Equal("Wrong", Scenes.Arrows(manager)[0].trigger);
        // One wrong key from 0 gives 5.
        Assert.Equal(5, Annoyance.value);
        // Half a second cut from a combo of three: the bar falls far more than in a frame.
        Assert.True(bar - Bar > 0.03f);
    }

    [Fact]
    public void OnlyACleanComboTakesTheBonusOff()
    {
        // A clean combo leaves 50 as it is, one with a wrong key ends at 35, and the next clean
        // one keeps 35.
        Load("train", 50);
        Answer();
        Assert.Equal(50, Annoyance.value);
        Answer(wrong: 1);
        Assert.Equal(35, Annoyance.value);
        Answer();
        Assert.Equal(35, Annoyance.value);
    }

    [Fact]
    public void AnnoyanceOf100LogsGameOverAndCompletesNothing()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // From 95 one wrong key reaches 100, and 20 s later the level still has not completed.
        Load("train", 95);
        Answer(wrong: 1);
        Assert.Equal(100, Annoyance.value);
        Assert.Contains("GameOver", log.ToString());
        Play.Seconds(20);
        Assert.Equal(0, completions);
    }

    [Fact]
    public void PlaneStartsFromTheAnnoyanceTheTrainWasWonWith()
    {
        Load("train");
        // Four combos, the last with one wrong key, finish the train level here.
        for (int combo = 1; combo <= 4; combo++)
            Answer(wrong: combo == 4 ? 1 : 0);
        Play.Seconds(0.1f);
        Assert.Equal(1, completions);

        // Loaded without Load, so currentAnnoyanceLevel keeps what the train run left and the
        // plane starts at 5.
        manager = Play.Load("plane").Get<ArrowComboManager>();
        Assert.Equal(5, Annoyance.value);
    }

    [Fact]
    public void PlayerLeansTowardTheAwaitedArrow()
    {
        Load("plane");
        Play.Seconds(1);
        Quaternion lean = Quaternion.Euler(Serializer.Get<Vector3>(manager, Awaited + "ArrowPlayerRotation"));
        Play.Seconds(1.4f);
        Quaternion ik = Serializer.Get<Transform>(manager, "playerIK").localRotation;
        // The dot product of two unit quaternions is the cosine of half the angle between them;
        // above 0.9999 the half angle is under about 0.81°, so the rotations differ by under about
        // 1.6°.
        Assert.True(ik.x * lean.x + ik.y * lean.y + ik.z * lean.z + ik.w * lean.w > 0.9999f);
    }

    [Fact]
    public void TrainSoundPlaysFourOneShotsACycleAtTheirVolumes()
    {
        Load("train");
        Play.Seconds(3);
        // Entry i % 4 is shot i's volume and its gap after shot i - 1; a cycle takes 0.75 s, so 3
        // s hold four.
        float[] volumes = { 0.8f, 0.7f, 0.8f, 0.7f }, gaps = { 0.35f, 0.1f, 0.2f, 0.1f };
        var played = AudioSource.played.Where(p => p.source.GetComponent<TrainSound>() != null).ToList();
        Assert.True(played.Count >= 12);
        // Starts at 1 because the first shot has no gap before it; the 0.02 s upper tolerance
        // allows about one frame of lateness.
        for (int i = 1; i < played.Count; i++)
        {
            Assert.Equal(volumes[i % 4], played[i].volume);
            Assert.InRange(played[i].time - played[i - 1].time, gaps[i % 4] - 0.001f, gaps[i % 4] + 0.02f);
        }
    }

    [Fact]
    public void AirplaneSoundPlaysItsClipAndSwaysPanAndPitch()
    {
        Load("plane");
        // Exactly one play must be recorded once the plane scene has loaded.
        AudioSource source = AudioSource.played.Single().source;
        Assert.NotNull(source.GetComponent<AirplaneSound>());
        // 420 frames of 1/60 s sample 7 s, one value per frame.
        float[] pans = new float[420], pitches = new float[420];
        for (int i = 0; i < pans.Length; i++)
        {
            Play.Seconds(1 / 60f);
            (pans[i], pitches[i]) = (source.panStereo, source.pitch);
        }
        // Pan must swing to within 0.001 of ±0.1 both ways; pitch must reach within 0.0001 of 1.01
        // and stay between 0.99 and 1.01.
        Assert.InRange(pans.Max(), 0.099f, 0.1f);
        Assert.InRange(pans.Min(), -0.1f, -0.099f);
        Assert.InRange(pitches.Max(), 1.0099f, 1.01f);
        Assert.InRange(pitches.Min(), 0.99f, 1.01f);
    }
}
