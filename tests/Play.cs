using System;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part as the example does: loads a scene, runs its first frame, then frames of
/// 1/60 s with input.
/// </summary>
public static class Play
{
    public static Scene Load(string name)
    {
        Time.timeScale = 1;
        Scene scene = Scenes.Load(name);
        Engine.Frame(1 / 60f);
        return scene;
    }

    public static void Seconds(float seconds)
    {
        for (int frames = (int)Math.Round(seconds * 60); frames > 0; frames--)
            Engine.Frame(1 / 60f);
    }

    public static void Key(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame(1 / 60f);
    }
}
