// The host's part: loads the scenes named on the command line, one after another on their
// completion events, runs the frame loop at 60 frames a second and feeds it the commands typed on
// standard input, printing one line of what the scene shows after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private const float FrameTime = 1 / 60f;

    public static void Main(string[] args)
    {
        if (args.Length == 0 || args.Any(name => !Scenes.all.ContainsKey(name)))
        {
            Console.WriteLine("usage: SCENE [SCENE ...], scenes: " + string.Join(" ", Scenes.all.Keys));
            return;
        }

        int next = 0;
        bool complete = false;
        Scene scene = null;
        string Status() => $"t={Time.time:F2} {args[next - 1]}: {scene.status()}";

        void Load()
        {
            scene = Scenes.Load(args[next++]);
            scene.done.AddListener(() => complete = true);
            Engine.Frame(FrameTime);
        }

        // After a completion event: the next scene, or the end.
        void Advance()
        {
            if (!complete)
                return;
            complete = false;
            Console.WriteLine(Status());
            Console.WriteLine(args[next - 1] + " complete");
            if (next == args.Length)
                Environment.Exit(0);
            Load();
        }

        void Frame()
        {
            Engine.Frame(FrameTime);
            Advance();
        }

        Load();
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "wait" when words.Length == 2:
                    for (int frames = (int)Math.Round(float.Parse(words[1]) / FrameTime); frames > 0; frames--)
                        Frame();
                    break;
                case "key" when words.Length == 2 && Enum.TryParse(words[1] + "Arrow", true, out KeyCode key):
                    Input.Press(key);
                    Frame();
                    break;
                case "press" when words.Length == 2 && scene.Get<MouseTutorial>() != null:
                    Frame();
                    Serializer.Get<Button[]>(scene.Get<MouseTutorial>(), "keys")[int.Parse(words[1])].Click();
                    Advance();
                    break;
                case "mouse" when words.Length == 3:
                    Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                    Frame();
                    break;
                case "click":
                    Input.Click();
                    Frame();
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    continue;
            }
            Console.WriteLine(Status());
        }
    }
}
