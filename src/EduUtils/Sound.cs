/*
 * Plays audio through one lazily created SoundManager: addSound wraps an AudioClip in a SoundClip,
 * Play gives each playing its own new AudioSource and tracks it, and Update checks every frame for
 * stopped sources, destroying them and raising SoundComplete. StopAll and reset stop and destroy
 * every tracked source without raising it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EduUtils.Sound
{
    public enum SoundType { SFX }

    /// <summary>A clip added to the SoundManager.</summary>
    public class SoundClip
    {
        public readonly string Name;
        public readonly AudioClip Clip;

        public SoundClip(AudioClip clip)
        {
            Clip = clip;
            Name = clip.name;
        }

        public float Length => Clip.length;
    }

    /// <summary>One playing of a SoundClip; SoundComplete fires when it has played to its end.</summary>
    public class AudibleSound
    {
        public delegate void SoundCompleteDelegate(AudibleSound sound);
        public event SoundCompleteDelegate SoundComplete;

        public readonly SoundClip Clip;
        internal readonly AudioSource Source;

        internal AudibleSound(SoundClip clip, AudioSource source)
        {
            Clip = clip;
            Source = source;
        }

        internal void Complete() => SoundComplete?.Invoke(this);
    }

    /// <summary>Plays the game's sounds, each on an AudioSource of its own object.</summary>
    public class SoundManager : MonoBehaviour
    {
        static SoundManager instance;
        readonly List<AudibleSound> playing = new List<AudibleSound>();

        public static SoundManager getInstance()
        {
            // Unity's null check is also true for a destroyed manager, so a new one is made then.
            if (instance == null) instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            return instance;
        }

        /// <summary>Stops every sound, for a new game.</summary>
        public static void reset()
        {
            // Does nothing when no manager exists yet, rather than creating one.
            if (instance != null) instance.StopAll();
        }

        public SoundClip addSound(AudioClip clip) => addSound(clip, SoundType.SFX);

        /// <summary>
        /// Enum.Parse throws ArgumentException for a name that is not a SoundType member; the
        /// parsed type is not stored in the SoundClip.
        /// </summary>
        public SoundClip addSound(AudioClip clip, string type) => addSound(clip, (SoundType)Enum.Parse(typeof(SoundType), type));

        public SoundClip addSound(AudioClip clip, SoundType type) => new SoundClip(clip);

        public AudibleSound Play(SoundClip clip)
        {
            // A fresh source per call lets sounds, even of the same clip, overlap, each with its
            // own completion.
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip.Clip;
            var sound = new AudibleSound(clip, source);
            playing.Add(sound);
            source.Play();
            return sound;
        }

        /// <summary>
        /// Compares SoundClip references, so a second SoundClip made from the same AudioClip is not
        /// matched.
        /// </summary>
        public bool IsPlaying(SoundClip clip) => playing.Any(s => s.Clip == clip && s.Source.isPlaying);

        /// <summary>Stops every sound; a stopped sound does not report SoundComplete.</summary>
        public void StopAll()
        {
            foreach (var sound in playing)
            {
                sound.Source.Stop();
                Destroy(sound.Source);
            }
            playing.Clear();
        }

        void Update()
        {
            // Copied to a list first because the loop removes from playing; a handler may start
            // another sound during Complete.
            foreach (var sound in playing.Where(s => !s.Source.isPlaying).ToList())
            {
                playing.Remove(sound);
                Destroy(sound.Source);
                sound.Complete();
            }
        }
    }
}
