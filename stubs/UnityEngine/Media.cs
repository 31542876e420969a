// Stand-in for Unity's Animator, audio, sprites, materials, renderers and camera: data holders
// with the behaviour the game's scripts rely on (trigger timing, play time). Not Unity code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    /// <summary>No clip plays: a state lasts one second, so normalizedTime counts seconds since the last trigger.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] float triggerTime = Time.time;
        public string lastTrigger { get; private set; }
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            triggerTime = Time.time;
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = Time.time - triggerTime };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float pitch = 1f;
        [SerializeField] float m_volume = 1f;
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        /// <summary>
        /// Playback here always lasts clip.length seconds of unscaled time and ignores pitch,
        /// whereas in Unity a higher pitch ends the clip sooner.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length);
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material instance;
        /// <summary>
        /// Unity's getter copies the shared material and adds "(Instance)" to its name; here it
        /// creates a new, empty Material named after the GameObject.
        /// </summary>
        public Material material { get => instance ?? (instance = new Material { name = gameObject.name }); set => instance = value; }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class Camera : Behaviour { }
}
