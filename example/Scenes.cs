// The game's scenes, built in code as their scene files would hold them: objects, components,
// serialized values, blank art and clips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A scene as the host sees it: its completion event, the components it may look up by type, and a
/// function that describes what the scene shows.
/// </summary>
public class Scene
{
    /// <summary>
    /// The scene's completion event: onTutorialComplete, onCutSceneComplete or onGameComplete.
    /// </summary>
    public readonly UnityEvent done = new UnityEvent();
    /// <summary>
    /// Holds only what Scene.Add put in and what a factory adds directly, such as the plane's or
    /// train's sound behaviour. The other objects a factory makes are reachable only through its
    /// closures.
    /// </summary>
    public readonly List<Component> parts = new List<Component>();
    public Func<string> status;

    /// <summary>
    /// Returns the first part, in the order added, that is a T. With none, Find gives null and the
    /// cast passes it on, which Program's press command checks for.
    /// </summary>
    public T Get<T>() where T : Component => (T)parts.Find(p => p is T);

    /// <summary>
    /// The new object sits at the origin with no parent.
    /// </summary>
    public T Add<T>(string name) where T : Component, new()
    {
        T part = Scenes.Add<T>(name);
        parts.Add(part);
        return part;
    }
}

public static class Scenes
{
    /// <summary>
    /// Each value builds a fresh scene when called, so loading a name twice gives two separate
    /// scenes. Train and plane share one builder and differ only by its flag.
    /// </summary>
    public static readonly Dictionary<string, Func<Scene>> all = new Dictionary<string, Func<Scene>>
    {
        ["mouse-tutorial"] = MouseTutorial,
        ["keyboard-tutorial"] = KeyboardTutorial,
        ["cutscene"] = CutScene,
        ["train"] = () => ArrowCombo(false),
        ["plane"] = () => ArrowCombo(true),
        ["hotel"] = Hotel,
    };

    /// <summary>
    /// Indexed by an arrow's serialized direction number in Arrows, so 0 shows as up and 3 as
    /// right.
    /// </summary>
    private static readonly string[] directions = { "up", "down", "left", "right" };
    private static readonly Color white = new Color(1, 1, 1), yellow = new Color(1, 1, 0), green = new Color(0, 1, 0), grey = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Name and value pairs in the order Serializer.Set reads them. Both tutorials get the same
    /// four colours, so each tutorial type needs all four fields.
    /// </summary>
    private static readonly object[] tutorialColors = { "highlightColorA", yellow, "highlightColorB", white, "completedColor", green, "remainingColor", grey };

    public static Scene Load(string name)
    {
        // Clearing comes first because every GameObject constructor registers its object with the
        // engine. The factory's objects must therefore be made after the previous scene is
        // dropped.
        Engine.Load();
        return all[name]();
    }

    /// <summary>
    /// A new object at that position, under the parent if one is given, with that component.
    /// </summary>
    public static T Add<T>(string name, Vector3 position = default, Transform parent = null) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        // Parenting before positioning makes the given position a world one. For DummyArrow, (0,
        // 2, 0) under Arrows at (0, 2, 0) leaves a local position of zero.
        go.transform.SetParent(parent);
        go.transform.position = position;
        // Every GameObject already has a Transform, so Add<Transform> returns that one rather than
        // adding a second.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private static Scene MouseTutorial()
    {
        Scene scene = new Scene();
        MouseTutorial tutorial = scene.Add<MouseTutorial>("MouseTutorial");
        Button[] buttons = new Button[3];
        for (int i = 0; i < buttons.Length; i++)
        {
            // A copy per pass, so each listener reports its own button; the loop variable alone
            // would read 3 in every listener once the loop ends.
            int id = i;
            buttons[i] = Add<Button>("Button" + i, new Vector3(i, 0, 0));
            // The status line reads each button's Image colour.
            buttons[i].gameObject.AddComponent<Image>();
            buttons[i].onClick.AddListener(() => tutorial.ButtonClicked(id));
        }
        Serializer.Set(tutorial, tutorialColors);
        // The tutorial gets the scene's own event object, so listeners that Program adds to done
        // after this returns still hear the tutorial's completion. Program's press command clicks
        // buttons through this keys array by index.
        Serializer.Set(tutorial, "keys", buttons, "onTutorialComplete", scene.done);
        scene.status = () => "buttons " + string.Join(" ", buttons.Select(b => b.GetComponent<Image>().color));
        return scene;
    }

    private static Scene KeyboardTutorial()
    {
        Scene scene = new Scene();
        KeyboardTutorial tutorial = scene.Add<KeyboardTutorial>("KeyboardTutorial");
        // The objects' names, lowercased, give the status line its labels, in this order.
        Image[] keys = new[] { "Left", "Up", "Right", "Down" }.Select(key => Add<Image>(key)).ToArray();
        Serializer.Set(tutorial, tutorialColors);
        Serializer.Set(tutorial, "keys", keys, "onTutorialComplete", scene.done);
        scene.status = () => string.Join(" ", keys.Select(k => k.gameObject.name.ToLower() + " " + k.color));
        return scene;
    }

