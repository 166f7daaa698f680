using System.Collections.Generic;
using UnityEngine;

namespace EduUtils
{
    namespace Sound
    {
        /// <summary>
        /// Plays the clips a game registers. There is one shared manager, an object that makes
        /// itself on first use; each registered clip gets its own AudioSource on that object.
        /// </summary>
        public class SoundManager : MonoBehaviour
        {
            private static SoundManager instance;

            //The sound of each registered clip.
            private Dictionary<SoundClip, AudibleSound> sounds = new Dictionary<SoundClip, AudibleSound>();

            /// <summary>
            /// Stops and forgets every clip registered so far. Does nothing when there is no
            /// manager yet.
            /// </summary>
            public static void reset()
            {
                if (instance == null)
                {
                    return;
                }
                foreach (AudibleSound sound in instance.sounds.Values)
                {
                    sound.Stop();
                    Destroy(sound.source);
                }
                instance.sounds.Clear();
            }

            /// <summary>
            /// The shared manager, made when there is none (or it was destroyed).
            /// </summary>
            public static SoundManager getInstance()
            {
                if (instance == null)
                {
                    instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                }
                return instance;
            }

            /// <summary>
            /// Registers a clip under a channel name ("SFX", "VOICE"), giving it its own
            /// AudioSource on the manager's object, and returns its handle.
            /// </summary>
            public SoundClip addSound(AudioClip clip, string channel)
            {
                SoundClip soundClip = new SoundClip(clip, channel);
                register(soundClip);
                return soundClip;
            }

            /// <summary>
            /// Plays a registered clip from the start, not looping, and returns the sound. Every
            /// call with the same clip returns the same sound.
            /// </summary>
            public AudibleSound Play(SoundClip clip)
            {
                AudibleSound sound;
                if (!sounds.TryGetValue(clip, out sound))
                {
                    //A clip registered before a reset or with an earlier manager.
                    sound = register(clip);
                }
                sound.loop = false;
                sound.Play();
                return sound;
            }

            //Makes the AudioSource of a clip.
            private AudibleSound register(SoundClip clip)
            {
                AudioSource source = gameObject.AddComponent<AudioSource>();
                source.clip = clip.clip;
                AudibleSound sound = new AudibleSound(source);
                sounds.Add(clip, sound);
                return sound;
            }
        }
    }
}
