/*
 * Plays sound effects, UI sounds and music by adding AudioSource components to one container and
 * tracking them under caller-chosen names in static dictionaries. Replaying an effect name
 * replaces its source. A one-clip non-looping effect removes itself when it ends, and a three-clip
 * effect plays an intro, loops the second clip and ends on the third once stopped. Each music name
 * gets two synchronized looping sources, one audible at a time, so SwitchMusicState can crossfade
 * between two versions of a track. The static methods use instance, so a manager must have woken
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class SoundManager : MonoBehaviour
{
    #region properties

    #region singleton

    /// <summary>
    /// Each Awake overwrites this, so the most recently awoken manager serves every static call.
    /// </summary>
    private static SoundManager instance { get; set; }
    public static bool isInitialized
    {
        get { return instance != null; }
    }
    #endregion

    #endregion

    #region fields

    #region public/serialized

    [SerializeField] private GameObject m_soundsContainer;

    #endregion

    #region internal/private

    /// <summary>
    /// The dictionaries are static but the AudioSources live on the instance's container, so a new
    /// manager clears them in Awake.
    /// </summary>
    private static Dictionary<string, AudioSource> m_audioSourceDictionary = new Dictionary<string, AudioSource>();
    private static Dictionary<string, AudioClip[]> m_clipsToPlayDictionary = new Dictionary<string, AudioClip[]>();
    private static Dictionary<string, AudioClip[]> m_musicsToPlayDictionary = new Dictionary<string, AudioClip[]>();
    private static Dictionary<string, AudioSource[]> m_audioSourceMusicDictionary = new Dictionary<string, AudioSource[]>();
    private Dictionary<string, IEnumerator> killSoundCoroutines = new Dictionary<string, IEnumerator>();

    #endregion

    #endregion

    #region methods

    #region Awake/Update

    private void Awake()
    {
        instance = this;
        // The sources of an earlier manager went with it, so their entries go too.
        m_audioSourceDictionary.Clear();
        m_clipsToPlayDictionary.Clear();
        m_musicsToPlayDictionary.Clear();
        m_audioSourceMusicDictionary.Clear();
    }

    #endregion

    #region PlaySound

    /// <summary>
    /// Does nothing while effects are off. One non-looping clip gets a terminator that removes the
    /// source when it ends, and three clips run as intro, loop and ending. Any other count, or one
    /// looping clip, just plays clip 0 until StopSound or KillAllSounds. With fadeOut the volume
    /// drops by fadeValue per frame, so from 1 at the default 0.01 it is silent after 100 frames.
    /// </summary>
    public static void PlaySound(string name, AudioClip[] audioClips, bool isLooping, float volume, bool fadeOut, float fadeValue = 0.01f)
    {
        if (ApplicationManager.data.effectsOn)
        {
            if (m_clipsToPlayDictionary.ContainsKey(name))
            {
                // Single-sound terminators and StopSound's are kept in killSoundCoroutines and
                // stopped here, so none of them acts on the new sound.
                if (new List<string>(instance.killSoundCoroutines.Keys).Contains(name))
                {
                    instance.StopCoroutine(instance.killSoundCoroutines[name]);
                }
                // Destroying the old source stops its audio, and removing both entries keeps the
                // Add calls below from throwing on a duplicate key.
                Destroy(m_audioSourceDictionary[name]);
                m_audioSourceDictionary.Remove(name);
                m_clipsToPlayDictionary.Remove(name);
            }

            m_clipsToPlayDictionary.Add(name, audioClips);
            m_audioSourceDictionary.Add(name, instance.m_soundsContainer.AddComponent<AudioSource>());

            m_audioSourceDictionary[name].clip = m_clipsToPlayDictionary[name][0];
            m_audioSourceDictionary[name].loop = isLooping;
            m_audioSourceDictionary[name].volume = volume;
            m_audioSourceDictionary[name].Play();

            if (audioClips.Length == 1 && !isLooping)
            {
                IEnumerator terminateCoroutine = instance.TerminateSingleSound(name, fadeOut, fadeValue);
                instance.killSoundCoroutines[name] = terminateCoroutine;

                instance.StartCoroutine(terminateCoroutine);
            }
            else if (audioClips.Length == 3 && m_audioSourceDictionary[name] != null)
            {
                // SwitchToLoopingPart waits for clip 0 to finish, then loops the clip stored at
                // index 1 on the same source; StopSound later plays clip 2.
                instance.StartCoroutine(instance.SwitchToLoopingPart(name, audioClips));
            }
        }
    }

    /// <summary>
    /// Like a one-clip PlaySound, but gated by UiEffectsOn, always non-looping and with a pitch. It
    /// shares the effect dictionaries, so a UI sound and an effect with the same name replace each
    /// other. No terminator starts, so the source stays on the container until the name is reused
    /// or KillAllSounds runs.
    /// </summary>
    public static void PlayUIsound(string name, AudioClip clip, float volume, bool fadeOut, float fadeValue, float pitch = 1f, bool interruptMusic = false)
    {
        if(ApplicationManager.data.UiEffectsOn)
        {
            AudioClip[] audioClips = new AudioClip[1] { clip };

            if(interruptMusic)
            {
                PlayMusic("noMusic", audioClips, 0f);
            }
            

            if (m_clipsToPlayDictionary.ContainsKey(name))
            {
                Destroy(m_audioSourceDictionary[name]);
                m_audioSourceDictionary.Remove(name);
                m_clipsToPlayDictionary.Remove(name);
            }

            m_clipsToPlayDictionary.Add(name, audioClips);
            m_audioSourceDictionary.Add(name, instance.m_soundsContainer.AddComponent<AudioSource>());

            m_audioSourceDictionary[name].clip = clip;
            m_audioSourceDictionary[name].loop = false;
            m_audioSourceDictionary[name].volume = volume;
            m_audioSourceDictionary[name].pitch = pitch;
            m_audioSourceDictionary[name].Play();
        }
        
    }
    #endregion

    #region Music

    /// <summary>
    /// audioClips needs at least two clips, and state picks which one is audible. The first call
    /// for a name starts both sources at zero volume in the same frame so they stay in sync, then
    /// raises the chosen one; later calls crossfade instead. Every other music name is set to zero
    /// volume but keeps playing, so returning to it resumes mid-track.
    /// </summary>
    public static void PlayMusic(string name, AudioClip[] audioClips, float volume, int state = 0)
    {
        // With music off or the "noMusic" name, every music source is set to volume 0 while still
        // playing, and no sources are created.
        if (name == "noMusic" || !ApplicationManager.data.musicOn)
        {
            List<string> list = new List<string>(m_audioSourceMusicDictionary.Keys);
            for (int i = 0; i < list.Count; i++)
            {
                if (m_audioSourceMusicDictionary.ContainsKey(list[i]))
                {
                    m_audioSourceMusicDictionary[list[i]][0].volume = 0f;
                    m_audioSourceMusicDictionary[list[i]][1].volume = 0f;
                }
            }
            return;
        }

        if(!m_musicsToPlayDictionary.ContainsKey(name))
        {
            m_musicsToPlayDictionary.Add(name, audioClips);
            AudioSource[] sources = new AudioSource[2];
            sources[0] = instance.m_soundsContainer.AddComponent<AudioSource>();
            sources[1] = instance.m_soundsContainer.AddComponent<AudioSource>();

            m_audioSourceMusicDictionary.Add(name, sources);

            for (int i = 0; i < sources.Length; i++)
            {
                m_audioSourceMusicDictionary[name][i].clip = audioClips[i];
                m_audioSourceMusicDictionary[name][i].loop = true;
                m_audioSourceMusicDictionary[name][i].Play();
                m_audioSourceMusicDictionary[name][i].volume = 0f;
            }

            m_audioSourceMusicDictionary[name][state].volume = volume;
        }
        else
        {
            instance.StartCoroutine(instance.SmoothFadeSteps(name, state, volume));
        }

        List<string> prevList = new List<string>(m_audioSourceMusicDictionary.Keys);
        for (int i = 0; i < prevList.Count; i++)
        {
            if (m_audioSourceMusicDictionary.ContainsKey(prevList[i]) && prevList[i] != name)
            {
                m_audioSourceMusicDictionary[prevList[i]][0].volume = 0f;
                m_audioSourceMusicDictionary[prevList[i]][1].volume = 0f;
            }
        }
    }

    /// <summary>
    /// Every 0.01 seconds, and at most once per frame, raises the target source by 0.005 and lowers
    /// the other by the same, then snaps the target to volume and the other to 0. From 0 to 0.5
    /// takes 100 steps; if the target already meets volume, the values snap at once.
    /// </summary>
    private IEnumerator SmoothFadeSteps(string name, int state, float volume)
    {
        while (m_audioSourceMusicDictionary[name][state].volume < volume)
        {
            for (int i = 0; i < m_audioSourceMusicDictionary[name].Length; i++)
            {
                if (i == state)
                {
                    m_audioSourceMusicDictionary[name][i].volume += 0.005f;
                }
                else
                {
                    m_audioSourceMusicDictionary[name][i].volume -= 0.005f;
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        for (int i = 0; i < m_audioSourceMusicDictionary[name].Length; i++)
        {
            if (i != state)
            {
                m_audioSourceMusicDictionary[name][i].volume = 0f;
            }
        }
        m_audioSourceMusicDictionary[name][state].volume = volume;
    }

    /// <summary>
    /// Moves the audible level to the other source at the same level: with source 0 at 0.6, source
    /// 1 fades up to 0.6 as source 0 falls. Source 0 is checked first, and if both are silent, as
    /// after muting music, nothing happens.
    /// </summary>
    public static void SwitchMusicState(string name)
    {
        if(m_audioSourceMusicDictionary.ContainsKey(name))
        {
            float prev = m_audioSourceMusicDictionary[name][0].volume;
            float next = m_audioSourceMusicDictionary[name][1].volume;

            if (prev > 0f)
            {
                instance.StartCoroutine(instance.SmoothFadeSteps(name, 1, prev));
            }
            else if(next > 0f)
            {
                instance.StartCoroutine(instance.SmoothFadeSteps(name, 0, next));
            }
        }
    }

    #endregion

    #region StopSound

    /// <summary>
    /// Unknown names are ignored. A three-clip sound jumps to its ending clip, and any other sound
    /// gets a terminator stored so a replay of the name stops it. Without fadeOut the terminator
    /// only turns looping off, so a looping sound stops at the end of its current pass.
    /// </summary>
    public static void StopSound(string name, bool fadeOut = false)
    {
        if (m_clipsToPlayDictionary.ContainsKey(name))
        {
            if (m_clipsToPlayDictionary[name].Length == 3)
            {
                instance.StartCoroutine(instance.StopThreePartSound(name));
            }
            else
            {
                instance.killSoundCoroutines[name] = instance.TerminateSingleSound(name, fadeOut);
                instance.StartCoroutine(instance.killSoundCoroutines[name]);
            }
        }
    }

    /// <summary>
    /// Removes every effect and UI source at once, with no fade and no ending clip, and leaves
    /// music alone; coroutines waiting on those names find them gone after their next yield and
    /// stop.
    /// </summary>
    public static void KillAllSounds()
    {
        // Keys are copied first because StopSoloSound removes entries, and changing a dictionary
        // while enumerating it throws.
        List<string> list = new List<string>(m_clipsToPlayDictionary.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (m_clipsToPlayDictionary.ContainsKey(list[i]))
            {
                instance.StopSoloSound(list[i]);
            }
        }
    }
    /// <summary>
    /// Affects only sources that exist now; sounds started afterwards play unmuted, and music is
    /// not touched.
    /// </summary>
    public static void MuteAllSounds(bool mute = true)
    {
        List<string> list = new List<string>(m_clipsToPlayDictionary.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            if (m_clipsToPlayDictionary.ContainsKey(list[i]))
            {
                m_audioSourceDictionary[list[i]].mute = mute;
            }
        }
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Waits while the source plays, lowering its volume by fadeValue each frame when fading and
    /// turning looping off after each frame, then removes the sound. Zero volume does not end it:
    /// from 0.8 at 0.01 it is silent after 80 frames, but removal waits for the clip's end.
    /// </summary>
    private IEnumerator TerminateSingleSound(string name, bool fadeOut = false, float fadeValue = 0.01f)
    {
        if (m_clipsToPlayDictionary.ContainsKey(name))
        {
            while (m_audioSourceDictionary[name].isPlaying && m_clipsToPlayDictionary.ContainsKey(name))
            {
                if (!m_clipsToPlayDictionary.ContainsKey(name)) yield break;
                if (fadeOut)
                {
                    if (m_clipsToPlayDictionary.ContainsKey(name))
                    {
                        m_audioSourceDictionary[name].volume -= fadeValue;
                    }
                    else
                    {
                        yield break;
                    }
                }
                yield return null;
                if (m_clipsToPlayDictionary.ContainsKey(name))
                {
                    m_audioSourceDictionary[name].loop = false;
                }
                else
                {
                    yield break;
                }
            }
            StopSoloSound(name);
        }
    }

    private IEnumerator SwitchToLoopingPart(string name, AudioClip[] clips)
    {
        if (m_clipsToPlayDictionary.ContainsKey(name))
        {
            while (m_audioSourceDictionary[name].isPlaying && m_clipsToPlayDictionary.ContainsKey(name))
            {
                yield return null;
                if (!m_clipsToPlayDictionary.ContainsKey(name)) yield break;
            }
            m_audioSourceDictionary[name].clip = m_clipsToPlayDictionary[name][1];
            m_audioSourceDictionary[name].loop = true;
            m_audioSourceDictionary[name].Play();
        }
    }

    /// <summary>
    /// The name must exist, or the indexer throws KeyNotFoundException; destroying the component
    /// stops its audio.
    /// </summary>
    private void StopSoloSound(string name)
    {
        Destroy(m_audioSourceDictionary[name]);
        m_audioSourceDictionary.Remove(name);
        m_clipsToPlayDictionary.Remove(name);
    }

    /// <summary>
    /// Swaps the ending clip in at once, cutting off the intro or loop, plays it once, waits for it
    /// to finish and then removes the sound.
    /// </summary>
    private IEnumerator StopThreePartSound(string name)
    {
        if (m_clipsToPlayDictionary.ContainsKey(name))
        {
            m_audioSourceDictionary[name].clip = m_clipsToPlayDictionary[name][2];
            m_audioSourceDictionary[name].loop = false;
            m_audioSourceDictionary[name].Play();
            while (m_audioSourceDictionary[name].isPlaying && m_clipsToPlayDictionary.ContainsKey(name))
            {
                yield return null;
                if (!m_clipsToPlayDictionary.ContainsKey(name)) yield break;
            }
            StopSoloSound(name);
        }
    }

    #endregion

    #endregion
}