    private static Scene CutScene()
    {
        Scene scene = new Scene();
        // Sets the duration to three seconds and hands over the completion event.
        Serializer.Set(scene.Add<CutSceneManager>("CutScene"), "duration", 3f, "onCutSceneComplete", scene.done);
        scene.status = () => "cut scene";
        return scene;
    }

    private static Scene ArrowCombo(bool plane)
    {
        Scene scene = new Scene();
        ArrowComboManager manager = scene.Add<ArrowComboManager>(plane ? "Plane" : "Train");
        // Arrows holds DummyArrow, which holds ArrowSprite's Animator; the status line reads the
        // group's alpha.
        CanvasGroup group = Add<CanvasGroup>("Arrows", new Vector3(0, 2, 0));
        Transform dummyArrow = Add<Transform>("DummyArrow", new Vector3(0, 2, 0), group.transform);
        Add<Animator>("ArrowSprite", new Vector3(0, 2, 0), dummyArrow);
        Transform timeBar = Add<Transform>("TimeBar", new Vector3(0, 3, 0));
        Slider annoyance = Add<Slider>("Annoyance", new Vector3(0, 4, 0));
        // From here on the slider clamps its value to 0 to 100.
        annoyance.maxValue = 100;

        AudioSource source = scene.Add<AudioSource>(plane ? "Engine" : "Rails");
        // 44100 samples is one second at 44.1 kHz.
        source.clip = new AudioClip { name = source.gameObject.name, samples = 44100 };
        // The cast gives the conditional one type, and the behaviour goes into parts so Get can
        // find it.
        scene.parts.Add(plane ? source.gameObject.AddComponent<AirplaneSound>() : (Component)source.gameObject.AddComponent<TrainSound>());
        // Only the plane has a turbulence target; for the train the field is left as it is.
        if (plane)
            Serializer.Set(manager, "turbulanceTarget", scene.Add<TurbulanceTarget>("TurbulanceTarget"));

        // Up and down arrows are enabled only for the plane. The curves' keys run from 1 to 4, the
        // same span as totalSequences. AnimationCurve as defined here is straight between keys, so
        // difficultyCurve gives 3.5 at 2.5 and 6 past 4, and timeCurve gives 2.5 at 2.5.
        Serializer.Set(manager, "onGameComplete", scene.done, "dummyArrow", dummyArrow.gameObject,
            "leftSupported", true, "rightSupported", true, "upSupported", plane, "downSupported", plane,
            "timeBar", timeBar, "annoyanceMeter", annoyance, "deltaDisBetweenArrows", 1.5f, "totalSequences", 4,
            "difficultyCurve", new AnimationCurve(new Keyframe(1, 1), new Keyframe(4, 6)),
            "timeCurve", new AnimationCurve(new Keyframe(1, 3), new Keyframe(4, 2)),
            "playerIK", Add<Transform>("PlayerIK"),
            "upArrowPlayerRotation", new Vector3(-10, 0, 0), "downArrowPlayerRotation", new Vector3(10, 0, 0),
            "leftArrowPlayerRotation", new Vector3(0, 0, 10), "rightArrowPlayerRotation", new Vector3(0, 0, -10));
        // Reading the status empties the list of played sounds, so each line shows only the sounds
        // since the previous line.
        scene.status = () => $"arrows [{string.Join(" ", Arrows(manager).Select(a => a.direction + ":" + a.trigger))}] annoyance {annoyance.value:F0} bar {timeBar.localScale.x:F2} alpha {group.alpha:F2} {Sounds()} pan {source.panStereo:F3} pitch {source.pitch:F3}";
        return scene;
    }

    /// <summary>
    /// The arrows in use, in order, with their direction and the last trigger of their Animator.
    /// </summary>
    public static List<(string direction, string trigger)> Arrows(ArrowComboManager manager) =>
        Serializer.Get<IList>(manager, "arrows").Cast<object>()
            .Select(arrow => (directions[Serializer.Get<int>(arrow, "direction")], Serializer.Get<Transform>(arrow, "transform").GetComponentInChildren<Animator>().trigger))
            .Where(arrow => arrow.Item2 != "Disable").ToList();

