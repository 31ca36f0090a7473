// Stands in for the Unity engine: UI, animation, rendering and audio components that draw and play
// nothing, and UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Animator : Component
    {
        /// <summary>
        /// The last trigger set, kept so the host can show it.
        /// </summary>
        public string trigger;

        public void SetTrigger(string name) => trigger = name;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class AudioClip : Object
    {
        public int samples;
    }

    /// <summary>
    /// Plays nothing; every source records what it is asked to play, with the volume, pitch and
    /// time it starts at, so the host can show it.
    /// </summary>
    public class AudioSource : Component
    {
        public static readonly List<(AudioSource source, AudioClip clip, float volume, float pitch, float time)> played =
            new List<(AudioSource, AudioClip, float, float, float)>();

        public AudioClip clip;
        public float volume = 1, pitch = 1, panStereo;

        public void Play() => Play(0);

        /// <summary>
        /// The delay counts samples at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) => played.Add((this, clip, volume, pitch, Time.time + delay / 44100f));

        public void PlayOneShot(AudioClip oneShot) => played.Add((this, oneShot, volume, pitch, Time.time));
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        public bool IsInteractable() => interactable;

        /// <summary>
        /// A click from the host, heard only while the button is interactable.
        /// </summary>
        public void Click()
        {
            if (interactable)
                onClick.Invoke();
        }
    }

    public class Slider : Component
    {
        private float current;
        public float minValue, maxValue = 1;

        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, minValue, maxValue);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}