    private static Scene Hotel()
    {
        // Set first, because the layer lookups below go by these names.
        LayerMask.names = new[] { "Default", "Hand", "Mosquito", "Surface" };
        Scene scene = new Scene();

        // The template mosquito gets a small collider and is then taken out of the running scene,
        // so it gets no frame calls or trigger checks itself.
        Mosquito prefab = Add<Mosquito>("Mosquito");
        prefab.gameObject.layer = LayerMask.NameToLayer("Mosquito");
        prefab.gameObject.AddComponent<Collider>().size = Vector3.one * 0.1f;
        Engine.Asset(prefab.gameObject);
        // Mosquitoes start on a line above the foot of the bed and land on the sleeper's face, all
        // of which the hand's swat reaches when the mouse is at the centre of the screen.
        Collider spawnArea = Add<Collider>("SpawnArea", new Vector3(0, 3, 4));
        // Six units along x around x = 0, so the area runs from -3 to 3.
        spawnArea.size = new Vector3(6, 0.2f, 0.2f);
        Collider sleeper = Add<Collider>("Sleeper", new Vector3(0, 0.6f, 2.3f));
        sleeper.size = new Vector3(0.6f, 0.3f, 0.3f);
        // A trigger, so an overlap with a mosquito's non-trigger collider sends OnTriggerEnter to
        // both objects.
        sleeper.isTrigger = true;

        HotelUI ui = scene.Add<HotelUI>("HotelUI");
        Slider relief = Add<Slider>("Relief"), annoyance = Add<Slider>("Annoyance");
        Image mood = Add<Image>("Mood");
        // Four sprites and four colours, named and listed in the same order.
        Serializer.Set(ui, "reliefSlider", relief, "annoyanceSlider", annoyance, "moodImage", mood,
            "moodSprites", new[] { "calm", "irritated", "angry", "furious" }.Select(n => new Sprite { name = n }).ToArray(),
            "moodOverlayColors", new[] { white, yellow, new Color(1, 0.5f, 0), new Color(1, 0, 0) });

        scene.Add<AudioSystem>("AudioSystem");
        // Set returns its target, so spawner is the new component. The buzz clip's 22050 samples
        // are half a second at 44.1 kHz.
        MosquitoSpawner spawner = Serializer.Set(scene.Add<MosquitoSpawner>("MosquitoSpawner"), "onGameComplete", scene.done,
            "mosquitoPrefab", prefab, "spawnArea", spawnArea, "targetArea", sleeper, "ui", ui,
            "difficultyCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
            "clip", new AudioClip { name = "buzz", samples = 22050 });

        AudioSource[] swarm = new AudioSource[3];
        for (int i = 0; i < swarm.Length; i++)
        {
            swarm[i] = Add<AudioSource>("Swarm" + i);
            swarm[i].clip = new AudioClip { name = "swarm", samples = 44100 };
        }
        // Three swarm sources, each on its own object.
        Serializer.Set(scene.Add<MosquitoSound>("MosquitoSound"), "sources", swarm);

        // The camera looks down at the bed from its foot; the hand reaches from the sleeper's
        // shoulder over the bed's surface.
        Camera cam = Add<Camera>("Camera", new Vector3(0, 6, -4));
        // Euler(45, 0, 0) turns +z to (0, -0.71, 0.71). A line that way from (0, 6, -4) meets y =
        // 0 at z = 2, just short of the sleeper at z = 2.3.
        cam.transform.rotation = Quaternion.Euler(45, 0, 0);
        Collider bed = Add<Collider>("Bed", new Vector3(0, -0.1f, 1));
        // The bed's top is at y = 0 and it spans z from -3 to 5, under the spawn line at z = 4.
        bed.size = new Vector3(6, 0.2f, 8);
        bed.gameObject.layer = LayerMask.NameToLayer("Surface");
        // Each mask sets the bit of only one layer: the bed's Surface layer, or the prefab's
        // Mosquito layer, which clones keep.
        Hand hand = Serializer.Set(scene.Add<Hand>("Hand"), "shoulder", Add<Transform>("Shoulder", new Vector3(0, 1, 0)),
            "maxDistanceFromShoulder", 2f, "cam", cam, "mask", new LayerMask { value = 1 << bed.gameObject.layer }, "mosquitoMask", new LayerMask { value = 1 << prefab.gameObject.layer });
        hand.gameObject.layer = LayerMask.NameToLayer("Hand");
        // A trigger, so overlaps with the mosquitoes' non-trigger colliders are reported.
        hand.gameObject.AddComponent<Collider>().isTrigger = true;

        scene.status = () => $"level {Serializer.Get<float>(spawner, "levelTime"):F2} timeScale {Time.timeScale:F2} relief {relief.value:F2} annoyance {annoyance.value:F2} mood {mood.sprite.name}"
            + $" flying {100 - Serializer.Get<Queue<Mosquito>>(spawner, "mosquitoPool").Count} hand {hand.transform.position} {Sounds()}"
            + $" swarm {string.Join(" ", swarm.Select(s => $"{s.panStereo:F3}/{s.pitch:F3}"))}";
        return scene;
    }

    /// <summary>
    /// The sounds played since the last call: source@time:volume/pitch.
    /// </summary>
    private static string Sounds()
    {
        // Each entry reads source@time:volume/pitch, with the object's name as the source and the
        // time at which the sound starts.
        string sounds = string.Join(" ", AudioSource.played.Select(p => $"{p.source.gameObject.name}@{p.time:F2}:{p.volume:F2}/{p.pitch:F2}"));
        // Clearing makes the next call show only sounds played after this one.
        AudioSource.played.Clear();
        return $"sounds [{sounds}]";
    }
}
